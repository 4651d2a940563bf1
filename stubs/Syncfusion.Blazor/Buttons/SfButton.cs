// Stand-in for the commercial SfButton component, written for this project's pages: a plain
// <button>; inside the FormButtons of a data form it submits the form.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Syncfusion.Blazor.Buttons;

public class SfButton : ComponentBase
{
    [Parameter] public RenderFragment ChildContent { get; set; }
    [Parameter] public string Content { get; set; }
    [Parameter] public string CssClass { get; set; }
    [Parameter] public string IconCss { get; set; }
    [Parameter] public bool IsPrimary { get; set; }
    [Parameter] public bool Disabled { get; set; }
    [Parameter(CaptureUnmatchedValues = true)] public Dictionary<string, object> Attributes { get; set; }

    /// <summary>Set by FormButtons: a button there submits the form around it.</summary>
    [CascadingParameter(Name = "FormButtons")] public bool InFormButtons { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "button");
        builder.AddAttribute(1, "type", InFormButtons ? "submit" : "button");
        builder.AddAttribute(2, "class", $"e-btn btn {(IsPrimary ? "btn-primary e-primary" : "btn-outline-secondary")} {CssClass}".Trim());
        builder.AddAttribute(3, "disabled", Disabled);
        builder.AddMultipleAttributes(4, Attributes);
        if (!string.IsNullOrEmpty(IconCss))
        {
            builder.OpenElement(5, "span");
            builder.AddAttribute(6, "class", IconCss);
            builder.CloseElement();
        }
        builder.AddContent(7, Content);
        builder.AddContent(8, ChildContent);
        // The icon fonts are not here: an icon-only button shows its tooltip text instead.
        if (Content == null && ChildContent == null && Attributes?.TryGetValue("title", out var title) == true)
            builder.AddContent(9, title);
        builder.CloseElement();
    }
}
