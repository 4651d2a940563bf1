/*
 * Renders a page, reached with an agent code in the path, that asks the server to generate agent
 * documents from fresh-goods orders. On start it sets a bearer token on the shared HttpClient and
 * loads that agent so its name can appear in the heading. The user picks the order date and the
 * document date, and can switch on generation for all agents. The start button sends one GET with
 * the agent code (or "**") and both dates, shows a spinner while it waits, then puts the outcome
 * into a modal dialog. Every render reads the bound fields, so each handler must trigger a
 * re-render after changing them.
 */
using Models;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.Calendars;
using Syncfusion.Blazor.Popups;
using Syncfusion.Blazor.Spinner;
using System.Linq.Expressions;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using Syncfusion.Blazor.Navigations;
using SolmeRo.Components.Layout;

namespace SolmeRo.Components.Pages.Reserved.OrdiniFresco;

/// <summary>
/// The catch-all {*ParameterID} makes the parameter take the rest of the path, slashes included.
/// </summary>
[Layout(typeof(OrdiniLayout))]
[Route("/generadocdafresco/{*ParameterID}")]
public class GeneraDocDaFrescoPage : ComponentBase
{
    [Inject] private IJSRuntime JS { get; set; } = default!;
    [Inject] private NavigationManager NavManager { get; set; } = default!;
    /// <summary>
    /// SetHttpTokenAndDb rewrites this client's default headers, so the change affects every later
    /// request sent through this instance.
    /// </summary>
    [Inject] private HttpClient Http { get; set; } = default!;

    [Parameter] public string ParameterID { get; set; } = string.Empty;  // è il codice di un agente

    /// <summary>
    /// Both dates start at today and are two-way bound to the date pickers; the request sends them
    /// as yyyy-MM-dd.
    /// </summary>
    public DateTime dtOrdini { get; set; } = DateTime.Today;
    public DateTime dtDocGenerato { get; set; } = DateTime.Today;
    /// <summary>
    /// When true, the request sends "**" in place of the agent code.
    /// </summary>
    public bool fTuttiGliAgenti { get; set; } = false;
    /// <summary>
    /// Set to true just before the generation request and back to false once it answers or fails.
    /// </summary>
    private bool fSpinnerVisible { get; set; } = false;

    /// <summary>
    /// Filled after each generation with either the completion text or the error message.
    /// </summary>
    private string MsgInfo = "";   // info dialog

    /// <summary>
    /// Set to true after generation; set to false by the OK button or by the dialog's own
    /// VisibleChanged.
    /// </summary>
    public bool InfoDialogVisibility = false; // per visualizzare il Dialog informativo
   
    public string UserRole { get; set; } = string.Empty;
    public string CodiceUtente { get; set; } = string.Empty;
    public string UserName { get; set; } = string.Empty;

    /// <summary>
    /// Starts as a fresh Agente so the heading can render before the load finishes;
    /// OnInitializedAsync replaces it.
    /// </summary>
    private Agente SelectedAgente { get; set; } = new Agente();

    /// <summary>
    /// The sequence numbers are fixed per source position and unique, and Blazor's diff matches
    /// frames by them, so a new element needs new numbers rather than a reuse of existing ones.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<Microsoft.AspNetCore.Components.Web.PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Generazione Doc. Agenti da Ordini Fresco")));
        builder.CloseComponent();
        builder.AddMarkupContent(3, "\r\n\r\n\r\n");

