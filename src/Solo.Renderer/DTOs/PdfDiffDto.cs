using System.ComponentModel.DataAnnotations;
using Microsoft.AspNetCore.Http;

namespace Solo.Renderer.DTOs
{
    /// <summary>
    /// Represents a DTO for comparing two PDF files and generating a difference report.
    /// </summary>
    public class PdfDiffDto
    {
        /// <summary>
        /// Gets or sets the original PDF file.
        /// </summary>
        [Required]
        public IFormFile OriginalFile { get; set; } = null!;

        /// <summary>
        /// Gets or sets the changed PDF file.
        /// </summary>
        [Required]
        public IFormFile ChangedFile { get; set; } = null!;

        /// <summary>
        /// Gets or sets the output PDF file name for the diff report.
        /// </summary>
        public string OutputPdfFileName { get; set; } = string.Empty;
    }
}
