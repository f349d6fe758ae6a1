/*
 * Runs the patch scene. Awake sets up the UI manager and the download UI. Start initialises ResMng
 * and starts a coroutine that fetches the platform's AssetBundle manifest from url, then fetches
 * each listed bundle from cache or network and hands it to ResMng. Finally the coroutine loads
 * restoreSceneName. Download progress is pushed to PatchDownloadUI on every fixed update. Instance
 * points at this component between Awake and OnDestroy.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;



public class PatchFrame : MonoBehaviour
{
	public string		url;
	public string		restoreSceneName;

	//================================================================================
	public static PatchFrame Instance
	{
		get; protected set;
	}

	void Awake()
	{
		Instance = this;

		Singleton<UIMng>.Instance.Initialization();
		Singleton<UIMng>.Instance.CreateUI<PatchDownloadUI>(false);
	}

	void OnDestroy()
	{
		Singleton<UIMng>.Instance.Finalization();

		Instance = null;
	}

	void Start()
	{
		Singleton<ResMng>.Instance.Initialization(ResMng.ResourceAccessType.Dropbox, delegate { Debug.Log("Complete Resource Access"); });
		StartPatch();
	}

	void Update()
	{

	}

	//================================================================================
	//--------------------------------------------------------------------------------
	// UI, Functionality Initialization
	//--------------------------------------------------------------------------------

	public void StartPatch()
	{
		Singleton<UIMng>.Instance.FindUI<PatchDownloadUI>().OpenUI();

		StartCoroutine(BeginDownload());
	}

	public string GetPlatformName()
	{
		// Windows player and editor fetch the Android bundles and macOS editor and player fetch
		// the iOS ones. Any other platform uses its enum name as the folder.
		switch(Application.platform)
		{
		case RuntimePlatform.WindowsPlayer:
		case RuntimePlatform.WindowsEditor:
		case RuntimePlatform.Android:
			return "Android";

		case RuntimePlatform.OSXEditor:
		case RuntimePlatform.OSXPlayer:
		case RuntimePlatform.IPhonePlayer:
			return "iOS";

		default:
			return Application.platform.ToString();
		}
	}

	private IEnumerator BeginDownload( )
	{
		string	rootDropboxPath = url;
		// Unity names the manifest bundle after its build folder, so the path repeats the platform
		// name, e.g. url/Android/Android.
		string	baseBundleName = string.Format("{0}/{1}/{1}", rootDropboxPath, GetPlatformName());

		WWW		wwwManifest = new WWW(baseBundleName);
		while(!wwwManifest.isDone)
		{
			Singleton<UIMng>.Instance.FindUI<PatchDownloadUI>().UpdateValue(baseBundleName, "Manifest", wwwManifest.progress);
			yield return new WaitForFixedUpdate();
		}

		AssetBundleManifest		manifest = null;
		if(!string.IsNullOrEmpty(wwwManifest.error))
		{
			Debug.LogError("Download Error : " + baseBundleName + ", " + wwwManifest.error);
		}
		else
		{
			manifest = (AssetBundleManifest)wwwManifest.assetBundle.LoadAsset("AssetBundleManifest");
			// Unload(false) frees the bundle but keeps the already loaded manifest object usable.
			wwwManifest.assetBundle.Unload(false);
		}

		wwwManifest.Dispose();

		// If the manifest failed, the loop runs over an empty array, so no bundles are fetched but
		// the scene still moves on.
		foreach(string name in (manifest == null) ? new string[0] : manifest.GetAllAssetBundles())
		{
			string		bundleName = string.Format("{0}/{1}/{2}", rootDropboxPath, GetPlatformName(), name);
			{
				CodeProfiler.Instance.StartTick("LoadFromCacheOrDownload");

				// The manifest hash acts as the cache version: a bundle with an unchanged hash is
				// taken from Unity's cache instead of downloaded.
				WWW		www = WWW.LoadFromCacheOrDownload(bundleName, manifest.GetAssetBundleHash(name));

				Debug.LogWarning(string.Format("Downloading {0}", bundleName));

				while(!www.isDone)
				{
					Singleton<UIMng>.Instance.FindUI<PatchDownloadUI>().UpdateValue(bundleName, name, www.progress);
					yield return new WaitForFixedUpdate();
				}

				CodeProfiler.Instance.EndTick("LoadFromCacheOrDownload");

				// A failed bundle is logged with its hash and skipped, and the remaining bundles
				// are still fetched.
				if(!string.IsNullOrEmpty(www.error))
				{
					Debug.LogError("Download Error : " + bundleName + ", " + manifest.GetAssetBundleHash(name) + ", " +  www.error);
				}
				else
				{
					Debug.LogWarning(string.Format("Complete Downloading {0}", name));

					Singleton<ResMng>.Instance.AddAssetBundle(www.assetBundle);
				}

				www.Dispose();
			}
		}

		// Reached after every listed bundle has been tried, failed ones included.
		Singleton<ResMng>.Instance.CompleteResourceAccess();

		Singleton<UIMng>.Instance.FindUI<PatchDownloadUI>().CloseUI(0f);

		// The half-second wait lets the download UI close before the scene load begins.
		yield return new WaitForSeconds(0.5f);

		MainFrame.LoadScene(restoreSceneName);
	}


}
