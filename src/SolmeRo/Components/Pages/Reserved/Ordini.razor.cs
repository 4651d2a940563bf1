/*
 * Page at /ordini, shown inside OrdiniLayout, that takes the user name from static
 * MauiProgram.UserName on initialization and renders it between a heading and a welcome line.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using SolmeRo.Components.Layout;


namespace SolmeRo.Components.Pages.Reserved
{
    [Route("/ordini")]
    [Layout(typeof(OrdiniLayout))]
    public class Ordini : ComponentBase {
        [Inject]
        private HttpClient Http { get; set; }
        [Inject] private IJSRuntime JS { get; set; }

        private string UserName { get; set; } = string.Empty;
        
        /// <summary>
        /// Nothing is awaited here, so the name is already set when the first render runs.
        /// </summary>
        protected override async Task OnInitializedAsync() {
            UserName = MauiProgram.UserName;
        }

        /// <summary>
        /// Sequence numbers 0, 1 and 2 are fixed so the renderer can match each frame across
        /// renders.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder) {
            builder.AddMarkupContent(0, "<h1>Ordini Fresco e Lista Spesa</h1>\r\n\r\nCiao ");
            builder.AddContent(1, UserName);
            builder.AddMarkupContent(2, " Benvenuto nella sezione Ordini\r\n<br>\r\n<br>");
        }

    }
}
