/*
 * An enumeration whose only member is the A4 page size.
 */
namespace Solo.Renderer.Models
{
    public enum PageSetup
    {
        A4
    }
}
