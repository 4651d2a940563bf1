// Stand-in for the commercial SfSwitch component, written for this project's pages: the checkbox
// of SfCheckBox styled as a switch, bound to a bool or bool? Checked through CheckedChanged.
namespace Syncfusion.Blazor.Buttons;

public class SfSwitch<TChecked> : SfCheckBox<TChecked>
{
    private protected override (string CssClass, string Role) Look => ("e-switch-wrapper form-check form-switch", "switch");
}
