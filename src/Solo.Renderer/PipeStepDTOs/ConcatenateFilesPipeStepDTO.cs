using Solo.Renderer.Toolbox.Extensions;

namespace Solo.Renderer.PipeStepDTOs
{
    /// <summary>
    /// Step that merges several files; each stream is read into bytes for the JSON payload.
    /// </summary>
    internal sealed class ConcatenateFilesPipeStepDTO : IPipeStepDTO
    {
        public IEnumerable<byte[]> Files { get; set; } = Array.Empty<byte[]>();

        public ConcatenateFilesPipeStepDTO()
        {
            // used to deserialize 
        }
        
        public ConcatenateFilesPipeStepDTO(IEnumerable<Stream> files)
        {
            // Read at once, so the caller may dispose the streams and Files may be enumerated again.
            Files = files.Select(x => x.ReadFully()).ToList();
        }
    }
}
