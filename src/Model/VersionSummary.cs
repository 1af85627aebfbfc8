/*
 * Build-version summary from the server, with checks of the running build against it. IsAppUsable
 * compares the current build number with the platform's cutoff, and IsNewestVersion compares it
 * with the platform's latest build. Both use the iOS values on iOS and the Android values on every
 * other platform.
 */
using Newtonsoft.Json;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Mellavio.Model
{
    public class VersionSummary
    {
        [JsonProperty("application")]
        public string Application { get; set; }

        [JsonProperty("ios_latest_build")]
        public int IosLatestBuild { get; set; }

        [JsonProperty("ios_build_cutoff")]
        public int IosBuildCutoff { get; set; }

        [JsonProperty("ios_store_url")]
        public string IosStoreUrl { get; set; }

        [JsonProperty("android_latest_build")]
        public int AndroidLatestBuild { get; set; }

        [JsonProperty("android_build_cutoff")]
        public int AndroidBuildCutoff { get; set; }

        [JsonProperty("android_store_url")]
        public string AndroidStoreUrl { get; set; }

        [JsonProperty("notes")]
        public string Notes { get; set; }
    }

    public static class VersionSummaryExtensions
    {
        public static bool IsAppUsable(this VersionSummary vs)
        {
            // With no summary the app counts as usable. IsNewestVersion has no such guard and
            // needs a non-null summary.
            if (vs == null)
                return true;

            // CurrentBuild must be an integer string, or int.Parse throws. Build 42 with a cutoff
            // of 40 is usable; with a cutoff of 43 it is not.
            int current = int.Parse(VersionTracking.CurrentBuild);
            int cutoff = Device.RuntimePlatform == Device.iOS ? vs.IosBuildCutoff : vs.AndroidBuildCutoff;
            return current >= cutoff;
        }

        public static bool IsNewestVersion(this VersionSummary vs)
        {
            int current = int.Parse(VersionTracking.CurrentBuild);
            int newest = Device.RuntimePlatform == Device.iOS ? vs.IosLatestBuild : vs.AndroidLatestBuild;
            // Equal builds count as newest, so build 42 against a latest build of 42 returns true.
            return current >= newest;
        }
    }
}
