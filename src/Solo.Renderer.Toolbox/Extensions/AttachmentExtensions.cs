/*
 * Classifies file extensions into image, Word, Excel, text, XML, TIFF and PDF groups. Most checks
 * lower-case the input and look it up in a fixed array, so they expect a bare extension with its
 * leading dot, such as ".JPG", not a file name. IsPdfDocument instead goes through HasExtension,
 * which extracts the extension first and so accepts either form.
 */
using System;
using System.IO;
using System.Linq;

namespace Solo.Renderer.Toolbox.Extensions
{
    public static class AttachmentExtensions
    {
        public const string Scratch = ".scratch";
        public const string Txt     = ".txt";

        public const string Jpg  = ".jpg";
        public const string Jpeg = ".jpeg";
        public const string Png  = ".png";
        public const string Bmp  = ".bmp";
        public const string Tif  = ".tif";
        public const string Tiff = ".tiff";

        public const string Doc  = ".doc";
        public const string Docx = ".docx";
        public const string Docm = ".docm"; // Word 2007 docx with Macros
        public const string Rtf  = ".rtf";  // Rich Text Format
        public const string Odt  = ".odt";  // Open Office document

        public const string Xls  = ".xls";
        public const string Xlsx = ".xlsx";
        public const string Ods  = ".ods"; // Open Office Spreadsheet

        public const string Pdf = ".pdf";
        public const string Msg = ".msg";

        public const string Xml = ".xml";

        /// <summary>
        /// Entries are lower-case because the Is methods lower-case their input before searching
        /// these arrays.
        /// </summary>
        public static readonly string[] ImageExtensions = { Jpg, Jpeg, Bmp, Png, Tif, Tiff };
        public static readonly string[] WordExtensions  = { Doc, Docx, Rtf, Docm, Odt };
        public static readonly string[] ExcelExtensions = { Xls, Xlsx, Ods };
        public static readonly string[] TextExtensions  = { Txt };
        public static readonly string[] XmlExtensions   = { Xml };

        /// <summary>
        /// Calls ToLower on the argument, so a null extension throws instead of returning false.
        /// </summary>
        public static bool IsTxt(this string fileExtension)
        {
            return TextExtensions.Contains(fileExtension.ToLower());
        }

        public static bool IsImage(this string fileExtension)
        {
            return ImageExtensions.Contains(fileExtension.ToLower());
        }

        /// <summary>
        /// Compares the text as given with no array and no extraction, so "photo.tif" gives false
        /// here.
        /// </summary>
        public static bool IsTiff(this string fileExtension)
        {
            return fileExtension.Equals(Tif, StringComparison.CurrentCultureIgnoreCase) ||
                   fileExtension.Equals(Tiff, StringComparison.CurrentCultureIgnoreCase);
        }

        public static bool IsWordDocument(this string fileExtension)
        {
            return WordExtensions.Contains(fileExtension.ToLower());
        }

        public static bool IsExcelDocument(this string fileExtension)
        {
            return ExcelExtensions.Contains(fileExtension.ToLower());
        }

        /// <summary>
        /// Path.GetExtension(".pdf") is ".pdf", so both "report.PDF" and ".pdf" give true.
        /// </summary>
        public static bool IsPdfDocument(this string fileExtension)
        {
            return fileExtension.HasExtension(Pdf);
        }

        public static bool IsXml(this string fileExtension)
        {
            return XmlExtensions.Contains(fileExtension.ToLower());
        }

        /// <summary>
        /// Ordinal case-insensitive match on the text after the last dot: "a.tar.GZ" with ".gz"
        /// gives true, while with ".tar.gz" it gives false.
        /// </summary>
        public static bool HasExtension(this string fileName, string extension)
        {
            return extension.Equals(Path.GetExtension(fileName), StringComparison.OrdinalIgnoreCase);
        }
    }
}
