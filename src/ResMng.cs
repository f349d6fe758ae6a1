/*
 * Loads assets by path, using only Resources for the Editor access type and Resources with a
 * fallback to registered AssetBundles for the Dropbox and Release types. AddAssetBundle indexes
 * each asset in a bundle by its lowercased path without extension, recording which bundle holds it
 * and which extensions exist. Load then rebuilds the full bundle path by choosing an extension
 * that fits the requested type. Initialization stores the access type and completion callback and
 * signals completion at once for Editor, while other types wait for an outside call to
 * CompleteResourceAccess.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;

public class ResMng : Singleton<ResMng>
{
	public delegate void CompleteResourceAccessDelegate();

	/// <summary>
	/// Invoked by CompleteResourceAccess without a null check, so Initialization must supply a
	/// non-null callback before completion is signalled.
	/// </summary>
	private CompleteResourceAccessDelegate completeResourceAccessDelegate  = null;

	public enum ResourceAccessType
	{
		Auto,
		Editor,
		Dropbox,
		Release,
	}

	private List<AssetBundle> listAssetBundle = new List<AssetBundle>();
	public ResourceAccessType resourceAccessType { get; protected set; }
	public bool completeResourceAccess { get; protected set; }
	
	/// <summary>
	/// Maps a lowercased asset path without extension to the first bundle that registered it; later
	/// bundles with the same key do not replace it.
	/// </summary>
	private Dictionary<string, AssetBundle> dicAssetBundleName = new Dictionary<string, AssetBundle>();
	/// <summary>
	/// Maps the same key to every extension seen for it across all bundles, so one base name can
	/// stand for both a texture and a prefab.
	/// </summary>
	private Dictionary<string, List<string>> dicExtension = new Dictionary<string, List<string>>();
	/// <summary>
	/// Extension groups for each asset type, used by GetBundleExtension to pick the right file when
	/// a base name has several.
	/// </summary>
	private readonly List<string> textureExtension = new List<string>() { ".bmp", ".jpg", ".jpeg", ".gif", ".pcx", ".png", ".tga", ".psd", ".tif", ".tiff", ".hdr", ".dds", ".exr" };
	private readonly List<string> gameobjectExtension = new List<string>() { ".prefab", ".fbx" };
	private readonly List<string> textassetExtension = new List<string>() { ".xml", ".bytes", ".txt", ".html", ".htm", ".json", ".csv", ".yaml", ".fnt" };
	private readonly List<string> fontExtension = new List<string>() { ".ttf", ".otf" };
	private readonly List<string> materialExtension = new List<string>() { ".mat" };
	private readonly List<string> audioclipExtension = new List<string>() { ".mp3", ".ogg", ".wav", ".aiff", ".aif", ".mod", ".it", ".s3m", ".xm" };
	
	private ResMng() {}
	
	public void Initialization( ResourceAccessType accessType, CompleteResourceAccessDelegate completeDelegate )
	{
		base.Initialization();
		resourceAccessType = accessType;
		completeResourceAccessDelegate = completeDelegate;
		
		// Auto and the bundle types leave completeResourceAccess false until
		// CompleteResourceAccess is called.
		switch( resourceAccessType )
		{
		case ResourceAccessType.Auto:
			break;
		case ResourceAccessType.Editor:
			CompleteResourceAccess();
			break;
		}
	}
	
	public override void Finalization()
	{
		Flush();
		
		base.Finalization();
	}
	
	public T Load<T>( string assetName ) where T : Object
	{
		if( string.IsNullOrEmpty( assetName ) )
			return null;
		
		// The path is lowercased and stripped of the resources folder prefixes so it fits both
		// Resources.Load and the lowercase bundle index. For example,
		// "Assets/Resources/UI/Icon.png" becomes "ui/icon.png".
		assetName = assetName.ToLower().Replace( "assets/resources/", string.Empty ).Replace( "assets/resources_bundle/", string.Empty );
		
		T              assetReturn  = null;
		switch( resourceAccessType )
		{
		case ResourceAccessType.Editor:
			string assetPath = assetName;
			// Resources.Load takes paths without an extension, and Replace removes each occurrence
			// of that extension text.
			if( !string.IsNullOrEmpty( Path.GetExtension( assetPath ) ) )
				assetPath = assetPath.Replace( Path.GetExtension( assetPath ), string.Empty );
			
			assetReturn = (T) Resources.Load( assetPath, typeof( T ) );
			break;
			
		case ResourceAccessType.Dropbox:
		case ResourceAccessType.Release:
			string resourcePath = assetName;
			if( !string.IsNullOrEmpty( Path.GetExtension( resourcePath ) ) )
				resourcePath = resourcePath.Replace( Path.GetExtension( resourcePath ), string.Empty );
			
			assetReturn = (T) Resources.Load( resourcePath, typeof( T ) );
			
			// After a Resources miss, the path gets the bundle folder prefix and an extension
			// suited to T. An unknown key throws, which is caught and logged, and the result stays
			// null. Example: "ui/icon" becomes "assets/resources_bundle/ui/icon.png" when that
			// base name was registered with ".png".
			if( assetReturn == null )
			{
				resourcePath = "assets/resources_bundle/" + resourcePath;
				try
				{
					Debug.LogWarning("Load : " + resourcePath + GetBundleExtension<T>( resourcePath ));
					assetReturn = dicAssetBundleName[ resourcePath ].LoadAsset<T>( resourcePath + GetBundleExtension<T>( resourcePath ) );
				}
				catch
				{
					Debug.LogError( "Can't find Resource " + resourcePath );
				}
			}
            break;
		}
		
		return assetReturn;
	}
	
	private string GetBundleExtension<T>( string assetName ) where T : Object
	{
		try
		{
			// A key that was never indexed throws here, and the catch turns it into an empty
			// string, as does a type name outside the listed cases.
			List<string> listExtension = dicExtension[ assetName ];
			switch( typeof( T ).Name.ToLower() )
			{
			case "texture2d":
			case "texture":
				return GetMatchExtension( listExtension, textureExtension );
				
			case "gameobject":
				return GetMatchExtension( listExtension, gameobjectExtension );
				
			case "textasset":
				return GetMatchExtension( listExtension, textassetExtension );
				
			case "material":
				return GetMatchExtension( listExtension, materialExtension );
				
			case "audioclip":
				return GetMatchExtension( listExtension, audioclipExtension );

			case "font":
				return GetMatchExtension( listExtension, fontExtension );
			}
            
			return string.Empty;
		}
		catch
		{
			return string.Empty;
		}
	}
	
	private string GetMatchExtension( List<string> listExtension, List<string> listDefineExtension )
	{
		// Walks the registered extensions in the order they were added and returns the first one
		// in the group. For example, registered [".prefab", ".png"] checked against the texture
		// group gives ".png".
		for( int i = 0; i < listExtension.Count; i++ )
		{
			if( listDefineExtension.Contains( listExtension[ i ] ) )
				return listDefineExtension.Find( p => p == listExtension[ i ] );
		}
		return string.Empty;
	}
	
	public void AddAssetBundle( AssetBundle assetBundle )
	{
		// Bundle asset names are full paths, and each is split into a lowercased key without
		// extension and its extension.
		string[] arrAssetname = assetBundle.GetAllAssetNames();
		foreach( string name in arrAssetname )
		{
			string nameExceptExtension = SundriesFunc.WithoutExtension( name ).ToLower();
			string extensionName = Path.GetExtension( name ).ToLower();
            
			if( !dicAssetBundleName.ContainsKey( nameExceptExtension ) )
			{
				dicAssetBundleName.Add( nameExceptExtension, assetBundle );
			}
            
			List<string> listExtension;
			if( !dicExtension.ContainsKey( nameExceptExtension ) )
			{
				listExtension = new List<string>();
				dicExtension.Add( nameExceptExtension, listExtension );
			}
			else
			{
				listExtension = dicExtension[ nameExceptExtension ];
			}
			listExtension.Add( extensionName );
		}
		
		listAssetBundle.Add( assetBundle );
	}

    private void Flush()
    {
    	foreach( AssetBundle assetBundle in listAssetBundle )
	    {
	    	// Unload(true) also destroys objects already loaded from these bundles.
	    	assetBundle.Unload(true);
    	}
        
    	listAssetBundle.Clear();
    }

	public void CompleteResourceAccess()
	{
		// The flag is set before the callback runs, so the callback already sees
		// completeResourceAccess as true.
		completeResourceAccess = true;
		completeResourceAccessDelegate.Invoke();
	}
}
