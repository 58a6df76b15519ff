/*
 * Pipeline step carrying HTML for an extra page with optional render options. Options stays null
 * unless the two-argument constructor gets them, and Html defaults to empty.
 */
using Solo.Renderer.Models;

namespace Solo.Renderer.PipeStepDTOs
{
    public class AddPdfPagePipeStepDTO : IPipeStepDTO
    {
        public string Html { get; set; } = string.Empty;
        public PdfRenderOptions Options { get; set; }

        public AddPdfPagePipeStepDTO()
        {
            // used to deserialize 
        }
        
        public AddPdfPagePipeStepDTO(string html)
        {
            Html = html;
        }

        public AddPdfPagePipeStepDTO(string html, PdfRenderOptions options)
        {
            Html = html;
            Options = options;
        }
    }
}
