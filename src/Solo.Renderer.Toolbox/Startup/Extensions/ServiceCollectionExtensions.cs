/*
 * Registers every concrete class in an assembly that implements IStartupTask as a singleton under
 * that interface, so all of them resolve together as IEnumerable<IStartupTask>.
 */
using System;
using System.Linq;
using System.Reflection;
using Microsoft.Extensions.DependencyInjection;
using Solo.Renderer.Toolbox.Startup;

namespace Solo.Renderer.Toolbox.Startup.Extensions
{
    public static class ServiceCollectionExtensions
    {
        public static void AddStartupTasksFrom(this IServiceCollection self, Assembly assembly)
        {
            var type = typeof(IStartupTask);
            assembly
                .GetTypes()
                .Where(x => x.GetInterfaces().Contains(type))
                .Where(x => !x.IsAbstract)
                .ToList()
                .ForEach(x => self.AddSingleton(type, x));
        }
    }
}
