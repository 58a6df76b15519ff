/*
 * Registers the printing client. One options object built from the arguments goes in as a
 * singleton with the client service. A named HttpClient sends default credentials and passes each
 * request through the cookie handler nested here, then through the tracer handler.
 */
using System.Net;
using Microsoft.Extensions.DependencyInjection;
using Solo.Renderer.Abstractions;
using Solo.Renderer.Client;
using Solo.Renderer.Configuration;
using Solo.Tracer.Client;

namespace Solo.Renderer.DependencyInjection
{
    public static class ServiceCollectionExtensions
    {
        public static void AddRenderService(
            this IServiceCollection services, 
            string applicationName,
            string apiHost,
            Func<IServiceProvider, Func<Task<string>>> authTokenFactory = null)
        {
            // This provider holds only the registrations made before this call, and it is what
            // authTokenFactory receives. The factory therefore runs once, here, and its result is
            // reused.
            var serviceProvider = services.BuildServiceProvider();

            var options = new PrintingClientOptions
            {
                Url = apiHost,
                ApplicationName = applicationName,
                AuthTokenFactory = authTokenFactory is not null
                    ? authTokenFactory(serviceProvider)
                    : null
            };
            
            services.AddSingleton(options);
            services.AddSingleton<IPrintingClientService, PrintingClientService>();
            services.AddScoped<AuthHttpHandler>();

            services.AddSoloTracerClientServices();
            // Handlers added first run outermost, so the cookie is already set when the tracer
            // handler sees the request.
            services.AddHttpClient(nameof(PrintingClientService))
                .ConfigurePrimaryHttpMessageHandler(() => new HttpClientHandler
                {
                    UseDefaultCredentials = true
                })
                .AddHttpMessageHandler<AuthHttpHandler>()
                .AddSoloTracerHttpHandler();
        }
        
        private class AuthHttpHandler : DelegatingHandler
        {
            private readonly PrintingClientOptions _options;
            
            public AuthHttpHandler(PrintingClientOptions options)
            {
                _options = options;
            }
            
            protected override async Task<HttpResponseMessage> SendAsync(
                HttpRequestMessage request, 
                CancellationToken cancellationToken)
            {
                // Without a factory nothing is added.
                if (_options.AuthTokenFactory is null)
                {
                    return await base.SendAsync(request, cancellationToken);
                }

                // The token function runs on every request; a token "abc" is sent as Cookie:
                // solo_authToken=abc.
                var authToken = await _options.AuthTokenFactory();
                request.Headers.Add("Cookie", $"solo_authToken={authToken}");

                return await base.SendAsync(request, cancellationToken);
            }
        }
    }
}
