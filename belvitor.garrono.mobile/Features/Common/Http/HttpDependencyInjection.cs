/*
 * Registers the app's HTTP services in the dependency injection container, so code asking for one
 * of the shared interfaces gets the concrete class mapped to it here. Each interface is mapped to
 * one implementation with scoped lifetime.
 */
using belvitor.garrono.mobile.Features.Auth.Services;
using belvitor.garrono.mobile.Features.Common.Http.Services;
using belvitor.garrono.mobile.Features.Jobs.Services;
using belvitor.garrono.mobile.Features.Orders;
using belvitor.garrono.mobile.Features.Products;
using belvitor.garrono.mobile.Features.WorkPZs.Services;
using belvitor.garrono.mobile.Shared.Features.Account.Services;
using belvitor.garrono.mobile.Shared.Features.Common.Services.Http;
using belvitor.garrono.mobile.Shared.Features.Jobs.Services;
using belvitor.garrono.mobile.Shared.Features.Products;
using belvitor.garrono.mobile.Shared.Features.Orders.Services;
using belvitor.garrono.mobile.Shared.Features.WorkPZs.Services;
using Microsoft.Extensions.DependencyInjection;

namespace belvitor.garrono.mobile.Features.Common.Http;

public static class HttpDependencyInjection
{
    public static void AddHttpServices(this IServiceCollection services)
    {
        // Scoped lifetime means all resolutions inside one service scope share a single instance,
        // while separate scopes get separate instances.
        services.AddScoped<IBaseHttpService, BaseHttpService>();
        services.AddScoped<IOrderHttpService, OrderHttpService>();
        services.AddScoped<IWorkPzHttpService, WorkPzHttpService>();
        services.AddScoped<IAccountHttpService, AccountHttpService>();
        services.AddScoped<IJobHttpService, JobHttpService>();
        services.AddScoped<IProductHttpService, ProductHttpService>();
    }
}
