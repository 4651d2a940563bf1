// Stand-in for the commercial FloatLabelType enum, written for this project's pages.
namespace Syncfusion.Blazor.Inputs;

/// <summary>Never: the placeholder stays in the box; Always/Auto: it is shown as a label above the box.</summary>
public enum FloatLabelType
{
    Never,
    Always,
    Auto
}
