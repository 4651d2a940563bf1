/*
 * Renders the public start page: a heading, welcome text with the application version and the REST
 * service address, and hints to open the data settings page or log in. Both values are copied from
 * static MauiProgram members when the component initializes.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System;
using System.Threading.Tasks;

namespace SolmeRo.Components.Pages.Public;



[Route("/")]
public class Home : ComponentBase
{
    string Version { get; set; } = string.Empty;
    string ApiURL { get; set; } = string.Empty;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.AddMarkupContent(0, "<h1>VELVIMEX</h1>\r\n\r\nBenvenuto nella tua applicazione Gestione Centro Latticini versione: ");
        builder.OpenElement(1, "b");
        builder.AddContent(2, Version);
        builder.CloseElement();
        builder.AddMarkupContent(3, "\r\n<br>\r\n<br>\r\nIl servizio API di gestione dati utilizzato è :");
        builder.OpenElement(4, "b");
        builder.AddContent(5, ApiURL);
        builder.CloseElement();
        builder.AddMarkupContent(6, "\r\n<br>\r\nPuoi fare click su Impostazioni Dati per cambiare l'indirizzo del servizio API \r\n<br>\r\n<br>\r\n");
        builder.AddMarkupContent(7, "<b>Fai click su Login per accedere all'area Riservata</b>");
    }

    /// <summary>
    /// Reads the static values once per component instance, so an address saved on the settings
    /// page shows here when navigating back creates a new Home.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        Version = MauiProgram.Version;
        ApiURL = MauiProgram.RESTUrl;
    }
}
