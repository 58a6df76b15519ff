/*
 * Builds a pipeline request step by step. A constructor fixes the source: none, bytes read from a
 * stream, or a file id. Each fluent method appends one step DTO in call order and returns the same
 * builder. Only one convert-to-PDF step is ever added, and GetPipeline hands out the live request
 * object for sending.
 */
using Solo.Renderer.Models;
using Solo.Renderer.PipeStepDTOs;
using Solo.Renderer.Toolbox.Extensions;

namespace Solo.Renderer.Pipelines
{
    public class PipelineBuilder
    {
        private readonly PipeDTO _pipeDTO;

        public PipelineBuilder()
        {
            _pipeDTO = new PipeDTO();
        }

        public PipelineBuilder(Stream file)
        {
            // The stream is read in full here, so the pipeline holds bytes rather than the stream.
            _pipeDTO = new PipeDTO
            {
                FileBody = file.ReadFully()
            };
        }

        public PipelineBuilder(Guid fileId)
        {
            _pipeDTO = new PipeDTO
            {
                FileId = fileId
            };
        }

        public PipeDTO GetPipeline()
        {
            // Not a copy: steps added after this call also appear in the returned object.
            return _pipeDTO;
        }

        public PdfRenderOptions GetConvertToPdfOptions()
        {
            // SingleOrDefault throws if more than one such step exists, which AddConvertToPdfStep
            // prevents unless Steps is changed directly.
            var opts = _pipeDTO.Steps
                .OfType<ConvertToPdfPipeStepDTO>()
                .SingleOrDefault()
                ?.Options;

            // A copy is returned, so changing it leaves the queued step's options untouched.
            return opts is null
                ? null
                : new PdfRenderOptions(opts);
        }
        
        public PipelineBuilder ConvertToPdf(string fileName)
        {
            AddConvertToPdfStep(new ConvertToPdfPipeStepDTO(fileName));

            return this;
        }

        public PipelineBuilder ConvertToPdf(string html, PdfRenderOptions options)
        {
            AddConvertToPdfStep(new ConvertToPdfPipeStepDTO(html, options));

            return this;
        }

        private void AddConvertToPdfStep(ConvertToPdfPipeStepDTO dto)
        {
            // Compared by type name. Once a conversion step exists, later ConvertToPdf calls are
            // ignored, so the first call's file name or HTML and options win.
            if (_pipeDTO.Steps.All(x => x.GetType().Name != nameof(ConvertToPdfPipeStepDTO)))
            {
                _pipeDTO.Steps.Add(dto);
            }
        }
        
        public PipelineBuilder OverlayScratch(byte[] scratchFile)
        {
            // Other steps are appended without checks, so repeating a call adds the step again.
            _pipeDTO.Steps.Add(new OverlayScratchPipeStepDTO(scratchFile));

            return this;
        }

        public PipelineBuilder OverlayWatermark(
            WatermarkText watermarkText
        ) {
            _pipeDTO.Steps.Add(new OverlayWatermarkPipeStepDTO(watermarkText));

            return this;
        }

        public PipelineBuilder FillBarcode(
            string barCodeText, 
            string signerStamp,
            string outputFileName = null)
        {
            _pipeDTO.Steps.Add(new FillBarcodePdfPipeStepDTO(
                barCodeText, 
                signerStamp,
                outputFileName
            ));

            return this;
        }

        public PipelineBuilder AddPdfPage(string html)
        {
            _pipeDTO.Steps.Add(new AddPdfPagePipeStepDTO(html));

            return this;
        }
        
        public PipelineBuilder AddPdfPage(string html, PdfRenderOptions options)
        {
            _pipeDTO.Steps.Add(new AddPdfPagePipeStepDTO(html, options));

            return this;
        }

        /// <summary>
        /// The streams are read here, so the caller may dispose them once this returns.
        /// </summary>
        public PipelineBuilder ConcatenateFiles(IEnumerable<Stream> files)
        {
            _pipeDTO.Steps.Add(new ConcatenateFilesPipeStepDTO(files));

            return this;
        }

        public PipelineBuilder AddAttachments(IEnumerable<AttachmentFile> attachments, string footer)
        {
            _pipeDTO.Steps.Add(new AddAttachmentsPipeStepDTO(attachments, footer));

            return this;
        }

        public PipelineBuilder ConvertToPdfA1()
            => ConvertToPdfA1(false);

        public PipelineBuilder ConvertToPdfA1(bool flattenTextTransparencyOnWhite)
        {
            _pipeDTO.Steps.Add(new ConvertToPdfA1PipeStepDTO
            {
                FlattenTextTransparencyOnWhite = flattenTextTransparencyOnWhite
            });

            return this;
        }
    }
}
