/*
 * Writes each pipeline step as a JSON object whose first property, Type, holds the runtime class's
 * simple name. It reads a step back by finding the class with that name in the interface's
 * assembly, creating it, and filling its members from the same JSON.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Solo.Renderer.PipeStepDTOs;

namespace Solo.Renderer.Extensions
{
    public class PipeStepJsonConverter : JsonConverter<IPipeStepDTO>
    {
        public override void WriteJson(JsonWriter writer, IPipeStepDTO value, JsonSerializer serializer)
        {
            if (value is null)
            {
                writer.WriteNull();
                return;
            }

            // FromObject does not use the passed serializer, so settings and converters given to
            // it are not applied to the step's members.
            var obj = JObject.FromObject(value);

            // Example: a ConvertToPdfA1PipeStepDTO with the flag set is written as
            // {"Type":"ConvertToPdfA1PipeStepDTO","FlattenTextTransparencyOnWhite":true}.
            obj.AddFirst(new JProperty("Type", value.GetType().Name));

            obj.WriteTo(writer);
        }

        public override IPipeStepDTO ReadJson(
            JsonReader reader,
            Type objectType,
            IPipeStepDTO existingValue,
            bool hasExistingValue,
            JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
            {
                return null;
            }

            var obj = JObject.Load(reader);

            var typeName = (obj["Type"] ?? throw new JsonSerializationException("Missing type information."))
                           .Value<string>()
                           ?? throw new JsonSerializationException("Missing type information.");

            var instance = GetObject(typeName);

            serializer.Populate(obj.CreateReader(), instance);

            return instance;
        }

        private IPipeStepDTO GetObject(string name)
        {
            var requestContractType = typeof(IPipeStepDTO);

            // Matching is by simple name only, so the first matching class in that assembly wins;
            // an unknown name throws rather than returning null.
            var type = typeof(IPipeStepDTO).Assembly
                .GetTypes()
                .Where(x => requestContractType.IsAssignableFrom(x))
                .FirstOrDefault(x => x.Name == name);

            if (type is null)
            {
                throw new JsonSerializationException($"Unknown pipe step type '{name}'.");
            }

            return (IPipeStepDTO)Activator.CreateInstance(type);
        }
    }
}
