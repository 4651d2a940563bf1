// Stand-in for the commercial TabItem component, written for this project's pages: registers with
// its SfTab, takes its header text from the TabHeader in ChildContent and shows ContentTemplate
// while it is the selected tab.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Syncfusion.Blazor.Navigations;

public class TabItem : ComponentBase, IDisposable
{
    /// <summary>Holds the TabHeader.</summary>
    [Parameter] public RenderFragment ChildContent { get; set; }
    /// <summary>What the tab shows when selected.</summary>
    [Parameter] public RenderFragment ContentTemplate { get; set; }
    [CascadingParameter] private SfTab Tab { get; set; }

    internal string HeaderText { get; private set; }

    internal void SetHeaderText(string text)
    {
        if (text == HeaderText) return;
        HeaderText = text;
        Tab?.HeaderChanged();
    }

    internal void Refresh() => StateHasChanged();

    protected override void OnInitialized() => Tab?.Register(this);

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<CascadingValue<TabItem>>(0);
        builder.AddComponentParameter(1, "Value", this);
        builder.AddComponentParameter(2, "IsFixed", true);
        builder.AddComponentParameter(3, "ChildContent", ChildContent);
        builder.CloseComponent();
        if (Tab == null || Tab.IsSelected(this))
        {
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "e-item tab-pane active");
            builder.AddAttribute(6, "role", "tabpanel");
            builder.AddContent(7, ContentTemplate);
            builder.CloseElement();
        }
    }

    public void Dispose() => Tab?.Unregister(this);
}
