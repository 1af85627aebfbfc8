/*
 * Account the user can act under, read from JSON. It holds the number, name, type code, and BOM
 * and VAS permission flags.
 */
using Newtonsoft.Json;

namespace Mellavio.Model
{
    public class UserAccount
    {
        /// <summary>
        /// Type codes compared with AccountType. Sequence uses these constants, while the counters
        /// in JobAccountExtensions repeat the same literals.
        /// </summary>
        public const string EMPLOYEE = "E";
        public const string PARENT_ACCOUNT = "C";
        public const string JOB_ACCOUNT = "CJ";

        [JsonProperty("account_number")]
        public int AccountNumber { get; set; }

        [JsonProperty("account_name")]
        public string AccountName { get; set; }

        [JsonProperty("account_type")]
        public string AccountType { get; set; }

        [JsonProperty("allow_BOM")]
        public bool AllowBom { get; set; }

        [JsonProperty("allow_BOM_release")]
        public bool AllowBomRelease { get; set; }

        [JsonProperty("allow_VAS")]
        public bool AllowVas { get; set; }

        [JsonProperty("allow_VAS_release")]
        public bool AllowVasRelease { get; set; }
    }
}
