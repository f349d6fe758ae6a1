// The start: registers the scenes with their frames, loads the login scene (or, with "--patch URL", the patch
// scene downloading the asset bundles from URL, then the login scene), then runs one command a line
// from standard input (see README.md) on frames of 1/60 s of game time.
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using NetworkCommon;

public static class Program
{
    static string patchUrl;

    public static void RegisterScenes()
    {
        Engine.RegisterScene("LoginScene", () => new GameObject("LoginFrame").AddComponent<LoginFrame>());
        Engine.RegisterScene("LobbyScene", () => new GameObject("LobbyFrame").AddComponent<LobbyFrame>());
        Engine.RegisterScene("GameScene", () => new GameObject("GameFrame").AddComponent<GameFrame>());
        Engine.RegisterScene("PatchScene", () =>
        {
            PatchFrame patch = new GameObject("PatchFrame").AddComponent<PatchFrame>();
            patch.url = patchUrl;
            patch.restoreSceneName = "LoginScene";
        });
    }

    public static int Main(string[] args)
    {
        RegisterScenes();
        HostCommands.RealTime = () => SessionManager.Instance.sessionStatue == eSessionStatus.Connecting || SessionManager.Instance.IsConnected();
        int patch = Array.IndexOf(args, "--patch");
        if (patch >= 0 && patch + 1 < args.Length)
            patchUrl = args[patch + 1].TrimEnd('/');
        SceneManager.LoadScene(patchUrl != null ? "PatchScene" : "LoginScene");
        HostCommands.Frames(HostCommands.FrameTime);

        while (!Engine.QuitRequested)
        {
            Console.Write("starfall> ");
            Console.Out.Flush();
            if (!HostCommands.Run(Console.ReadLine(), Console.Out))
                break;
        }
        return 0;
    }
}
