using Newtonsoft.Json;

namespace Mellavio.Model
{
    /// <summary>
    /// Ship-to number with its address text, as chosen for a BOM release.
    /// </summary>
    public class ReleaseAddress
    {
        [JsonProperty("shipto")]
        public int ShipTo { get; set; }

        [JsonProperty("address")]
        public string Address { get; set; }
    }
}
