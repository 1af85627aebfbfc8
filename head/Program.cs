// The head: starts the app on the stand-in platform of stubs/Platform, as a phone's platform project
// starts it on Android or iOS.
using System;
using Mellavio.Utility;
using Stubs.Platform;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Mellavio.Head
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var screen = Setup(args.Length > 0 ? args[0] : null);
            screen.Run(Console.In, Console.Out);
        }

        /// <summary>
        /// Initialises the platform, registers the services the app asks DependencyService for,
        /// points the app at the server when an address is given, and loads the app.
        /// </summary>
        public static Screen Setup(string serverAddress)
        {
            Forms.Init(typeof(Program).Assembly);
            DependencyService.RegisterSingleton<IHud>(new ScreenHud());
            DependencyService.RegisterSingleton<IFileHelper>(new LocalFileHelper());
            if (!string.IsNullOrEmpty(serverAddress))
                Preferences.Set("ServerAddress", serverAddress);

            var screen = new Screen();
            screen.LoadApplication(new App());
            return screen;
        }
    }
}
