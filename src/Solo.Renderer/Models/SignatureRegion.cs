/*
 * Holds a signature slot id, its page number, a rectangle given by X, Y, Width and Height, and
 * that page's size.
 */
namespace Solo.Renderer.Models
{
    public class SignatureRegion
    {
        public Guid SlotId { get; set; }

        public int PageNumber { get; set; }

        public double X { get; set; }

        public double Y { get; set; }

        public double Width { get; set; }

        public double Height { get; set; }

        public double PageWidth { get; set; }

        public double PageHeight { get; set; }
    }
}
