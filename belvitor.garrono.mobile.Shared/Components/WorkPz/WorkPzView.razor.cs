/*
 * Code-behind for a work PZ summary card that opens the positions page for its Id, without a full
 * page reload, and shows its state as localized text.
 */
using belvitor.garrono.mobile.Localization.Resources;
using belvitor.garrono.mobile.Shared.Features.Common.API.Dto;
using belvitor.garrono.mobile.Shared.Features.Common.API.Enums;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;

namespace belvitor.garrono.mobile.Shared.Components.WorkPz;

public partial class WorkPzView : ComponentBase
{
    [Parameter]
    public required WorkPZDto WorkPz { get; set; }
    
    [Inject]
    public required NavigationManager NavigationManager { get; set; }
    
    [Inject]
    public required IStringLocalizer<GlobalResources> Localizer { get; set; }

    private void NavigateToPositions()
    {
        NavigationManager.NavigateTo($"/work-pz-positions/{WorkPz.Id}", forceLoad: false);
    }
    
    private string GetLocalizedState(WorkPZState? state)
    {
        // A null state yields an empty string; otherwise the enum member's name is used as the
        // resource key.
        if (!state.HasValue)
            return string.Empty;

        return Localizer[state.ToString()!];
    }
}
