/*
 * Root router. It finds the page for the current URL among routable components in the assembly
 * that contains MainLayout, and renders it through AuthorizeRouteView with MainLayout as the
 * default layout. When the user is not authorized for the page, as can happen with pages marked
 * [Authorize] such as Finder, it renders RedirectToLogin instead. After each navigation,
 * FocusOnNavigate moves focus to the element matching its selector.
 */
using belvitor.garrono.mobile.Shared.Layout;
using Microsoft.AspNetCore.Components;

namespace belvitor.garrono.mobile.Shared;

public class Routes : ComponentBase
{
  protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
  {
    __builder.OpenComponent<global::Microsoft.AspNetCore.Components.Routing.Router>(0);
    // Only routable components in this assembly are discovered; a page defined in another assembly
    // would not be reached.
    __builder.AddComponentParameter(1, "AppAssembly", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Reflection.Assembly>(typeof(global::belvitor.garrono.mobile.Shared.Layout.MainLayout).Assembly));
    __builder.AddAttribute(2, "Found", (global::Microsoft.AspNetCore.Components.RenderFragment<global::Microsoft.AspNetCore.Components.RouteData>)((routeData) => (__builder2) => {
      __builder2.OpenComponent<global::Microsoft.AspNetCore.Components.Authorization.AuthorizeRouteView>(3);
      __builder2.AddComponentParameter(4, "RouteData", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.RouteData>(routeData));
      __builder2.AddComponentParameter(5, "DefaultLayout", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Type>(typeof(global::belvitor.garrono.mobile.Shared.Layout.MainLayout)));
      // Receives the authentication state as context but ignores it, so every unauthorized case
      // gets the same redirect.
      __builder2.AddAttribute(6, "NotAuthorized", (global::Microsoft.AspNetCore.Components.RenderFragment<global::Microsoft.AspNetCore.Components.Authorization.AuthenticationState>)((context) => (__builder3) => {
      __builder3.OpenComponent<global::belvitor.garrono.mobile.Shared.Components.Common.Controls.RedirectToLogin>(7);
      __builder3.CloseComponent();
      }
      ));
      __builder2.CloseComponent();
      __builder2.AddMarkupContent(8, "\r\n        ");
      __builder2.OpenComponent<global::Microsoft.AspNetCore.Components.Routing.FocusOnNavigate>(9);
      __builder2.AddComponentParameter(10, "RouteData", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.RouteData>(routeData));
      // CSS selector for the element to focus. Finder renders its title as a p rather than an h1,
      // so the selector matches nothing on that page.
      __builder2.AddComponentParameter(11, "Selector", (object)"h1");
      __builder2.CloseComponent();
      }
      ));
    __builder.CloseComponent();
  }
}
