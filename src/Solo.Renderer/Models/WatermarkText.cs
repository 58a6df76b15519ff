/*
 * Three watermark lines, empty unless set at initialization. Each getter builds a new list in line
 * order, holding either all three lines or the first and third.
 */
namespace Solo.Renderer.Models
{
    public class WatermarkText
    {
        public string FirstLine { get; init; } = string.Empty;

        public string SecondLine { get; init; } = string.Empty;

        public string ThirdLine { get; init; } = string.Empty;
        
        public List<string> GetAllLines() => new ()
        {
            FirstLine,
            SecondLine,
            ThirdLine
        };

        public List<string> GetFirstAndThirdLines() => new()
        {
            FirstLine,
            ThirdLine
        };
    }
}
