/*
 * A self-contained Blazor popup that asks for one decimal quantity. A caller invokes ShowDialog
 * with a title and confirm and cancel callbacks; it stores the callbacks, resets the value to 1,
 * makes the popup visible and focuses the numeric field once it has rendered. The field writes
 * each edit back into _value. The confirm button runs Validate against zero and the optional
 * ceiling from SetMaxValue before calling the confirm callback, while cancel calls its callback
 * without checks. Either path then hides the popup, and callers read the entered number through
 * GetValue.
 */
using System;
using System.Threading.Tasks;
using belvitor.garrono.mobile.Localization.Resources;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;

namespace belvitor.garrono.mobile.Shared.Components.Common.Dialogs;

public class DecimalInputPopup : ComponentBase
{
    /// <summary>
    /// Upper bound checked by Validate; it stays at decimal.MaxValue unless SetMaxValue is called,
    /// and later ShowDialog calls do not reset it.
    /// </summary>
    private decimal _maxValue { get; set; } = decimal.MaxValue;

    private EventCallback OnCancel { get; set; }

    private EventCallback<decimal> OnConfirm { get; set; }

    private decimal _value { get; set; }

    private string _title { get; set; }

    /// <summary>
    /// Set by the reference capture during render, so it is null until the popup has rendered
    /// visible at least once; ShowDialog therefore waits for a render before focusing it.
    /// </summary>
    private MudBlazor.MudNumericField<decimal>? _inputField;

    private bool isVisible = false;

    [Inject]
    public required Blazored.Toast.Services.IToastService ToastService { get; set; }

    [Inject]
    public required IStringLocalizer<Localization.Resources.GlobalResources> Localizer { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (isVisible)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "popup");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "popup-content");
            // Stops clicks inside the content from bubbling to onclick handlers on enclosing
            // elements.
            builder.AddEventStopPropagationAttribute(4, "onclick", true);

            builder.OpenElement(5, "label");
            builder.AddAttribute(6, "for", "decimalInput");
            // The title is inserted as raw markup, so HTML tags in it are rendered rather than
            // shown as text.
            builder.AddContent(7, (MarkupString)_title);
            builder.CloseElement();

            builder.OpenComponent<MudBlazor.MudNumericField<decimal>>(8);
            builder.AddComponentParameter(9, "InputId", "decimalInput");
            builder.AddComponentParameter(10, "Step", 1m);
            builder.AddComponentParameter(11, "Min", 0m);
            builder.AddComponentParameter(12, "Value", _value);
            // Two-way binding: each change in the field is copied into _value, which Validate and
            // GetValue read.
            builder.AddComponentParameter(13, "ValueChanged", EventCallback.Factory.Create<decimal>(this, value => _value = value));
            builder.AddComponentReferenceCapture(14, component => _inputField = (MudBlazor.MudNumericField<decimal>)component);
            builder.CloseComponent();

            builder.OpenElement(15, "div");
            builder.AddAttribute(16, "class", "popup-buttons");
            builder.OpenElement(17, "button");
            builder.AddAttribute(18, "class", "btn btn-cancel");
            builder.AddAttribute(19, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, HandleCancelClick));
            builder.AddContent(20, (string)Localizer[GlobalResources.Label_Cancel]);
            builder.CloseElement();
            builder.OpenElement(21, "button");
            builder.AddAttribute(22, "class", "btn btn-confirm");
            builder.AddAttribute(23, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, HandleConfirmClick));
            builder.AddContent(24, (string)Localizer[GlobalResources.Label_Confirm]);
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
        }
    }

    /// <summary>
    /// Returns the last entered value, or the reset value 1; the nullable return type never carries
    /// null here.
    /// </summary>
    public decimal? GetValue() =>
        _value;

    /// <summary>
    /// Returns this so the call can be chained, e.g. popup.SetMaxValue(6).ShowDialog(...).
    /// </summary>
    public DecimalInputPopup SetMaxValue(decimal value)
    {
        _maxValue = value;
        return this;
    }

    public async void ShowDialog(string title, Func<Task> onConfirm, Func<Task> onCancel)
    {
        // Using this as the receiver makes the component re-render after the callback runs. A
        // parameterless delegate also ignores the decimal passed on confirm, so callers read the
        // value through GetValue.
        OnConfirm = EventCallback.Factory.Create<decimal>(this, onConfirm);
        OnCancel = EventCallback.Factory.Create(this, onCancel);

        isVisible = true;
        _value = 1;
        _title = title;
        StateHasChanged();
        // StateHasChanged only queues the render while another one runs; yielding lets it run, so
        // the field is there to focus.
        await Task.Yield();

        await _inputField!.FocusAsync();
    }

    /// <summary>
    /// Same steps as the Func&lt;Task&gt; overload, but with synchronous callbacks.
    /// </summary>
    public async void ShowDialog(string title, Action onConfirm, Action onCancel)
    {
        OnConfirm = EventCallback.Factory.Create<decimal>(this, onConfirm);
        OnCancel = EventCallback.Factory.Create(this, onCancel);

        isVisible = true;
        _value = 1;
        _title = title;
        StateHasChanged();
        await Task.Yield();

        await _inputField!.FocusAsync();
    }

    public async void ShowDialog(string title, Func<Task> onConfirm, Action onCancel)
    {
        OnConfirm = EventCallback.Factory.Create<decimal>(this, onConfirm);
        OnCancel = EventCallback.Factory.Create(this, onCancel);

        isVisible = true;
        _value = 1;
        _title = title;
        StateHasChanged();
        await Task.Yield();

        await _inputField!.FocusAsync();
    }

    private async Task HandleCancelClick()
    {
        if (OnCancel.HasDelegate)
        {
            await OnCancel.InvokeAsync();
        }

        // No explicit StateHasChanged is needed: the click arrives as an EventCallback bound to
        // this component, which re-renders it after the handler completes and so removes the
        // popup.
        isVisible = false;
    }

    private async Task HandleConfirmClick()
    {
        // Invalid input keeps the popup open with an error toast and skips the callback.
        if (!Validate())
        {
            return;
        }

        if (OnConfirm.HasDelegate)
        {
            await OnConfirm.InvokeAsync(_value);
        }

        isVisible = false;
    }

    private bool Validate()
    {
        // Example: after SetMaxValue(6), an entry of 0 or -2 fails here, 7 fails the next check,
        // and 6 passes.
        if (_value <= 0)
        {
            ToastService.ShowError(Localizer[GlobalResources.Common_Errors_ValueCannotBeZero]);
            return false;
        }

        if (_value > _maxValue)
        {            
            ToastService.ShowError(string.Format(Localizer[GlobalResources.Common_Errors_ValueCannotBeGreaterThan], _maxValue));
            return false;
        }

        return true;
    }
}
