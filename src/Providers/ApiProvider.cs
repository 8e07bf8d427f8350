/*
 * GetAsync and PostAsync each build a request and hand it to SendAsync. SendAsync adds the
 * headers, sends through the shared client and reads the whole body as a string. It then either
 * turns that JSON into T or throws with the server's message. The single HttpClient field is used
 * by every call.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace RallaTec.Providers
{
    /// <summary>
    /// Calls the web service over one HttpClient: bodies and answers are JSON, and a non-2xx answer
    /// throws an ApplicationException with the server's message.
    /// </summary>
    public class ApiProvider : IApiProvider
    {
        /// <summary>
        /// One client serves all calls, and its handler unpacks gzip and deflate bodies before they
        /// are read.
        /// </summary>
        readonly HttpClient _httpClient = new HttpClient(new HttpClientHandler
        {
            AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate
        });

        public Task<T> GetAsync<T>(string url, Dictionary<string, string> headers = null)
        {
            return SendAsync<T>(new HttpRequestMessage(HttpMethod.Get, url), headers);
        }

        public Task<T> PostAsync<T, TR>(string url, TR body, Dictionary<string, string> headers = null)
        {
            var request = new HttpRequestMessage(HttpMethod.Post, url);
            if (body != null)
            {
                // A null body sends the POST with no content at all.
                request.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
            }
            return SendAsync<T>(request, headers);
        }

        async Task<T> SendAsync<T>(HttpRequestMessage request, Dictionary<string, string> headers)
        {
            if (headers != null)
            {
                foreach (var header in headers)
                {
                    // The result is ignored, so a header that may not go on a request, such as
                    // Content-Type, is dropped silently.
                    request.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
            }
            using (var response = await _httpClient.SendAsync(request))
            {
                var content = await response.Content.ReadAsStringAsync();
                if (!response.IsSuccessStatusCode)
                {
                    string message = null;
                    try
                    {
                        // A body that is not a JSON object leaves message null; a missing
                        // "message" key gives null too. Either way the reason phrase is used
                        // below.
                        message = (string)JObject.Parse(content)["message"];
                    }
                    catch (JsonException)
                    {
                    }
                    throw new ApplicationException(message ?? response.ReasonPhrase);
                }
                return JsonConvert.DeserializeObject<T>(content);
            }
        }
    }
}
