/*
 * Serves the root route inside the login layout and renders nothing but the login panel component,
 * passed no parameters.
 */
using belvitor.garrono.mobile.Shared.Components.Account;
using belvitor.garrono.mobile.Shared.Layout;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace belvitor.garrono.mobile.Shared.Pages
{
    [Route("/")]
    [Layout(typeof(LoginLayout))]
    public class Login : ComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<LoginPanel>(0);
            builder.CloseComponent();
        }
    }
}
