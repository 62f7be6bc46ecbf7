/*
 * Code-behind for a single work PZ position row that lets the user delete it, mark it saved, or
 * print its barcode. Delete and save first ask a yes/no question, then call IWorkPzHttpService
 * with the position Id. A failed result shows an error toast and stops there, while a successful
 * one tells the parent through OnPositionDelete or OnPositionSave. Printing shows the loader,
 * records the barcode on the server through SetCounterPosition, and only after that sends NumerPZP
 * to the printer.
 */
using belvitor.garrono.mobile.Localization.Resources;
using belvitor.garrono.mobile.Shared.Components.Common.Dialogs;
using belvitor.garrono.mobile.Shared.Components.Common.Loaders;
using belvitor.garrono.mobile.Shared.Features.Common.API.Dto;
using belvitor.garrono.mobile.Shared.Features.Common.API.Requests;
using belvitor.garrono.mobile.Shared.Features.Common.Constants;
using belvitor.garrono.mobile.Shared.Features.Printing;
using belvitor.garrono.mobile.Shared.Features.WorkPZs.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Blazored.Toast.Services;

namespace belvitor.garrono.mobile.Shared.Components.WorkPz; 
public partial class WorkPzPositionView : ComponentBase
{
    /// <summary>
    /// Both references start as null-forgiven and every use goes through ?., so if the dialog or
    /// loader is not set, the call does nothing instead of throwing.
    /// </summary>
    private YesNoDialog _yesNoDialog = null!;
    private MainLoader _mainLoader = null!;

    [Parameter]
    public required WorkPZPositionDto Position { get; set; }

    [Parameter]
    public EventCallback<WorkPZPositionDto> OnPositionDelete { get; set; }

    [Parameter]
    public EventCallback<WorkPZPositionDto> OnPositionSave { get; set; }

    [Parameter]
    public int Index { get; set; }

    [Parameter]
    public decimal SumCount { get; set; }

    [Inject]
    public required IWorkPzHttpService WorkPzHttpService { get; set; }

    [Inject]
    public required IToastService ToastService { get; set; }

    [Inject]
    public required IStringLocalizer<GlobalResources> Localizer { get; set; }

    [Inject]
    public required NavigationManager NavigationManager { get; set; }

    [Inject]
    public required IPrintService PrintService { get; set; }

    private async Task HandleDeleteClickAsync()
    {
        // Only the yes action runs the delete; the no action is an empty lambda, so cancelling
        // leaves the position untouched.
        _yesNoDialog?.ShowDialog(
            Localizer[GlobalResources.Question_WorkPositionDelete],
            () => DeletePositionAsync(),
            () => { }
        );
    }

    private async Task HandleSaveClickAsync()
    {
        _yesNoDialog?.ShowDialog(
            Localizer[GlobalResources.Question_WorkPositionSave],
            () => SavePositionAsync(),
            () => { }
        );
    }
    
    private async Task HandleBarcodeClickAsync()
    {
        await GenerateAndPrintBarcode();
    }
    
    private async Task DeletePositionAsync()
    {
        var request = new DeleteByIdRequest(Position.Id);
        var result = await WorkPzHttpService.DeletePosition(request);

        // The toast uses the API's error detail and falls back to the generic localized message
        // when the error or its Detail is null; in that case the parent is not notified.
        if (result.IsFailure)
        {
            ToastService.ShowError(result.Error?.Detail ?? Localizer[GlobalResources.Api_Errors_Generic]);
            return;
        }
        
        if (OnPositionDelete.HasDelegate)
            await OnPositionDelete.InvokeAsync(Position);
    }

    private async Task SavePositionAsync()
    {
        var request = new UpdateWorkPZPositionByIdRequest(Position.Id);
        var result = await WorkPzHttpService.SetSavedPosition(request);

        if (result.IsFailure)
        {
            ToastService.ShowError(result.Error?.Detail ?? Localizer[GlobalResources.Api_Errors_Generic]);
            return;
        }
        
        // Position is the same object the parent passed in, so setting IsSaved here also changes
        // what the parent holds before the callback fires; StateHasChanged re-renders the row with
        // the saved flag.
        Position.IsSaved = true;
        StateHasChanged();
        
        if (OnPositionSave.HasDelegate)
            await OnPositionSave.InvokeAsync(Position);
    }

    private async Task GenerateAndPrintBarcode()
    {
        _mainLoader?.ShowLoader();
        
        // Printing happens only after the server accepts the counter update; on failure the loader
        // is hidden here, because the hide at the end is never reached.
        if (!await MarkBarcodeAsGeneratedAsync())
        {
            _mainLoader?.HideLoader();
            return;
        }

        // A failed print only shows a toast; the counter update already made on the server stays
        // as it is.
        await PrintBarcodeAsync();
        
        _mainLoader?.HideLoader();
    }
    
    private async Task<bool> MarkBarcodeAsGeneratedAsync()
    {
        var request = new UpdateWorkPZPositionByIdRequest(Position.Id);
        var result = await WorkPzHttpService.SetCounterPosition(request);

        if (result.IsFailure)
        {
            ToastService.ShowError(result.Error?.Detail ?? Localizer[GlobalResources.Api_Errors_Generic]);
            return false;
        }

        StateHasChanged();
        return true;
    }
    
    private async Task PrintBarcodeAsync()
    {
        var printResult = await PrintService.PrintDefaultZplAsync(Position.NumerPZP);

        // Any status other than Success is reported to the user as the localized connection error,
        // whatever the actual cause.
        if (printResult != ZebraPrintResultStatus.Success)
            ToastService.ShowError(Localizer[GlobalResources.ConnectionError]);
    }
}
