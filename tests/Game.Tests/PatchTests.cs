/*
 * Covers the patch step a game runs when started with --patch and an AssetHost URL: it fetches the
 * bundle manifest, then each bundle the manifest lists, logs each failure and goes on to the login
 * scene. Folder lays out the files that AssetHost serves, and UntilLogin lets game time pass until
 * the login UI renders, collecting the log that the checks search. The last test loads a
 * downloaded bundle into ResMng by hand and checks that SundriesFunc.LoadResource finds assets in
 * it as well as in Resources.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class PatchTests
    {
        const string Effects = "== assets/resources_bundle/effect/patch_effect.prefab\n{ \"name\": \"patch_effect\" }\n";
        const string Sounds = "== assets/resources_bundle/sound/bgm_title.mp3\n";

        // The asset host's folder: Android/Android lists the bundles (NAME, then CONTENT or null for none), Android/NAME holds one.
        static string Folder(params string[] bundles)
        {
            string folder = GameHost.NewDataDir();
            Directory.CreateDirectory(Path.Combine(folder, "Android"));
            StringBuilder manifest = new StringBuilder("== AssetBundleManifest\n");
            // bundles is read as name and content pairs, so its length must be even.
            for (int i = 0; i < bundles.Length; i += 2)
            {
                // Each manifest line is the name plus a token made of "0f0" and the pair's index;
                // the first pair, i = 0, gives "0f00", which the download error for it repeats.
                manifest.Append(bundles[i]).Append(" 0f0").Append(i).Append('\n');
                // A null content writes no file, so that bundle answers 404 when fetched.
                if (bundles[i + 1] != null) File.WriteAllText(Path.Combine(folder, "Android", bundles[i]), bundles[i + 1]);
            }
            File.WriteAllText(Path.Combine(folder, "Android", "Android"), manifest.ToString());
            return folder;
        }

        // Lets game time pass while the downloads run, until the login scene shows; returns what the game printed.
        static string UntilLogin(GameHost game)
        {
            StringBuilder log = new StringBuilder();
            // A 30 second cap in real time ends the loop if the login never shows.
            DateTime end = DateTime.Now.AddSeconds(30);
            while (!game.Show().Contains("LoginUI/") && DateTime.Now < end)
            {
                // Real time is slept as well, because the downloads run in real time while wait
                // only advances game time by 0.1 per step.
                Thread.Sleep(20);
                log.Append(game.Do("wait 0.1"));
            }
            return log.ToString();
        }

        [Fact]
        public void PatchDownloadsEachListedBundleThenGoesOnToTheLogin()
        {
            using (AssetHost assets = new AssetHost(Folder("effects", Effects, "sounds", Sounds)))
            using (GameHost game = new GameHost(null, "--patch " + assets.Url))
            {
                string screen = game.Show();
                // Before any wait, the patch screen shows the manifest's address and names it as
                // the current download.
                Assert.Contains("PatchDownloadUI/locationLabel \"Location : " + assets.Url + "/Android/Android\"", screen);
                Assert.Contains("PatchDownloadUI/downloadNameLabel \"Manifest\"", screen);

                string log = UntilLogin(game);
                Assert.Contains("Downloading " + assets.Url + "/Android/effects", log);
                Assert.Contains("Complete Downloading effects", log);
                Assert.Contains("Complete Downloading sounds", log);
                Assert.Contains("Complete Resource Access", log);
                screen = game.Show();
                Assert.Contains("LoginUI/singlePlayButton \"Single Play\"", screen);
                Assert.DoesNotContain("PatchDownloadUI", screen);
            }
        }

        [Fact]
        public void ABundleThatFailsToDownloadIsLoggedAndTheRestGoOn()
        {
            using (AssetHost assets = new AssetHost(Folder("missing", null, "effects", Effects)))
            using (GameHost game = new GameHost(null, "--patch " + assets.Url))
            {
                string log = UntilLogin(game);
                // The error line gives the bundle's address and its manifest token, and the
                // download of the next bundle still goes ahead.
                Assert.Contains("Error: Download Error : " + assets.Url + "/Android/missing, 0f00, Response status code does not indicate success: 404", log);
                Assert.Contains("Complete Downloading effects", log);
                Assert.Contains("LoginUI/singlePlayButton", game.Show());
            }
        }

        [Fact]
        public void AManifestThatFailsToDownloadIsLoggedAndTheLoginFollows()
        {
            // An empty folder has no manifest, so the first fetch fails with 404 and no bundle is
            // tried.
            using (AssetHost assets = new AssetHost(GameHost.NewDataDir()))
            using (GameHost game = new GameHost(null, "--patch " + assets.Url))
            {
                string log = UntilLogin(game);
                Assert.Contains("Error: Download Error : " + assets.Url + "/Android/Android, Response status code does not indicate success: 404", log);
                Assert.Contains("LoginUI/singlePlayButton", game.Show());
            }
        }

        // What PatchFrame does with a downloaded bundle, then a load as the game's code makes it.
        [Fact]
        public void AResourceMissingFromResourcesLoadsFromTheAddedBundle()
        {
            using (AssetHost assets = new AssetHost(Folder("effects", Effects)))
            {
                // Before any bundle is added, this path is not found in Resources.
                Assert.Null(SundriesFunc.LoadResource<GameObject>("Effect/patch_effect"));
                WWW www = new WWW(assets.Url + "/Android/effects");
                while (!www.isDone) Thread.Sleep(10);

                // ResMng is set up for the Dropbox access type with an empty callback before the
                // bundle is added to it.
                Singleton<ResMng>.Instance.Initialization(ResMng.ResourceAccessType.Dropbox, delegate { });
                Singleton<ResMng>.Instance.AddAssetBundle(www.assetBundle);
                Assert.Equal("patch_effect", SundriesFunc.LoadResource<GameObject>("Effect/patch_effect").name);
                // Both the short path and the bundle's full asset path, in a different case, find
                // the same object.
                Assert.Equal("patch_effect", SundriesFunc.LoadResource<GameObject>("Assets/Resources_Bundle/Effect/patch_effect.prefab").name);
                // Objects that live in Resources still load once the bundle is added.
                Assert.Equal("LoginUI", SundriesFunc.LoadResource<GameObject>("UI/LoginUI").name);
            }
        }
    }
}
