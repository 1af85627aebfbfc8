/*
 * Login response read from snake_case JSON. It holds the session token, the customer's id and
 * name, the signed-in user's contact details and security level, and nested JobManagement settings
 * that carry the feature flags.
 */
using Newtonsoft.Json;

namespace Mellavio.Model
{
    public class AuthenticationAccount
    {
        [JsonProperty("token")]
        public string Token { get; set; }

        [JsonProperty("customer_internal_id")]
        public long CustomerInternalId { get; set; }

        [JsonProperty("customer_name")]
        public string CustomerName { get; set; }

        [JsonProperty("user_full_name")]
        public string UserFullName { get; set; }

        [JsonProperty("user_email")]
        public string UserEmail { get; set; }

        [JsonProperty("user_phone")]
        public string UserPhone { get; set; }

        [JsonProperty("user_security_level")]
        public long UserSecurityLevel { get; set; }

        [JsonProperty("job_management")]
        public JobManagement JobManagement { get; set; }
    }
}
