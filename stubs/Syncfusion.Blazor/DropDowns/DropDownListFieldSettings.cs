// Stand-in for the commercial DropDownListFieldSettings component, written for this project's
// pages: tells the parent SfDropDownList which item properties give the value and the text.
using Microsoft.AspNetCore.Components;

namespace Syncfusion.Blazor.DropDowns;

public class DropDownListFieldSettings : ComponentBase
{
    [Parameter] public string Value { get; set; }
    [Parameter] public string Text { get; set; }
    [CascadingParameter] private IDropDownFieldsHost Host { get; set; }

    protected override void OnParametersSet() => Host?.SetFields(Value, Text);
}
