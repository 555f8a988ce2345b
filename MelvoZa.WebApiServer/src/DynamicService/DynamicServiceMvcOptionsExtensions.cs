using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;

namespace MelvoZa.DynamicService
{
    /// <summary>
    /// Startup's hook of the dynamic modelling: adds the routing convention of the AppService controllers.
    /// </summary>
    public static class DynamicServiceMvcOptionsExtensions
    {
        public static MvcOptions AddMelvoZa(this MvcOptions options, IServiceCollection services)
        {
            options.Conventions.Add(new AppServiceConvention());
            return options;
        }
    }
}
