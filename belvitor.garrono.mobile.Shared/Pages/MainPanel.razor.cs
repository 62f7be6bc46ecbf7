/*
 * Builds an authorized landing page that greets the signed-in user by name and offers three tiles
 * that navigate to other pages. OnInitializedAsync reads the authentication state and keeps the
 * user, which BuildRenderTree reads for the greeting. BuildNavButton renders each tile inside its
 * own region and gives it a click handler that sends the tile's url to NavigationManager.
 */
using belvitor.garrono.mobile.Localization.Resources;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using System.Security.Claims;

namespace belvitor.garrono.mobile.Shared.Pages
{
    [Route("/main-panel")]
    [Authorize]
    public class MainPanel : ComponentBase
    {
        /// <summary>
        /// Added as a bare attribute to every element the page emits, the raw img tag included, so
        /// styles keyed on it match this page's markup.
        /// </summary>
        private const string ScopeAttribute = "b-7tpslbd170";

        [Inject] public required IStringLocalizer<GlobalResources> Localizer { get; set; }
        [Inject] public required AuthenticationStateProvider AuthStateProvider { get; set; }
        [Inject] private NavigationManager NavigationManager { get; set; } = default!;
        private ClaimsPrincipal? _currentUser;

        protected override async Task OnInitializedAsync()
        {
            // Until this await completes, a render can run with _currentUser still null.
            var authState = await AuthStateProvider.GetAuthenticationStateAsync();
            _currentUser = authState.User;
        }

        void NavigateTo(string url) => NavigationManager.NavigateTo(url);

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "title");
            builder.AddAttribute(2, ScopeAttribute);
            builder.OpenElement(3, "p");
            builder.AddAttribute(4, ScopeAttribute);
            // The localized text is used as a format string whose first placeholder receives the
            // FullName claim; with no user yet the argument is null and string.Format leaves that
            // spot empty.
            builder.AddContent(5, string.Format(Localizer[GlobalResources.Label_Welcome_WithName].Value, _currentUser?.FindFirst("FullName").Value));
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(6, "\r\n\r\n");
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "mainPanel");
            builder.AddAttribute(9, ScopeAttribute);
            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "mainPanel__buttons");
            builder.AddAttribute(12, ScopeAttribute);
            BuildNavButton(builder, 13, "orders", "order.png", GlobalResources.PageTitle_Orders);
            builder.AddMarkupContent(14, "\r\n        ");
            BuildNavButton(builder, 15, "finder", "search.png", GlobalResources.PageTitle_Finder);
            builder.AddMarkupContent(16, "\r\n        ");
            BuildNavButton(builder, 17, "rw", "webhook.png", GlobalResources.PageTitle_Rw);
            builder.CloseElement();
            builder.CloseElement();
        }

        private void BuildNavButton(RenderTreeBuilder builder, int sequence, string url, string icon, string title)
        {
            // The region gives each tile its own sequence space, so the inner numbers 0 to 10
            // repeat safely across the calls made at outer sequences 13, 15 and 17.
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "machine");
            // The lambda captures this call's url, so the first tile navigates to "orders"
            // relative to the app's base address.
            builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => NavigateTo(url)));
            builder.AddAttribute(3, ScopeAttribute);
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "icon");
            builder.AddAttribute(6, ScopeAttribute);
            builder.AddMarkupContent(7, $"<img src=\"{icon}\" {ScopeAttribute}>\r\n                ");
            builder.OpenElement(8, "p");
            builder.AddAttribute(9, ScopeAttribute);
            // Here title is a resource key, not display text.
            builder.AddContent(10, Localizer[title].Value);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }
    }
}
