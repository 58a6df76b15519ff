/*
 * Runs the real client, built through AddRenderService, against Service.Program on a loopback
 * port. Each call's result is checked as that service computes it, along with the client's
 * timeout, failure and cancellation handling. IClassFixture gives all tests in the class one
 * shared service and one Files folder. The timeout test instead uses a bare TCP listener that
 * accepts the connection but never answers.
 */
using System.Net;
using System.Net.Sockets;
using System.Text;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Solo.Renderer.Abstractions;
using Solo.Renderer.DependencyInjection;
using Solo.Renderer.DTOs;
using Solo.Renderer.Exceptions;
using Solo.Renderer.Models;
using Solo.Renderer.Pipelines;
using Solo.Renderer.PipeStepDTOs;

namespace Solo.Renderer.Tests
{
    /// <summary>
    /// Starts the render service stand-in on a free loopback port, with its own Files folder.
    /// </summary>
    public sealed class RenderServiceFixture : IAsyncLifetime
    {
        public string Files { get; } = Directory.CreateTempSubdirectory().FullName;
        public WebApplication App { get; private set; }

        public async Task InitializeAsync()
        {
            // Port 0 lets the system pick a free port, and the tests read the bound address back
            // from App.Urls once the app has started. --Files sets the Files key that Build reads.
            App = Service.Program.Build(new[]
            {
                "--urls", "http://127.0.0.1:0", "--Files", Files, "--Logging:LogLevel:Default", "Warning"
            });
            await App.StartAsync();
        }

        public async Task DisposeAsync()
        {
            // The app is stopped before its folder is removed.
            await App.DisposeAsync();
            Directory.Delete(Files, true);
        }
    }

    public class PrintingClientServiceTests : IClassFixture<RenderServiceFixture>
    {
        /// <summary>
        /// A step type the service cannot resolve, so its reading of the request fails.
        /// </summary>
        public sealed class UnknownPipeStepDTO : IPipeStepDTO
        {
            public string Value { get; set; } = "x";
        }

        private readonly RenderServiceFixture _service;

        public PrintingClientServiceTests(RenderServiceFixture service)
        {
            _service = service;
        }

        private static IPrintingClientService CreateClient(string url, TimeSpan? timeout = null)
        {
            var services = new ServiceCollection();
            // The token factory gives token-1, which the timeout test expects to see sent as the
            // solo_authToken cookie.
            services.AddRenderService("Solo.Renderer.Tests", url, _ => () => Task.FromResult("token-1"));
            if (timeout is not null)
            {
                // This name must equal nameof(PrintingClientService), the name the client is
                // created under, or the timeout would not reach it.
                services.AddHttpClient("PrintingClientService").ConfigureHttpClient(x => x.Timeout = timeout.Value);
            }
            return services.BuildServiceProvider().GetRequiredService<IPrintingClientService>();
        }

        private static MemoryStream Text(string text) => new(Encoding.UTF8.GetBytes(text));

        [Fact]
        public async Task RunPipeline_FromFileBody_GivesEachStepsMarkInOrder()
        {
            var pipeline = new PipelineBuilder(Text("body"))
                .OverlayWatermark(new WatermarkText { FirstLine = "DRAFT" })
                .AddPdfPage("<p>second page</p>")
                .ConvertToPdfA1(true)
                .GetPipeline();

            var result = Encoding.UTF8.GetString(await CreateClient(_service.App.Urls.First()).RunPipeline(pipeline));

            // Traced through the service: body is the start text. OverlayWatermark falls to the
            // default branch and appends its non-null values, FirstLine=DRAFT among them.
            // AddPdfPage appends a form feed and the stripped text second page. ConvertToPdfA1
            // appends its true value, written as True.
            Assert.Matches(@"^body\nOverlayWatermark: .*DRAFT.*\fsecond page\nConvertToPdfA1: .*True$", result);
        }

