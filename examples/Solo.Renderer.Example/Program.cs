// Renders two HTML files through the render service, writes both results and their diff into the
// output folder, and prints the signature regions of the second result.
// Usage: dotnet run --project examples/Solo.Renderer.Example -- <serviceUrl> <original.html> <changed.html> <outputFolder>
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Solo.Renderer.Abstractions;
using Solo.Renderer.DependencyInjection;
using Solo.Renderer.DTOs;
using Solo.Renderer.Models;
using Solo.Renderer.Pipelines;

// Exactly four arguments are needed: the service URL, the original and changed HTML files, and the
// output folder. Any other count prints the usage and exits with 1.
if (args.Length != 4)
{
    Console.Error.WriteLine("Usage: <serviceUrl> <original.html> <changed.html> <outputFolder>");
    return 1;
}

var services = new ServiceCollection();
// Registers the client with the application name and with args[0] as the service address.
services.AddRenderService("Solo.Renderer.Example", args[0]);
var client = services.BuildServiceProvider().GetRequiredService<IPrintingClientService>();

Directory.CreateDirectory(args[3]);
var results = new List<string>();
// Both files go through the same pipeline in argument order, so results[0] is the original PDF and
// results[1] the changed one, as the diff below needs.
foreach (var htmlFile in new[] { args[1], args[2] })
{
    // Each run gets a fresh Guid for the barcode, so the two results differ in that value as well
    // as in their HTML.
    var pipeline = new PipelineBuilder()
        .ConvertToPdf(await File.ReadAllTextAsync(htmlFile), new PdfRenderOptions(displayName: Path.GetFileName(htmlFile)))
        .OverlayWatermark(new WatermarkText { FirstLine = "DRAFT" })
        .FillBarcode(Guid.NewGuid().ToString(), "Example signer")
        .ConvertToPdfA1()
        .GetPipeline();
    // For example, a/report.html becomes <outputFolder>/report.pdf.
    var result = Path.Combine(args[3], Path.GetFileNameWithoutExtension(htmlFile) + ".pdf");
    await File.WriteAllBytesAsync(result, await client.RunPipeline(pipeline));
    Console.WriteLine($"Wrote {result}");
    results.Add(result);
}

await using var original = File.OpenRead(results[0]);
await using var changed = File.OpenRead(results[1]);
var diff = Path.Combine(args[3], "diff.pdf");
await File.WriteAllBytesAsync(diff, await client.GetPdfDiff(new PdfDiffDto
{
    OriginalFile = new FormFile(original, 0, original.Length, nameof(PdfDiffDto.OriginalFile), Path.GetFileName(results[0])),
    ChangedFile = new FormFile(changed, 0, changed.Length, nameof(PdfDiffDto.ChangedFile), Path.GetFileName(results[1])),
    OutputPdfFileName = Path.GetFileName(diff)
}));
Console.WriteLine($"Wrote {diff}");

await using var signed = File.OpenRead(results[1]);
// The stream given to GetSignatureRegions is disposed together with its request content, so it
// cannot be used afterwards.
foreach (var region in await client.GetSignatureRegions(signed))
{
    Console.WriteLine($"Signature slot {region.SlotId}: page {region.PageNumber} at ({region.X}, {region.Y}), " +
                      $"{region.Width} x {region.Height} of {region.PageWidth} x {region.PageHeight}");
}
return 0;
