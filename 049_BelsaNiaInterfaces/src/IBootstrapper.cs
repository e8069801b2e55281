/*
 * Declares bootstrap steps that each receive an IServiceCollection to add service registrations
 * into.
 */
using Microsoft.Extensions.DependencyInjection;

namespace BelsaNia.Interfaces
{
    public interface IBootstrapper
    {
        void Run(IServiceCollection services);
        void DeploySystemDependency(IServiceCollection services);
        void DeployCrossPlatform(IServiceCollection services);
    }
}
