using Solo.Renderer.DTOs;
using Solo.Renderer.Models;
using Solo.Renderer.Pipelines;

namespace Solo.Renderer.Abstractions
{
    /// <summary>
    /// Client of the render service, registered by AddRenderService.
    /// </summary>
    public interface IPrintingClientService
    {
        /// <summary>
        /// Runs the pipeline's steps on its document and returns the result. Throws
        /// FileConversionException on a client timeout, with Timeout in ms, or on a failure status.
        /// </summary>
        Task<byte[]> RunPipeline(PipeDTO pipeline, CancellationToken ct = default);

        /// <summary>
        /// Returns the report of the differences between the two files.
        /// </summary>
        Task<byte[]> GetPdfDiff(PdfDiffDto dto, CancellationToken ct = default);

        Task<List<SignatureRegion>> GetSignatureRegions(Stream file, CancellationToken ct = default);
    }
}
