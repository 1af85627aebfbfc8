using System;
using System.IO;
using System.Linq;
using Mellavio.Head;
using Mellavio.Server;
using Microsoft.AspNetCore.Builder;
using Stubs.Platform;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Mellavio.Tests
{
    /// <summary>
    /// Each test gets a fresh data folder, its own stand-in server on a free loopback port, and a
    /// fresh app session started through the head's own setup.
    /// </summary>
    public abstract class AppSession : IDisposable
    {
        readonly string dataFolder = Path.Combine(Path.GetTempPath(), "mellavio-tests", Guid.NewGuid().ToString("N"));
        protected readonly WebApplication Server;
        protected readonly Store Store;
        protected Screen Screen { get; private set; }

        protected AppSession()
        {
            Directory.CreateDirectory(dataFolder);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", dataFolder);
            Server = ServerApp.Build(null, "http://127.0.0.1:0");
            Server.StartAsync().GetAwaiter().GetResult();
            Store = ServerApp.StoreOf(Server);
            AppContext.Reset();
            Controllers.Cache.ClearCache();
        }

        /// <summary>
        /// Starts the app against this test's server and returns the first screen.
        /// </summary>
        protected string Start()
        {
            Screen = Head.Program.Setup(Server.Urls.First());
            return Screen.Render();
        }

        /// <summary>
        /// Runs the commands in order and returns the screen after the last one.
        /// </summary>
        protected string Do(params string[] commands)
        {
            var text = "";
            foreach (var command in commands)
                text = Screen.Execute(command);
            return text;
        }

        /// <summary>
        /// Starts the app and signs in from the login page.
        /// </summary>
        protected string LogIn(string user, string password)
        {
            Start();
            return Do("type 1 " + user, "type 2 " + password, "tap 3");
        }

        /// <summary>
        /// The number the screen gives the first line holding the text.
        /// </summary>
        protected static string Number(string screen, string text)
        {
            var line = screen.Split('\n').First(l => l.Contains(text) && l.TrimStart().StartsWith("["));
            line = line.TrimStart();
            return line.Substring(1, line.IndexOf(']') - 1);
        }

        protected string Tap(string text) => Do("tap " + Number(Screen.Render(), text));

        public void Dispose()
        {
            Server.StopAsync().GetAwaiter().GetResult();
            Server.DisposeAsync().AsTask().GetAwaiter().GetResult();
            try { Directory.Delete(dataFolder, true); } catch (IOException) { }
        }
    }
}
