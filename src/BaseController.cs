/*
 * Wraps JSON calls over HTTP for the app's controllers. BASE_URL picks the server from AppContext,
 * and each Get or Post builds a fresh HttpClient carrying the session token. ValidateResponse then
 * turns the reply into T. A 401 reply sends the app back to its root page before the error is
 * raised.
 */
using Newtonsoft.Json;
using System;
using Xamarin.Essentials;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace Mellavio
{
    public class BaseController
    {
        protected static string BASE_URL
        {
            get
            {
                // Any TargetServer value outside the three listed throws
                // InvalidOperationException.
                var url = AppContext.Current.TargetServer switch
                {
                    TargetServer.Production => "https://mobile.vendor.example/MagicXPI/MgWebRequester.dll?",
                    TargetServer.Development => "https://devmobile.vendor.example/MagicXPI/MgWebRequester.dll?",
                    TargetServer.ProductionV2 => "https://mobile92.vendor.example//MagicXPI/MgWebRequester.dll?",
                    _ => throw new InvalidOperationException(),
                };
                // The "ServerAddress" setting, when set, replaces the scheme, host and port; the
                // rest of the URL stays, so each target keeps its own path.
                var address = Preferences.Get("ServerAddress", null);
                return string.IsNullOrEmpty(address) ? url : address.TrimEnd('/') + url.Substring(url.IndexOf('/', "https://".Length));
            }
        }

        public static async Task<T> Post<T>(string url, object data)
        {
            // Each call creates and disposes its own client, so header changes, such as a new
            // token, take effect on the next request.
            using var httpClient = NewHttpClient();
            var body = new StringContent(JsonConvert.SerializeObject(data), Encoding.UTF8, "application/json");
            var response = await httpClient.PostAsync(url, body);
            return await ValidateResponse<T>(response);
        }

        public static async Task<T> Get<T>(string url)
        {
            using var httpClient = NewHttpClient();
            var response = await httpClient.GetAsync(url);
            return await ValidateResponse<T>(response);
        }

        private static HttpClient NewHttpClient()
        {
            var httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

            var token = AppContext.Current.Authentication?.Token;

            if (!string.IsNullOrWhiteSpace(token))
            {
                // Sent as a custom Token header, and only when the session has a non-blank token;
                // before login, requests go out without it.
                httpClient.DefaultRequestHeaders.Add("Token", token);
            }

            return httpClient;
        }

        private static async Task<T> ValidateResponse<T>(HttpResponseMessage response)
        {
            if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
            {
                // Switching to the root page does not stop the method: EnsureSuccessStatusCode
                // still throws for the 401.
                App.Instance.ShowRootPage();
            }

            response.EnsureSuccessStatusCode();

            var content = await response.Content.ReadAsStringAsync();
            return JsonConvert.DeserializeObject<T>(content);
        }
    }
}
