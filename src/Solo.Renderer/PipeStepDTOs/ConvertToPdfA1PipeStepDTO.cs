/*
 * Pipeline step whose only data is one flag passed on unchanged.
 */
namespace Solo.Renderer.PipeStepDTOs
{
    public class ConvertToPdfA1PipeStepDTO : IPipeStepDTO
    {
        public bool FlattenTextTransparencyOnWhite { get; set; }
    }
}