        // Intestazione: ritorno agli agenti e titolo
        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "row");
        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "col-2");
        builder.OpenComponent<SfButton>(8);
        builder.AddComponentParameter(9, "title", "Agenti");
        builder.AddComponentParameter(10, "IconCss", "fa fa-arrow-left");
        builder.AddComponentParameter(11, "CssClass", "e-small e-round mb-2");
        builder.AddComponentParameter(12, "IsPrimary", true);
        // Passing this as receiver makes Blazor re-render this component after the handler
        // returns.
        builder.AddComponentParameter(13, "onclick", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, onAgentiClick));
        builder.CloseComponent();
        builder.CloseElement();
        builder.AddMarkupContent(14, "\r\n    ");
        builder.OpenElement(15, "div");
        builder.AddAttribute(16, "class", "col-10 d-flex justify-content-center ");
        builder.OpenElement(17, "h2");
        builder.AddContent(18, "Generazione Doc. Agente ");
        // Until the load finishes, this shows whatever a newly built Agente holds.
        builder.AddContent(19, SelectedAgente.RagioneSociale);
        builder.AddContent(20, " da Ordini Fresco");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(21, "\r\n\r\n\r\n");

        // Parametri di generazione
        builder.OpenElement(22, "div");
        builder.AddAttribute(23, "class", "row mt-4");

        builder.OpenElement(24, "div");
        builder.AddAttribute(25, "class", "col-3");
        builder.AddMarkupContent(26, "<label class=\"e-form-label\">Ordini a Fornitore del:</label>\r\n        ");
        builder.OpenComponent<SfDatePicker<DateTime>>(27);
        builder.AddComponentParameter(28, "Value", dtOrdini);
        // Value, ValueChanged and ValueExpression together spell out two-way binding by hand;
        // without ValueChanged a picked date would never reach dtOrdini.
        builder.AddComponentParameter(29, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, value => dtOrdini = value));
        builder.AddComponentParameter(30, "ValueExpression", (Expression<Func<DateTime>>)(() => dtOrdini));
        builder.CloseComponent();
        builder.CloseElement();
        builder.AddMarkupContent(31, "\r\n\r\n    ");

        builder.OpenElement(32, "div");
        builder.AddAttribute(33, "class", "col-3");
        builder.AddMarkupContent(34, "<label class=\"e-form-label\">Data Documento Generato:</label>\r\n        ");
        builder.OpenComponent<SfDatePicker<DateTime>>(35);
        builder.AddComponentParameter(36, "Value", dtDocGenerato);
        builder.AddComponentParameter(37, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, value => dtDocGenerato = value));
        builder.AddComponentParameter(38, "ValueExpression", (Expression<Func<DateTime>>)(() => dtDocGenerato));
        builder.CloseComponent();
        builder.CloseElement();
        builder.AddMarkupContent(39, "\r\n\r\n    ");

        builder.OpenElement(40, "div");
        builder.AddAttribute(41, "class", "col-3 mt-4");
        builder.AddMarkupContent(42, "<label class=\"e-form-label\">Genera per Tutti gli Agenti</label>\r\n        ");
        // The switch binds the same way, through Checked, CheckedChanged and CheckedExpression.
        builder.OpenComponent<SfSwitch<bool>>(43);
        builder.AddComponentParameter(44, "Checked", fTuttiGliAgenti);
        builder.AddComponentParameter(45, "CheckedChanged", EventCallback.Factory.Create<bool>(this, value => fTuttiGliAgenti = value));
        builder.AddComponentParameter(46, "CheckedExpression", (Expression<Func<bool>>)(() => fTuttiGliAgenti));
        builder.CloseComponent();
        builder.CloseElement();
        builder.AddMarkupContent(47, "\r\n\r\n    ");

        builder.OpenElement(48, "div");
        builder.AddAttribute(49, "class", "col-3");
        builder.AddMarkupContent(50, "<label class=\"e-form-label\"></label>\r\n        ");
        builder.OpenComponent<SfButton>(51);
        builder.AddComponentParameter(52, "style", "width:100%");
        builder.AddComponentParameter(53, "IsPrimary", true);
        // onApplyGenerazione is async void, so the callback counts as finished at its first await;
        // the automatic re-render then shows the spinner, which the handler turned on before
        // awaiting.
        builder.AddComponentParameter(54, "onclick", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, onApplyGenerazione));
        builder.AddAttribute(55, "ChildContent", (RenderFragment)(caption => caption.AddContent(56, "Avvia Generazione")));
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();
        builder.AddMarkupContent(57, "\r\n\r\n");

        // Spinner durante la generazione
        builder.OpenElement(58, "div");
        builder.AddAttribute(59, "class", "row mt-4");
        builder.AddAttribute(60, "style", "height:500px");
        builder.OpenElement(61, "div");
        builder.AddAttribute(62, "class", "col-sm");
        builder.OpenElement(63, "div");
        builder.AddAttribute(64, "class", "spin-row");
        builder.OpenComponent<SfSpinner>(65);
        builder.AddComponentParameter(66, "Size", "80");
        builder.AddComponentParameter(67, "Label", "Generazione Documenti in corso... Attendere");
        builder.AddComponentParameter(68, "Type", SpinnerType.Bootstrap4);
        // The spinner shows or hides only when the page re-renders with a new fSpinnerVisible.
        builder.AddComponentParameter(69, "Visible", fSpinnerVisible);
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(70, "\r\n\r\n\r\n");

        // Dialog informativo
        builder.OpenComponent<SfDialog>(71);
        builder.AddComponentParameter(72, "Width", "50%");
        builder.AddComponentParameter(73, "Height", "50%");
        builder.AddComponentParameter(74, "IsModal", true);
        builder.AddComponentParameter(75, "Visible", InfoDialogVisibility);
        // Keeps InfoDialogVisibility in step when the dialog closes itself, so the next re-render
        // does not reopen it.
        builder.AddComponentParameter(76, "VisibleChanged", EventCallback.Factory.Create<bool>(this, visible => InfoDialogVisibility = visible));
        builder.AddAttribute(77, "ChildContent", (RenderFragment)(dialog =>
        {
            dialog.OpenComponent<DialogTemplates>(78);
            dialog.AddAttribute(79, "Header", (RenderFragment)(header => header.AddContent(80, " Attenzione ")));
            dialog.AddAttribute(81, "Content", (RenderFragment)(content =>
            {
                content.OpenElement(82, "div");
                content.AddContent(83, MsgInfo);
                content.CloseElement();
            }));
            dialog.CloseComponent();
            dialog.AddMarkupContent(84, "\r\n    ");

            dialog.OpenComponent<DialogButtons>(85);
            dialog.AddAttribute(86, "ChildContent", (RenderFragment)(buttons =>
            {
                buttons.OpenComponent<DialogButton>(87);
                buttons.AddComponentParameter(88, "Content", "OK");
                buttons.AddComponentParameter(89, "IsPrimary", true);
                // InfoDlgOKButtonClick takes no arguments; the factory accepts a plain Action for
                // a MouseEventArgs callback.
                buttons.AddComponentParameter(90, "OnClick", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, InfoDlgOKButtonClick));
                buttons.CloseComponent();
            }));
            dialog.CloseComponent();
            dialog.AddMarkupContent(91, "\r\n    ");

            dialog.OpenComponent<DialogAnimationSettings>(92);
            dialog.AddComponentParameter(93, "Effect", DialogEffect.None);
            dialog.CloseComponent();
        }));
        builder.CloseComponent();
    }   // BuildRenderTree

    protected override async Task OnInitializedAsync()
    {
        // Must run before the GET below so that the request carries the bearer header.
        SetHttpTokenAndDb();

        // Carico Agente selezionato
        var agente = await Http.GetFromJsonAsync<Agente>(
            $"api/Agenti/{ParameterID}", 
            CancellationToken.None); 
        // A JSON null body gives null here; the fallback keeps the heading renderable.
        SelectedAgente = agente ?? new Agente(); 

        // Re-renders so the heading shows the loaded agent's name.
        await InvokeAsync(StateHasChanged);
    }   // OnInitializedAsync

    protected void SetHttpTokenAndDb()
    {
        // Clear drops every default header on this client, not only Authorization, before the
        // token is set.
        Http.DefaultRequestHeaders.Clear();
        Http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(scheme: "bearer", parameter: MauiProgram.UserToken);
        
        // Ricavo Codice, nome e ruolo dell'utente
        CodiceUtente = MauiProgram.Codice;
        UserName = MauiProgram.UserName;
        UserRole = MauiProgram.UserRole;

    }   // SetHttpTokenAndDb

    /// <summary>
    /// Being async void, the caller cannot observe exceptions; a failed request is caught here, hides
    /// the spinner and shows its message in the dialog. The returned flag is not read, so the message is the same
    /// whatever the server answers.
    /// </summary>
    private async void onApplyGenerazione(Microsoft.AspNetCore.Components.Web.MouseEventArgs args)
    {
        // Set before the first await, so the re-render that follows the click already shows the
        // spinner.
        fSpinnerVisible = true;

        string p = ParameterID;
        if (fTuttiGliAgenti)
        {
            // With code AG1 and the switch off, the path is
            // api/DocumentiAgenti/GeneraDocDaFresco/AG1/yyyy-MM-dd/yyyy-MM-dd; with the switch on,
            // AG1 becomes "**".
            p = "**";
        }
        
        // /GeneraDocDaFresco/{CodiceAgenteFresco}/{DataOrdiniDaFresco}/{DataDocGenerato}
        try
        {
            // The body must deserialize as a JSON bool; a non-success status or any other body
            // throws and ends up in the catch.
            var fsuccess = await Http.GetFromJsonAsync<bool>(
                $"api/DocumentiAgenti/GeneraDocDaFresco/{p}/{dtOrdini.ToString("yyyy-MM-dd")}/{dtDocGenerato.ToString("yyyy-MM-dd")}", 
                CancellationToken.None); 

            MsgInfo = "Generazione Documenti Terminata";
        }
        catch (Exception ex)
        {
            MsgInfo = "Errore durante la Generazione Documenti: " + ex.Message;
        }

        // Both branches reach here, so the spinner always hides and the dialog always opens,
        // whether the request succeeded or threw.
        fSpinnerVisible = false;

        InfoDialogVisibility = true;

        // The continuation after the await is not tracked by the EventCallback, so no automatic
        // re-render follows; InvokeAsync runs StateHasChanged on the renderer's dispatcher.
        await InvokeAsync(StateHasChanged);

    }   // onApplyGenerazione

    private void InfoDlgOKButtonClick()
    {
        // The InvokeAsync below is not awaited; the dialog hides on the re-render it schedules.
        InfoDialogVisibility = false;
        InvokeAsync(StateHasChanged);
    }   // InfoDlgOKButtonClick

    private void onAgentiClick(Microsoft.AspNetCore.Components.Web.MouseEventArgs args)
    {
        // "agenti" is resolved against the base URI; forceLoad false keeps the app running, and
        // replace false adds a history entry.
        NavManager.NavigateTo("agenti", false, false);
    }   // onAgentiClick
}   // class
