using System.IO;

namespace Solo.Renderer.Toolbox.Extensions
{
    public static class StreamExtensions
    {
        /// <summary>
        /// Reads from the current position to the end and leaves the stream there.
        /// </summary>
        public static byte[] ReadFully(this Stream self)
        {
            using (var memoryStream = new MemoryStream())
            {
                self.CopyTo(memoryStream);
                return memoryStream.ToArray();
            }
        }
    }
}
