// Starts the program as the example does, once per test: servers shared by all tests, a fresh
// scene and fresh PlayerPrefs each time, and the example's commands to press and type.
using System.Linq;
using Example;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public static class Play
    {
        static bool s_started;

        public static void Start(string scene = "Start", bool clearPrefs = true)
        {
            Servers();
            Host.Reset();
            if (clearPrefs)
                PlayerPrefs.DeleteAll();
            lock (Debug.Lines) Debug.Lines.Clear();
            Host.LoadSceneNow(scene);
            Program.Settle();
        }

        public static void Servers()
        {
            if (!s_started)
            {
                Program.StartServers();
                Scenes.Register();
                s_started = true;
            }
        }

        public static void Do(params string[] commands)
        {
            foreach (var c in commands)
                Program.Run(c);
        }

        /// <summary>Runs frames, with real time for the servers, until the condition holds (at most ten seconds of game time).</summary>
        public static bool Until(System.Func<bool> done) =>
            Host.RunUntil(() => { System.Threading.Thread.Sleep(2); return done(); }, 10f);

        public static bool Shows(string name) =>
            Object.FindObjectsOfType<Transform>().Any(t => t.name == name);

        public static string Screen() => Program.Screen();
    }
}
