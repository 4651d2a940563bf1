// Stand-in for the commercial AutoCompleteFieldSettings component, written for this project's
// pages: tells the parent SfAutoComplete which item property gives the suggested value.
using Microsoft.AspNetCore.Components;

namespace Syncfusion.Blazor.DropDowns;

public class AutoCompleteFieldSettings : ComponentBase
{
    [Parameter] public string Value { get; set; }
    [CascadingParameter] private IDropDownFieldsHost Host { get; set; }

    protected override void OnParametersSet() => Host?.SetFields(Value, Value);
}
