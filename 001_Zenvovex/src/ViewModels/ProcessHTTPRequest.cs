/*
 * Sends a JSON string by POST to a URL and returns the response body parsed as a JObject. The call
 * blocks until the response arrives. A failed status or any exception shows a message box, and the
 * caller gets back an empty JObject instead of null.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Windows;
using Zenvovex.Common;

namespace Zenvovex.ViewModels
{
    class ProcessHTTPRequest
    {
        public static readonly HttpClient client = new HttpClient();
        public String json { get; set; }
        public String url { get; set; }

        public JObject HttpRequestMessage(String url, String json)
        {
            return PostDataAsync(url, json);
        }
    
        public JObject PostDataAsync(string url, string data)
        {
            // Starts empty so both failure paths still return an object with no properties.
            JObject parsedJson = new JObject();
            var content = new ByteArrayContent(Encoding.UTF8.GetBytes(data));
            content.Headers.ContentType = new MediaTypeHeaderValue("application/json");

            // A new client is created and disposed on each call; this local hides the static
            // client field.
            using (var client = new HttpClient())
            {
                try
                {
                    // .Result blocks the calling thread until the reply is read; a failure
                    // surfaces wrapped in an AggregateException.
                    HttpResponseMessage response = client.PostAsync(url, content).Result;
                    var responseContent = response.Content.ReadAsStringAsync().Result;

                    if (!response.IsSuccessStatusCode)
                    {
                        Helper.ShowMessageBox("Error processing HTTP request");
                    }
                    else
                    {
                        // A body that is not a JSON object throws here, goes to the catch and
                        // leaves the result empty.
                        parsedJson = JObject.Parse(responseContent.ToString());
                    }
                }
                catch (Exception err)
                {
                    Helper.ShowMessageBox(err.Message);
                }
                finally
                {
                    client.CancelPendingRequests();
                }
            }

            return parsedJson;
        }
    }
}
