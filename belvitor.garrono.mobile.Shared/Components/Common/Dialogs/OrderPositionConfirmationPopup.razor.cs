/*
 * Shows a modal that asks for a positive decimal quantity and a non-empty melt-number text, then
 * notifies the caller. A caller opens it through a ShowDialog overload, which stores the title and
 * callbacks, resets both inputs to null and forces a render; while hidden, BuildRenderTree emits
 * nothing. Both inputs write back to _value and _textValue on change. Confirm validates them and
 * shows a localized error toast on failure; on success it invokes the confirm callback and hides
 * the popup. Cancel and a click on the overlay invoke the cancel callback and hide it, and a copy
 * button writes the text to the clipboard through JS interop.
 */
using belvitor.garrono.mobile.Localization.Resources;
using Blazored.Toast.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using System.Globalization;

namespace belvitor.garrono.mobile.Shared.Components.Common.Dialogs
{
    public class OrderPositionConfirmationPopup : ComponentBase
    {
        private const string CssScope = "b-rq622yp4fd";

        [Inject]
        public required IToastService ToastService { get; set; }

        [Inject]
        public required IStringLocalizer<GlobalResources> Localizer { get; set; }

        [Inject]
        public required IJSRuntime JSRuntime { get; set; }

        private bool isVisible = false;
        private string _title = string.Empty;
        private EventCallback OnCancel { get; set; }
        private EventCallback<(decimal value, string stringValue)> OnConfirm { get; set; }

        private decimal? _value { get; set; }
        private string? _textValue { get; set; }

        /// <summary>
        /// The confirm callback receives no arguments, so the caller reads the entered values
        /// through these two getters, typically inside that callback.
        /// </summary>
        public decimal? GetValue() => _value;
        public string? GetTextValue() => _textValue;

        /// <summary>
        /// The overloads differ only in sync or async callbacks. Each one clears both inputs so a
        /// reopened popup starts empty, and calls StateHasChanged because it is invoked from
        /// outside this component's event handlers.
        /// </summary>
        public void ShowDialog(string title, Func<Task> onConfirm, Func<Task> onCancel)
        {
            _title = title;
            // The delegate takes no parameters, so the tuple later passed to InvokeAsync is not
            // delivered to it.
            OnConfirm = EventCallback.Factory.Create<(decimal, string?)>(this, onConfirm);
            OnCancel = EventCallback.Factory.Create(this, onCancel);
            isVisible = true;
            _value = null;
            _textValue = null;
            StateHasChanged();
        }

        public void ShowDialog(string title, Action onConfirm, Action onCancel)
        {
            _title = title;
            OnConfirm = EventCallback.Factory.Create<(decimal, string?)>(this, onConfirm);
            OnCancel = EventCallback.Factory.Create(this, onCancel);
            isVisible = true;
            _value = null;
            _textValue = null;
            StateHasChanged();
        }

        public void ShowDialog(string title, Func<Task> onConfirm, Action onCancel)
        {
            _title = title;
            OnConfirm = EventCallback.Factory.Create<(decimal, string?)>(this, onConfirm);
            OnCancel = EventCallback.Factory.Create(this, onCancel);
            isVisible = true;
            _value = null;
            _textValue = null;
            StateHasChanged();
        }

        /// <summary>
        /// The popup is hidden only after the callback completes, and the render after this handler
        /// removes it; if the callback throws, isVisible stays true and the popup stays open.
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
            // Rejects an empty field, which binds as null, and any amount of zero or less; e.g. 0
            // or -1.5 shows the zero-value toast and leaves the popup open with its input intact.
            if (_value == null || _value <= 0.0m)
            {
                ToastService.ShowError(Localizer[GlobalResources.Common_Errors_ValueCannotBeZero]);
                return;
            }

            // Trimming first makes whitespace-only text count as empty; e.g. "   " is rejected the
            // same way as no text.
            if (string.IsNullOrEmpty(_textValue?.Trim()))
            {
                ToastService.ShowError(Localizer[GlobalResources.Common_Errors_MeltNumberCannotBeEmpty]);
                return;
            }

            if (OnConfirm.HasDelegate)
            {
                // _value is non-null after the first check, and _textValue is non-null after the
                // second, so the empty-string fallback is never taken here.
                await OnConfirm.InvokeAsync((_value.Value, _textValue ?? string.Empty));
            }
            // Reached only when both checks pass, so a failed validation never closes the popup.
            isVisible = false;
        }

