/*
 * Holds the localizer and the hamburger menu's CSS class; ToggleHamburger switches that class
 * between empty and "active" on each call.
 */
using belvitor.garrono.mobile.Localization.Resources;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;

namespace belvitor.garrono.mobile.Shared.Components.Common.Controls;

public partial class MainMenu : ComponentBase
{
    private string hamburgerClass = "";

    [Inject] public required IStringLocalizer<GlobalResources> Localizer { get; set; }

    private void ToggleHamburger()
    {
        hamburgerClass = hamburgerClass == "" ? "active" : "";
    }
}
