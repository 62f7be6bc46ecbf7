/*
 * Shows the work items of one order, whose id comes from the route. After the first render,
 * OnAfterRenderAsync fetches the items, reports a failure with a toast and stores whatever data
 * came back, then requests another render. BuildRenderTree draws a title and one WorkPzView per
 * stored item.
 */
using belvitor.garrono.mobile.Localization.Resources;
using belvitor.garrono.mobile.Shared.Components.WorkPz;
using belvitor.garrono.mobile.Shared.Features.Common.API.Dto;
using belvitor.garrono.mobile.Shared.Features.WorkPZs.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using Blazored.Toast.Services;

namespace belvitor.garrono.mobile.Shared.Pages
{
    [Route("/work-pzs/{orderId:int}")]
    [Authorize]
    public class WorkPzs : ComponentBase
    {
        private const string ScopeAttribute = "b-rbs6ajj5ev";

        [Parameter] public required int OrderId { get; set; }
        [Inject] public required IWorkPzHttpService WorkPzHttpService { get; set; }
        [Inject] public required IToastService ToastService { get; set; }
        [Inject] public required IStringLocalizer<GlobalResources> Localizer { get; set; }
        /// <summary>
        /// Starts empty, so the first render draws only the title and an empty container; a failed
        /// load with no data also leaves it empty.
        /// </summary>
        private IEnumerable<WorkPZDto> _currentWorkPzs = [];

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                var response = await WorkPzHttpService.GetWorkPZsAsync(OrderId);
                if (response.IsFailure)
                {
                    // Prefers the error detail from the response; when there is none, a localized
                    // generic message is shown.
                    ToastService.ShowError(response.Error?.Detail ?? Localizer[GlobalResources.Common_Errors_SomethingWentWrong]);
                }

                _currentWorkPzs = response.Data ?? [];
                // Needed because changes made in OnAfterRenderAsync do not trigger a render by
                // themselves.
                StateHasChanged();
            }
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "title");
            builder.AddAttribute(2, ScopeAttribute);
            builder.OpenElement(3, "p");
            builder.AddAttribute(4, ScopeAttribute);
            builder.AddContent(5, Localizer[GlobalResources.PageTitle_WorkPzs].Value);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(6, "\r\n\r\n");
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "workPz");
            builder.AddAttribute(9, ScopeAttribute);
            // Highest Id first: items with Ids 3, 7 and 5 render as 7, 5, 3.
            foreach (var workPz in _currentWorkPzs.OrderByDescending(x => x.Id))
            {
                // Every view shares sequence 10 and no key is set, so on a rerender views are
                // matched to items by position.
                builder.OpenComponent<WorkPzView>(10);
                builder.AddComponentParameter(11, "WorkPz", workPz);
                builder.CloseComponent();
            }
            builder.CloseElement();
        }
    }
}
