/*
 * Pipeline step carrying the watermark text object, stored by reference; it stays null when the
 * parameterless constructor is used.
 */
using Solo.Renderer.Models;

namespace Solo.Renderer.PipeStepDTOs
{
    internal sealed class OverlayWatermarkPipeStepDTO : IPipeStepDTO
    {
        public WatermarkText WatermarkText { get; set; }

        public OverlayWatermarkPipeStepDTO()
        {
            // used to deserialize 
        }

        public OverlayWatermarkPipeStepDTO(WatermarkText watermarkText)
        {
            WatermarkText = watermarkText;
        }
    }
}
