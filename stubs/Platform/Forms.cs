// Stand-in for a phone's Xamarin.Forms platform (renderer and touch screen): Init wires Xamarin.Forms
// to this machine as a phone's Forms.Init does, with Android as the runtime platform, a main thread
// that is the MainLoop, a fixed screen size and animations that jump to their end.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Stubs.Platform
{
    public static class Forms
    {
        internal static MainLoop Loop { get; private set; }

        /// <summary>
        /// Sets Xamarin.Forms up for the stand-in phone. Calling it again drops the previous screen,
        /// application, popups, timers and queued work.
        /// </summary>
        public static void Init(Assembly program)
        {
            Screen.Current?.Detach();
            Loop?.Stop();
            Loop = new MainLoop();
            Device.PlatformServices = new PlatformServices(Loop);
            Device.Info = new PhoneInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            Ticker.SetDefault(new PhoneTicker());
            DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
            PopupNavigation.Instance.Clear();
            Application.Current = null;
            VersionTracking.Program = program;
            Load(typeof(Xamarin.Forms.Xaml.Extensions).Assembly, new HashSet<string>());
            if (program != null)
                Load(program, new HashSet<string>());
        }

        // A phone has every assembly of the app loaded from the start, so DependencyService finds
        // their [Dependency] types (Xamarin.Forms.Xaml's resource loader among them) on first use.
        static void Load(Assembly assembly, HashSet<string> seen)
        {
            foreach (var name in assembly.GetReferencedAssemblies())
                if (seen.Add(name.Name) && !name.Name.StartsWith("System") && !name.Name.StartsWith("Microsoft.") && name.Name != "netstandard" && name.Name != "mscorlib")
                {
                    try
                    {
                        Load(Assembly.Load(name), seen);
                    }
                    catch (Exception e) when (e is FileNotFoundException || e is FileLoadException || e is BadImageFormatException)
                    {
                    }
                }
        }
    }

    sealed class PlatformServices : IPlatformServices
    {
        readonly MainLoop _loop;

        public PlatformServices(MainLoop loop) => _loop = loop;

        public bool IsInvokeRequired => SynchronizationContext.Current != _loop;
        public OSAppTheme RequestedTheme => OSAppTheme.Light;
        public string RuntimePlatform => Device.Android;
        public void BeginInvokeOnMainThread(Action action) => _loop.Post(_ => action(), null);
        public Ticker CreateTicker() => new PhoneTicker();
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
        {
            using (var md5 = MD5.Create())
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
        }

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: case NamedSize.Caption: return 12;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Header: return 19;
                case NamedSize.Title: return 24;
                case NamedSize.Subtitle: return 16;
                default: return 14;
            }
        }

        public Color GetNamedColor(string name) => Color.Default;
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => new HttpClient().GetStreamAsync(uri);
        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException("The stand-in phone has no isolated storage.");
        public void OpenUriAction(Uri uri) => Screen.Current?.Notice("opened " + uri.OriginalString);
        public void StartTimer(TimeSpan interval, Func<bool> callback) => _loop.StartTimer(interval, callback);
        public void QuitApplication() => Screen.Current?.Notice("the app closed");
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(100, 40));
    }

    sealed class PhoneInfo : DeviceInfo
    {
        public override Size PixelScreenSize => new Size(1080, 1920);
        public override Size ScaledScreenSize => new Size(360, 640);
        public override double ScalingFactor => 3;
    }

    /// <summary>
    /// Animations are off, as on a phone with animations disabled: each one jumps to its end at once.
    /// </summary>
    sealed class PhoneTicker : Ticker
    {
        public override bool SystemEnabled => false;
        protected override void EnableTimer() { }
        protected override void DisableTimer() { }
    }

    sealed class SystemResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }
}
