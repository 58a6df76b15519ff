// Plain stand-in for the render service, which is another program and not here. It renders no
// PDF: each endpoint answers a text document worked out from what it receives, enough for the
// client library's calls to run. Settings: --urls, and Files, the folder that FileId names a file in.
using System.ComponentModel.DataAnnotations;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Solo.Renderer.DTOs;
using Solo.Renderer.Extensions;
using Solo.Renderer.Models;
using Solo.Renderer.Pipelines;

namespace Solo.Renderer.Service
{
    public static class Program
    {
        private static readonly JsonSerializerSettings SerializerSettings = new()
        {
            Converters = { new PipeStepJsonConverter() }
        };

        public static void Main(string[] args) => Build(args).Run();

        public static WebApplication Build(string[] args)
        {
            var app = WebApplication.CreateBuilder(args).Build();
            var files = app.Configuration["Files"] ?? "files";

            app.MapPost("/api/pipeline", async (HttpRequest request) =>
            {
                PipeDTO pipe;
                try
                {
                    using var reader = new StreamReader(request.Body);
                    pipe = JsonConvert.DeserializeObject<PipeDTO>(await reader.ReadToEndAsync(), SerializerSettings);
                }
                catch (JsonSerializationException ex)
                {
                    return Results.Text(ex.Message, statusCode: 400);
                }

                var text = pipe.FileBody is not null ? Encoding.UTF8.GetString(pipe.FileBody)
                    : pipe.FileId is not null ? await File.ReadAllTextAsync(Path.Combine(files, pipe.FileId.ToString()))
                    : string.Empty;
                foreach (var step in pipe.Steps)
                {
                    var values = JObject.FromObject(step);
                    var name = step.GetType().Name.Replace("PipeStepDTO", string.Empty);
                    text = name switch
                    {
                        "ConvertToPdf" => string.IsNullOrEmpty((string)values["Html"]) ? text : StripTags((string)values["Html"]),
                        "AddPdfPage" => text + "\f" + StripTags((string)values["Html"]),
                        "ConcatenateFiles" => text + string.Concat(values["Files"].Select(x => "\f" + Encoding.UTF8.GetString((byte[])x))),
                        _ => text + $"\n{name}: " + string.Join(", ", values.Descendants().OfType<JValue>()
                            .Where(x => x.Value is not null)
                            .Select(x => x.Value is byte[] bytes ? $"{x.Path}={bytes.Length} bytes" : $"{x.Path}={x}"))
                    };
                }

                return Results.Bytes(Encoding.UTF8.GetBytes(text), "text/plain");
            });

            app.MapPost("/api/pdf/diff", async ([FromForm] PdfDiffDto dto) =>
            {
                if (!Validator.TryValidateObject(dto, new ValidationContext(dto), null, true))
                {
                    return Results.Text("OriginalFile and ChangedFile are required.", statusCode: 400);
                }

                var original = Lines(await ReadText(dto.OriginalFile));
                var changed = Lines(await ReadText(dto.ChangedFile));
                var report = original.Where(x => !changed.Contains(x)).Select(x => "- " + x)
                    .Concat(changed.Where(x => !original.Contains(x)).Select(x => "+ " + x))
                    .Prepend(dto.OutputPdfFileName);

                return Results.Bytes(Encoding.UTF8.GetBytes(string.Join("\n", report)), "text/plain");
            }).DisableAntiforgery();

            app.MapPost("/api/pdf/signature-regions", async ([FromForm(Name = "File")] IFormFile file) =>
            {
                var pages = (await ReadText(file)).Split('\f');
                var regions = new List<SignatureRegion>();
                for (var page = 0; page < pages.Length; page++)
                {
                    var lines = pages[page].Split('\n');
                    for (var line = 0; line < lines.Length; line++)
                    {
                        regions.AddRange(Regex.Matches(lines[line], @"[0-9a-fA-F]{8}(-[0-9a-fA-F]{4}){3}-[0-9a-fA-F]{12}")
                            .Select(x => new SignatureRegion
                            {
                                SlotId = Guid.Parse(x.Value),
                                PageNumber = page + 1,
                                X = x.Index,
                                Y = line,
                                Width = x.Length,
                                Height = 1,
                                PageWidth = lines.Max(l => l.Length),
                                PageHeight = lines.Length
                            }));
                    }
                }

                return Results.Json(regions);
            }).DisableAntiforgery();

            return app;
        }

        private static string StripTags(string html) => Regex.Replace(html ?? string.Empty, "<[^>]*>", string.Empty);

        private static string[] Lines(string text) => text.Split('\n', '\f');

        private static async Task<string> ReadText(IFormFile file)
        {
            using var reader = new StreamReader(file.OpenReadStream());
            return await reader.ReadToEndAsync();
        }
    }
}
