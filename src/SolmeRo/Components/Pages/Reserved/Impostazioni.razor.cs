/*
 * Page at /impostazioni, shown inside ImpostazioniLayout, that copies the static
 * MauiProgram.UserName when initialized and renders a heading and greeting around it.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using SolmeRo.Components.Layout;


namespace SolmeRo.Components.Pages.Reserved
{
    [Route("/impostazioni")]
    [Layout(typeof(ImpostazioniLayout))]
    public class Impostazioni : ComponentBase {
        [Inject]
        private HttpClient Http { get; set; }
        [Inject] private IJSRuntime JS { get; set; }


        private string UserName { get; set; } = string.Empty;

        /// <summary>
        /// Reads the name once per component instance, so later changes to MauiProgram.UserName
        /// appear only after the page is created again.
        /// </summary>
        protected override async Task OnInitializedAsync() {
            UserName = MauiProgram.UserName;
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder) {
            builder.AddMarkupContent(0, "<h1>Impostazioni</h1>\r\n\r\nCiao ");
            // AddContent writes the name as encoded text, unlike the raw markup fragments around
            // it.
            builder.AddContent(1, UserName);
            builder.AddMarkupContent(2, " Benvenuto nella sezione Impostazioni\r\n<br>\r\n<br>");
        }

    }
}
