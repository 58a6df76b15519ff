/*
 * Implements the render service client over HTTP. Each call takes a named HttpClient from the
 * factory and posts to a path relative to it: RunPipeline sends JSON, and the two PDF calls send
 * multipart forms. Only RunPipeline turns a client timeout or an HttpRequestException into
 * FileConversionException; the other two methods pass exceptions on as they are.
 */
using Solo.Renderer.Abstractions;
using Solo.Renderer.Configuration;
using Solo.Renderer.DTOs;
using Solo.Renderer.Exceptions;
using Solo.Renderer.Extensions;
using Solo.Renderer.Models;
using Solo.Renderer.Pipelines;

namespace Solo.Renderer.Client
{
    internal sealed class PrintingClientService : IPrintingClientService
    {
        private readonly IHttpClientFactory _httpClientFactory;
        private readonly PrintingClientOptions _options;

        public PrintingClientService(IHttpClientFactory httpClientFactory, PrintingClientOptions options)
        {
            _httpClientFactory = httpClientFactory;
            _options = options;
        }

        public async Task<byte[]> RunPipeline(PipeDTO pipeline, CancellationToken ct = default)
        {
            var client = CreateClient();
            try
            {
                // A TaskCanceledException while the caller's token is not cancelled means
                // HttpClient.Timeout ran out, and it is reported in ms (2 s gives 2000). A
                // cancelled caller token fails the filter, so that cancellation passes on
                // unchanged.
                return await client.SafePostJsonForBytesAsync("pipeline", pipeline, _options, ct);
            }
            catch (TaskCanceledException) when (!ct.IsCancellationRequested)
            {
                // The client's own timeout, not the caller's cancellation.
                throw new FileConversionException((int)client.Timeout.TotalMilliseconds);
            }
            catch (HttpRequestException ex)
            {
                throw new FileConversionException(ex.Message, ex);
            }
        }

        public async Task<byte[]> GetPdfDiff(PdfDiffDto dto, CancellationToken ct = default)
        {
            using var content = new MultipartFormDataContent
            {
                { new StreamContent(dto.OriginalFile.OpenReadStream()), nameof(dto.OriginalFile), dto.OriginalFile.FileName },
                { new StreamContent(dto.ChangedFile.OpenReadStream()), nameof(dto.ChangedFile), dto.ChangedFile.FileName },
                { new StringContent(dto.OutputPdfFileName), nameof(dto.OutputPdfFileName) }
            };

            return await CreateClient().SafePostMultipartForBytesAsync("pdf/diff", content, _options, ct);
        }

        public async Task<List<SignatureRegion>> GetSignatureRegions(Stream file, CancellationToken ct = default)
        {
            // Disposing this content at the end also disposes the caller's stream held by the
            // StreamContent. The part name File is the name the service reads the file under.
            using var content = new MultipartFormDataContent
            {
                { new StreamContent(file), "File", "File" }
            };

            return await CreateClient().SafePostMultipartAsync<List<SignatureRegion>>(
                "pdf/signature-regions", content, _options, ct);
        }

        /// <summary>
        /// The client is created under the name PrintingClientService, so anything configured for
        /// that name, such as a timeout, applies to it.
        /// </summary>
        private HttpClient CreateClient() => _httpClientFactory.CreateClient(nameof(PrintingClientService));
    }
}
