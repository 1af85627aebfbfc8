// Stand-in for Xamarin.Essentials.Browser and Launcher: the served package's netstandard build throws
// for them. Both hand the link to Xamarin.Forms' Device.OpenUri, which the platform shows.
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Xamarin.Essentials
{
    public enum BrowserLaunchMode
    {
        SystemPreferred,
        External
    }

    public static class Browser
    {
        public static Task OpenAsync(string uri) => OpenAsync(uri, BrowserLaunchMode.SystemPreferred);

        public static Task OpenAsync(string uri, BrowserLaunchMode launchMode)
        {
            Device.OpenUri(new Uri(uri));
            return Task.CompletedTask;
        }
    }

    public static class Launcher
    {
        public static Task<bool> TryOpenAsync(Uri uri)
        {
            Device.OpenUri(uri);
            return Task.FromResult(true);
        }
    }
}
