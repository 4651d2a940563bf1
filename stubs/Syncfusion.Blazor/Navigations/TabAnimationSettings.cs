// Stand-in for the commercial TabAnimationSettings, TabAnimationPrevious and TabAnimationNext
// components, written for this project's pages: they accept the settings; the tabs do not animate.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Syncfusion.Blazor.Navigations;

public class TabAnimationSettings : ComponentBase
{
    /// <summary>TabAnimationPrevious and TabAnimationNext.</summary>
    [Parameter] public RenderFragment ChildContent { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder) => builder.AddContent(0, ChildContent);
}

public class TabAnimationPrevious : ComponentBase
{
    [Parameter] public AnimationEffect Effect { get; set; }
}

public class TabAnimationNext : ComponentBase
{
    [Parameter] public AnimationEffect Effect { get; set; }
}
