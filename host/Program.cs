// The start: registers the scenes with their frames, loads the login scene, then runs one command a line
// from standard input (see README.md) on frames of 1/60 s of game time.
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using NetworkCommon;

public static class Program
{
    public static void RegisterScenes()
    {
        Engine.RegisterScene("LoginScene", () => new GameObject("LoginFrame").AddComponent<LoginFrame>());
        Engine.RegisterScene("LobbyScene", () => new GameObject("LobbyFrame").AddComponent<LobbyFrame>());
        Engine.RegisterScene("GameScene", () => new GameObject("GameFrame").AddComponent<GameFrame>());
    }

    public static int Main(string[] args)
    {
        RegisterScenes();
        HostCommands.RealTime = () => SessionManager.Instance.sessionStatue == eSessionStatus.Connecting || SessionManager.Instance.IsConnected();
        SceneManager.LoadScene("LoginScene");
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
