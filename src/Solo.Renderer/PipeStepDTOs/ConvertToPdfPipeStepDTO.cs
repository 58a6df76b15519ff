/*
 * Pipeline step naming either a file or HTML plus options to convert. The file-name constructor
 * leaves Html empty and Options at a fresh default; the HTML constructor keeps whatever options it
 * gets, null included.
 */
using Solo.Renderer.Models;

namespace Solo.Renderer.PipeStepDTOs
{
    internal sealed class ConvertToPdfPipeStepDTO : IPipeStepDTO
    {
        public string FileName { get; set; } = string.Empty;
        public string Html { get; set; } = string.Empty;
        public PdfRenderOptions Options { get; set; } = new ();

        public ConvertToPdfPipeStepDTO()
        {
            // used to deserialize 
        }
        
        public ConvertToPdfPipeStepDTO(string fileName)
        {
            FileName = fileName;
        }

        public ConvertToPdfPipeStepDTO(string html, PdfRenderOptions options)
        {
            Html = html;
            Options = options;
        }
    }
}