        [Fact]
        public async Task RunPipeline_FromFileId_ReadsTheFileInTheFilesFolder()
        {
            var fileId = Guid.NewGuid();
            await File.WriteAllTextAsync(Path.Combine(_service.Files, fileId.ToString()), "stored");

            // With no steps, the service returns the stored file's text as it is.
            var result = await CreateClient(_service.App.Urls.First()).RunPipeline(new PipelineBuilder(fileId).GetPipeline());

            Assert.Equal("stored", Encoding.UTF8.GetString(result));
        }

        [Fact]
        public async Task GetPdfDiff_GivesTheLinesOnlyInEachFile()
        {
            using var original = Text("same\nold");
            using var changed = Text("same\nnew");

            var report = await CreateClient(_service.App.Urls.First()).GetPdfDiff(new PdfDiffDto
            {
                OriginalFile = new FormFile(original, 0, original.Length, "OriginalFile", "a.pdf"),
                ChangedFile = new FormFile(changed, 0, changed.Length, "ChangedFile", "b.pdf"),
                OutputPdfFileName = "report.pdf"
            });

            // The line same is in both files, so only old and new are listed, after the output
            // name.
            Assert.Equal("report.pdf\n- old\n+ new", Encoding.UTF8.GetString(report));
        }

        [Fact]
        public async Task GetSignatureRegions_FindsEachSlotOnItsPage()
        {
            Guid first = Guid.NewGuid(), second = Guid.NewGuid();

            var regions = await CreateClient(_service.App.Urls.First())
                .GetSignatureRegions(Text($"sign {first}\fpage two\nsign {second}"));

            // Form feeds split the text into pages, so the first Guid is on page 1 and the second
            // on the second line of page 2.
            Assert.Equal(new[] { (first, 1), (second, 2) }, regions.Select(x => (x.SlotId, x.PageNumber)));
        }

        [Fact]
        public async Task RunPipeline_WhenTheServiceDoesNotAnswer_ThrowsTheClientsTimeout_AfterSendingTheHeaders()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            try
            {
                // The listener accepts the connection and never replies, so the 2 s client timeout
                // is the only thing that ends the call, and Timeout must read 2000.
                var accepted = listener.AcceptTcpClientAsync();
                var client = CreateClient($"http://127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}", TimeSpan.FromSeconds(2));

                var ex = await Assert.ThrowsAsync<FileConversionException>(() => client.RunPipeline(new PipeDTO()));

                Assert.Equal(2000, ex.Timeout);
                using var connection = await accepted;
                // Reads the raw request the client sent, which shows the headers went out before
                // the timeout.
                var request = await new StreamReader(connection.GetStream()).ReadToEndAsync();
                Assert.StartsWith("POST /api/pipeline ", request);
                Assert.Contains("Cookie: solo_authToken=token-1\r\n", request);
                Assert.Contains("ApplicationName: Solo.Renderer.Tests\r\n", request);
                Assert.Matches("X-Trace-Id: [0-9a-f]{32}\r\n", request);
            }
            finally
            {
                listener.Stop();
            }
        }

        [Fact]
        public async Task RunPipeline_WithAStepTheServiceDoesNotKnow_ThrowsWithoutATimeout()
        {
            var pipeline = new PipelineBuilder().GetPipeline();
            pipeline.Steps.Add(new UnknownPipeStepDTO());

            var ex = await Assert.ThrowsAsync<FileConversionException>(
                () => CreateClient(_service.App.Urls.First()).RunPipeline(pipeline));

            // A Timeout of 0 with an HttpRequestException inside marks the failure-status path,
            // not the timeout one.
            Assert.Equal(0, ex.Timeout);
            Assert.IsType<HttpRequestException>(ex.InnerException);
        }

        [Fact]
        public async Task RunPipeline_WithACancelledToken_StaysACancellation()
        {
            var client = CreateClient(_service.App.Urls.First());

            // With the token already cancelled, the timeout filter does not match, so the
            // cancellation comes out unconverted. ThrowsAnyAsync also accepts
            // TaskCanceledException.
            await Assert.ThrowsAnyAsync<OperationCanceledException>(
                () => client.RunPipeline(new PipeDTO(), new CancellationToken(true)));
        }
    }
}