        /// <summary>
        /// Only non-blank text is copied, through the browser's navigator.clipboard.writeText;
        /// blank text shows an error toast instead.
        /// </summary>
        private async Task CopyTextToClipboard()
        {
            if (!string.IsNullOrWhiteSpace(_textValue))
            {
                await JSRuntime.InvokeVoidAsync("navigator.clipboard.writeText", _textValue);
                ToastService.ShowSuccess(Localizer[GlobalResources.Label_CopiedToClipboard]);
            }
            else
            {
                ToastService.ShowError(Localizer[GlobalResources.Common_Errors_ValueMustNotBeEmpty]);
            }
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
            // A click on the dark overlay counts as Cancel and runs the same handler as the Cancel
            // button.
            builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, HandleCancelClick));
            builder.AddAttribute(3, CssScope);

            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "popup-content");
            // Stops clicks inside the content box from bubbling to the overlay, which would
            // otherwise cancel the dialog on every tap in a field.
            builder.AddEventStopPropagationAttribute(6, "onclick", true);
            builder.AddAttribute(7, CssScope);

            // Quantity
            builder.OpenElement(8, "label");
            builder.AddAttribute(9, "for", "decimalInput");
            builder.AddAttribute(10, CssScope);
            builder.AddContent(11, _title);
            builder.AddContent(12, ":");
            builder.CloseElement();
            builder.AddMarkupContent(13, "\r\n            ");

            builder.OpenElement(14, "input");
            builder.AddAttribute(15, "type", "number");
            builder.AddAttribute(16, "id", "decimalInput");
            // min and step only guide the browser control; the positive-value rule is enforced
            // again in HandleConfirmClick.
            builder.AddAttribute(17, "min", "0");
            builder.AddAttribute(18, "step", "0.1");
            builder.AddAttribute(19, "class", "input-field");
            // Invariant culture formats and parses with '.' as the decimal separator, which HTML
            // number inputs use, so 2.5 is written as "2.5" whatever the device culture.
            builder.AddAttribute(20, "value", BindConverter.FormatValue(_value, CultureInfo.InvariantCulture));
            // The binder updates _value on the change event, when the user commits the field, not
            // on each keystroke; SetUpdatesAttributeName tells the renderer that the browser has
            // already changed "value".
            builder.AddAttribute(21, "onchange", EventCallback.Factory.CreateBinder(this, (decimal? value) => _value = value, _value, CultureInfo.InvariantCulture));
            builder.SetUpdatesAttributeName("value");
            builder.AddAttribute(22, CssScope);
            builder.CloseElement();
            builder.AddMarkupContent(23, "\r\n            ");

            // Melt number with copy button
            builder.OpenElement(24, "label");
            builder.AddAttribute(25, "for", "textInput");
            builder.AddAttribute(26, CssScope);
            builder.AddContent(27, Localizer[GlobalResources.Label_MeltNumber]);
            builder.AddContent(28, ":");
            builder.CloseElement();
            builder.AddMarkupContent(29, "\r\n            ");

            builder.OpenElement(30, "div");
            builder.AddAttribute(31, "class", "input-with-button");
            builder.AddAttribute(32, CssScope);

            builder.OpenElement(33, "input");
            builder.AddAttribute(34, "type", "text");
            builder.AddAttribute(35, "id", "textInput");
            builder.AddAttribute(36, "class", "input-field");
            builder.AddAttribute(37, "value", BindConverter.FormatValue(_textValue));
            // Same change-event binding as the quantity, without culture because the value is
            // plain text.
            builder.AddAttribute(38, "onchange", EventCallback.Factory.CreateBinder(this, (string? value) => _textValue = value, _textValue));
            builder.SetUpdatesAttributeName("value");
            builder.AddAttribute(39, CssScope);
            builder.CloseElement();
            builder.AddMarkupContent(40, "\r\n                ");

            builder.OpenElement(41, "button");
            builder.AddAttribute(42, "class", "btn-icon");
            builder.AddAttribute(43, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CopyTextToClipboard));
            builder.AddAttribute(44, CssScope);
            builder.AddMarkupContent(45, "<i class=\"material-icons\" b-rq622yp4fd>content_copy</i>");
            builder.CloseElement();

            builder.CloseElement();
            builder.AddMarkupContent(46, "\r\n\r\n            ");

            // Buttons
            builder.OpenElement(47, "div");
            builder.AddAttribute(48, "class", "popup-buttons");
            builder.AddAttribute(49, CssScope);

            builder.OpenElement(50, "button");
            builder.AddAttribute(51, "class", "btn btn-cancel");
            // Runs the same handler as the overlay click.
            builder.AddAttribute(52, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, HandleCancelClick));
            builder.AddAttribute(53, CssScope);
            builder.AddContent(54, Localizer[GlobalResources.Label_Cancel]);
            builder.CloseElement();
            builder.AddMarkupContent(55, "\r\n                ");

            builder.OpenElement(56, "button");
            builder.AddAttribute(57, "class", "btn btn-confirm");
            // Validation happens inside HandleConfirmClick, so this button is always enabled.
            builder.AddAttribute(58, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, HandleConfirmClick));
            builder.AddAttribute(59, CssScope);
            builder.AddContent(60, Localizer[GlobalResources.Label_Confirm]);
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
