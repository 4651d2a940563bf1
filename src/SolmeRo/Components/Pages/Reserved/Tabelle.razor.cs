/*
 * Page at /tabelle, shown inside TabelleLayout, that reads static MauiProgram.UserName once on
 * initialization and renders a heading with a greeting containing it.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using SolmeRo.Components.Layout;


namespace SolmeRo.Components.Pages.Reserved
{
    [Route("/tabelle")]
    [Layout(typeof(TabelleLayout))]
    public class Tabelle : ComponentBase {
        [Inject]
        private HttpClient Http { get; set; }
        [Inject] private IJSRuntime JS { get; set; }


        private string UserName { get; set; } = string.Empty;

        /// <summary>
        /// The task finishes synchronously, so the first render already shows the copied name.
        /// </summary>
        protected override async Task OnInitializedAsync() {
            UserName = MauiProgram.UserName;
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder) {
            builder.AddMarkupContent(0, "<h1>Tabelle</h1>\r\n\r\nCiao ");
            builder.AddContent(1, UserName);
            // Markup fragments are inserted as raw HTML, so the br tags render as line breaks.
            builder.AddMarkupContent(2, " Benvenuto nella sezione Tabelle\r\n<br>\r\n<br>");
        }

    }
}
