/*
 * Shows a modal that asks for one line of text of at most 30 characters, then notifies the caller.
 * A ShowDialog overload stores the title and callbacks, resets the text to empty and forces a
 * render; while hidden, nothing is rendered. The input writes back to _value on change. Confirm
 * rejects blank or overlong text with a localized toast, and otherwise invokes the confirm
 * callback and hides the popup. Cancel and a click on the overlay invoke the cancel callback and
 * hide it. The callbacks take no arguments, so the caller reads the text through GetValue.
 */
using belvitor.garrono.mobile.Localization.Resources;
using Blazored.Toast.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;

namespace belvitor.garrono.mobile.Shared.Components.Common.Dialogs
{
    public class StringInputPopup : ComponentBase
    {
        private const string CssScope = "b-lsw3zt8imw";

        [Inject]
        public required IToastService ToastService { get; set; }

        [Inject]
        public required IStringLocalizer<GlobalResources> Localizer { get; set; }

        private bool isVisible = false;
        private EventCallback OnCancel { get; set; }
        private EventCallback<string> OnConfirm { get; set; }
        /// <summary>
        /// Both fields stay null until the first ShowDialog call, so GetValue returns null if
        /// called earlier.
        /// </summary>
        private string _value { get; set; }
        private string _title { get; set; }

        /// <summary>
        /// Returns whatever the input last bound, including text that failed validation.
        /// </summary>
        public string GetValue()
        {
            return _value;
        }

        public void ShowDialog(string title, Func<Task> onConfirm, Func<Task> onCancel)
        {
            // Built from a parameterless delegate, so the string later passed to InvokeAsync does
            // not reach it.
            OnConfirm = EventCallback.Factory.Create<string>(this, onConfirm);
            OnCancel = EventCallback.Factory.Create(this, onCancel);
            isVisible = true;
            _value = string.Empty;
            _title = title;
            StateHasChanged();
        }

        public void ShowDialog(string title, Action onConfirm, Action onCancel)
        {
            OnConfirm = EventCallback.Factory.Create<string>(this, onConfirm);
            OnCancel = EventCallback.Factory.Create(this, onCancel);
            isVisible = true;
            _value = string.Empty;
            _title = title;
            StateHasChanged();
        }

        public void ShowDialog(string title, Func<Task> onConfirm, Action onCancel)
        {
            OnConfirm = EventCallback.Factory.Create<string>(this, onConfirm);
            OnCancel = EventCallback.Factory.Create(this, onCancel);
            isVisible = true;
            _value = string.Empty;
            _title = title;
            StateHasChanged();
        }

        /// <summary>
        /// Hiding happens after the callback; if the callback throws, the popup stays visible.
        /// </summary>
        private async Task HandleCancelClick()
        {
            if (OnCancel.HasDelegate)
            {
                await OnCancel.InvokeAsync();
            }
            isVisible = false;
        }

        private async Task HandleConfirmClick()
        {
            // Null, empty and whitespace-only text all fail here, so the length check below only
            // sees text with visible content.
            if (string.IsNullOrWhiteSpace(_value))
            {
                ToastService.ShowError(Localizer[GlobalResources.Common_Errors_ValueMustNotBeEmpty]);
                return;
            }

            // Count() enumerates the string's chars, so the limit is 30 UTF-16 units; e.g. 30
            // characters pass and 31 are rejected, and 30 is also passed as the format argument of
            // the localized message.
            if (_value?.Count() > 30)
            {
                ToastService.ShowError(string.Format(Localizer[GlobalResources.Common_Errors_TooManyCharacters], 30));
                return;
            }

            if (OnConfirm.HasDelegate)
            {
                await OnConfirm.InvokeAsync(_value);
            }
            // Reached only after both checks pass, so invalid text keeps the popup open.
            isVisible = false;
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (!isVisible)
            {
                return;
            }

            // Overlay: a click outside the content cancels the dialog
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "popup");
            // A click on the overlay cancels, like the Cancel button.
            builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, HandleCancelClick));
            builder.AddAttribute(3, CssScope);

            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "popup-content");
            // Keeps clicks inside the box from bubbling to the overlay and cancelling.
            builder.AddEventStopPropagationAttribute(6, "onclick", true);
            builder.AddAttribute(7, CssScope);

            // Text input
            builder.OpenElement(8, "label");
            builder.AddAttribute(9, "for", "stringInput");
            builder.AddAttribute(10, CssScope);
            builder.AddContent(11, _title);
            builder.CloseElement();
            builder.AddMarkupContent(12, "\n            ");

            builder.OpenElement(13, "input");
            builder.AddAttribute(14, "type", "text");
            builder.AddAttribute(15, "id", "stringInput");
            builder.AddAttribute(16, "class", "input-field");
            builder.AddAttribute(17, "value", BindConverter.FormatValue(_value));
            // _value is updated on the change event, when the field is committed, not on each
            // keystroke.
            builder.AddAttribute(18, "onchange", EventCallback.Factory.CreateBinder(this, (string? value) => _value = value, _value));
            builder.SetUpdatesAttributeName("value");
            builder.AddAttribute(19, CssScope);
            builder.CloseElement();
            builder.AddMarkupContent(20, "\n\n            ");

            // Buttons
            builder.OpenElement(21, "div");
            builder.AddAttribute(22, "class", "popup-buttons");
            builder.AddAttribute(23, CssScope);

            builder.OpenElement(24, "button");
            builder.AddAttribute(25, "class", "btn btn-cancel");
            builder.AddAttribute(26, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, HandleCancelClick));
            builder.AddAttribute(27, CssScope);
            builder.AddContent(28, Localizer[GlobalResources.Label_Cancel]);
            builder.CloseElement();
            builder.AddMarkupContent(29, "\n                ");

            builder.OpenElement(30, "button");
            builder.AddAttribute(31, "class", "btn btn-confirm");
            builder.AddAttribute(32, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, HandleConfirmClick));
            builder.AddAttribute(33, CssScope);
            builder.AddContent(34, Localizer[GlobalResources.Label_Confirm]);
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
