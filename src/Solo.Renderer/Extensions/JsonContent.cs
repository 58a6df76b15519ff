/*
 * Serializes any object into a UTF-8 application/json request body, writing type names where
 * runtime and declared types differ and routing each IPipeStepDTO value through the custom
 * converter.
 */
using Newtonsoft.Json;

namespace Solo.Renderer.Extensions
{
    internal sealed class JsonContent : StringContent
    {
        private static readonly JsonSerializerSettings SerializerSettings = new ()
        {
            TypeNameHandling = TypeNameHandling.Auto,
            TypeNameAssemblyFormatHandling = TypeNameAssemblyFormatHandling.Simple,
            Converters = new List<JsonConverter> { new PipeStepJsonConverter() }
        };

        public JsonContent(object content)
            : base(
                JsonConvert.SerializeObject(content, SerializerSettings),
                System.Text.Encoding.UTF8,
                "application/json")
        {
        }
    }
}
