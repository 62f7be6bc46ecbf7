/*
 * Checks the app's startup wiring and its texts. AppServices must give App as the MAUI
 * IApplication and resolve each listed service inside a scope. The second test looks up every
 * public field value of GlobalResources and every WorkPZState name in the localizer. Each must
 * have a resource, and one key's actual text is checked as well.
 */
using belvitor.garrono.mobile;
using belvitor.garrono.mobile.Shared.Features.Account.Services;
using belvitor.garrono.mobile.Shared.Features.Common;
using belvitor.garrono.mobile.Shared.Features.Common.Services.Nfc;
using belvitor.garrono.mobile.Shared.Features.DataWedge.Services;
using belvitor.garrono.mobile.Shared.Features.Jobs.Services;
using belvitor.garrono.mobile.Shared.Features.Orders.Services;
using belvitor.garrono.mobile.Shared.Features.Printing;
using belvitor.garrono.mobile.Shared.Features.Products;
using belvitor.garrono.mobile.Shared.Features.WorkPZs.Services;
using Blazored.Toast.Services;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Localization;
using Xunit;

namespace Tests;

public class StartTests : AppTest
{
    [Fact]
    public void App_start_gives_the_application_and_every_injected_service()
    {
        Assert.IsType<App>(AppServices.GetRequiredService<Microsoft.Maui.IApplication>());
        // A scope is created so that scoped registrations can be resolved as well as singletons.
        using var scope = AppServices.CreateScope();
        foreach (var type in new[]
                 {
                     typeof(IAccountHttpService), typeof(IOrderHttpService), typeof(IWorkPzHttpService), typeof(IJobHttpService),
                     typeof(IProductHttpService), typeof(IPrintService), typeof(INfcService), typeof(IDWScanner),
                     typeof(ContextMenuBuilder), typeof(AuthenticationStateProvider), typeof(IToastService),
                     typeof(IStringLocalizer<belvitor.garrono.mobile.Localization.Resources.GlobalResources>),
                 })
        {
            Assert.NotNull(scope.ServiceProvider.GetRequiredService(type));
        }
    }

    [Fact]
    public void Every_resource_key_and_work_pz_state_has_its_text()
    {
        var localizer = AppServices.GetRequiredService<IStringLocalizer<belvitor.garrono.mobile.Localization.Resources.GlobalResources>>();
        // GetFields returns the class's public fields. Each is read as a static string, and the
        // cast fails on a field of another type.
        var keys = typeof(belvitor.garrono.mobile.Localization.Resources.GlobalResources).GetFields()
            .Select(f => (string)f.GetValue(null)!)
            .Concat(Enum.GetNames<belvitor.garrono.mobile.Shared.Features.Common.API.Enums.WorkPZState>());

        // The key is passed as the failure message, so a missing text names its key.
        Assert.All(keys, key => Assert.False(localizer[key].ResourceNotFound, key));
        // The value is checked too, not only that the key exists.
        Assert.Equal("Nie", localizer["Label_No"]);
    }
}
