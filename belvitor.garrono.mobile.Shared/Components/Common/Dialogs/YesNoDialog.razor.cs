/*
 * Shows a modal yes/no question with a localized title and two buttons. The caller calls a
 * ShowDialog overload with the question text and the two callbacks, which makes the dialog visible
 * and forces a render. Each button awaits its callback and then hides the dialog. Unlike the input
 * popups, the overlay has no click handler, so only the buttons close it.
 */
using belvitor.garrono.mobile.Localization.Resources;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;

namespace belvitor.garrono.mobile.Shared.Components.Common.Dialogs
{
    public class YesNoDialog : ComponentBase
    {
        private const string CssScope = "b-b893qm7n01";

        [Inject]
        public required IStringLocalizer<GlobalResources> Localizer { get; set; }

        /// <summary>
        /// A default EventCallback has no delegate, which the HasDelegate checks in the handlers
        /// cover.
        /// </summary>
        private EventCallback OnYes;
        private EventCallback OnNo;
        private bool isVisible = false;

        private string question = string.Empty;

        /// <summary>
        /// The callbacks are created with this dialog as receiver, so it re-renders after they run.
        /// StateHasChanged is needed because ShowDialog is called from outside this component's
        /// event handling.
        /// </summary>
        public void ShowDialog(string question, Func<Task> onYes, Func<Task> onNo)
        {
            this.question = question;
            OnYes = EventCallback.Factory.Create(this, onYes);
            OnNo = EventCallback.Factory.Create(this, onNo);
            isVisible = true;
            StateHasChanged();
        }

        public void ShowDialog(string question, Action onYes, Action onNo)
        {
            this.question = question;
            OnYes = EventCallback.Factory.Create(this, onYes);
            OnNo = EventCallback.Factory.Create(this, onNo);
            isVisible = true;
            StateHasChanged();
        }

        public void ShowDialog(string question, Func<Task> onYes, Action onNo)
        {
            this.question = question;
            OnYes = EventCallback.Factory.Create(this, onYes);
            OnNo = EventCallback.Factory.Create(this, onNo);
            isVisible = true;
            StateHasChanged();
        }

        /// <summary>
        /// The dialog is hidden only after the callback finishes; if the callback throws, isVisible
        /// stays true and the dialog remains open.
        /// </summary>
        private async Task HandleYes()
        {
            if (OnYes.HasDelegate)
            {
                await OnYes.InvokeAsync();
            }
            isVisible = false;
        }

        /// <summary>
        /// Same order as HandleYes: the callback runs first and the dialog is hidden afterwards.
        /// </summary>
        private async Task HandleNo()
        {
            if (OnNo.HasDelegate)
            {
                await OnNo.InvokeAsync();
            }
            isVisible = false;
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (!isVisible)
            {
                return;
            }

            // This overlay has no onclick, so tapping outside the dialog does nothing.
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "dialog-overlay");
            builder.AddAttribute(2, CssScope);

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "dialog");
            builder.AddAttribute(5, CssScope);

            // Header with warning icon and title
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "dialog-header");
            builder.AddAttribute(8, CssScope);
            // Literal markup carries the scope attribute by hand because it is not built through
            // AddAttribute.
            builder.AddMarkupContent(9, "<i class=\"material-icons\" b-b893qm7n01>warning</i>\r\n                ");
            builder.OpenElement(10, "h3");
            builder.AddAttribute(11, CssScope);
            builder.AddContent(12, Localizer[GlobalResources.Label_YesNoDialogTitle]);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(13, "\r\n            ");

            // Question
            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "class", "dialog-body");
            builder.AddAttribute(16, CssScope);
            // The question is added as text content, so any markup in it is shown as text rather
            // than rendered.
            builder.AddContent(17, question);
            builder.CloseElement();
            builder.AddMarkupContent(18, "\r\n            ");

            // Buttons
            builder.OpenElement(19, "div");
            builder.AddAttribute(20, "class", "dialog-footer");
            builder.AddAttribute(21, CssScope);

            builder.OpenElement(22, "button");
            builder.AddAttribute(23, "class", "btn btn-secondary");
            // No is placed before Yes in the footer; each button runs its own handler.
            builder.AddAttribute(24, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, HandleNo));
            builder.AddAttribute(25, CssScope);
            builder.AddContent(26, Localizer[GlobalResources.Label_No]);
            builder.CloseElement();
            builder.AddMarkupContent(27, "\r\n                ");

            builder.OpenElement(28, "button");
            builder.AddAttribute(29, "class", "btn btn-primary");
            builder.AddAttribute(30, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, HandleYes));
            builder.AddAttribute(31, CssScope);
            builder.AddContent(32, Localizer[GlobalResources.Label_Yes]);
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
