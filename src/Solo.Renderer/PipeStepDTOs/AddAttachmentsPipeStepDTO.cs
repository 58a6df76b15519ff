/*
 * Pipeline step carrying attachment files and a footer. The parameterless constructor serves
 * deserialization, and the other stores the given sequence as is, without enumerating it.
 */
using Solo.Renderer.Models;

namespace Solo.Renderer.PipeStepDTOs
{
    internal sealed class AddAttachmentsPipeStepDTO : IPipeStepDTO
    {
        public string Footer { get; set; }
        public IEnumerable<AttachmentFile> Attachments { get; set; } = Array.Empty<AttachmentFile>();

        public AddAttachmentsPipeStepDTO()
        {
            // used to deserialize 
        }

        public AddAttachmentsPipeStepDTO(
            IEnumerable<AttachmentFile> attachments,
            string footer)
        {
            Attachments = attachments;
            Footer = footer;
        }
    }
}
