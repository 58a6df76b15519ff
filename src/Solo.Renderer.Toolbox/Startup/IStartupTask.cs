/*
 * Contract for startup work; Name defaults to the runtime type name, Order to 0.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Solo.Renderer.Toolbox.Startup
{
    public interface IStartupTask
    {
        Task Run(CancellationToken ct);

        string Name => GetType().Name;
        int    Order => 0;
    }
}
