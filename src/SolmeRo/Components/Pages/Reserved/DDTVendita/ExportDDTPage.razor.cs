/*
 * A Blazor page, routed at /exportddt under DDTLayout, lets the user pick a date range and one or
 * more agents, asks the server for a DDT export and hands the returned text to a JavaScript
 * function that saves it as BOLSEQ.zip. On startup it puts the bearer token from MauiProgram on
 * the HttpClient, sets the range to the previous calendar month and loads the agent list into the
 * grid. Two date pickers bind to dtStart and dtEnd, and a captured grid reference supplies the
 * checked agents. A spinner and a modal dialog are driven by fSpinnerVisible, InfoDialogVisibility
 * and MsgInfo, so each handler must rerender after changing them.
 */
using SolmeRo.Components.Layout;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Models;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using System.Diagnostics.CodeAnalysis;
using Syncfusion.Blazor.Grids;
using Syncfusion.Blazor.Spinner;
using Syncfusion.Blazor.Inputs;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.Calendars;
using Syncfusion.Blazor.Popups;
using Syncfusion.Blazor.DataForm;

namespace SolmeRo.Components.Pages.Reserved.DDTVendita;

[Layout(typeof(DDTLayout))]

[Route("/exportddt")]
public class ExportDDTPage : ComponentBase
{
    [Inject] private IJSRuntime JS { get; set; } = default!;
    [Inject] private NavigationManager NavManager { get; set; } = default!;
    /// <summary>
    /// Its default headers are cleared and rewritten by SetHttpTokenAndDb, which must run before
    /// any request from this page.
    /// </summary>
    [Inject] private HttpClient Http { get; set; } = default!;
    /// <summary>
    /// Placeholder instance that the reference capture in BuildRenderTree replaces with the
    /// rendered grid; onApplyEsportazione reads the checked rows from it.
    /// </summary>
    private SfGrid<Models.Agente> Grid = new SfGrid<Models.Agente>();

    /// <summary>
    /// Two-way bound to the dialog's Visible: set true to show MsgInfo, set back to false by the OK
    /// button or by the dialog's own VisibleChanged callback.
    /// </summary>
    public bool InfoDialogVisibility = false;
    /// <summary>
    /// Passed to the spinner's Visible parameter, so the spinner appears or disappears only when
    /// the page rerenders.
    /// </summary>
    private bool fSpinnerVisible { get; set; }
    /// <summary>
    /// Both dates start as today but OnInitializedAsync overwrites them with the bounds of the
    /// previous month; the export URL sends them as yyyy-MM-dd.
    /// </summary>
    public DateTime dtStart { get; set; } = DateTime.Today;
    public DateTime dtEnd { get; set; } = DateTime.Today;
    private string MsgInfo = "";
    /// <summary>
    /// Grid data source; it is replaced with a new list once loading finishes, and the next render
    /// passes the new list to the grid.
    /// </summary>
    public List<Models.Agente> Array_Agenti { get; set; } = new List<Models.Agente>();
    /// <summary>
    /// Stays null until the first click on the start button fills it from the grid.
    /// </summary>
    public List<Models.Agente> SelectedRows { get; set; } = null!;

    /// <summary>
    /// These three are copied from MauiProgram by SetHttpTokenAndDb.
    /// </summary>
    public string UserRole { get; set; } = string.Empty;
    public string CodiceUtente { get; set; } = string.Empty;
    public string UserName { get; set; } = string.Empty;

    /// <summary>
    /// Sequence numbers must be unique and constant for each call site so Blazor's diff can match
    /// frames between renders. New frames need numbers that are not already used.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        // PageTitle sets the browser document title from its child content.
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Esportazione DDT")));
        builder.CloseComponent();
        builder.AddMarkupContent(3, "\r\n\r\n\r\n");
        builder.AddMarkupContent(4, "<div class=\"row\"><div class=\"col-12 d-flex justify-content-center \"><h2>Esportazione DDT</h2></div></div>\r\n\r\n");

