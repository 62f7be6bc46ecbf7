/*
 * Blazor page at /finder, open only to authorized users, that looks up work positions by a code
 * and shows each match as a tappable card with a details popup. A code reaches the page either
 * from the search box or from the injected scanner. Both paths set _searchTerm and call
 * SearchForPositions, which replaces foundPositions. BuildRenderTree rebuilds the cards from that
 * field on every render. Tapping a card stores selectedPosition and sets isPopupVisible; the
 * popup's buttons then act on selectedPosition to mark and print a barcode, open the position's PZ
 * page, or close. The scanner subscription is taken in OnInitialized and released in Dispose.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Blazored.Toast.Services;
using belvitor.garrono.mobile.Localization.Resources;
using belvitor.garrono.mobile.Shared.Features.Common.API.Dto;
using belvitor.garrono.mobile.Shared.Features.Common.API.Requests;
using belvitor.garrono.mobile.Shared.Components.Common.Loaders;
using belvitor.garrono.mobile.Shared.Features.Common.API.Responses;
using belvitor.garrono.mobile.Shared.Features.Common.Constants;
using belvitor.garrono.mobile.Shared.Features.Printing;
using belvitor.garrono.mobile.Shared.Features.WorkPZs.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using belvitor.garrono.mobile.Shared.Features.DataWedge;
using belvitor.garrono.mobile.Shared.Features.DataWedge.Models;
using belvitor.garrono.mobile.Shared.Features.DataWedge.Services;

namespace belvitor.garrono.mobile.Shared.Pages;

[Authorize]
[Route("/finder")]
public sealed class Finder : ComponentBase, IDisposable
{
  /// <summary>
  /// Bare attribute added to every rendered element so that style rules keyed on it match the whole
  /// page. The same value is also written literally inside the search icon markup string, so
  /// changing this constant alone would leave that icon with the old value.
  /// </summary>
  private const string ScopeAttribute = "b-fdr3fyn2gj";

  [Inject]
  public required IStringLocalizer<GlobalResources> Localizer { get; set; }
  [Inject]
  public required IWorkPzHttpService WorkPzHttpService { get; set; }
  [Inject]
  public required IToastService ToastService { get; set; }
  [Inject]
  public required NavigationManager NavigationManager { get; set; }
  [Inject]
  public required IPrintService PrintService { get; set; }
  [Inject]
  public required IDWScanner DWScanner { get; set; }

  /// <summary>
  /// Current query. The input's change binder and scans write it; SearchForPositions reads it when
  /// building the request.
  /// </summary>
  private string _searchTerm = string.Empty;
  /// <summary>
  /// Results of the last successful search. It starts empty, so no cards render at first, and each
  /// success replaces it rather than appending to it.
  /// </summary>
  private IEnumerable<WorkPzPositionDetailsDto> foundPositions = [];
  /// <summary>
  /// Set by the component reference capture in BuildRenderTree, so it is null until the first
  /// render; every use goes through ?. and does nothing while null.
  /// </summary>
  private MainLoader? _mainLoader;

  /// <summary>
  /// True while the search box has focus. OnZebraScan checks it so a scan cannot overwrite text the
  /// user is typing.
  /// </summary>
  private bool _isInputFocused = false;
  /// <summary>
  /// Position shown in the popup and used by its buttons. Only ShowPopup sets it, and ClosePopup
  /// does not clear it, so it keeps the last tapped card.
  /// </summary>
  private WorkPzPositionDetailsDto? selectedPosition;
  /// <summary>
  /// Decides whether BuildRenderTree emits the popup after the cards.
  /// </summary>
  private bool isPopupVisible = false;
  
  /// <summary>
  /// Ends the scanner subscription opened in OnInitialized, so scans stop being delivered to this
  /// page once it is disposed.
  /// </summary>
  public void Dispose()
  {
    DWScanner.Unsubscribe();
  }
  
  protected override void OnInitialized()
  {
    base.OnInitialized();
    // Wraps OnZebraScan in an EventCallback bound to this component, so each scan is dispatched
    // like a UI event of this page.
    DWScanner.Subscribe(EventCallback.Factory.Create<ScannerObject>(this, OnZebraScan));
  }
  
  /// <summary>
  /// Replaces the query with the scanned data and searches at once. While the search box is focused
  /// the scan is dropped instead, leaving the typed text untouched.
  /// </summary>
  private async void OnZebraScan(ScannerObject scannerObject)
  {
    if (_isInputFocused) return;

    _searchTerm = scannerObject.Data;

    await SearchForPositions();
  }
  
  /// <summary>
  /// Shared by the search button and by scans. It sends _searchTerm as-is, including an empty
  /// string. On success it replaces the cards, using an empty list when Data is null so old cards
  /// disappear. On failure the previous cards stay and a not-found info toast is shown. The loader
  /// is hidden on both paths.
  /// </summary>
  private async Task SearchForPositions()
  {
    _mainLoader?.ShowLoader();
    
    var detailsByCode = new GetDetailsByCodeRequest(_searchTerm);
    ApiResponse<IEnumerable<WorkPzPositionDetailsDto>> response = await WorkPzHttpService.GetDetailsByCode(detailsByCode);

    if (response.IsSuccess)
    {
      foundPositions = response.Data ?? [];
      StateHasChanged();
    }
    else
    {
      ToastService.ShowInfo(Localizer[GlobalResources.Common_Errors_NotFound]);
    }

    _mainLoader?.HideLoader();
  }

    /// <summary>
    /// Generate button handler. It records the barcode generation on the server first and prints
    /// only if that succeeds, so a failed update never produces a label. A print failure is only
    /// reported and does not undo the server update. The loader is hidden on both the early return
    /// and the normal path.
    /// </summary>
    private async Task HandleBarcodeClickAsync()
    {
        _mainLoader?.ShowLoader();

        if (!await MarkBarcodeAsGeneratedAsync(selectedPosition!))
        {
            _mainLoader?.HideLoader();
            return;
        }

        await PrintBarcodeAsync(selectedPosition!);

        _mainLoader?.HideLoader();
    }

    /// <summary>
    /// Sends the position's Id to SetCounterPosition. On failure it shows an error toast and
    /// returns false; the toast carries the server's detail text, or a generic localized message
    /// when there is no detail. It returns true otherwise.
    /// </summary>
    private async Task<bool> MarkBarcodeAsGeneratedAsync(WorkPzPositionDetailsDto position)
    {
        var request = new UpdateWorkPZPositionByIdRequest(position.Id);
        ApiResponse response = await WorkPzHttpService.SetCounterPosition(request);

        if (response.IsFailure)
        {
            ToastService.ShowError(response.Error?.Detail ?? Localizer[GlobalResources.Api_Errors_Generic]);
            return false;
        }

        StateHasChanged();
        return true;
    }

    /// <summary>
    /// Prints the default ZPL label for the position's NumberPZP. Any status other than Success
    /// produces a connection error toast, and no result is passed back to the caller.
    /// </summary>
    private async Task PrintBarcodeAsync(WorkPzPositionDetailsDto position)
    {
        var printRes = await PrintService.PrintDefaultZplAsync(position.NumberPZP);

        if (printRes != ZebraPrintResultStatus.Success)
        {
            ToastService.ShowError(Localizer[GlobalResources.ConnectionError]);
        }
    }

    /// <summary>
    /// Opens the positions page of the PZ the selected position belongs to; for example, PzId 42
    /// goes to /work-pz-positions/42.
    /// </summary>
    private void NavigateToWorkPz()
    {
        NavigationManager.NavigateTo($"/work-pz-positions/{selectedPosition!.PzId}");
    }

    private void ShowPopup(WorkPzPositionDetailsDto position)
    {
        selectedPosition = position;
        isPopupVisible = true;
    }

    /// <summary>
    /// Shared by the overlay click and the Cancel button.
    /// </summary>
    private void ClosePopup()
    {
        isPopupVisible = false;
    }

    /// <summary>
    /// Builds the page in order: loader, title, search bar, one card per found position, and then
    /// the details popup only while isPopupVisible. Sequence numbers are fixed per call site so
    /// repeated renders can be diffed. The card loop reuses 34–40 for every card, and the two
    /// quantity branches use separate ranges.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MainLoader>(0);
        // Stores the rendered loader in _mainLoader so the async handlers can show and hide it.
        builder.AddComponentReferenceCapture(1, value => _mainLoader = (MainLoader)value);
        builder.CloseComponent();
        builder.AddMarkupContent(2, "\r\n\r\n");

        // Title
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "title");
        builder.AddAttribute(5, ScopeAttribute);
        builder.OpenElement(6, "p");
        builder.AddAttribute(7, ScopeAttribute);
        builder.AddContent(8, (string)Localizer[GlobalResources.PageTitle_Finder]);
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(9, "\r\n\r\n");

        // Search bar
        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "class", "search");
        builder.AddAttribute(12, ScopeAttribute);
        builder.OpenElement(13, "div");
        builder.AddAttribute(14, "class", "search__input");
        builder.AddAttribute(15, ScopeAttribute);
        builder.OpenElement(16, "input");
        builder.AddAttribute(17, "type", "text");
        builder.AddAttribute(18, "placeholder", (string)Localizer[GlobalResources.Label_Search]);
        // Focus tracking that OnZebraScan checks to ignore scans while the user types.
        builder.AddAttribute(19, "onfocus", EventCallback.Factory.Create<FocusEventArgs>(this, () => { _isInputFocused = true; }));
        builder.AddAttribute(20, "onblur", EventCallback.Factory.Create<FocusEventArgs>(this, () => { _isInputFocused = false; }));
        builder.AddAttribute(21, "value", BindConverter.FormatValue(_searchTerm));
        // onchange fires when the edit is committed, for example on blur, not on every keystroke,
        // so _searchTerm lags the visible text until then.
        builder.AddAttribute(22, "onchange", EventCallback.Factory.CreateBinder(this, value => { _searchTerm = value; }, _searchTerm));
        // Marks value as the attribute this binder updates, keeping the browser's value in step
        // with _searchTerm.
        builder.SetUpdatesAttributeName("value");
        builder.AddAttribute(23, ScopeAttribute);
        builder.CloseElement();
        builder.AddMarkupContent(24, "\r\n        ");
        builder.OpenElement(25, "button");
        builder.AddAttribute(26, "class", "search-button");
        builder.AddAttribute(27, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SearchForPositions));
        builder.AddAttribute(28, ScopeAttribute);
        builder.AddMarkupContent(29, "<i class=\"material-icons\" b-fdr3fyn2gj>search</i>");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(30, "\r\n\r\n");

        // Result cards
        builder.OpenElement(31, "div");
        builder.AddAttribute(32, "class", "cards");
        builder.AddAttribute(33, ScopeAttribute);
        // Enumerated on every render. Each card's lambda captures its own loop variable, so
        // tapping a card opens the popup for exactly that position.
        foreach (var position in foundPositions)
        {
            builder.OpenElement(34, "div");
            builder.AddAttribute(35, "class", "card");
            builder.AddAttribute(36, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ShowPopup(position)));
            builder.AddAttribute(37, ScopeAttribute);
            builder.OpenElement(38, "p");
            builder.AddAttribute(39, ScopeAttribute);
            builder.AddContent(40, position.NumberPZP);
            builder.CloseElement();
            builder.CloseElement();
        }
        builder.CloseElement();

        // Everything below is the popup. Returning here leaves it out of the tree entirely instead
        // of hiding it.
        if (!isPopupVisible)
        {
            return;
        }

        // Details popup
        builder.OpenElement(41, "div");
        builder.AddAttribute(42, "class", "popup");
        // Clicking the overlay around the content closes the popup.
        builder.AddAttribute(43, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ClosePopup));
        builder.AddAttribute(44, ScopeAttribute);
        builder.OpenElement(45, "div");
        builder.AddAttribute(46, "class", "popup-content");
        // Stops clicks inside the content from reaching the overlay's close handler, so the
        // buttons and fields can be tapped without closing the popup.
        builder.AddEventStopPropagationAttribute(47, "onclick", true);
        builder.AddAttribute(48, ScopeAttribute);

        builder.OpenElement(49, "div");
        builder.AddAttribute(50, "class", "item");
        builder.AddAttribute(51, ScopeAttribute);
        builder.OpenElement(52, "span");
        builder.AddAttribute(53, ScopeAttribute);
        builder.AddContent(54, (string)Localizer[GlobalResources.Label_Number]);
        builder.AddContent(55, ":");
        builder.CloseElement();
        builder.AddMarkupContent(56, "\r\n                ");
        builder.OpenElement(57, "p");
        builder.AddAttribute(58, ScopeAttribute);
        // ShowPopup sets selectedPosition before making the popup visible; the ?. only satisfies
        // its nullable type.
        builder.AddContent(59, selectedPosition?.NumberPZP);
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(60, "\r\n            ");

        builder.OpenElement(61, "div");
        builder.AddAttribute(62, "class", "item");
        builder.AddAttribute(63, ScopeAttribute);
        builder.OpenElement(64, "span");
        builder.AddAttribute(65, ScopeAttribute);
        builder.AddContent(66, (string)Localizer[GlobalResources.Label_Name]);
        builder.AddContent(67, ":");
        builder.CloseElement();
        builder.AddMarkupContent(68, "\r\n                ");
        builder.OpenElement(69, "p");
        builder.AddAttribute(70, ScopeAttribute);
        builder.AddContent(71, selectedPosition?.WytworName);
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(72, "\r\n            ");

        builder.OpenElement(73, "div");
        builder.AddAttribute(74, "class", "item");
        builder.AddAttribute(75, ScopeAttribute);
        builder.OpenElement(76, "span");
        builder.AddAttribute(77, ScopeAttribute);
        builder.AddContent(78, (string)Localizer[GlobalResources.Label_Identifier]);
        builder.AddContent(79, ":");
        builder.CloseElement();
        builder.AddMarkupContent(80, "\r\n                ");
        builder.OpenElement(81, "p");
        builder.AddAttribute(82, ScopeAttribute);
        builder.AddContent(83, selectedPosition?.WytworIdm);
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(84, "\r\n            ");

        builder.OpenElement(85, "div");
        builder.AddAttribute(86, "class", "item");
        builder.AddAttribute(87, ScopeAttribute);
        // Shows the confirmed quantity when it is above zero and the PZ quantity otherwise. For
        // example, QuantityConfirmed 0 shows Quantity instead; a null value also takes the else
        // branch, because a lifted > comparison with null is false.
        if (selectedPosition?.QuantityConfirmed > 0)
        {
            builder.OpenElement(88, "span");
            builder.AddAttribute(89, ScopeAttribute);
            builder.AddContent(90, (string)Localizer[GlobalResources.Label_QuantityConfirmed]);
            builder.AddContent(91, ":");
            builder.CloseElement();
            builder.AddMarkupContent(92, "\r\n                    ");
            builder.OpenElement(93, "p");
            builder.AddAttribute(94, ScopeAttribute);
            builder.AddContent(95, (object?)selectedPosition?.QuantityConfirmed);
            builder.CloseElement();
        }
        else
        {
            builder.OpenElement(96, "span");
            builder.AddAttribute(97, ScopeAttribute);
            builder.AddContent(98, (string)Localizer[GlobalResources.Label_QuantityPz]);
            builder.AddContent(99, ":");
            builder.CloseElement();
            builder.AddMarkupContent(100, "\r\n                    ");
            builder.OpenElement(101, "p");
            builder.AddAttribute(102, ScopeAttribute);
            builder.AddContent(103, (object?)selectedPosition?.Quantity);
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.AddMarkupContent(104, "\r\n            ");

        builder.OpenElement(105, "div");
        builder.AddAttribute(106, "class", "item");
        builder.AddAttribute(107, ScopeAttribute);
        builder.OpenElement(108, "span");
        builder.AddAttribute(109, ScopeAttribute);
        builder.AddContent(110, (string)Localizer[GlobalResources.Label_QuantityAvailableErp]);
        builder.AddContent(111, ":");
        builder.CloseElement();
        builder.AddMarkupContent(112, "\r\n                ");
        builder.OpenElement(113, "p");
        builder.AddAttribute(114, ScopeAttribute);
        builder.AddContent(115, (object?)selectedPosition?.QuantityAvailableErp);
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(116, "\r\n            ");

        builder.OpenElement(117, "div");
        builder.AddAttribute(118, "class", "item");
        builder.AddAttribute(119, ScopeAttribute);
        builder.OpenElement(120, "span");
        builder.AddAttribute(121, ScopeAttribute);
        builder.AddContent(122, (string)Localizer[GlobalResources.Label_NPD]);
        builder.AddContent(123, ":");
        builder.CloseElement();
        builder.AddMarkupContent(124, "\r\n                ");
        builder.OpenElement(125, "p");
        builder.AddAttribute(126, ScopeAttribute);
        builder.AddContent(127, selectedPosition?.NPD);
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(128, "\r\n            ");

        builder.OpenElement(129, "div");
        builder.AddAttribute(130, "class", "item");
        builder.AddAttribute(131, ScopeAttribute);
        builder.OpenElement(132, "span");
        builder.AddAttribute(133, ScopeAttribute);
        builder.AddContent(134, (string)Localizer[GlobalResources.Label_WzHint]);
        builder.AddContent(135, ":");
        builder.CloseElement();
        builder.AddMarkupContent(136, "\r\n                ");
        builder.OpenElement(137, "p");
        builder.AddAttribute(138, ScopeAttribute);
        builder.AddContent(139, selectedPosition?.WZNumber);
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(140, "\r\n            ");

        builder.OpenElement(141, "div");
        builder.AddAttribute(142, "class", "item");
        builder.AddAttribute(143, ScopeAttribute);
        builder.OpenElement(144, "span");
        builder.AddAttribute(145, ScopeAttribute);
        builder.AddContent(146, (string)Localizer[GlobalResources.Label_EnterWzNumber]);
        builder.AddContent(147, ":");
        builder.CloseElement();
        builder.AddMarkupContent(148, "\r\n                ");
        builder.OpenElement(149, "p");
        builder.AddAttribute(150, ScopeAttribute);
        builder.AddContent(151, selectedPosition?.AdditionalWzNumber);
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(152, "\r\n            ");

        builder.OpenElement(153, "div");
        builder.AddAttribute(154, "class", "item");
        builder.AddAttribute(155, ScopeAttribute);
        builder.OpenElement(156, "span");
        builder.AddAttribute(157, ScopeAttribute);
        builder.AddContent(158, (string)Localizer[GlobalResources.Label_Order]);
        builder.AddContent(159, ":");
        builder.CloseElement();
        builder.AddMarkupContent(160, "\r\n                ");
        builder.OpenElement(161, "p");
        builder.AddAttribute(162, ScopeAttribute);
        builder.AddContent(163, selectedPosition?.ZamDostIdm);
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(164, "\r\n            ");

        builder.OpenElement(165, "div");
        builder.AddAttribute(166, "class", "item");
        builder.AddAttribute(167, ScopeAttribute);
        builder.OpenElement(168, "span");
        builder.AddAttribute(169, ScopeAttribute);
        builder.AddContent(170, (string)Localizer[GlobalResources.Label_MeltNumber]);
        builder.AddContent(171, ":");
        builder.CloseElement();
        builder.AddMarkupContent(172, "\r\n                ");
        builder.OpenElement(173, "p");
        builder.AddAttribute(174, ScopeAttribute);
        builder.AddContent(175, selectedPosition?.MeltNumber);
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(176, "\r\n            ");

        // Popup actions
        builder.OpenElement(177, "div");
        builder.AddAttribute(178, "class", "buttons");
        builder.AddAttribute(179, ScopeAttribute);
        builder.OpenElement(180, "button");
        builder.AddAttribute(181, "class", "generate");
        // Runs the mark-then-print sequence; the popup stays open afterwards.
        builder.AddAttribute(182, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, HandleBarcodeClickAsync));
        builder.AddAttribute(183, ScopeAttribute);
        builder.AddContent(184, (string)Localizer[GlobalResources.Label_GenerateBarcode]);
        builder.CloseElement();
        builder.AddMarkupContent(185, "\r\n                ");
        builder.OpenElement(186, "button");
        builder.AddAttribute(187, "class", "goto");
        builder.AddAttribute(188, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, NavigateToWorkPz));
        builder.AddAttribute(189, ScopeAttribute);
        builder.AddContent(190, (string)Localizer[GlobalResources.Label_ShowWorkPz]);
        builder.CloseElement();
        builder.AddMarkupContent(191, "\r\n                ");
        builder.OpenElement(192, "button");
        builder.AddAttribute(193, "class", "close");
        // Cancel shares ClosePopup with the overlay click.
        builder.AddAttribute(194, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ClosePopup));
        builder.AddAttribute(195, ScopeAttribute);
        builder.AddContent(196, (string)Localizer[GlobalResources.Label_Cancel]);
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
    }
}
