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
            // Deferred: the streams are read only when Files is enumerated, typically at
            // serialization, so they must stay open until then.
            Files = files.Select(x => x.ReadFully());
        }
    }
}
