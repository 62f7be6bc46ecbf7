/*
 * Page where a user picks a job and a worker, enters or scans a batch code, and has the server
 * build and post an RW document chain for it. On init it subscribes to the hardware scanner and
 * loads the job and worker lists once; the autocompletes filter those lists in memory. Picking a
 * job or worker raises OnFocusRequested, which moves focus to the next field. Leaving the scan
 * field, or a scanner read, looks up the batch's melt number. Submitting or scanning with all four
 * required fields set opens a yes/no dialog. Approval either generates directly or first asks for
 * a quantity, then runs four server calls in fixed order and stops at the first failure.
 */
using System.Linq;
using Blazored.Toast.Services;
using belvitor.garrono.mobile.Localization.Resources;
using belvitor.garrono.mobile.Shared.Components.Common.Dialogs;
using belvitor.garrono.mobile.Shared.Components.Common.Loaders;
using belvitor.garrono.mobile.Shared.Features.Common.API.Dto;
using belvitor.garrono.mobile.Shared.Features.Common.API.Requests;
using belvitor.garrono.mobile.Shared.Features.Common.API.Responses;
using belvitor.garrono.mobile.Shared.Features.DataWedge.Models;
using belvitor.garrono.mobile.Shared.Features.DataWedge.Services;
using belvitor.garrono.mobile.Shared.Features.Jobs.Services;
using belvitor.garrono.mobile.Shared.Features.Products;
using MudBlazor;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;

namespace belvitor.garrono.mobile.Shared.Pages;

[Authorize]
[Route("/rw")]
public class RwGenerator : ComponentBase, IDisposable
{
    /// <summary>
    /// Added as a bare attribute to every element the page renders so the page's scoped styles,
    /// which select on this attribute, apply to them; the value must match the one those styles
    /// use.
    /// </summary>
    private const string CssScope = "b-d0fuptrzqk";
    /// <summary>
    /// SVG path markup passed as the scan field's AdornmentIcon; clicking that adornment runs
    /// GenerateDefaultBarcodePrefix.
    /// </summary>
    private const string AddCircleIcon =
        "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M12 2C6.48 2 2 6.48 2 12s4.48 10 10 10 10-4.48 10-10S17.52 2 12 2zm5 11h-4v4h-2v-4H7v-2h4V7h2v4h4v2z\"/>";

    /// <summary>
    /// Filled by the reference-capture callbacks in BuildRenderTree, so they are null until the
    /// first render; that is why they are used with null-conditional calls or after the first
    /// render.
    /// </summary>
    private MainLoader? _mainLoader;
    private YesNoDialog? _yesNoDialog;
    private MudAutocomplete<WorkerRwDto>? _workerAutocomplete;
    private MudAutocomplete<JobDto>? _jobAutocomplete;
    private MudTextField<string>? _scanInput;
    private MudTextField<string>? _annotationInput;
    private MudTextField<string>? _meltInput;
    private DecimalInputPopup? _decimalInputPopup;
    /// <summary>
    /// Loaded once in OnInitializedAsync and only filtered afterwards by SearchJobs and
    /// SearchWorkers; a failed load leaves the empty array.
    /// </summary>
    private IEnumerable<JobDto> _jobs = Array.Empty<JobDto>();
    private IEnumerable<WorkerRwDto> _workers = Array.Empty<WorkerRwDto>();

    /// <summary>
    /// Form state bound two-way in BuildRenderTree; _scannedText and _meltNumber are both required
    /// by ValidateFields, while an empty _annotation is sent as null.
    /// </summary>
    private string _scannedText = string.Empty;
    private string _annotation = string.Empty;
    private string _meltNumber = string.Empty;
    /// <summary>
    /// True while the scan field has focus; OnZebraScan drops scanner reads while it is set and
    /// OnScanInputBlur clears it.
    /// </summary>
    private bool _isInputFocused;
    private JobDto? _chosenJob;
    private WorkerRwDto? _chosenWorker;
    /// <summary>
    /// One-shot guard for RefocusMeltInput: once set, later focus events on the melt field do
    /// nothing, including the one its own FocusAsync call raises.
    /// </summary>
    private bool _meltInputRefocused;

    #region Properties

