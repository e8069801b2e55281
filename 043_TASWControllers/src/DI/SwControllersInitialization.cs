using Microsoft.AspNetCore.Mvc.ApplicationParts;
using Microsoft.Extensions.DependencyInjection;

namespace TA.SW.Controllers.DI;

/// <summary>
/// Расширение для коллекции сервиса для работы с методами для ПО
/// </summary>
public static class SwControllersInitialization
{
    /// <summary>
    /// Регистрация контроллеров для работы с ПО
    /// </summary>
    /// <param name="services"></param>
    /// <returns></returns>
    public static IServiceCollection AddSwControllers(this IServiceCollection services)
    {
        // Adds this assembly as an application part so MVC discovers these controllers even when
        // the host does not reference them directly.
        services.AddControllers().PartManager.ApplicationParts.Add(new AssemblyPart(typeof(SwControllersInitialization).Assembly));
        return services;
    }
}
