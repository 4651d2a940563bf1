/*
 * Shows a welcome page at /documenti inside DocumentiLayout, with the heading and greeting text
 * "Documenti Agenti". During initialization the page copies the current user name from
 * MauiProgram.UserName, then places that name between two constant markup strings in the render
 * tree.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using SolmeRo;
using SolmeRo.Components.Layout;
using Syncfusion.Blazor.Grids;
using System.Net.Http.Json;
using Syncfusion.Blazor.Popups;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Syncfusion.Blazor.Inputs;
using Syncfusion.Blazor.Spinner;
using FluentValidation;

namespace SolmeRo.Components.Pages.Reserved
{
    [Layout(typeof(DocumentiLayout))]
    [Route("/documenti")] // Defines the URL for the page
    public class Documenti : ComponentBase
    {
        #region Injektets
        [Inject]
        private IJSRuntime JS { get; set; }

        [Inject]
        private HttpClient Http { get; set; }
        #endregion

        #region Variables
        private string UserName { get; set; } = string.Empty; // Store the username value
        #endregion

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<h1>Documenti Agenti</h1>\r\n\r\nCiao ");
            // A null or empty UserName leaves this text frame blank, so the output runs straight
            // from "Ciao " into the welcome sentence.
            builder.AddContent(1, UserName);
            builder.AddMarkupContent(2, " Benvenuto nella sezione Documenti Agenti\r\n<br>\r\n<br>");
        }

        protected override async Task OnInitializedAsync()
        {
            // The method contains no awaits, so the name is assigned before the first render and
            // no second render is needed to show it.
            UserName = MauiProgram.UserName; // Assign the UserName from MauiProgram
        }
    }
}