    [Inject] public required IStringLocalizer<GlobalResources> Localizer { get; set; }
    [Inject] public required IDWScanner DWScanner { get; set; }
    [Inject] public required IJobHttpService JobHttpService { get; set; }
    [Inject] public required IToastService ToastService { get; set; }
    [Inject] public required NavigationManager NavigationManager { get; set; }
    [Inject] public required IJSRuntime JSRuntime { get; set; }
    [Inject] public required IProductHttpService ProductHttpService { get; set; }

    #endregion

    /// <summary>
    /// Carries the component to focus next as a plain object; HandleFocusRequest, attached in
    /// OnInitialized, picks the action by the target's runtime type.
    /// </summary>
    private event Action<object>? OnFocusRequested;

    /// <summary>
    /// Markup is built by hand; each sequence number is a fixed constant per call site so the
    /// renderer can match nodes between renders, and computing or reusing them would break diffing.
    /// Each input passes its field as Value and writes changes back through ValueChanged.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MainLoader>(0);
        builder.AddComponentReferenceCapture(1, value => _mainLoader = (MainLoader)value);
        builder.CloseComponent();
        builder.AddMarkupContent(2, "\r\n");
        builder.OpenComponent<YesNoDialog>(3);
        builder.AddComponentReferenceCapture(4, value => _yesNoDialog = (YesNoDialog)value);
        builder.CloseComponent();
        builder.AddMarkupContent(5, "\r\n");
        builder.OpenComponent<DecimalInputPopup>(6);
        builder.AddComponentReferenceCapture(7, value => _decimalInputPopup = (DecimalInputPopup)value);
        builder.CloseComponent();
        builder.AddMarkupContent(8, "\r\n\r\n");

        builder.OpenElement(9, "div");
        builder.AddAttribute(10, "class", "title");
        builder.AddAttribute(11, CssScope);
        builder.OpenElement(12, "p");
        builder.AddAttribute(13, CssScope);
        builder.AddContent(14, Localizer[GlobalResources.PageTitle_Rw].Value);
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(15, "\r\n\r\n");

        builder.OpenElement(16, "div");
        builder.AddAttribute(17, "class", "rw-generator");
        builder.AddAttribute(18, CssScope);

        // Job selection
        builder.OpenElement(19, "div");
        builder.AddAttribute(20, "class", "select-container");
        builder.AddAttribute(21, CssScope);
        // Job picker: ToStringFunc shows ZlecIdm and ZlecNazwa, e.g. "Z12" and "Cut" display as
        // "Z12 (Cut)"; ValueChanged goes to JobValueChanged, which also sends focus on to the
        // worker picker.
        builder.OpenComponent<MudAutocomplete<JobDto>>(22);
        builder.AddComponentParameter(23, "Clearable", true);
        builder.AddComponentParameter(24, "SearchFunc", new Func<string, CancellationToken, Task<IEnumerable<JobDto>>>(SearchJobs));
        builder.AddComponentParameter(25, "FullWidth", true);
        builder.AddComponentParameter(26, "Variant", Variant.Outlined);
        builder.AddComponentParameter(27, "ToStringFunc", new Func<JobDto, string>(job => job != null ? job.ZlecIdm + " (" + job.ZlecNazwa + ")" : null!));
        builder.AddComponentParameter(28, "OpenOnFocus", true);
        builder.AddComponentParameter(29, "Value", _chosenJob);
        builder.AddComponentParameter(30, "ValueChanged", EventCallback.Factory.Create<JobDto>(this, JobValueChanged));
        builder.AddComponentParameter(31, "Class", "form-group-select");
        builder.AddComponentParameter(32, "FitContent", "false");
        builder.AddComponentParameter(33, "Label", Localizer[GlobalResources.Label_ChooseJob].Value);
        builder.AddComponentReferenceCapture(34, value => _jobAutocomplete = (MudAutocomplete<JobDto>)value);
        builder.CloseComponent();
        builder.CloseElement();
        builder.AddMarkupContent(35, "\r\n\r\n    ");

