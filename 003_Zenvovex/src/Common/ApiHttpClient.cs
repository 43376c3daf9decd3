using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Zenvovex.Common
{
    /// <summary>
    /// Synchronous JSON client for the Lorrefen Agency API. Every call returns the response's JSON
    /// body on success; on an HTTP error the error body with "status" set to the HTTP status code
    /// (and "error" set to the reason phrase when the body is not JSON); null when no response came.
    /// </summary>
    internal class ApiHttpClient
    {
        private const string ApiKeyHeader = "X-API-Key";
        private readonly HttpClient client = new HttpClient();
        private readonly string baseUrl;

        public ApiHttpClient(string baseUrl)
        {
            this.baseUrl = baseUrl;
        }

        /// <summary>Sends the key as a request header on every later call.</summary>
        public void SetApiKey(string key)
        {
            client.DefaultRequestHeaders.Remove(ApiKeyHeader);
            client.DefaultRequestHeaders.Add(ApiKeyHeader, key);
        }

        public void SetBearerToken(string token)
        {
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
        }

        public JObject Get(string path)
        {
            return Send(new HttpRequestMessage(HttpMethod.Get, BuildUrl(path)));
        }

        public JObject Post(string path, JObject body)
        {
            var request = new HttpRequestMessage(HttpMethod.Post, BuildUrl(path));
            request.Content = new StringContent(body.ToString(Formatting.None), Encoding.UTF8, "application/json");
            return Send(request);
        }

        public JObject PostMultipart(string path, byte[] file, string fileName, JObject metadata)
        {
            var content = new MultipartFormDataContent();
            var fileContent = new ByteArrayContent(file);
            fileContent.Headers.ContentType = new MediaTypeHeaderValue("application/zip");
            content.Add(fileContent, "file", fileName);
            content.Add(new StringContent(metadata.ToString(Formatting.None), Encoding.UTF8, "application/json"), "metadata");

            var request = new HttpRequestMessage(HttpMethod.Post, BuildUrl(path));
            request.Content = content;
            return Send(request);
        }

        private string BuildUrl(string path)
        {
            return (baseUrl ?? string.Empty).TrimEnd('/') + path;
        }

        private JObject Send(HttpRequestMessage request)
        {
            HttpResponseMessage response;
            try
            {
                response = client.SendAsync(request).Result;
            }
            catch (Exception)
            {
                // No response at all: bad address, refused connection, timeout.
                return null;
            }

            string content = response.Content.ReadAsStringAsync().Result;
            JObject body = null;
            try
            {
                body = JObject.Parse(content);
            }
            catch (JsonException)
            {
            }

            if (response.IsSuccessStatusCode)
            {
                return body ?? new JObject();
            }

            var error = body ?? new JObject { ["error"] = response.ReasonPhrase };
            error["status"] = (int)response.StatusCode;
            return error;
        }
    }
}
