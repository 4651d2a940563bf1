// Stand-in for the commercial SfSwitch component, written for this project's pages: a switch-styled
// checkbox bound to a bool or bool? Checked through CheckedChanged.
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Syncfusion.Blazor.Inputs;

namespace Syncfusion.Blazor.Buttons;

public class SfSwitch<TChecked> : ComponentBase
{
    [Parameter] public TChecked Checked { get; set; }
    [Parameter] public EventCallback<TChecked> CheckedChanged { get; set; }
    [Parameter] public Expression<Func<TChecked>> CheckedExpression { get; set; }
    [Parameter] public string Label { get; set; }
    [Parameter(CaptureUnmatchedValues = true)] public Dictionary<string, object> HtmlAttributes { get; set; }
    [CascadingParameter] private EditContext EditContext { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder) =>
        CheckInput.Render(builder, this, "e-switch-wrapper form-check form-switch", Checked is true, Label, HtmlAttributes, OnChangeAsync, "switch");

    private async Task OnChangeAsync(ChangeEventArgs e)
    {
        if (!InputSupport.TryConvert(e.Value is bool b ? b : Checked is not true, out TChecked value)) return;
        Checked = value;
        await CheckedChanged.InvokeAsync(value);
        InputSupport.NotifyFieldChanged(EditContext, CheckedExpression);
    }
}
