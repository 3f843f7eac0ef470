// The program's start. It runs the server stand-ins on this machine and points the hosts that the
// scripts name at them, registers the scenes, loads the start scene and runs the engine's frame
// loop. Commands come from the arguments (separated by ";") or, without arguments, from standard
// input, one per line; "show" prints what the current screen shows, and so does the end of a run.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Servers;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    public partial class Program
    {
        public static ReceptionServer Reception;
        public static Backend Backend;

        /// <summary>Starts the servers with the demo accounts and points the scripts' hosts at them.</summary>
        public static void StartServers()
        {
            Reception = new ReceptionServer(Path.Combine(AppContext.BaseDirectory, "Data", "static.json"));
            // The reception server keeps the game's clock too, from the real date and time at the start.
            var start = DateTime.UtcNow;
            Reception.Clock = () => start.AddSeconds(Time.time);
            // Tanker last played on this machine, so another account logging in here is offered to move to it.
            Reception.AddAccount("tanker", "secret", "Tanker", 500, 300).DeviceId = SystemInfo.deviceUniqueIdentifier;
            Reception.AddAccount("rookie", "rookie", "Rookie");
            // Leader is the master of a group in which Wingman (who has no password) is ready; Wingman
            // is online from another device.
            Reception.AddAccount("leader", "leader", "Leader");
            Reception.AddAccount("wingman", null, "Wingman");
            Reception.CreateGroup("leader", "wingman");
            new OtherDevice(Reception, "wingman");
            // This week's experience so far, for the weekly event's standings.
            Reception.Find("tanker").WeekXp = 1200;
            Reception.Find("rookie").WeekXp = 700;
            // The region router answers a name of its own; the client adds the reception port.
            Backend = new Backend("reception.local");
            HostMap.Map["backend.example"] = "127.0.0.1:" + Backend.Port;
            foreach (var host in new[] { "reception.local", "game.example", "game-server.example", "test-server.example", "10.10.11.101", "10.10.11.106" })
                HostMap.Map[host + ":5040"] = Reception.Address;
            StartGameServer();
        }

        /// <summary>The game server of a match, in Program.Match.cs.</summary>
        static partial void StartGameServer();

        public static int Main(string[] args)
        {
            Debug.Echo = Environment.GetEnvironmentVariable("TANK_LOG") == "1";
            PlayerPrefs.FilePath = Environment.GetEnvironmentVariable("TANK_PREFS") ?? Path.Combine(Path.GetTempPath(), "tank-client-prefs.txt");
            StartServers();
            Scenes.Register();
            Host.LoadSceneNow("Start");
            Settle();
            IEnumerable<string> commands = args.Length > 0 ? string.Join(" ", args).Split(';') : ReadLines();
            foreach (var line in commands)
            {
                var cmd = line.Trim();
                if (cmd.Length == 0) continue;
                if (cmd == "quit") break;
                Console.WriteLine("> " + cmd);
                try { Run(cmd); }
                catch (Exception e) { Console.WriteLine("error: " + e.Message); }
                if (Host.QuitRequested) break;
            }
            Console.Write(Screen());
            return 0;
        }

        static IEnumerable<string> ReadLines()
        {
            string line;
            while ((line = Console.ReadLine()) != null)
                yield return line;
        }

        /// <summary>click NAME | type NAME TEXT | toggle NAME on|off | select NAME INDEX | touch STICK X Y [Z W] | wait SECONDS | until SCENE | show</summary>
        public static void Run(string cmd)
        {
            var p = cmd.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            switch (p[0])
            {
                case "click":
                    var b = Find<Button>(p[1]);
                    if (!b.Press()) throw new InvalidOperationException(p[1] + " is not interactable");
                    break;
                case "type": Find<InputField>(p[1]).Type(p.Length > 2 ? p[2] : ""); break;
                case "toggle": Find<Toggle>(p[1]).isOn = p[2] == "on"; break;
                case "select":
                    var d = Find<Dropdown>(p[1]);
                    if (!d.IsInteractable()) throw new InvalidOperationException(p[1] + " is locked");
                    d.value = int.Parse(p[2]);
                    break;
                case "touch":
                    var v = (p[2] + " 0 0 0").Split(' ').Select(x => float.Parse(x, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
                    Find<Utils.Joystick.Joystick>(p[1]).Touch(new Vector4(v[0], v[1], v[2], v[3]));
                    break;
                case "wait": Step(float.Parse(p[1], System.Globalization.CultureInfo.InvariantCulture)); return;
                case "until":
                    if (!Host.RunUntil(() => { System.Threading.Thread.Sleep(2); return Host.ActiveScene == p[1]; }, 15f)) throw new TimeoutException("still in " + Host.ActiveScene);
                    Step(0.5f);
                    return;
                case "show": Console.Write(Screen()); return;
                default: throw new ArgumentException("unknown command " + p[0]);
            }
            Step(0.5f);
        }

        /// <summary>Runs the frames of the given game time, giving the servers a little real time each frame.</summary>
        public static void Step(float seconds)
        {
            float end = Time.time + seconds - 1e-4f;
            while (Time.time < end)
            {
                Host.Frame();
                System.Threading.Thread.Sleep(2);
            }
        }

        /// <summary>Runs frames until the web requests are answered and the screens have taken the answers.</summary>
        public static void Settle()
        {
            Host.RunUntil(() => { System.Threading.Thread.Sleep(2); return Time.time > 0.1f && WWW.Pending == 0; }, 10f);
            Step(1f);
        }

        public static T Find<T>(string name) where T : Component
        {
            var c = UnityEngine.Object.FindObjectsOfType<T>().LastOrDefault(x => x.gameObject.name == name);
            if (c == null) throw new ArgumentException("no active " + typeof(T).Name + " named " + name);
            return c;
        }

        /// <summary>The active objects of the scene that hold a text or a control, indented under their parents.</summary>
        public static string Screen()
        {
            var sb = new System.Text.StringBuilder("== " + Host.ActiveScene + " ==\n");
            foreach (var root in UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null))
                Print(root, 0, sb);
            return sb.ToString();
        }

        static bool Print(Transform t, int depth, System.Text.StringBuilder sb)
        {
            var fade = t.GetComponent<CanvasGroup>();
            if (fade != null && fade.alpha == 0f) return false;
            var inner = new System.Text.StringBuilder();
            bool any = false;
            for (int i = 0; i < t.childCount; i++)
                if (t.GetChild(i).gameObject.activeSelf)
                    any |= Print(t.GetChild(i), depth + 1, inner);
            string info = Describe(t.gameObject);
            if (info == null && !any) return false;
            sb.Append(new string(' ', depth * 2)).Append(t.name);
            if (info != null) sb.Append(' ').Append(info);
            sb.Append('\n').Append(inner);
            return true;
        }

        static string Describe(GameObject g)
        {
            var input = g.GetComponent<InputField>();
            if (input != null) return "[input] \"" + input.text + "\"";
            var toggle = g.GetComponent<Toggle>();
            if (toggle != null) return "[toggle] " + (toggle.isOn ? "on" : "off");
            var drop = g.GetComponent<Dropdown>();
            if (drop != null) return "[list] " + (drop.value < drop.options.Count ? drop.options[drop.value].text : drop.value.ToString()) + (drop.interactable ? "" : " (locked)");
            var button = g.GetComponent<Button>();
            if (button != null) return "[button]" + (button.interactable ? "" : " (disabled)");
            var text = g.GetComponent<Text>();
            if (text != null && text.text.Length > 0 && g.transform.parent.GetComponent<Button>() == null) return "\"" + text.text + "\"";
            var image = g.GetComponent<Image>();
            if (image != null && image.fillAmount < 1f) return "[bar] " + Math.Round(image.fillAmount, 2);
            return null;
        }
    }
}
