/*
 * Sends JSON to a URL with a synchronous POST and returns the response body parsed as a JObject.
 * On a non-success status or any exception, it shows a popup and returns an empty JObject, so
 * callers get a non-null result either way.
 */
using System;
using Newtonsoft.Json.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;

namespace Zenvovex.Common
{
    internal class ProcessHTTPRequest
    {
        public static readonly HttpClient Client = new HttpClient();

        public JObject HttpRequestMessage(string url, string json)
        {
            // Only delegates to PostDataAsync. Despite that name, the call blocks until it
            // finishes.
            return PostDataAsync(url, json);
        }

        /// <summary>
        ///     Create a HTTP connection, POST the data and wait for the JSON response
        /// </summary>
        /// <param name="url">The API endpoint</param>
        /// <param name="data">The data for the request</param>
        public JObject PostDataAsync(string url, string data)
        {
            var result = new JObject();
            // The body is sent as UTF-8 bytes with an application/json content type.
            var httpRequestData = new ByteArrayContent(Encoding.UTF8.GetBytes(data));
            httpRequestData.Headers.ContentType = new MediaTypeHeaderValue("application/json");

            using (var client = new HttpClient())
            {
                try
                {
                    // Reading Result blocks the calling thread until both the response and its
                    // body have arrived. Failures surface as exceptions caught below.
                    var senOutWebReq = client.PostAsync(url, httpRequestData);
                    var content = senOutWebReq.Result.Content.ReadAsStringAsync().Result;

                    if (senOutWebReq.Result.IsSuccessStatusCode == false)
                    {
                        Helper.DispShowPopup("Error processing HTTP request", 10);
                    }
                    else
                    {
                        // JObject.Parse throws if the body is not a JSON object, for example a
                        // JSON array. The catch below turns that into a popup and the empty
                        // result.
                        result = JObject.Parse(content.ToString());
                    }
                }
                catch (Exception exception)
                {
                    Helper.DispShowPopup(exception.Message);
                }
                finally
                {
                    client.CancelPendingRequests();
                }
            }

            return result;
        }
    }

}
