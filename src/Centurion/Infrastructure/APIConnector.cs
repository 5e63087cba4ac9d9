using Newtonsoft.Json.Linq;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace Centurion_v1._0.Centurion.Infrastructure
{
    public class APIConnector
    {
        /// <summary>
        /// The NAS answers on its own self-signed certificate, so the certificate is not checked;
        /// nothing but the "success" flag is read from the answer.
        /// </summary>
        private static readonly HttpClient client = new HttpClient(new HttpClientHandler { ServerCertificateCustomValidationCallback = HttpClientHandler.DangerousAcceptAnyServerCertificateValidator });

        /// <summary>
        /// True when the NAS answers the API query with "success": true; false when nothing answers
        /// or the answer is an error.
        /// </summary>
        public static async Task<bool> WakeUpCall(string url)
        {
            try
            {
                HttpResponseMessage response = await client.GetAsync(url);
                return response.IsSuccessStatusCode && (bool)JObject.Parse(await response.Content.ReadAsStringAsync())["success"];
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Exception: {ex.Message}");
                return false;
            }
        }
    }
}
