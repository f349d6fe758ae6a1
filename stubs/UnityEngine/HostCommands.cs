// Stand-in for the device: the commands the host reads (taps, typing, keys, touches, time passing)
// and the screen dump that stands in for what the player sees.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class HostCommands
    {
        public const float FrameTime = 1f / 60f;

        // While this answers true (the game talks to a server), frames keep pace with real time.
        public static Func<bool> RealTime;

        public static void Frames(float seconds)
        {
            int n = Math.Max(1, (int)Math.Round(seconds / FrameTime));
            System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
            for (int i = 0; i < n && !Engine.QuitRequested; i++)
            {
                Engine.RunFrame(FrameTime);
                int ahead = (int)((i + 1) * FrameTime * 1000 - clock.ElapsedMilliseconds);
                if (ahead > 0 && RealTime != null && RealTime()) System.Threading.Thread.Sleep(ahead);
            }
        }

        // "PATH#N" is the N-th active object at PATH, in the order of the screen dump.
        static GameObject FindActive(string path)
        {
            int hash = path.LastIndexOf('#');
            int index = hash > 0 ? int.Parse(path.Substring(hash + 1)) : 1;
            if (hash > 0) path = path.Substring(0, hash);
            return Engine.SceneObjects().Where(g => g.transform.parent == null).SelectMany(r => r.Tree())
                .Where(g => g.activeInHierarchy && g.transform.MatchesPath(path)).Skip(index - 1).FirstOrDefault();
        }

        // Runs one command line; false once the program should end.
        public static bool Run(string line, TextWriter output)
        {
            string[] parts = (line ?? "quit").Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0) return !Engine.QuitRequested;
            string arg = parts.Length > 1 ? parts[1] : "";
            switch (parts[0])
            {
                case "quit":
                    return false;
                case "wait":
                    Frames(float.Parse(arg, CultureInfo.InvariantCulture));
                    return !Engine.QuitRequested;
                case "show":
                    output.Write(Dump());
                    return true;
                case "key":
                    Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), arg, true));
                    break;
                case "touch":
                    {
                        string[] t = line.Trim().Split(' ');
                        Input.SetTouch(new Vector2(float.Parse(t[1], CultureInfo.InvariantCulture), float.Parse(t[2], CultureInfo.InvariantCulture)), t.Length < 4 || t[3] != "up", t.Length > 4 ? int.Parse(t[4]) : 0);
                        break;
                    }
                case "click":
                case "type":
                case "select":
                    {
                        GameObject go = FindActive(arg);
                        if (go == null)
                        {
                            output.WriteLine("No active object at " + arg);
                            return true;
                        }
                        string rest = parts.Length > 2 ? parts[2] : "";
                        if (parts[0] == "type" && go.GetComponent<InputField>() != null) go.GetComponent<InputField>().Type(rest);
                        else if (parts[0] == "select" && go.GetComponent<Dropdown>() != null) go.GetComponent<Dropdown>().value = int.Parse(rest);
                        else if (parts[0] == "click" && go.GetComponent<Button>() != null) go.GetComponent<Button>().Press();
                        else if (parts[0] == "click" && go.GetComponent<Toggle>() != null) go.GetComponent<Toggle>().Press();
                        else output.WriteLine("Nothing to " + parts[0] + " at " + arg);
                        break;
                    }
                default:
                    output.WriteLine("Unknown command: " + parts[0]);
                    return true;
            }
            Frames(FrameTime);
            return !Engine.QuitRequested;
        }

        // Every active UI object with its text, toggle and interactable state (and an image's sprite), every effect, every sound source with what it plays, and every model with the animation it plays.
        public static string Dump()
        {
            StringBuilder sb = new StringBuilder();
            Dictionary<string, int> seen = new Dictionary<string, int>();
            foreach (GameObject root in Engine.SceneObjects().Where(g => g.transform.parent == null && g.activeInHierarchy))
                foreach (GameObject g in root.Tree())
                {
                    if (!g.activeInHierarchy) continue;
                    string path = g.transform.Path;
                    int n;
                    seen[path] = n = seen.TryGetValue(path, out n) ? n + 1 : 1;
                    string d = Describe(g);
                    if (d != null) sb.Append(path).Append(n > 1 ? "#" + n : "").Append(d).Append('\n');
                }
            return sb.ToString();
        }

        static string Describe(GameObject g)
        {
            StringBuilder sb = new StringBuilder();
            Text text = g.GetComponent<Text>();
            InputField input = g.GetComponent<InputField>();
            Dropdown dropdown = g.GetComponent<Dropdown>();
            Toggle toggle = g.GetComponent<Toggle>();
            Button button = g.GetComponent<Button>();
            Image image = g.GetComponent<Image>();
            AudioSource audio = g.GetComponent<AudioSource>();
            Animation animation = g.GetComponent<Animation>();
            if (text != null && text.enabled) sb.Append(" \"").Append((text.text ?? "").Replace("\n", "\\n")).Append('"');
            if (input != null) sb.Append(" [input \"").Append(input.text).Append("\"]");
            if (dropdown != null) sb.Append(" [dropdown \"").Append(dropdown.options.Count > dropdown.value ? dropdown.options[dropdown.value].text : "").Append("\"]");
            if (toggle != null) sb.Append(toggle.isOn ? " [toggle on]" : " [toggle off]");
            if (button != null) sb.Append(" [button]");
            Scrollbar bar = g.GetComponent<Scrollbar>();
            if (bar != null) sb.Append(" [bar ").Append(bar.size.ToString("0.00", CultureInfo.InvariantCulture)).Append(']');
            Selectable s = g.GetComponent<Selectable>();
            if (s != null && (!s.enabled || !s.IsInteractable())) sb.Append(" [not interactable]");
            if (image != null && image.enabled)
                sb.Append(image.fillAmount < 1f ? " [image fill " + image.fillAmount.ToString("0.00", CultureInfo.InvariantCulture) + "]" : " [image]")
                    .Append(image.sprite != null ? " " + image.sprite.name : "");
            if (g.GetComponent<ParticleSystem>() != null) sb.Append(" [effect]");
            if (audio != null && audio.enabled)
                sb.Append(" [audio").Append(audio.clip != null ? " " + audio.clip.name : "").Append(audio.isPlaying ? " playing" : "").Append(audio.mute ? " muted" : "").Append(']');
            if (animation != null && animation.isPlaying) sb.Append(" [animation ").Append(animation.playingName).Append(']');
            return sb.Length == 0 ? null : sb.ToString();
        }
    }
}
