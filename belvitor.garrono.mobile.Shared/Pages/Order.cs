/*
 * Shows the positions of one order with counters of its work notes (WorkPZ), and records received
 * positions into the note that is in work. After the first render, LoadOrderData fetches the
 * positions and the notes at the same time and fills the shared lists that the render tree and
 * counters read. A position view raises OnPositionReceived, which goes to
 * HandlePositionConfirmation. From there the position is either added to the in-work note at once
 * or, after a yes/no dialog, added once GenerateWorkPz has created a note. Each successful create
 * reloads the data. A context menu item is registered on init and cleared in Dispose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using belvitor.garrono.mobile.Localization.Resources;
using belvitor.garrono.mobile.Shared.Components.Common.Dialogs;
using belvitor.garrono.mobile.Shared.Components.Common.Loaders;
using belvitor.garrono.mobile.Shared.Components.Order;
using belvitor.garrono.mobile.Shared.Features.Common;
using belvitor.garrono.mobile.Shared.Features.Common.API.Dto;
using belvitor.garrono.mobile.Shared.Features.Common.API.Enums;
using belvitor.garrono.mobile.Shared.Features.Common.API.Requests;
using belvitor.garrono.mobile.Shared.Features.Orders.Services;
using belvitor.garrono.mobile.Shared.Features.WorkPZs.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;

namespace belvitor.garrono.mobile.Shared.Pages;

[Authorize]
[Route("/order/{orderId:int}/{orderIdm?}")]
public sealed class Order : ComponentBase, IDisposable
{
    /// <summary>
    /// Added as an empty attribute to every element this page renders, so the page's scoped styles
    /// match them.
    /// </summary>
    private const string CssScope = "b-0u2ewv30mk";

    /// <summary>
    /// Filled by the reference captures in BuildRenderTree and null before the first render, which
    /// is why each use goes through ?.
    /// </summary>
    private MainLoader? _mainLoader;
    private YesNoDialog? _yesNoDialog;
    /// <summary>
    /// Stays 0 when the NameIdentifier claim is missing or not an integer, and CreatePz then
    /// receives UserId 0.
    /// </summary>
    private int _currentUserId;

    [Parameter] public int OrderId { get; set; }
    [Parameter] public string? OrderIdm { get; set; }

    [Inject] public required IStringLocalizer<GlobalResources> Localizer { get; set; }
    [Inject] public required NavigationManager NavigationManager { get; set; }
    [Inject] public required IOrderHttpService OrderHttpService { get; set; }
    [Inject] public required IWorkPzHttpService WorkPzHttpService { get; set; }
    [Inject] public required AuthenticationStateProvider AuthStateProvider { get; set; }
    [Inject] public required Blazored.Toast.Services.IToastService ToastService { get; set; }
    [Inject] public required ContextMenuBuilder ContextMenuBuilder { get; set; }

    /// <summary>
    /// The orders list escapes this segment with Uri.EscapeDataString, so it is unescaped here
    /// before display. An order without a document identifier comes with the segment empty.
    /// </summary>
    private string OrderIdmDecoded => Uri.UnescapeDataString(OrderIdm ?? string.Empty);

    /// <summary>
    /// Counts only notes in state InWork; drives the active counter and its zero-count class.
    /// </summary>
    private int _activeGrnWorkCopies
        => _grnWorkCopies.Count(x => x.State == WorkPZState.InWork);

    /// <summary>
    /// Every note not in InWork counts as saved, whatever its other state.
    /// </summary>
    private int _savedGrnWorkCopies
        => _grnWorkCopies.Count(x => x.State != WorkPZState.InWork);

    protected override async Task OnInitializedAsync()
    {
        // The menu item creates a note directly, without the confirmation dialog used for received
        // positions.
        ContextMenuBuilder.AddMenuItem("post_add", Localizer[GlobalResources.ContextMenu_CreateWorkPz], async () =>
        {
            await GenerateWorkPz();
        });

        var authState = await AuthStateProvider.GetAuthenticationStateAsync();

        var userIdClaim = authState.User.FindFirst(System.Security.Claims.ClaimTypes.NameIdentifier);

        // TryParse returns false for a null string, so a missing claim leaves the field unchanged.
        if (int.TryParse(userIdClaim?.Value, out var userId))
        {
            _currentUserId = userId;
        }
    }

    /// <summary>
    /// Loading runs after the first render rather than on init so that _mainLoader has been
    /// captured and the loader can be shown.
    /// </summary>
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            await LoadOrderData();
        }
    }

    /// <summary>
    /// Both lists start empty, so the first render shows no positions and both counters at 0.
    /// </summary>
    private IEnumerable<OrderPositionDto> _currentPositions = Array.Empty<OrderPositionDto>();
    private IEnumerable<WorkPZDto> _grnWorkCopies = Array.Empty<WorkPZDto>();

    private async Task LoadOrderData()
    {
        _mainLoader?.ShowLoader();

        // Both requests start before either is awaited, so they run concurrently.
        var orderPositionsTask = OrderHttpService.GetOrderPositionsAsync(OrderId);
        var grnWorkCopiesTask = WorkPzHttpService.GetWorkPZsAsync(OrderId);

        await Task.WhenAll(orderPositionsTask, grnWorkCopiesTask);

        // Awaiting a task that WhenAll has already completed only takes its result and does not
        // wait again.
        var orderPositions = await orderPositionsTask;

        // A failed request keeps the previous list and shows no message; a null Data on success
        // becomes an empty list.
        if (orderPositions.IsSuccess)
        {
            _currentPositions = orderPositions.Data ?? Array.Empty<OrderPositionDto>();
        }

        var grnWorkCopies = await grnWorkCopiesTask;

        if (grnWorkCopies.IsSuccess)
        {
            _grnWorkCopies = grnWorkCopies.Data ?? Array.Empty<WorkPZDto>();
        }

        _mainLoader?.HideLoader();

        // Needed because a call from OnAfterRenderAsync does not trigger a new render by itself.
        StateHasChanged();
    }

    /// <summary>
    /// The tuple carries the position, the received quantity and an optional melt number, in the
    /// order GenerateWorkPzPosition maps them into the request.
    /// </summary>
    private async Task HandlePositionConfirmation((OrderPositionDto, decimal, string?) receivedPosition)
    {
        // When a note is already in work, the position is added without asking.
        if (_grnWorkCopies.FirstOrDefault(x => x.State == WorkPZState.InWork) is not null)
        {
            await GenerateWorkPzPosition(receivedPosition);

            return;
        }

        // Choosing no runs the empty callback, so nothing is created and the position is not
        // recorded.
        _yesNoDialog?.ShowDialog(Localizer[GlobalResources.Question_CreateNewPz], async () =>
        {
            var success = await GenerateWorkPz();

            if (!success)
            {
                // A failed create has already shown its error, so the position is not attempted.
                return;
            }

            await GenerateWorkPzPosition(receivedPosition);
        }, () => { });
    }

    private async Task GenerateWorkPzPosition((OrderPositionDto, decimal, string?) receivedPosition)
    {
        _mainLoader?.ShowLoader();

        // Callers reach this after finding an in-work note or after creating one. Creating reloads
        // _grnWorkCopies, but a failed reload leaves the new note out of the list.
        var currentPz = _grnWorkCopies.FirstOrDefault(x => x.State == WorkPZState.InWork);

        if (currentPz is null)
        {
            ToastService.ShowError(Localizer[GlobalResources.Common_Errors_SomethingWentWrong]);
            _mainLoader?.HideLoader();
            return;
        }

        // ZamDostId comes from the note's OrderId, not from the page parameter, and IsSaved false
        // adds the position without saving it.
        var request = new CreateWorkPzPositionRequest
        {
            IsSaved = false,
            ProductId = receivedPosition.Item1.WytworId,
            WorkPzId = currentPz.Id,
            Quantity = receivedPosition.Item2,
            ZamDostId = currentPz.OrderId,
            ZamDostPozId = receivedPosition.Item1.Id,
            MeltNumber = receivedPosition.Item3 ?? "Nie podano numeru wytopu"
        };

        var response = await WorkPzHttpService.CreatePosition(request);

        if (response.IsFailure)
        {
            ToastService.ShowError(response.Error?.Detail ?? Localizer[GlobalResources.Common_Errors_SomethingWentWrong]);
        }
        else
        {
            // Reloading refreshes the positions and counters so the new entry shows.
            await LoadOrderData();
        }

        _mainLoader?.HideLoader();
    }

    /// <summary>
    /// Returns whether the note was created, so the dialog callback knows whether to go on and add
    /// the position. The loader is hidden on both paths. A true result says nothing about whether
    /// the reload that follows succeeded.
    /// </summary>
    private async Task<bool> GenerateWorkPz()
    {
        _mainLoader?.ShowLoader();

        var response = await WorkPzHttpService.CreatePz(new CreatePzRequest
        {
            OrderId = OrderId,
            UserId = _currentUserId
        });

        if (response.IsFailure)
        {
            ToastService.ShowError(response.Error?.Detail ?? Localizer[GlobalResources.Common_Errors_SomethingWentWrong]);
            _mainLoader?.HideLoader();
            return false;
        }

        await LoadOrderData();

        _mainLoader?.HideLoader();

        return true;
    }

    /// <summary>
    /// Public so the footer button's click handler can call it.
    /// </summary>
    public void NavigateTo(string url)
    {
        NavigationManager.NavigateTo(url);
    }

    public void Dispose()
    {
        // Pairs with the AddMenuItem call in OnInitializedAsync, so the item does not stay in the
        // shared menu after the page is left.
        ContextMenuBuilder.ClearMenuItems();
    }

    /// <summary>
    /// The sequence numbers are fixed per source position so that Blazor's diff can match frames
    /// between renders; the position loop reuses 16–19 for every item.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MainLoader>(0);
        builder.AddComponentReferenceCapture(1, component => _mainLoader = (MainLoader)component);
        builder.CloseComponent();
        builder.AddMarkupContent(2, "\r\n");

        builder.OpenComponent<YesNoDialog>(3);
        builder.AddComponentReferenceCapture(4, component => _yesNoDialog = (YesNoDialog)component);
        builder.CloseComponent();
        builder.AddMarkupContent(5, "\r\n\r\n");

        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "title");
        builder.AddAttribute(8, CssScope);
        builder.OpenElement(9, "p");
        builder.AddAttribute(10, CssScope);
        // The decoded document identifier fills the {0} slot of the localized title, so an order
        // without one shows the title with that part empty.
        builder.AddContent(11, string.Format(Localizer[GlobalResources.PageTitle_Order].Value, OrderIdmDecoded));
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(12, "\r\n\r\n\r\n");

        builder.OpenElement(13, "div");
        builder.AddAttribute(14, "class", "items");
        builder.AddAttribute(15, CssScope);

        for (var index = 0; index < _currentPositions.Count(); index++)
        {
            var position = _currentPositions.ElementAtOrDefault(index);

            builder.OpenComponent<OrderPositionGrnView>(16);
            builder.AddComponentParameter(17, "OrderPosition", position);
            builder.AddComponentParameter(18, "OnPositionReceived",
                EventCallback.Factory.Create<(OrderPositionDto, decimal, string?)>(this, HandlePositionConfirmation));
            // The view gets a 1-based number: the first position shows 1, the third shows 3.
            builder.AddComponentParameter(19, "Index", index + 1);
            builder.CloseComponent();
        }

        builder.CloseElement();
        builder.AddMarkupContent(20, "\r\n\r\n\r\n");

        builder.OpenElement(21, "div");
        builder.AddAttribute(22, "class", "footer");
        builder.AddAttribute(23, CssScope);

        builder.OpenElement(24, "div");
        builder.AddAttribute(25, "class", "footer__pz");
        builder.AddAttribute(26, CssScope);

        builder.OpenElement(27, "div");
        builder.AddAttribute(28, "class", "item");
        builder.AddAttribute(29, CssScope);
        builder.OpenElement(30, "div");
        builder.AddAttribute(31, "class", "label-counter");
        builder.AddAttribute(32, CssScope);
        builder.OpenElement(33, "span");
        builder.AddAttribute(34, CssScope);
        builder.AddContent(35, Localizer[GlobalResources.Label_ActiveGrnWorkCopies].Value);
        builder.AddContent(36, ":");
        builder.CloseElement();
        builder.AddMarkupContent(37, "\r\n                ");
        builder.OpenElement(38, "span");
        // For example, 0 active notes gives class "counter zero-count" and 2 gives "counter ".
        builder.AddAttribute(39, "class", "counter " + (_activeGrnWorkCopies == 0 ? "zero-count" : ""));
        builder.AddAttribute(40, CssScope);
        builder.AddContent(41, _activeGrnWorkCopies);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(42, "\r\n        ");

        builder.OpenElement(43, "div");
        builder.AddAttribute(44, "class", "item");
        builder.AddAttribute(45, CssScope);
        builder.OpenElement(46, "div");
        builder.AddAttribute(47, "class", "label-counter");
        builder.AddAttribute(48, CssScope);
        builder.OpenElement(49, "span");
        builder.AddAttribute(50, CssScope);
        builder.AddContent(51, Localizer[GlobalResources.Label_SavedGrnWorkCopies].Value);
        builder.AddContent(52, ":");
        builder.CloseElement();
        builder.AddMarkupContent(53, "\r\n                ");
        builder.OpenElement(54, "span");
        builder.AddAttribute(55, "class", "counter");
        builder.AddAttribute(56, CssScope);
        builder.AddContent(57, _savedGrnWorkCopies);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
        builder.AddMarkupContent(58, "\r\n    ");

        builder.OpenElement(59, "div");
        builder.AddAttribute(60, "class", "footer__button");
        builder.AddAttribute(61, CssScope);

        // The preview button appears when at least one note of any state exists, and it leads to
        // /work-pzs/{OrderId}.
        if (_grnWorkCopies.Any())
        {
            builder.OpenElement(62, "div");
            builder.AddAttribute(63, "class", "item");
            builder.AddAttribute(64, CssScope);
            builder.OpenElement(65, "button");
            builder.AddAttribute(66, "class", "navigate-button");
            builder.AddAttribute(67, "onclick",
                EventCallback.Factory.Create<MouseEventArgs>(this, () => NavigateTo($"/work-pzs/{OrderId}")));
            builder.AddAttribute(68, CssScope);
            builder.AddContent(69, Localizer[GlobalResources.Label_Preview].Value);
            builder.CloseElement();
            builder.CloseElement();
        }

        builder.CloseElement();
        builder.CloseElement();
    }
}
