/*
 * Posts a string dictionary as a JSON body to a URL read from an Android string resource and
 * returns the response text. The constructor builds the client and serializes the body once, so
 * each JsonContent call sends that same content to the same address. Any exception, including one
 * for a non-success status, yields null instead of being thrown.
 */
using Android.Content;
using Android.Widget;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace com.jalletix.prog
{
    public class ConnectServer
    {
        private HttpClient Client { get; set; }
        private StringContent ContentJson { get; set; }

        public ConnectServer(Dictionary<string, string> bookInsert, Context context)
        {
            HttpClientHandler httpClientHandler = new HttpClientHandler();
            Client = new HttpClient(httpClientHandler)
            {
                BaseAddress = new Uri(context.GetString(Resource.String.UrlAddress))
            };
            // Create request body
            string json = JsonConvert.SerializeObject(bookInsert);
            // The dictionary becomes a string here, so changes made to bookInsert after
            // construction are not sent.
            ContentJson = new StringContent(json, Encoding.UTF8, "application/json");
        }
        public async Task<string> JsonContent()
        {
            try
            {
                // Posts to BaseAddress itself, so the resource string must hold the full endpoint
                // and not just a host.
                var response = await Client.PostAsync(Client.BaseAddress, ContentJson);

                // Check that response was successful or throw exception
                response.EnsureSuccessStatusCode();

                // Read response as a string.
                return await response.Content.ReadAsStringAsync();
            }
            catch (Exception e)
            {
                // Only an inner exception's message is logged; an exception with no inner one
                // returns null with nothing written.
                if (e.InnerException != null)
                {
                    Console.WriteLine(e.InnerException.Message);
                }
                return null;
            }
        }
    }
}
