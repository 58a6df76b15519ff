/*
 * Pipeline step carrying a scratch file's bytes; the constructor keeps the caller's array, so
 * later changes to it show up here.
 */
namespace Solo.Renderer.PipeStepDTOs
{
    internal sealed class OverlayScratchPipeStepDTO : IPipeStepDTO
    {
        public byte[] ScratchFile { get; set; } = Array.Empty<byte>();

        public OverlayScratchPipeStepDTO()
        {
            // used to deserialize 
        }

        public OverlayScratchPipeStepDTO(byte[] scratchFile)
        {
            ScratchFile = scratchFile;
        }
    }
}
