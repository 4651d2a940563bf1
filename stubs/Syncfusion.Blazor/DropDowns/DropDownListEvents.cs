// Stand-in for the commercial DropDownListEvents component, written for this project's pages:
// hands its ValueChange handler to the parent SfDropDownList.
using Microsoft.AspNetCore.Components;

namespace Syncfusion.Blazor.DropDowns;

public class DropDownListEvents<TValue, TItem> : ComponentBase
{
    [Parameter] public EventCallback<ChangeEventArgs<TValue, TItem>> ValueChange { get; set; }
    [CascadingParameter] private SfDropDownList<TValue, TItem> Parent { get; set; }

    protected override void OnParametersSet()
    {
        if (Parent != null) Parent.Events = this;
    }
}
