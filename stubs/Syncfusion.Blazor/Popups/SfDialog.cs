// Stand-in for the commercial dialog components (SfDialog, DialogTemplates, DialogButtons,
// DialogButton, DialogAnimationSettings), written for this project's pages: a plain modal box
// shown while Visible.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Syncfusion.Blazor.Popups;

public enum DialogEffect { None, Zoom, Fade }

public class SfDialog : ComponentBase
{
    [Parameter] public RenderFragment ChildContent { get; set; }
    [Parameter] public bool Visible { get; set; }
    [Parameter] public EventCallback<bool> VisibleChanged { get; set; }
    [Parameter] public string Width { get; set; }
    [Parameter] public string Height { get; set; }
    [Parameter] public bool IsModal { get; set; }
    [Parameter] public bool ShowCloseIcon { get; set; }
    /// <summary>
    /// Target is accepted but ignored: the box is always fixed to the browser window. Syncfusion
    /// instead places the dialog inside the Target element.
    /// </summary>
    [Parameter] public string Target { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Pressing Escape does nothing here, so only the close icon or the page's own buttons hide
        // the box. Syncfusion closes the dialog on Escape by default.
        if (!Visible) return;
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", IsModal ? "e-dlg-overlay" : null);
        builder.AddAttribute(2, "style", IsModal ? "position:fixed;inset:0;background:rgba(0,0,0,.3);z-index:1000" : null);
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "e-dialog card p-3");
        builder.AddAttribute(5, "role", "dialog");
        // Height is applied only as a minimum, so content can make the box taller. Syncfusion
        // applies Height as the dialog's height.
        builder.AddAttribute(6, "style", $"position:fixed;left:50%;top:10%;transform:translateX(-50%);width:{Width};min-height:{Height};overflow:auto;z-index:1001");
        if (ShowCloseIcon)
        {
            builder.OpenElement(7, "button");
            builder.AddAttribute(8, "type", "button");
            builder.AddAttribute(9, "class", "btn-close e-dlg-closeicon-btn");
            builder.AddAttribute(10, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Close));
            builder.CloseElement();
        }
        builder.AddContent(11, ChildContent);
        builder.CloseElement();
        builder.CloseElement();
    }

    private Task Close()
    {
        Visible = false;
        return VisibleChanged.InvokeAsync(false);
    }
}

public class DialogTemplates : ComponentBase
{
    [Parameter] public RenderFragment Header { get; set; }
    [Parameter] public RenderFragment Content { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "e-dlg-header h5");
        builder.AddContent(2, Header);
        builder.CloseElement();
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "e-dlg-content");
        builder.AddContent(5, Content);
        builder.CloseElement();
    }
}

public class DialogButtons : ComponentBase
{
    [Parameter] public RenderFragment ChildContent { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "e-footer-content d-flex gap-2 justify-content-end mt-3");
        builder.AddContent(2, ChildContent);
        builder.CloseElement();
    }
}

public class DialogButton : ComponentBase
{
    [Parameter] public string Content { get; set; }
    [Parameter] public bool IsPrimary { get; set; }
    [Parameter] public EventCallback<MouseEventArgs> OnClick { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "button");
        builder.AddAttribute(1, "type", "button");
        builder.AddAttribute(2, "class", IsPrimary ? "e-btn btn btn-primary" : "e-btn btn btn-outline-secondary");
        builder.AddAttribute(3, "onclick", OnClick);
        builder.AddContent(4, Content);
        builder.CloseElement();
    }
}

/// <summary>Accepted for the pages' markup; the stand-in dialog opens without animation.</summary>
public class DialogAnimationSettings : ComponentBase
{
    [Parameter] public DialogEffect Effect { get; set; }
}

/// <summary>Accepted for the pages' markup; they handle no dialog event.</summary>
public class DialogEvents : ComponentBase
{
}
