using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.Loader;
using Example;
using UnityEngine.StandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>
    /// Runs a test body as a new player process would: the game, the stand-ins and the example are
    /// loaded afresh (their static state new), over a new persistent folder and server stand-in.
    /// </summary>
    public static class NewPlayer
    {
        static readonly string[] Own = { "Game", "Stubs", "Example", "Game.Tests" };

        sealed class Context : AssemblyLoadContext
        {
            public Context() : base(isCollectible: true) { }
            protected override Assembly Load(AssemblyName name)
            {
                return Own.Contains(name.Name) ? LoadFromAssemblyPath(Path.Combine(AppContext.BaseDirectory, name.Name + ".dll")) : null;
            }
        }

        public static string NewDataDir() { return Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N")); }

        /// <summary>
        /// Runs the body in a new player on the given persistent folder (a new one by default),
        /// talking to the given server (by default one the body starts).
        /// </summary>
        public static void Run(Type test, string body, string dataDir = null, string serverUrl = null)
        {
            Environment.SetEnvironmentVariable("GAME_DATA_DIR", dataDir ?? NewDataDir());
            Environment.SetEnvironmentVariable("GAME_SERVER_URL", serverUrl);
            Context context = new Context();
            try
            {
                // The player's loop runs on a thread of its own, as a player's main thread.
                Exception failure = null;
                System.Threading.Thread main = new System.Threading.Thread(() =>
                {
                    try
                    {
                        Type inside = context.LoadFromAssemblyPath(test.Assembly.Location).GetType(test.FullName);
                        inside.GetMethod(body, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Invoke(null, null);
                    }
                    catch (TargetInvocationException e) { failure = e.InnerException; }
                });
                main.Start();
                main.Join();
                if (failure != null) ExceptionDispatchInfo.Capture(failure).Throw();
            }
            finally
            {
                context.Unload();
                Environment.SetEnvironmentVariable("GAME_SERVER_URL", null);
            }
        }

        /// <summary>Starts the server stand-in and boots the game through the example's scenes.</summary>
        public static GameServer.Server Boot()
        {
            GameServer.Server server = Host.StartServer();
            Host.Boot();
            return server;
        }

        /// <summary>Boots and runs until the lobby is on screen.</summary>
        public static GameServer.Server BootToLobby()
        {
            GameServer.Server server = Boot();
            Assert.True(RunUntil(() => GameLoadingManager._allLoadingDone, 30f));
            return server;
        }

        /// <summary>
        /// Swipes the lobby's strip of tiles to its far end and lets it stop: every tile has passed the loading
        /// area and has its art (a tile off screen has none and takes no tap).
        /// </summary>
        public static void ScrollLobbyToEnd()
        {
            Assert.True(Host.Fling("Canvas/tiled-lobby(Clone)/Scroll", new UnityEngine.Vector2(-3000f, 0f)));
            Player.Run(3f);
        }

        /// <summary>Runs frames until the condition holds, at most the given game seconds.</summary>
        public static bool RunUntil(Func<bool> condition, float seconds)
        {
            for (float t = 0f; t < seconds && !condition(); t += Player.FrameTime) Player.Step();
            return condition();
        }
    }
}
