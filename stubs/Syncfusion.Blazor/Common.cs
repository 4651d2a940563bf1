// Stand-in for the commercial library's root namespace types, written for this project's pages.
namespace Syncfusion.Blazor;

/// <summary>Animation names the tab animation settings accept; the stand-in tabs do not animate.</summary>
public enum AnimationEffect
{
    None,
    SlideRightIn
}
