/*
 * Job-management settings nested in the login response: the app name, the base URL and a
 * UserConfig of feature switches.
 */
using Newtonsoft.Json;
using Xamarin.Forms;

namespace Mellavio.Model
{
    public class JobManagement
    {
        [JsonProperty("app_name")]
        public string AppName { get; set; }

        [JsonProperty("base_url")]
        public string BaseUrl { get; set; }

        [JsonProperty("user_config")]
        public UserConfig UserConfig { get; set; }
    }

    /// <summary>
    /// Per-user switches for BOM and VAS access, their releases and the VAS cart. Each one is left
    /// false when its key is absent from the JSON.
    /// </summary>
    public class UserConfig
    {
        [JsonProperty("allow_BOM")]
        public bool AllowBom { get; set; }

        [JsonProperty("allow_VAS")]
        public bool AllowVas { get; set; }

        [JsonProperty("allow_BOM_release")]
        public bool AllowBomRelease { get; set; }

        [JsonProperty("allow_VAS_release")]
        public bool AllowVasRelease { get; set; }

        [JsonProperty("allow_VAS_cart")]
        public bool AllowVasCart { get; set; }
    }
}
