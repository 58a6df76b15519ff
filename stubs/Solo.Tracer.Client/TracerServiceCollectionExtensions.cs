// Stand-in for the maker's tracing client package, which no registry serves. It only puts a trace
// id header on each request that an HttpClient built with AddSoloTracerHttpHandler sends.
using System.Diagnostics;
using Microsoft.Extensions.DependencyInjection;

namespace Solo.Tracer.Client
{
    public static class TracerServiceCollectionExtensions
    {
        public static IServiceCollection AddSoloTracerClientServices(this IServiceCollection services)
            => services.AddTransient<TraceIdHttpHandler>();

        public static IHttpClientBuilder AddSoloTracerHttpHandler(this IHttpClientBuilder builder)
            => builder.AddHttpMessageHandler<TraceIdHttpHandler>();

        internal sealed class TraceIdHttpHandler : DelegatingHandler
        {
            protected override Task<HttpResponseMessage> SendAsync(
                HttpRequestMessage request,
                CancellationToken cancellationToken)
            {
                // The current Activity's trace id, else a new one for this request alone.
                var traceId = Activity.Current?.TraceId ?? ActivityTraceId.CreateRandom();
                request.Headers.Add("X-Trace-Id", traceId.ToHexString());

                return base.SendAsync(request, cancellationToken);
            }
        }
    }
}
