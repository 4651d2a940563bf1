// Stand-in for the commercial SfSpinner component, written for this project's pages: shows its
// label with a plain spinner while Visible.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Syncfusion.Blazor.Spinner;

public enum SpinnerType { Bootstrap, Bootstrap4, Bootstrap5, CircularDotsClockWise }

public class SfSpinner : ComponentBase
{
    [Parameter] public string Label { get; set; }
    [Parameter] public string Size { get; set; }
    [Parameter] public SpinnerType Type { get; set; }
    [Parameter] public bool Visible { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (!Visible) return;
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "e-spinner-pane");
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "spinner-border");
        // Type is accepted but ignored: every Type draws the same spinner-border circle, whereas
        // Syncfusion draws a different spinner for each type.
        builder.AddAttribute(4, "style", $"width:{Size}px;height:{Size}px");
        builder.CloseElement();
        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "e-spin-label");
        builder.AddContent(7, Label);
        builder.CloseElement();
        builder.CloseElement();
    }
}
