// Stand-in for the commercial TabHeader component, written for this project's pages: gives its
// TabItem the text of the header button.
using Microsoft.AspNetCore.Components;

namespace Syncfusion.Blazor.Navigations;

public class TabHeader : ComponentBase
{
    [Parameter] public string Text { get; set; }
    [CascadingParameter] private TabItem Item { get; set; }

    protected override void OnParametersSet() => Item?.SetHeaderText(Text);
}