        // Worker selection
        builder.OpenElement(36, "div");
        builder.AddAttribute(37, "class", "select-container");
        builder.AddAttribute(38, CssScope);
        // Worker picker shown by WorkerName; WorkerValueChanged stores the choice and sends focus
        // on to the scan field.
        builder.OpenComponent<MudAutocomplete<WorkerRwDto>>(39);
        builder.AddComponentParameter(40, "Clearable", true);
        builder.AddComponentParameter(41, "SearchFunc", new Func<string, CancellationToken, Task<IEnumerable<WorkerRwDto>>>(SearchWorkers));
        builder.AddComponentParameter(42, "FullWidth", true);
        builder.AddComponentParameter(43, "Variant", Variant.Outlined);
        builder.AddComponentParameter(44, "ToStringFunc", new Func<WorkerRwDto, string>(worker => worker != null ? worker.WorkerName : null!));
        builder.AddComponentParameter(45, "OpenOnFocus", true);
        builder.AddComponentParameter(46, "Value", _chosenWorker);
        builder.AddComponentParameter(47, "ValueChanged", EventCallback.Factory.Create<WorkerRwDto>(this, WorkerValueChanged));
        builder.AddComponentParameter(48, "Class", "form-group-select");
        builder.AddComponentParameter(49, "FitContent", "false");
        builder.AddComponentParameter(50, "Label", Localizer[GlobalResources.Label_ChooseWorker].Value);
        builder.AddComponentReferenceCapture(51, value => _workerAutocomplete = (MudAutocomplete<WorkerRwDto>)value);
        builder.CloseComponent();
        builder.CloseElement();
        builder.AddMarkupContent(52, "\r\n\r\n    ");

