/*
 * Ship-to choice from the server with its number, address and error message, plus a UI background
 * color that defaults to transparent.
 */
using Newtonsoft.Json;
using Xamarin.Forms;

namespace Mellavio.Model
{
    public class DeliverOption
    {
        [JsonProperty("shipto")]
        public int Shipto { get; set; }

        [JsonProperty("address")]
        public string Address { get; set; }

        [JsonProperty("error_message")]
        public string ErrorMessage { get; set; }

        public Color BackgroundColor { get; set; } = Color.Transparent;
    }
}
