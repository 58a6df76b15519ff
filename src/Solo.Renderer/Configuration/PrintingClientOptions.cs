/*
 * Holds the client's base URL, application name, fixed "api/" path and an optional auth token
 * factory.
 */
namespace Solo.Renderer.Configuration
{
    public class PrintingClientOptions
    {
        public string Url { get; set; } = string.Empty;
        public string ApplicationName { get; set; } = string.Empty;

        public string ApiPath => "api/";

        internal Func<Task<string>> AuthTokenFactory { get; set; }
    }
}
