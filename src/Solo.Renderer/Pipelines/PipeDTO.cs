/*
 * Request body for a pipeline: the source file as an id or as raw bytes, and the ordered list of
 * steps.
 */
using Newtonsoft.Json;
using Solo.Renderer.PipeStepDTOs;

namespace Solo.Renderer.Pipelines
{
    public sealed class PipeDTO
    {
        public Guid? FileId { get; set; }
        public byte[] FileBody { get; set; }
        
        [JsonProperty(ItemTypeNameHandling = TypeNameHandling.Auto, TypeNameHandling = TypeNameHandling.None)]
        public List<IPipeStepDTO> Steps { get; set; } = new ();
    }
}
