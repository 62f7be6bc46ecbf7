/*
 * Shows one work PZ, chosen by the route id, with its positions, and lets the user save it or
 * generate an ERP delivery document for it. After the first render it adds a printer-settings item
 * to the shared context menu and loads the PZ and then its positions, showing a toast for any
 * failed call. Saving runs through a chain of dialogs: a yes/no question, then a WZ number prompt
 * whose cancel asks whether to skip the number, and either path ends in a state update and a
 * reload. Dispose removes the menu items again.
 */
using belvitor.garrono.mobile.Localization.Resources;
using belvitor.garrono.mobile.Shared.Components.Common.Dialogs;
using belvitor.garrono.mobile.Shared.Components.Common.Loaders;
using belvitor.garrono.mobile.Shared.Features.Common;
using belvitor.garrono.mobile.Shared.Features.Common.API.Dto;
using belvitor.garrono.mobile.Shared.Features.Common.API.Enums;
using belvitor.garrono.mobile.Shared.Features.Common.API.Requests;
using belvitor.garrono.mobile.Shared.Features.WorkPZs.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;

namespace belvitor.garrono.mobile.Shared.Pages;

[Authorize]
[Route("/work-pz-positions/{workPzId:int}")]
public sealed partial class WorkPzPositions : ComponentBase, IDisposable
{
    [Parameter]
    public int WorkPzId { get; set; }

    [Inject]
    public required IWorkPzHttpService WorkPzHttpService { get; set; }

    [Inject]
    public required Blazored.Toast.Services.IToastService ToastService { get; set; }
    
    [Inject]
    public required IStringLocalizer<GlobalResources> Localizer { get; set; }
    
    [Inject] 
    public required ContextMenuBuilder ContextMenuBuilder { get; set; }
    
    [Inject]
    public required NavigationManager NavigationManager { get; set; }
    
    private WorkPZDto WorkPz;
    private MainLoader _mainLoader;
    private YesNoDialog _yesNoDialog;
    private StringInputPopup _stringInputPopup;
    private IEnumerable<WorkPZPositionDto> _currentPositions = [];
    
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // Loading runs only once, after the first render; the loader and dialog fields are used
        // through ?. because they may still be null.
        if (firstRender)
        {
            InitializeContextMenu();
            await LoadWorkPzDetails();
        }
    }

    private async Task LoadWorkPzDetails()
    {
        _mainLoader?.ShowLoader();
        
        await LoadWorkPz();
        await LoadWorkPzPositions();
        
        // A re-render does not follow OnAfterRenderAsync on its own, so it is requested here once
        // both loads have finished.
        StateHasChanged();
        _mainLoader?.HideLoader();
    }

    private async Task LoadWorkPzPositions()
    {
        var response = await WorkPzHttpService.GetWorkPZPositionsAsync(WorkPzId);

        // On failure the earlier positions stay in place; the loader is also hidden here, and
        // LoadWorkPzDetails hides it again afterwards.
        if (response.IsFailure)
        {
            ToastService.ShowError(response.Error?.Detail ?? Localizer[GlobalResources.Common_Errors_SomethingWentWrong]);
            _mainLoader?.HideLoader();
            return;
        }

        // A successful response with no data shows as an empty list rather than null.
        _currentPositions = response.Data ?? [];
    }

    private async Task LoadWorkPz()
    {
        var selectPzResponse = await WorkPzHttpService.GetWorkPzById(WorkPzId);

        if (selectPzResponse.IsFailure)
        {
            ToastService.ShowError(selectPzResponse.Error?.Detail ?? Localizer[GlobalResources.Common_Errors_SomethingWentWrong]);
            return;
        }

        // When the call fails, WorkPz keeps its earlier value, which is null on the first load.
        WorkPz = selectPzResponse.Data;
    }
    
    private void InitializeContextMenu()
    {
        // The item is added to a shared builder, so Dispose must clear it when the page is left.
        ContextMenuBuilder.AddMenuItem(
            "print",
            Localizer[GlobalResources.Label_PrinterSettings],
            () => NavigationManager.NavigateTo("printer-settings")
        );
    }
    
    private void ShowPzSaveDialog()
    {
        _yesNoDialog?.ShowDialog(Localizer[GlobalResources.Question_SaveWorkPz],
            onYes: ShowWzInputDialog,
            onNo: () => { });
    }
    
    private void ShowErpDialog()
    {
        _yesNoDialog?.ShowDialog(Localizer[GlobalResources.Question_GeneratePzErp],
            onYes: GeneratePzErpAsync,
            onNo: () => { });
    }
    
    private void ShowSkipWzDialog()
    {
        _yesNoDialog?.ShowDialog(Localizer[GlobalResources.Question_SkipWzNumber],
            onYes: () => SaveWorkPzAsync(),
            onNo: () => { });
    }
    
    private void ShowWzInputDialog()
    {
        _stringInputPopup?.ShowDialog(Localizer[GlobalResources.Label_EnterWzNumber],
            onConfirm: () => SaveWorkPzAsync(_stringInputPopup.GetValue()),
            onCancel: ShowSkipWzDialog);
    }

    private async Task SaveWorkPzAsync(string? wzNumber = null)
    {
        _mainLoader?.ShowLoader();

        // wzNumber is null when the user skipped the number, so the PZ is saved as SavedWork
        // without one.
        var resp = await WorkPzHttpService.UpdateState(new UpdatePzStateRequest(WorkPzId, WorkPZState.SavedWork, wzNumber));
        if (resp.IsFailure)
        {
            ToastService.ShowError(resp.Error?.Detail ?? Localizer[GlobalResources.Common_Errors_SomethingWentWrong]);
            _mainLoader?.HideLoader();
            return;
        }

        _mainLoader?.HideLoader();
        // The page is reloaded so that it shows the PZ state returned by the server after the
        // update.
        await LoadWorkPzDetails();
    }

    private async Task GeneratePzErpAsync()
    {
        _mainLoader?.ShowLoader();

        // The document date is the device's local time, passed as a DateTime without its offset.
        var resp = await WorkPzHttpService.GenerateDeliveryDocument(new CreateDeliveryDocumentFromPzRequest(WorkPzId, TimeProvider.System.GetLocalNow().DateTime));
        if (resp.IsFailure)
        {
            ToastService.ShowError(resp.Error?.Detail ?? Localizer[GlobalResources.Common_Errors_SomethingWentWrong]);
            _mainLoader?.HideLoader();
            return;
        }

        _mainLoader?.HideLoader();
        // On success the page leaves by going one step back in the browser history.
        NavigationManager.NavigateTo("javascript:history.back()");
    }

    private async Task HandleDeletePosition(WorkPZPositionDto position)
    {
        // Except returns a distinct set difference, so besides removing the position locally it
        // also collapses any duplicates; e.g. [A, A, B] minus [B] gives [A].
        _currentPositions = _currentPositions.Except([position]);
        StateHasChanged();
    }

    private async Task HandleSavePosition(WorkPZPositionDto position)
    {
        // Only asks for a re-render of the page.
        StateHasChanged();
    }

    public void Dispose()
    {
        ContextMenuBuilder.ClearMenuItems();
    }
}