        // Scanned batch
        builder.OpenElement(53, "div");
        builder.AddAttribute(54, "class", "form-group");
        builder.AddAttribute(55, CssScope);
        // Batch code field: the end adornment writes a fixed prefix, focus marks the field as
        // being typed in, and blur runs the product lookup that fills the melt number.
        builder.OpenComponent<MudTextField<string>>(56);
        builder.AddComponentParameter(57, "Class", "selectItem");
        builder.AddComponentParameter(58, "Label", Localizer[GlobalResources.Label_ScanPipeBatch].Value);
        builder.AddComponentParameter(59, "Variant", Variant.Outlined);
        builder.AddComponentParameter(60, "Adornment", Adornment.End);
        builder.AddComponentParameter(61, "AdornmentIcon", AddCircleIcon);
        builder.AddComponentParameter(62, "AdornmentColor", Color.Info);
        builder.AddComponentParameter(63, "OnAdornmentClick", EventCallback.Factory.Create<MouseEventArgs>(this, GenerateDefaultBarcodePrefix));
        builder.AddComponentParameter(64, "onfocus", EventCallback.Factory.Create<FocusEventArgs>(this, () => { _isInputFocused = true; }));
        builder.AddComponentParameter(65, "onblur", EventCallback.Factory.Create<FocusEventArgs>(this, OnScanInputBlur));
        builder.AddComponentParameter(66, "Value", _scannedText);
        builder.AddComponentParameter(67, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { _scannedText = value; }));
        builder.AddComponentReferenceCapture(68, value => _scanInput = (MudTextField<string>)value);
        builder.CloseComponent();
        builder.CloseElement();
        builder.AddMarkupContent(69, "\r\n\r\n    ");

        // Melt number
        builder.OpenElement(70, "div");
        builder.AddAttribute(71, "class", "form-group");
        builder.AddAttribute(72, CssScope);
        // Melt number field, filled by the product lookup but still editable; its focus handler
        // runs the one-time blur and refocus in RefocusMeltInput.
        builder.OpenComponent<MudTextField<string>>(73);
        builder.AddComponentParameter(74, "Class", "selectItem");
        builder.AddComponentParameter(75, "Label", Localizer[GlobalResources.Label_MeltNumber].Value);
        builder.AddComponentParameter(76, "Variant", Variant.Outlined);
        builder.AddComponentParameter(77, "onfocus", EventCallback.Factory.Create<FocusEventArgs>(this, RefocusMeltInput));
        builder.AddComponentParameter(78, "Value", _meltNumber);
        builder.AddComponentParameter(79, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { _meltNumber = value; }));
        builder.AddComponentReferenceCapture(80, value => _meltInput = (MudTextField<string>)value);
        builder.CloseComponent();
        builder.CloseElement();
        builder.AddMarkupContent(81, "\r\n\r\n    ");

        // Annotation
        builder.OpenElement(82, "div");
        builder.AddAttribute(83, "class", "form-group");
        builder.AddAttribute(84, CssScope);
        // The InputId here is the id HandleInputFocus passes to the JavaScript scroll call; the
        // large bottom margin leaves room below the field so it can be scrolled up.
        builder.OpenComponent<MudTextField<string>>(85);
        builder.AddComponentParameter(86, "Style", "margin-bottom:170px;");
        builder.AddComponentParameter(87, "Class", "selectItem");
        builder.AddComponentParameter(88, "InputId", "annotationInput");
        builder.AddComponentParameter(89, "Label", Localizer[GlobalResources.Label_Attention].Value);
        builder.AddComponentParameter(90, "onfocus", EventCallback.Factory.Create<FocusEventArgs>(this, HandleInputFocus));
        builder.AddComponentParameter(91, "Variant", Variant.Outlined);
        builder.AddComponentParameter(92, "Lines", 3);
        builder.AddComponentParameter(93, "Value", _annotation);
        builder.AddComponentParameter(94, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { _annotation = value; }));
        builder.AddComponentReferenceCapture(95, value => _annotationInput = (MudTextField<string>)value);
        builder.CloseComponent();
        builder.CloseElement();
        builder.AddMarkupContent(96, "\r\n\r\n    ");

        // Submit button
        builder.OpenElement(97, "div");
        builder.AddAttribute(98, "class", "bottom-button-container");
        builder.AddAttribute(99, CssScope);
        // Clicking runs HandleSubmitClick, which opens the confirmation only when all required
        // fields are filled and otherwise does nothing.
        builder.OpenElement(100, "button");
        builder.AddAttribute(101, "class", "bottom-button");
        builder.AddAttribute(102, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, HandleSubmitClick));
        builder.AddAttribute(103, CssScope);
        builder.AddMarkupContent(104, $"<i class=\"material-icons\" {CssScope}>receipt_long</i>\r\n            ");
        builder.OpenElement(105, "span");
        builder.AddAttribute(106, "class", "button-text");
        builder.AddAttribute(107, CssScope);
        builder.AddContent(108, Localizer[GlobalResources.Label_GenerateRwErp].Value);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
    }

    /// <summary>
    /// Releases the scanner subscription taken in OnInitialized so later scans no longer reach this
    /// page.
    /// </summary>
    public void Dispose()
    {
        DWScanner.Unsubscribe();
    }

    protected override void OnInitialized()
    {
        base.OnInitialized();

        // Creating the callback with this component as receiver makes Blazor re-render the page
        // after each scan callback returns.
        DWScanner.Subscribe(EventCallback.Factory.Create<ScannerObject>(this, OnZebraScan));
        OnFocusRequested += HandleFocusRequest;
    }

    protected override async Task OnInitializedAsync()
    {
        // Yields first, so the first render captures the loader before it is shown.
        await Task.Yield();
        _mainLoader?.ShowLoader();

        // Jobs and workers load one after the other; a failed load shows a toast and leaves that
        // list empty, and the loader is hidden after both.
        await LoadJobs();
        await LoadWorkers();

        _mainLoader?.HideLoader();
    }

    private async Task LoadJobs()
    {
        var jobs = await JobHttpService.GetJobsAsync();
        if (jobs.IsSuccess)
        {
            // Newest first by Id, e.g. Ids 3, 7, 5 become 7, 5, 3; a null Data gives an empty
            // list.
            _jobs = jobs.Data?.OrderByDescending(x => x.Id).ToList() ?? [];
        }
        else
        {
            // Prefers the server's error detail and falls back to the localized generic message.
            ToastService.ShowError(jobs.Error?.Detail ?? Localizer[GlobalResources.Api_Errors_Generic]);
        }
    }

    private async Task HandleInputFocus()
    {
        if (_annotationInput is not null)
        {
            // Calls a page-level JavaScript function by name with the field's input id so the
            // multi-line field is scrolled into view on focus.
            await JSRuntime.InvokeVoidAsync("scrollIntoViewById", _annotationInput.InputId);
        }
    }

    void GenerateDefaultBarcodePrefix(MouseEventArgs e)
    {
        // Replaces whatever was typed with the fixed prefix, then asks for focus on the scan field
        // so the user can type the rest of the code.
        _scannedText = "PZP000000";
        OnFocusRequested?.Invoke(_scanInput!);
    }

    private async Task LoadWorkers()
    {
        var workers = await JobHttpService.GetWorkersAsync();
        if (workers.IsSuccess)
        {
            // A successful response with null Data still yields an empty list.
            _workers = workers.Data ?? Array.Empty<WorkerRwDto>();
        }
        else
        {
            ToastService.ShowError(workers.Error?.Detail ?? Localizer[GlobalResources.Api_Errors_Generic]);
        }
    }

    /// <summary>
    /// Null or empty text returns the full list; otherwise a job matches when either ZlecIdm or
    /// ZlecNazwa contains the text ignoring case, e.g. "ab" matches ZlecIdm "XAB1". The token is
    /// not used.
    /// </summary>
    private async Task<IEnumerable<JobDto>> SearchJobs(string? value, CancellationToken token)
    {
        if (string.IsNullOrEmpty(value))
        {
            return _jobs;
        }

        return _jobs.Where(x =>
            x.ZlecIdm.Contains(value, StringComparison.InvariantCultureIgnoreCase) ||
            x.ZlecNazwa.Contains(value, StringComparison.InvariantCultureIgnoreCase)
        );
    }

    /// <summary>
    /// Same pattern as SearchJobs, matching only on WorkerName.
    /// </summary>
    private async Task<IEnumerable<WorkerRwDto>> SearchWorkers(string? value, CancellationToken token)
    {
        if (string.IsNullOrEmpty(value))
        {
            return _workers;
        }

        return _workers.Where(x => x.WorkerName.Contains(value, StringComparison.InvariantCultureIgnoreCase));
    }

    /// <summary>
    /// Stores the selection and then advances focus; the focus step is asynchronous and does not
    /// delay the render of the new value.
    /// </summary>
    private void JobValueChanged(JobDto value)
    {
        _chosenJob = value;

        OnFocusRequested?.Invoke(_workerAutocomplete!);
    }

    private void WorkerValueChanged(WorkerRwDto value)
    {
        _chosenWorker = value;

        OnFocusRequested?.Invoke(_scanInput!);
    }

    /// <summary>
    /// A worker autocomplete target is focused and its menu opened; a string text field is only
    /// focused; any other target, such as the job picker, is ignored. Each branch waits 500 ms
    /// before acting.
    /// </summary>
    private async void HandleFocusRequest(object target)
    {
        if (target is MudAutocomplete<WorkerRwDto> workerAutocomplete)
        {
            await Task.Delay(500);

            await workerAutocomplete.FocusAsync();
            await workerAutocomplete.OpenMenuAsync();
        }

        if (target is MudTextField<string> scanInput)
        {
            await Task.Delay(500);

            await scanInput.FocusAsync();
        }
    }

    /// <summary>
    /// Runs the chain generate RW, create goods issue, dispatch, submit. Each step method shows its
    /// own toast on failure; this method hides the loader and stops, so later steps never run. The
    /// goods issue's Data is the document id that dispatch and submit act on. Quantity is null when
    /// the batch is pipe class and the popup value otherwise. The 0 fallbacks are not reached
    /// through the confirmation path, since ValidateFields requires a job and a worker.
    /// </summary>
    private async Task HandleDocumentsGenerationAsync(decimal? quantity = null)
    {
        var request = new CreateGoodsIssueFromPzPositionRequest
        {
            OrderId = _chosenJob?.Id ?? 0,
            PzpNumber = _scannedText,
            WorkerId = _chosenWorker?.WorkerId ?? 0,
            MeltNumber = _meltNumber,
            Annotation = string.IsNullOrEmpty(_annotation) ? null : _annotation,
            Quantity = quantity
        };

        var generateRwResult = await GenerateRwAsync(request);
        if (generateRwResult?.IsSuccess == false)
        {
            _mainLoader?.HideLoader();
            return;
        }


        var goodsIssueResult = await GenerateGoodsIssueAsync(request);
        if (goodsIssueResult?.IsSuccess == false)
        {
            _mainLoader?.HideLoader();
            return;
        }

        var dispatchRequest = new DispatchRwDocumentRequest
        {
            DocumentId = goodsIssueResult!.Data,
        };
        var dispatchResult = await DispatchGoodsIssueAsync(dispatchRequest);
        if (dispatchResult?.IsSuccess == false)
        {
            _mainLoader?.HideLoader();
            return;
        }

        var submitRequest = new SubmitGoodsIssueRequest
        {
            DocumentId = goodsIssueResult.Data,
        };
        var submitResult = await SubmitGoodsIssueAsync(submitRequest);
        if (submitResult?.IsSuccess == false)
        {
            _mainLoader?.HideLoader();
            return;
        }

        // After all four steps succeed: success toast, then navigation to a javascript: URL that
        // goes back one entry in browser history.
        _mainLoader?.HideLoader();
        ToastService.ShowSuccess(Localizer[GlobalResources.Messages_RwGenerated]);
        NavigationManager.NavigateTo("javascript:history.back()", forceLoad: false);
    }

    /// <summary>
    /// Shows the loader with this step's text and calls the service. On failure it hides the loader
    /// and shows the server detail or a generic message. It returns the result in both cases so the
    /// caller decides whether to continue; the next three step methods follow the same pattern.
    /// </summary>
    private async Task<ApiResponse?> GenerateRwAsync(CreateGoodsIssueFromPzPositionRequest request)
    {
        _mainLoader?.ShowLoader();
        _mainLoader?.SetLoaderText(Localizer[GlobalResources.Messages_GeneratingRw]);

        var result = await JobHttpService.GenerateRw(request);

        if (result.IsFailure)
        {
            _mainLoader?.HideLoader();
            ToastService.ShowError(result.Error?.Detail ?? Localizer[GlobalResources.Common_Errors_SomethingWentWrong]);

            return result;
        }

        return result;
    }

    /// <summary>
    /// The int payload of a successful result is the new goods issue document id.
    /// </summary>
    private async Task<ApiResponse<int>?> GenerateGoodsIssueAsync(CreateGoodsIssueFromPzPositionRequest request)
    {
        _mainLoader?.ShowLoader();
        _mainLoader?.SetLoaderText(Localizer[GlobalResources.Messages_GeneratingGoodsIssue]);

        var result = await JobHttpService.GenerateGoodsIssue(request);

        if (result.IsFailure)
        {
            _mainLoader?.HideLoader();
            ToastService.ShowError(result.Error?.Detail ?? Localizer[GlobalResources.Common_Errors_SomethingWentWrong]);

            return result;
        }

        return result;
    }

    private async Task<ApiResponse?> DispatchGoodsIssueAsync(DispatchRwDocumentRequest request)
    {
        _mainLoader?.ShowLoader();
        _mainLoader?.SetLoaderText(Localizer[GlobalResources.Messages_DispatchingRw]);

        var result = await JobHttpService.DispatchRw(request);

        if (result.IsFailure)
        {
            _mainLoader?.HideLoader();
            ToastService.ShowError(result.Error?.Detail ?? Localizer[GlobalResources.Common_Errors_SomethingWentWrong]);

            return result;
        }

        return result;
    }

    private async Task<ApiResponse<int>?> SubmitGoodsIssueAsync(SubmitGoodsIssueRequest request)
    {
        _mainLoader?.ShowLoader();
        _mainLoader?.SetLoaderText(Localizer[GlobalResources.Messages_SubmitingGoodsIssue]);

        var result = await JobHttpService.SubmitGoodsIssue(request);

        if (result.IsFailure)
        {
            _mainLoader?.HideLoader();
            ToastService.ShowError(result.Error?.Detail ?? Localizer[GlobalResources.Common_Errors_SomethingWentWrong]);

            return result;
        }

        return result;
    }

    /// <summary>
    /// Clears the typing flag first so scanner reads are accepted again. An empty code skips the
    /// lookup. A failed lookup shows a toast and leaves _meltNumber unchanged. A success sets it,
    /// or sets it to empty when the product has no melt number.
    /// </summary>
    private async Task OnScanInputBlur()
    {
        _isInputFocused = false;

        if (string.IsNullOrEmpty(_scannedText))
        {
            return;
        }

        var result = await ProductHttpService.GetProduct(_scannedText);

        if (result.IsFailure)
        {
            ToastService.ShowError(Localizer[GlobalResources.Common_Errors_NoProductFound]);

            return;
        }

        _meltNumber = result.Data?.MeltNumber ?? string.Empty;
    }

    /// <summary>
    /// After 500 ms the flag is set before the blur and focus, so the focus event raised by
    /// FocusAsync re-enters this method and returns at once. This runs only on the first focus
    /// during the page's lifetime.
    /// </summary>
    private async Task RefocusMeltInput()
    {
        if (_meltInput is not null && !_meltInputRefocused)
        {
            await Task.Delay(500);

            _meltInputRefocused = true;
            await _meltInput.BlurAsync();
            await _meltInput.FocusAsync();
        }
    }

    /// <summary>
    /// Scanner callback. While the scan field has focus, hardware scans are dropped so they cannot
    /// overwrite what the user is typing. The scanned batch's melt number is looked up as on
    /// leaving the field, so a scan opens the confirmation only if that batch has one.
    /// </summary>
    private async void OnZebraScan(ScannerObject scannerObject)
    {
        // if user is typing, ignore
        if (_isInputFocused)
        {
            return;
        }

        // Clearing the melt number before the lookup means a failed lookup cannot leave the
        // previous batch's value in place for ValidateFields to accept.
        _scannedText = scannerObject.Data;
        _meltNumber = string.Empty;
        await OnScanInputBlur();
        // Renders the scanned code and its melt number before the confirmation dialog can appear
        // over them.
        StateHasChanged();

        // Same gate as the submit button, so a scan with all fields ready goes straight to
        // confirmation.
        if (ValidateFields())
        {
            ShowConfirmationDialog();
        }
    }

    private void HandleSubmitClick()
    {
        if (ValidateFields())
        {
            ShowConfirmationDialog();
        }
    }

    /// <summary>
    /// All four must be set: batch code, job, worker and melt number; the annotation is optional.
    /// </summary>
    private bool ValidateFields()
    {
        return !string.IsNullOrEmpty(_scannedText)
               && _chosenJob != null
               && _chosenWorker != null
               && !string.IsNullOrEmpty(_meltNumber);
    }

    /// <summary>
    /// Asks the server whether the scanned code is pipe class. A failure shows a toast and stops.
    /// If true, documents are generated with no quantity; if false, the quantity popup is prepared.
    /// The loader is hidden before either branch because those paths show it again themselves.
    /// </summary>
    private async Task HandleConfirmationApproval()
    {
        _mainLoader?.SetLoaderText(Localizer[GlobalResources.Messages_CheckingPipe]);
        _mainLoader?.ShowLoader();

        var result = await ProductHttpService.IsPzpPipeClass(_scannedText);
        if (result.IsFailure)
        {
            _mainLoader?.HideLoader();
            ToastService.ShowError(result.Error?.Detail ?? Localizer[GlobalResources.Common_Errors_SomethingWentWrong]);

            return;
        }

        if (result.Data)
        {
            _mainLoader?.HideLoader();
            await HandleDocumentsGenerationAsync();
        }
        else
        {
            _mainLoader?.HideLoader();
            await PrepareQuantityDialog();
        }
    }

    /// <summary>
    /// Fetches the product again for the values the popup needs: available ERP quantity, name, PZP
    /// number and unit. A failure shows a toast and no popup.
    /// </summary>
    private async Task PrepareQuantityDialog()
    {
        _mainLoader?.SetLoaderText(Localizer[GlobalResources.Messages_CheckingPipe]);
        _mainLoader?.ShowLoader();

        var result = await ProductHttpService.GetProduct(_scannedText);
        if (result.IsFailure)
        {
            _mainLoader?.HideLoader();
            ToastService.ShowError(result.Error?.Detail ?? Localizer[GlobalResources.Common_Errors_SomethingWentWrong]);

            return;
        }

        _mainLoader?.HideLoader();
        ShowQuantityDialog(result.Data);
    }

    /// <summary>
    /// Yes runs the pipe-class check and generation; No does nothing, so the form stays filled for
    /// another try.
    /// </summary>
    private void ShowConfirmationDialog()
    {
        _yesNoDialog?.ShowDialog(
            question: Localizer[GlobalResources.Question_GenerateRwErp],
            onYes: async () => await HandleConfirmationApproval(),
            onNo: () => { }
        );
    }

    /// <summary>
    /// The entered amount is capped at IloscDostepnaERP. The localized title format receives
    /// NumerPZP, Nazwa, IloscDostepnaERP and Jm as its four arguments. Confirming passes the
    /// popup's value as the quantity; if the popup reference is null, nothing is shown.
    /// </summary>
    private void ShowQuantityDialog(ProductDto product)
    {
        _decimalInputPopup
            ?.SetMaxValue(product.IloscDostepnaERP)
            .ShowDialog(
                title: string.Format(
                    Localizer[GlobalResources.Label_RwInput],
                    product.NumerPZP,
                    product.Nazwa,
                    product.IloscDostepnaERP,
                    product.Jm
                ),
                onConfirm: async () => await HandleDocumentsGenerationAsync(_decimalInputPopup?.GetValue()),
                onCancel: () => { }
            );
    }
}
