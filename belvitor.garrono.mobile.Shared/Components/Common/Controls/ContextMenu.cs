/*
 * Draws a hamburger-style menu whose entries other code supplies at runtime. AddMenuItem,
 * AddMenuItems and ClearMenuItems change a private list and then call StateHasChanged, because
 * they are called from outside the component's own event handling and would otherwise not trigger
 * a render. BuildRenderTree emits nothing while the list is empty. Otherwise it emits a clickable
 * hamburger whose "active" class toggles on each click, with one NavLink per entry that runs that
 * entry's Action.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;

namespace belvitor.garrono.mobile.Shared.Components.Common.Controls
{
    public class ContextMenu : ComponentBase
    {
        /// <summary>
        /// CSS isolation attribute put on every element so the component's scoped styles apply; the
        /// same value is also written by hand inside the literal markup strings.
        /// </summary>
        private const string CssScope = "b-ua9izg26p0";

        /// <summary>
        /// Holds either "" or "active", so the rendered class is "hamburger " or "hamburger
        /// active".
        /// </summary>
        private string hamburgerClass = "";

        private List<MenuItem> MenuItems { get; set; } = new List<MenuItem>();

        private void ToggleHamburger()
        {
            // Each click flips the state; two clicks return to the closed, empty-class state.
            hamburgerClass = hamburgerClass == "" ? "active" : "";
        }

        public void AddMenuItem(string icon, string title, Action action)
        {
            MenuItems.Add(new MenuItem { Icon = icon, Title = title, Action = action });
            StateHasChanged(); // Auslösen der erneuten Darstellung der Komponente
        }

        public void AddMenuItems(IEnumerable<MenuItem> menuItems)
        {
            MenuItems.AddRange(menuItems);
            StateHasChanged(); // Auslösen der erneuten Darstellung der Komponente
        }

        public void ClearMenuItems()
        {
            MenuItems.Clear();
            StateHasChanged(); // Auslösen der erneuten Darstellung der Komponente
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // With no entries not even the hamburger button is rendered, so the menu only appears
            // once items have been added.
            if (MenuItems.Count == 0)
            {
                return;
            }

            // Sequence numbers are constant literals so the renderer can match nodes between
            // renders; every loop iteration reuses 11 to 22 for its own entry.
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "hamburger " + hamburgerClass);
            builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleHamburger));
            builder.AddAttribute(3, CssScope);
            builder.AddMarkupContent(4, "<div class=\"dot\" b-ua9izg26p0></div>\r\n        <div class=\"dot\" b-ua9izg26p0></div>\r\n        <div class=\"dot\" b-ua9izg26p0></div>\r\n\r\n        <div class=\"bg\" b-ua9izg26p0></div>\r\n\r\n        ");

            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "hamburger__menu");
            builder.AddAttribute(7, CssScope);

            builder.OpenElement(8, "nav");
            builder.AddAttribute(9, "class", "nav");
            builder.AddAttribute(10, CssScope);

            // One link per menu entry, icon followed by title
            foreach (var item in MenuItems)
            {
                builder.OpenComponent<NavLink>(11);
                builder.AddComponentParameter(12, "class", "nav-link");
                // The entry's Action is wrapped with this component as receiver, so the menu
                // re-renders after it runs; no stopPropagation is set, so the click also bubbles
                // to the outer hamburger div and toggles its class.
                builder.AddComponentParameter(13, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, item.Action));
                // The foreach variable is a fresh variable on each iteration, so each fragment
                // captures its own entry's icon and title.
                builder.AddAttribute(14, "ChildContent", (RenderFragment)(content =>
                {
                    content.OpenElement(15, "i");
                    content.AddAttribute(16, "class", "material-icons");
                    content.AddAttribute(17, CssScope);
                    content.AddContent(18, item.Icon);
                    content.CloseElement();
                    content.AddMarkupContent(19, "\r\n                        ");
                    content.OpenElement(20, "span");
                    content.AddAttribute(21, CssScope);
                    content.AddContent(22, item.Title);
                    content.CloseElement();
                }));
                builder.CloseComponent();
            }

            // Closes nav, then the hamburger__menu div, then the outer hamburger div, matching the
            // opening order in reverse.
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Defaults of empty strings and a no-op Action mean an entry created without setting
        /// Action still has a delegate that can be invoked.
        /// </summary>
        public sealed class MenuItem
        {
            public string Icon { get; set; } = string.Empty;
            public string Title { get; set; } = string.Empty;
            public Action Action { get; set; } = () => { };
        }
    }
}