        // Selezione del periodo e pulsante di avvio
        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "row mt-4");
        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "col-3");
        builder.AddMarkupContent(9, "<label class=\"e-form-label\">DDT dal:</label>\r\n        ");
        builder.OpenComponent<SfDatePicker<DateTime>>(10);
        // Value, ValueChanged and ValueExpression together form a two-way binding: the picker
        // writes the chosen date back into dtStart, and ValueExpression names the bound field for
        // the form system.
        builder.AddComponentParameter(11, "Value", dtStart);
        builder.AddComponentParameter(12, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, value => dtStart = value));
        builder.AddComponentParameter(13, "ValueExpression", (Expression<Func<DateTime>>)(() => dtStart));
        builder.CloseComponent();
        builder.CloseElement();
        builder.AddMarkupContent(14, "\r\n\r\n    ");
        builder.OpenElement(15, "div");
        builder.AddAttribute(16, "class", "col-3");
        builder.AddMarkupContent(17, "<label class=\"e-form-label\">DDT al:</label>\r\n        ");
        builder.OpenComponent<SfDatePicker<DateTime>>(18);
        builder.AddComponentParameter(19, "Value", dtEnd);
        builder.AddComponentParameter(20, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, value => dtEnd = value));
        builder.AddComponentParameter(21, "ValueExpression", (Expression<Func<DateTime>>)(() => dtEnd));
        builder.CloseComponent();
        builder.CloseElement();
        builder.AddMarkupContent(22, "\r\n\r\n    ");
        builder.OpenElement(23, "div");
        builder.AddAttribute(24, "class", "col-6 mr-3");
        builder.AddMarkupContent(25, "<label class=\"e-form-label\"></label>\r\n        ");
        builder.OpenComponent<SfButton>(26);
        builder.AddComponentParameter(27, "style", "width:100%");
        builder.AddComponentParameter(28, "IsPrimary", true);
        // The click runs onApplyEsportazione, which performs the whole export.
        builder.AddComponentParameter(29, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onApplyEsportazione));
        builder.AddAttribute(30, "ChildContent", (RenderFragment)(button => button.AddContent(31, "Avvia Esportazione")));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(32, "\r\n\r\n");
        builder.AddMarkupContent(33, "<div class=\"row mt-4\"><div class=\"col-12 d-flex justify-content-center\"><h4>Seleziona gli Agenti per l'Export dei DDT</h4></div></div>\r\n");

        // Griglia degli Agenti
        builder.OpenElement(34, "div");
        builder.AddAttribute(35, "class", "row mt-2");
        builder.OpenElement(36, "div");
        builder.AddAttribute(37, "class", "col-12");
        builder.OpenComponent<SfGrid<Models.Agente>>(38);
        builder.AddComponentParameter(39, "DataSource", Array_Agenti);
        builder.AddComponentParameter(40, "AllowPaging", true);
        builder.AddComponentParameter(41, "AllowFiltering", true);
        builder.AddComponentParameter(42, "AllowSorting", true);
        builder.AddAttribute(43, "ChildContent", (RenderFragment)(grid =>
        {
            grid.OpenComponent<GridFilterSettings>(44);
            grid.AddComponentParameter(45, "Type", FilterType.Menu);
            grid.CloseComponent();
            grid.AddMarkupContent(46, "\r\n            ");
            grid.OpenComponent<GridPageSettings>(47);
            grid.AddComponentParameter(48, "PageSize", 20);
            // Passing true asks the grid to show its page-size selector with its default choices.
            grid.AddComponentParameter(49, "PageSizes", (object)true);
            grid.CloseComponent();
            grid.AddMarkupContent(50, "\r\n            ");
            grid.OpenComponent<GridSelectionSettings>(51);
            // Rows are selected only by their checkbox, several at a time, and the grid is asked
            // to keep the selection while paging.
            grid.AddComponentParameter(52, "CheckboxOnly", true);
            grid.AddComponentParameter(53, "PersistSelection", true);
            grid.AddComponentParameter(54, "Type", SelectionType.Multiple);
            grid.CloseComponent();
            grid.AddMarkupContent(55, "\r\n\r\n            ");
            grid.OpenComponent<GridColumns>(56);
            grid.AddAttribute(57, "ChildContent", (RenderFragment)(columns =>
            {
                columns.OpenComponent<GridColumn>(58);
                // Checkbox column used for selection; filtering and sorting are off because it
                // holds no data field.
                columns.AddComponentParameter(59, "Type", ColumnType.CheckBox);
                columns.AddComponentParameter(60, "AllowFiltering", false);
                columns.AddComponentParameter(61, "AllowSorting", false);
                columns.AddComponentParameter(62, "Width", "50");
                columns.CloseComponent();
                columns.AddMarkupContent(63, "\r\n\r\n                ");
                columns.OpenComponent<GridColumn>(64);
                columns.AddComponentParameter(65, "Field", "RagioneSociale");
                columns.AddComponentParameter(66, "HeaderText", "Ragione Sociale");
                columns.AddComponentParameter(67, "TextAlign", TextAlign.Right);
                columns.AddComponentParameter(68, "Width", "40%");
                columns.CloseComponent();
                columns.AddMarkupContent(69, "\r\n                ");
                columns.OpenComponent<GridColumn>(70);
                columns.AddComponentParameter(71, "Field", "Indirizzo");
                columns.AddComponentParameter(72, "HeaderText", "Indirizzo");
                columns.AddComponentParameter(73, "Width", "20%");
                columns.CloseComponent();
                columns.AddMarkupContent(74, "\r\n                ");
                columns.OpenComponent<GridColumn>(75);
                columns.AddComponentParameter(76, "Field", "CAP");
                columns.AddComponentParameter(77, "HeaderText", "CAP");
                columns.AddComponentParameter(78, "TextAlign", TextAlign.Right);
                columns.AddComponentParameter(79, "Width", "10%");
                columns.CloseComponent();
                columns.AddMarkupContent(80, "\r\n                ");
                columns.OpenComponent<GridColumn>(81);
                columns.AddComponentParameter(82, "Field", "Localita");
                columns.AddComponentParameter(83, "HeaderText", "Localita'");
                columns.AddComponentParameter(84, "Width", "20%");
                columns.CloseComponent();
                columns.AddMarkupContent(85, "\r\n                ");
                columns.OpenComponent<GridColumn>(86);
                columns.AddComponentParameter(87, "Field", "Provincia");
                columns.AddComponentParameter(88, "HeaderText", "Prov.");
                columns.AddComponentParameter(89, "TextAlign", TextAlign.Right);
                columns.AddComponentParameter(90, "Width", "10%");
                columns.CloseComponent();
            }));
            grid.CloseComponent();
        }));
        // Stores the rendered grid instance in Grid after each render so GetSelectedRecordsAsync
        // is called on the live component.
        builder.AddComponentReferenceCapture(91, reference => Grid = (SfGrid<Models.Agente>)reference);
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(92, "\r\n\r\n\r\n\r\n");

        // Spinner di attesa
        builder.OpenElement(93, "div");
        builder.AddAttribute(94, "class", "row mt-4");
        builder.AddAttribute(95, "style", "height:500px");
        builder.OpenElement(96, "div");
        builder.AddAttribute(97, "class", "col-sm");
        builder.OpenElement(98, "div");
        builder.AddAttribute(99, "class", "spin-row");
        builder.OpenComponent<SfSpinner>(100);
        builder.AddComponentParameter(101, "Size", "80");
        builder.AddComponentParameter(102, "Label", "Esportazione DDT in corso... Attendere");
        builder.AddComponentParameter(103, "Type", SpinnerType.Bootstrap4);
        builder.AddComponentParameter(104, "Visible", fSpinnerVisible);
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(105, "\r\n\r\n\r\n");

        // Dialog informativo
        builder.OpenComponent<SfDialog>(106);
        builder.AddComponentParameter(107, "Width", "50%");
        builder.AddComponentParameter(108, "Height", "50%");
        builder.AddComponentParameter(109, "IsModal", true);
        // Visible and VisibleChanged keep InfoDialogVisibility in step when the dialog closes by
        // any route, not only by OK.
        builder.AddComponentParameter(110, "Visible", InfoDialogVisibility);
        builder.AddComponentParameter(111, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => InfoDialogVisibility = value));
        builder.AddAttribute(112, "ChildContent", (RenderFragment)(dialog =>
        {
            dialog.OpenComponent<DialogTemplates>(113);
            dialog.AddAttribute(114, "Header", (RenderFragment)(header => header.AddContent(115, " Attenzione ")));
            dialog.AddAttribute(116, "Content", (RenderFragment)(content =>
            {
                content.OpenElement(117, "div");
                // MsgInfo is read at render time, so it must be set before the rerender that shows
                // the dialog.
                content.AddContent(118, MsgInfo);
                content.CloseElement();
            }));
            dialog.CloseComponent();
            dialog.AddMarkupContent(119, "\r\n    ");
            dialog.OpenComponent<DialogButtons>(120);
            dialog.AddAttribute(121, "ChildContent", (RenderFragment)(buttons =>
            {
                buttons.OpenComponent<DialogButton>(122);
                buttons.AddComponentParameter(123, "Content", "OK");
                buttons.AddComponentParameter(124, "IsPrimary", true);
                buttons.AddComponentParameter(125, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, InfoDlgOKButtonClick));
                buttons.CloseComponent();
            }));
            dialog.CloseComponent();
            dialog.AddMarkupContent(126, "\r\n    ");
            dialog.OpenComponent<DialogAnimationSettings>(127);
            dialog.AddComponentParameter(128, "Effect", DialogEffect.None);
            dialog.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Loads page data once; the token must be set before the agent request so that call carries
    /// the Authorization header.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        // Token per l'autorizzazione + ConnectionString per accedere al DB Server
        SetHttpTokenAndDb();
        // Inizializza le date

        var currYear = DateTime.Today.Year;
        // Example: on any day in March, firstDayThisMonth is the first of March, dtEnd becomes the
        // last day of February (28 or 29), and dtStart the first of February.
        DateTime firstDayThisMonth = new DateTime(currYear, DateTime.Today.Month, 1);
        dtEnd = firstDayThisMonth - new TimeSpan(1, 0, 0, 0);
        // Year and month are recomputed from dtEnd because in January the subtraction lands on the
        // last day of December of the previous year, so the start must be December of that year
        // too.
        currYear = (dtEnd as DateTime? ?? DateTime.Today).Year;
        dtStart = new DateTime(currYear, (dtEnd as DateTime? ?? DateTime.Today).Month, 1);


        // Estrazione dell'elenco degli Agenti
        List<Models.Agente>? ListaAgenti = await Http.GetFromJsonAsync<List<Models.Agente>>("api/Agenti/GetAll/NO_CHECK");
        Array_Agenti = ListaAgenti ?? new List<Models.Agente>();     // Sostituisco con lista vuota per evitare il null

        // Requests a rerender so the grid shows the loaded agents.
        await InvokeAsync(StateHasChanged);


    }
    // =====================================================================
    // Inizializza la parte comune delle connessioni HTTP in questo ripetuta
    // =====================================================================
    protected void SetHttpTokenAndDb()
    {
        // Clear removes every default header on this HttpClient, not only Authorization, before
        // the token is set again.
        Http.DefaultRequestHeaders.Clear();
        // The token is sent with the scheme name "bearer" on each later request made through this
        // HttpClient.
        Http.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("bearer", MauiProgram.UserToken);
        CodiceUtente = MauiProgram.Codice;
        UserName = MauiProgram.UserName;
        UserRole = MauiProgram.UserRole;
    }

    /// <summary>
    /// Reads the checked agents from the grid and shows a message if there are none. Otherwise it
    /// joins their codes, calls the export endpoint with the date range and passes the response
    /// text to the browser for saving. Request failures end in the error dialog.
    /// </summary>
    private async void onApplyEsportazione(MouseEventArgs args)
    {
        // Returns the records checked in the grid.
        SelectedRows = await Grid.GetSelectedRecordsAsync();
        // With no agent checked, control goes straight to the message branch and no request is
        // made.
        if (SelectedRows.Count > 0)
        {
            fSpinnerVisible = true;
            string AgentiString = "";
            // Builds a pipe-separated list of codes, adding the separator only before the second
            // and later items: codes A01 and B02 give "A01|B02".
            foreach (Models.Agente Agente in SelectedRows)
            {
                if (AgentiString != "") {AgentiString = AgentiString + "|";}
                AgentiString = AgentiString + Agente.Codice;
            }
            string strZIP;
            try
            {
                // The path is ExportDDT/{codes}/{start}/{end}, and the codes go into the path
                // exactly as joined above. The whole response body is read as a string.
                strZIP = await Http.GetStringAsync("api/DDTVendita/ExportDDT/" + AgentiString + "/" + dtStart.ToString("yyyy-MM-dd") + "/" + dtEnd.ToString("yyyy-MM-dd"));
            }
            catch (Exception)
            {
                fSpinnerVisible = false;
                MsgInfo = "Errore durante l'Export dei DDT";
                InfoDialogVisibility = true;
                await InvokeAsync(StateHasChanged);
                return;
            }
            // The spinner is hidden and the page rerendered before the browser save, so the save
            // happens after the wait indicator is gone.
            fSpinnerVisible = false;
            await InvokeAsync(StateHasChanged);

            try
            {
                // Calls the JavaScript function saveAsFile with the file name and the response
                // text as received.
                await JS.InvokeAsync<object>("saveAsFile", "BOLSEQ.zip", strZIP);
            }
            catch (Exception)
            {
            }

        }
        else
        {
            // Informo che manca la selezione di uno o piu' Agenti
            MsgInfo = "Seleziona uno o piu' Agenti prima di avviare l'Export";
            // The selection message reuses the same dialog as the error message.
            InfoDialogVisibility = true;
            await InvokeAsync(StateHasChanged);
        }
    }

    // =======================================
    // Pulsanti di OK e NO lato Dialog Bacheca
    // =======================================
    private void InfoDlgOKButtonClick()
    {
        // The InvokeAsync task is not awaited, so this method returns before the rerender
        // completes.
        InfoDialogVisibility = false;
        InvokeAsync(StateHasChanged);
    }

    private void onReservedClick(MouseEventArgs args)
    {
        // Riapro voci menu' riservato
        NavManager.NavigateTo("reserved", false, false);
    }
}
