// Stand-in for the commercial AutoCompleteEvents component, written for this project's pages:
// hands its ValueChange handler to the parent SfAutoComplete.
using Microsoft.AspNetCore.Components;

namespace Syncfusion.Blazor.DropDowns;

public class AutoCompleteEvents<TValue, TItem> : ComponentBase
{
    [Parameter] public EventCallback<ChangeEventArgs<TValue, TItem>> ValueChange { get; set; }
    [CascadingParameter] private SfAutoComplete<TValue, TItem> Parent { get; set; }

    protected override void OnParametersSet()
    {
        if (Parent != null) Parent.Events = this;
    }
}
