/*
 * Sends requests to the printing API and reads the replies. Each helper builds its request with
 * GetRequestMessage, which resolves the URL against the configured host and the fixed API path and
 * adds the application name and Accept headers. It then sends the request, throws on a non-success
 * status, and reads the body either as JSON into T or as raw bytes. The multipart and JSON-body
 * variants only wrap or forward to the two core posting methods.
 */
using System.Net.Http.Headers;
using Newtonsoft.Json;
using Solo.Renderer.Configuration;

namespace Solo.Renderer.Extensions
{
    internal static class HttpExtensions
    {
        internal static async Task<T> ReadJsonAs<T>(
            this HttpContent self)
        {
            // The whole body is buffered as a string and parsed with Json.NET defaults, not with
            // the type-name settings used when sending.
            var stringifiedResponse = await self.ReadAsStringAsync();

            return JsonConvert.DeserializeObject<T>(stringifiedResponse);
        }

        internal static async Task<T> SafePostAsync<T>(
            this HttpClient self, 
            string requestUri,
            HttpContent content, 
            PrintingClientOptions options, 
            CancellationToken ct = default)
        {
            var request = GetRequestMessage(requestUri, HttpMethod.Post, options, content);
            
            // ResponseHeadersRead returns once the headers arrive; the body is read afterwards,
            // before the using disposes the response.
            using var response = await self.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, ct);
            
            // On a non-2xx status this throws HttpRequestException and the body is never read.
            response.EnsureSuccessStatusCode();
            
            return await response.Content.ReadJsonAs<T>();
        }

        internal static async Task<byte[]> SafePostForBytesAsync(
            this HttpClient self, 
            string requestUri,
            HttpContent content, 
            PrintingClientOptions options, 
            CancellationToken ct = default,
            string acceptMediaType = "*/*")
        {
            var request = GetRequestMessage(requestUri, HttpMethod.Post, options, content, acceptMediaType);
            
            using var response = await self.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, ct);
            
            response.EnsureSuccessStatusCode();
            
            // Cancellation is checked once more before the body read, since that read is not given
            // the token.
            ct.ThrowIfCancellationRequested();
            
            return await response.Content.ReadAsByteArrayAsync();
        }

        internal static Task<byte[]> SafePostJsonForBytesAsync(
            this HttpClient self,
            string requestUri,
            object content,
            PrintingClientOptions options,
            CancellationToken ct = default)
            => SafePostForBytesAsync(self, requestUri, new JsonContent(content), options, ct, "*/*");

        internal static Task<T> SafePostMultipartAsync<T>(
            this HttpClient self,
            string requestUri,
            MultipartFormDataContent content,
            PrintingClientOptions options,
            CancellationToken ct = default)
            => SafePostAsync<T>(self, requestUri, content, options, ct);

        internal static Task<byte[]> SafePostMultipartForBytesAsync(
            this HttpClient self,
            string requestUri,
            MultipartFormDataContent content,
            PrintingClientOptions options,
            CancellationToken ct = default)
            => SafePostForBytesAsync(self, requestUri, content, options, ct, acceptMediaType: "*/*");

        internal static async Task<T> SafeGetAsync<T>(
            this HttpClient self, 
            string requestUri, 
            PrintingClientOptions options,
            CancellationToken ct = default)
        {
            var request = GetRequestMessage(requestUri, HttpMethod.Get, options);

            using var response = await self.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, ct);

            response.EnsureSuccessStatusCode();

            return await response.Content.ReadJsonAs<T>();
        }

        private static HttpRequestMessage GetRequestMessage(
            string requestUri,
            HttpMethod httpMethod,
            PrintingClientOptions options,
            HttpContent content = null,
            string acceptMediaType = "application/json")
        {
            var baseUri = new Uri(new Uri(options.Url), options.ApiPath);

            var request = new HttpRequestMessage(httpMethod, new Uri(baseUri, requestUri));

            request.Headers.Add("ApplicationName", options.ApplicationName);

            if (!string.IsNullOrWhiteSpace(acceptMediaType))
            {
                request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue(acceptMediaType));
            }

            if (content is not null)
            {
                request.Content = content;
            }

            return request;
        }
    }
}
