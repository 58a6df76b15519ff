/*
 * Describes how HTML is rendered to PDF: page setup, landscape flag, font, renderer choice, page
 * numbering mode and margins kept as strings. The copy constructor gives a detached copy that
 * callers can change without touching the original.
 */
namespace Solo.Renderer.Models
{
    public enum PrintingProvider
    {
        WkHtmlToPdf,
        Chromium,
    }

    public enum PageNumberingMode
    {
        Legacy,

        SignatureA4
    }

    public class PdfRenderOptions
    {
        public PageSetup Setup { get; set; }
        public string DisplayName { get; set; }
        public string FontFamily { get; set; }
        public int? FontSize { get; set; }
        public bool IsLandscape { get; set; }
        public PrintingProvider? PrintingProvider { get; set; }

        /// <summary>
        /// Legacy applies whenever a constructor leaves this unset.
        /// </summary>
        public PageNumberingMode PageNumberingMode { get; set; } = PageNumberingMode.Legacy;

        public MarginSettings Margin { get; set; }

        /// <summary>
        /// new PdfRenderOptions() binds here, not to the optional-argument constructor, so Setup
        /// keeps default(PageSetup) instead of A4.
        /// </summary>
        public PdfRenderOptions()
        {
            
        }
        
        /// <summary>
        /// PrintingProvider, PageNumberingMode and Margin are not set here.
        /// </summary>
        public PdfRenderOptions(
            string displayName = null,
            bool isLandscape = false,
            PageSetup setup = PageSetup.A4,
            string fontFamily = null,
            int? fontSize = null)
        {
            DisplayName = displayName;
            IsLandscape = isLandscape;
            Setup = setup;
            FontFamily = fontFamily;
            FontSize = fontSize;
        }
        
        public PdfRenderOptions(PdfRenderOptions source)
        {
            if (source is null)
            {
                // A null source leaves only the property initializers' values.
                return;
            }

            Setup = source.Setup;
            DisplayName = source.DisplayName;
            FontFamily = source.FontFamily;
            FontSize = source.FontSize;
            IsLandscape = source.IsLandscape;
            PrintingProvider = source.PrintingProvider;
            PageNumberingMode = source.PageNumberingMode;

            if (source.Margin != null)
            {
                // Margins are copied into a new object, so changing the copy's margins leaves the
                // source untouched.
                Margin = new MarginSettings
                {
                    Right = source.Margin.Right,
                    Left = source.Margin.Left,
                    Top = source.Margin.Top,
                    Bottom = source.Margin.Bottom
                };
            }
        }
        
        public class MarginSettings
        {
            public string Right { get; set; }
            public string Left { get; set; }
            public string Top { get; set; }
            public string Bottom { get; set; }
        }
    }
}
