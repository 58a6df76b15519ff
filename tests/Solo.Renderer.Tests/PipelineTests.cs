/*
 * Checks how PipelineBuilder handles repeated steps, option copies and stream inputs. Also checks
 * that PipeStepJsonConverter reads back every step type the builder makes and refuses steps
 * without a known type.
 */
using System.Text;
using Newtonsoft.Json;
using Solo.Renderer.Extensions;
using Solo.Renderer.Models;
using Solo.Renderer.Pipelines;
using Solo.Renderer.Toolbox.Extensions;

namespace Solo.Renderer.Tests
{
    public class PipelineBuilderTests
    {
        [Fact]
        public void ConvertToPdf_KeepsOnlyTheFirst()
        {
            var builder = new PipelineBuilder()
                .ConvertToPdf("<p>first</p>", new PdfRenderOptions(displayName: "first"))
                .ConvertToPdf("second.docx")
                .AddPdfPage("<p>page</p>");

            // Three calls give only two steps: the second ConvertToPdf is dropped, which is why
            // the options still carry the first display name.
            Assert.Equal(2, builder.GetPipeline().Steps.Count);
            Assert.Equal("first", builder.GetConvertToPdfOptions().DisplayName);
        }

        [Fact]
        public void GetConvertToPdfOptions_ReturnsACopy()
        {
            var options = new PdfRenderOptions(displayName: "kept") { Margin = new PdfRenderOptions.MarginSettings { Top = "1cm" } };
            var builder = new PipelineBuilder().ConvertToPdf("<p>x</p>", options);

            var copy = builder.GetConvertToPdfOptions();
            copy.DisplayName = "changed";
            // Changing the nested Margin as well shows the copy is deep, not just a new outer
            // object.
            copy.Margin.Top = "9cm";

            Assert.Equal("kept", builder.GetConvertToPdfOptions().DisplayName);
            Assert.Equal("1cm", builder.GetConvertToPdfOptions().Margin.Top);
        }

        [Fact]
        public void StreamInputs_AreCopied_SoTheCallersStreamsStayTheirOwn()
        {
            var source = new MemoryStream(new byte[] { 3 });
            var pipeline = new PipelineBuilder().ConcatenateFiles(new[] { source }).GetPipeline();
            // Disposing the source before serializing shows the builder already holds its bytes.
            // Byte 3 is base64 Aw==, and writing twice shows the first write did not use the bytes
            // up.
            source.Dispose();

            Assert.Contains("[\"Aw==\"]", JsonConvert.SerializeObject(pipeline));
            Assert.Contains("[\"Aw==\"]", JsonConvert.SerializeObject(pipeline));

            var callerStream = new MemoryStream(new byte[] { 4, 5 });
            // From the other side, the attachment reads back the caller's bytes, yet disposing it
            // leaves the caller's stream readable.
            var attachment = new AttachmentFile(Guid.NewGuid(), "a.txt", callerStream);
            Assert.Equal(new byte[] { 4, 5 }, attachment.FileStream.ReadFully());
            attachment.Dispose();
            Assert.True(callerStream.CanRead);
        }
    }

    public class PipeStepJsonConverterTests
    {
        private static readonly JsonSerializerSettings Settings = new()
        {
            Converters = { new PipeStepJsonConverter() }
        };

        [Fact]
        public void PipeDTO_WrittenAndReadBack_GivesTheSameStepsAndValues()
        {
            // Uses every builder method and a file body, so the round trip covers each step type.
            var pipeline = new PipelineBuilder(new MemoryStream(Encoding.UTF8.GetBytes("body")))
                .ConvertToPdf("<p>x</p>", new PdfRenderOptions(displayName: "doc", isLandscape: true))
                .OverlayWatermark(new WatermarkText { FirstLine = "DRAFT", ThirdLine = "internal" })
                .OverlayScratch(new byte[] { 1, 2 })
                .FillBarcode("code", "signer", "out.pdf")
                .AddPdfPage("<p>page</p>")
                .ConcatenateFiles(new[] { new MemoryStream(new byte[] { 3 }) })
                .AddAttachments(new[] { new AttachmentFile(Guid.NewGuid(), "a.txt", new byte[] { 4, 5 }) }, "footer")
                .ConvertToPdfA1(true)
                .GetPipeline();

            var json = JsonConvert.SerializeObject(pipeline, Settings);
            var readBack = JsonConvert.DeserializeObject<PipeDTO>(json, Settings);

            Assert.Equal(pipeline.Steps.Select(x => x.GetType()), readBack.Steps.Select(x => x.GetType()));
            // Equal JSON on the second write means no step value was lost or changed on reading.
            Assert.Equal(json, JsonConvert.SerializeObject(readBack, Settings));
        }

        /// <summary>
        /// The three cases are a step with no Type property, a null Type, and a name that no step
        /// class has.
        /// </summary>
        [Theory]
        [InlineData("{\"Steps\":[{\"Html\":\"x\"}]}")]
        [InlineData("{\"Steps\":[{\"Type\":null}]}")]
        [InlineData("{\"Steps\":[{\"Type\":\"NoSuchPipeStepDTO\"}]}")]
        public void Step_WithAMissingOrUnknownType_Throws(string json)
        {
            // Each case must fail with JsonSerializationException rather than give a null or
            // default step.
            Assert.Throws<JsonSerializationException>(() => JsonConvert.DeserializeObject<PipeDTO>(json, Settings));
        }
    }
}
