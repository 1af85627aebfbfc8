/*
 * Login request body; JsonProperty maps each property to the snake_case name used in the
 * serialized JSON.
 */
using Newtonsoft.Json;

namespace Mellavio
{
    public class AuthRequest
    {
        [JsonProperty("app_name")]
        public string AppName { get; set; }

        [JsonProperty("user_name")]
        public string Username { get; set; }

        [JsonProperty("password")]
        public string Password { get; set; }
    }
}
