/*
 * Exception for failed file conversions that can carry the time limit in milliseconds; Timeout
 * stays 0 when only a message and inner exception are given.
 */
namespace Solo.Renderer.Exceptions
{
    public class FileConversionException : ApplicationException
    {
        public int Timeout { get; }

        /// <summary>
        /// A timeout of 30000 gives the message "File conversion timeout exceeds (30000 ms)".
        /// </summary>
        public FileConversionException(int timeout)
            : this($"File conversion timeout exceeds ({timeout} ms)", timeout)
        {
        }

        public FileConversionException(string message, int timeout) 
            : base(message)
        {
            Timeout = timeout;
        }

        public FileConversionException(string message, Exception innerException) 
            : base(message, innerException)
        {
        }

        public FileConversionException(string message, int timeout, Exception innerException)
            : base(message, innerException)
        {
            Timeout = timeout;
        }
    }
}
