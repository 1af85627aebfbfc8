// Stand-in for Xamarin.Essentials.VersionTracking: the served package's netstandard build throws for it.
// A phone reads the installed package's version; here it is the version of the program that started
// the app (the one the stand-in platform was initialised with, else the entry assembly).
using System.Reflection;

namespace Xamarin.Essentials
{
    public static class VersionTracking
    {
        internal static Assembly Program { get; set; }

        static System.Version Version => (Program ?? Assembly.GetEntryAssembly()).GetName().Version;

        public static string CurrentVersion => Version.ToString(3);

        public static string CurrentBuild => Version.Revision.ToString();
    }
}
