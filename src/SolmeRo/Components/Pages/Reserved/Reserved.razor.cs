/*
 * Page at /reserved, shown inside ReservedLayout, that greets the user by the name copied from
 * static MauiProgram.UserName during initialization.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using SolmeRo.Components.Layout;


namespace SolmeRo.Components.Pages.Reserved
{
    [Route("/reserved")]
    [Layout(typeof(ReservedLayout))]
    public class Reserved : ComponentBase {
        [Inject]
        private HttpClient Http { get; set; }
        [Inject] private IJSRuntime JS { get; set; }


        private string UserName { get; set; } = string.Empty;

        /// <summary>
        /// Copies the shared static value into component state; the page does not re-read it or
        /// re-render by itself afterwards.
        /// </summary>
        protected override async Task OnInitializedAsync() {
            UserName = MauiProgram.UserName;
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder) {
            builder.AddMarkupContent(0, "<h1>Area Riservata</h1>\r\n\r\nCiao ");
            // The name is HTML-encoded, so any tag characters in it show as literal text.
            builder.AddContent(1, UserName);
            builder.AddMarkupContent(2, " Benvenuto nell'area Riservata\r\n<br>\r\n<br>");
        }

    }
}
