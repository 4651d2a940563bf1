/*
 * Lets a user pick one or more export types and one or more agents, then posts one export request
 * per agent and type pair to the server and reports the overall outcome in a dialog.
 * OnInitializedAsync first sets the bearer token on the injected HttpClient from the static
 * MauiProgram values, fills the seven fixed export types and loads the agents. Until the agents
 * list is non-null, BuildRenderTree shows only a loading spinner; after that it shows the types
 * grid, the options and the agents grid. The grid fields receive the rendered grid instances
 * through reference captures, and onApplyEsportazione reads the checked rows from those instances.
 * The fields MsgInfo, InfoDialogVisibility and fSpinnerVisible drive the shared result dialog and
 * the progress spinner.
 */
using Syncfusion.Blazor.Inputs;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;
using System.Net.Http.Json;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.Navigations;
using Microsoft.AspNetCore.Components.Routing;
using Syncfusion.Blazor.Popups;
using Syncfusion.Blazor.Spinner;
using Syncfusion.Blazor.Grids;
using Models;

namespace SolmeRo.Components.Pages.Reserved.ZIPPY.Export
{
    [Route("/exporttozippy")]
    [Microsoft.AspNetCore.Components.Layout(typeof(Components.Layout.ImportExportLayout))]
    public class ExportToZippyPage : ComponentBase
    {
        [Inject] private IJSRuntime JS { get; set; } = null!;
        [Inject] private NavigationManager NavManager { get; set; } = null!;
        /// <summary>
        /// Default headers set on this instance by SetHttpTokenAndDb apply to every request this
        /// page sends, both the agent load and each export post.
        /// </summary>
        [Inject] HttpClient Http { get; set; } = null!;
        /// <summary>
        /// Replaced by the reference capture when the agents grid is rendered; onApplyEsportazione
        /// asks this instance for its checked rows.
        /// </summary>
        private SfGrid<Models.Agente> Grid = new SfGrid<Models.Agente>();
        /// <summary>
        /// Replaced by the reference capture of the export types grid, so its checked rows can be
        /// read when the export starts.
        /// </summary>
        private SfGrid<Models.CodiceDescrizione> GridTipiExport = new SfGrid<Models.CodiceDescrizione>();
        /// <summary>
        /// Data source of the types grid, filled in OnInitializedAsync; each entry's Codice becomes
        /// the RequestType of the posted request.
        /// </summary>
        public List<Models.CodiceDescrizione> TipiExport { get; set; } = new List<Models.CodiceDescrizione>();
        /// <summary>
        /// Overwritten on every click of the start button with the types checked at that moment.
        /// </summary>
        public List<Models.CodiceDescrizione> SelectedTipiExport { get; set; } = new List<Models.CodiceDescrizione>();



        /// <summary>
        /// These three values are copied from MauiProgram in SetHttpTokenAndDb.
        /// </summary>
        public string UserRole { get; set; } = string.Empty;
        public string CodiceUtente { get; set; } = string.Empty;
        public string UserName { get; set; } = string.Empty;

        /// <summary>
        /// Body text of the shared dialog; it is set before each time the dialog is opened and is
        /// read when the dialog content renders.
        /// </summary>
        private string MsgInfo = "";
        /// <summary>
        /// Drives the dialog's Visible parameter; it is set back through VisibleChanged when the
        /// dialog closes itself, and through the OK button.
        /// </summary>
        public bool InfoDialogVisibility = false;
        /// <summary>
        /// True only while the export loop is running, which shows the second spinner.
        /// </summary>
        private bool fSpinnerVisible { get; set; }

        /// <summary>
        /// Bound two-way to the checkbox and sent as "S" or "N". It is reset to false after each
        /// export run, so the next run starts unchecked.
        /// </summary>
        public bool fCalcolaEsistenze { get; set; } = false;
        /// <summary>
        /// Null means the agents are still loading, and the render switches on this.
        /// OnInitializedAsync always leaves it non-null, even when the request fails.
        /// </summary>
        public List<Agente> Array_Agenti { get; set; } = null;
        /// <summary>
        /// Agents checked in the agents grid at the moment the export was started.
        /// </summary>
        public List<Agente> SelectedRows { get; set; } = null;

        /// <summary>
        /// Page layout: export types, options, agents grid, progress spinner and info dialog
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sets the browser tab title through the PageTitle component.
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Esportazione Verso Zippy")));
            builder.CloseComponent();

            // While the agents request is pending, only the loading spinner is rendered in place
            // of the grids and buttons.
            if (Array_Agenti == null)
            {
                // The loading spinner is always visible in this branch; it goes away only because
                // the branch stops rendering once Array_Agenti is set.
                builder.OpenElement(3, "div");
                builder.AddAttribute(4, "class", "row");
                builder.AddAttribute(5, "style", "height:500px");
                builder.OpenElement(6, "div");
                builder.AddAttribute(7, "class", "col-sm");
                builder.OpenElement(8, "div");
                builder.AddAttribute(9, "class", "spin-row");
                builder.OpenComponent<SfSpinner>(10);
                builder.AddComponentParameter(11, "Size", "80");
                builder.AddComponentParameter(12, "Label", "Lettura dati in corso... Attendere");
                builder.AddComponentParameter(13, "Type", Syncfusion.Blazor.Spinner.SpinnerType.Bootstrap4);
                builder.AddComponentParameter(14, "Visible", true);
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
            else
            {
                // Header row with the back button and the page heading.
                builder.OpenElement(15, "div");
                builder.AddAttribute(16, "class", "row");
                builder.OpenElement(17, "div");
                builder.AddAttribute(18, "class", "col-2");
                builder.OpenComponent<SfButton>(19);
                builder.AddComponentParameter(20, "title", "Reserved");
                builder.AddComponentParameter(21, "IconCss", "fa fa-arrow-left");
                builder.AddComponentParameter(22, "CssClass", "e-small e-round mb-2");
                builder.AddComponentParameter(23, "IsPrimary", true);
                // Returns to the reserved area through onReservedClick.
                builder.AddComponentParameter(24, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onReservedClick));
                builder.CloseComponent();
                builder.CloseElement();
                builder.AddMarkupContent(26, "<div class=\"col-10 d-flex justify-content-center \"><h2>Esportazione Verso Zippy</h2></div>");
                builder.CloseElement();

                builder.OpenElement(27, "div");
                builder.AddAttribute(28, "class", "row mt-4");
                builder.OpenElement(29, "div");
                builder.AddAttribute(30, "class", "col-6");
                // Export types grid: rows can be selected only through the checkbox column,
                // several at a time. With 20 rows per page, the seven types fit on a single page.
                builder.OpenComponent<SfGrid<Models.CodiceDescrizione>>(31);
                builder.AddComponentParameter(32, "DataSource", TipiExport);
                builder.AddComponentParameter(33, "AllowPaging", true);
                builder.AddComponentParameter(34, "ChildContent", (RenderFragment)(grid =>
                {
                    grid.OpenComponent<GridFilterSettings>(35);
                    grid.AddComponentParameter(36, "Type", Syncfusion.Blazor.Grids.FilterType.Menu);
                    grid.CloseComponent();
                    grid.OpenComponent<GridPageSettings>(38);
                    grid.AddComponentParameter(39, "PageSize", 20);
                    // Passing true shows the grid's page size selector with its default choices.
                    grid.AddComponentParameter(40, "PageSizes", (object)true);
                    grid.CloseComponent();
                    grid.OpenComponent<GridSelectionSettings>(42);
                    grid.AddComponentParameter(43, "CheckboxOnly", true);
                    grid.AddComponentParameter(44, "PersistSelection", true);
                    grid.AddComponentParameter(45, "Type", Syncfusion.Blazor.Grids.SelectionType.Multiple);
                    grid.CloseComponent();
                    grid.OpenComponent<GridColumns>(47);
                    grid.AddAttribute(48, "ChildContent", (RenderFragment)(columns =>
                    {
                        columns.OpenComponent<GridColumn>(49);
                        columns.AddComponentParameter(50, "Type", Syncfusion.Blazor.Grids.ColumnType.CheckBox);
                        columns.AddComponentParameter(51, "AllowFiltering", false);
                        columns.AddComponentParameter(52, "AllowSorting", false);
                        columns.AddComponentParameter(53, "Width", "50");
                        columns.CloseComponent();
                        columns.OpenComponent<GridColumn>(55);
                        columns.AddComponentParameter(56, "Field", "Descrizione");
                        columns.AddComponentParameter(57, "HeaderText", "Tipo Export");
                        columns.AddComponentParameter(58, "TextAlign", Syncfusion.Blazor.Grids.TextAlign.Right);
                        columns.AddComponentParameter(59, "Width", "100%");
                        columns.CloseComponent();
                    }));
                    grid.CloseComponent();
                }));
                // Without this capture, GridTipiExport would keep the instance created by its
                // initializer, not the grid actually shown on the page.
                builder.AddComponentReferenceCapture(60, value => GridTipiExport = (SfGrid<Models.CodiceDescrizione>)value);
                builder.CloseComponent();
                builder.CloseElement();

                builder.OpenElement(62, "div");
                builder.AddAttribute(63, "class", "col-6 mr-3");
                // The Checked, CheckedChanged and CheckedExpression parameters together form the
                // two-way binding of fCalcolaEsistenze, the same as a bind on Checked.
                builder.OpenComponent<SfCheckBox<bool>>(64);
                builder.AddComponentParameter(65, "Label", "Esegui Calcolo Esistenze");
                builder.AddComponentParameter(66, "Checked", fCalcolaEsistenze);
                builder.AddComponentParameter(67, "CheckedChanged", EventCallback.Factory.Create<bool>(this, value => fCalcolaEsistenze = value));
                builder.AddComponentParameter(68, "CheckedExpression", (Expression<Func<bool>>)(() => fCalcolaEsistenze));
                builder.CloseComponent();
                builder.OpenComponent<SfButton>(70);
                builder.AddComponentParameter(71, "style", "width:100%");
                builder.AddComponentParameter(72, "IsPrimary", true);
                // Starts the export for the current selections in both grids.
                builder.AddComponentParameter(73, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onApplyEsportazione));
                builder.AddAttribute(74, "ChildContent", (RenderFragment)(button => button.AddContent(75, "Avvia Esportazione")));
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();

                builder.AddMarkupContent(76, "<div class=\"row mt-4\"><div class=\"col-12 d-flex justify-content-center\"><h4>Seleziona gli Agenti per l'Export</h4></div></div>");

                builder.OpenElement(77, "div");
                builder.AddAttribute(78, "class", "row mt-2");
                builder.OpenElement(79, "div");
                builder.AddAttribute(80, "class", "col-12");
                // Agents grid with filtering, paging and sorting. Selection works through the
                // checkbox column as in the types grid, and five agent fields are shown as
                // columns.
                builder.OpenComponent<SfGrid<Models.Agente>>(81);
                builder.AddComponentParameter(82, "DataSource", Array_Agenti);
                builder.AddComponentParameter(83, "AllowFiltering", true);
                builder.AddComponentParameter(84, "AllowPaging", true);
                builder.AddComponentParameter(85, "AllowSorting", true);
                builder.AddComponentParameter(86, "ChildContent", (RenderFragment)(grid =>
                {
                    grid.OpenComponent<GridFilterSettings>(87);
                    grid.AddComponentParameter(88, "Type", Syncfusion.Blazor.Grids.FilterType.Menu);
                    grid.CloseComponent();
                    grid.OpenComponent<GridPageSettings>(90);
                    grid.AddComponentParameter(91, "PageSize", 20);
                    grid.AddComponentParameter(92, "PageSizes", (object)true);
                    grid.CloseComponent();
                    grid.OpenComponent<GridSelectionSettings>(94);
                    grid.AddComponentParameter(95, "CheckboxOnly", true);
                    grid.AddComponentParameter(96, "PersistSelection", true);
                    grid.AddComponentParameter(97, "Type", Syncfusion.Blazor.Grids.SelectionType.Multiple);
                    grid.CloseComponent();
                    grid.OpenComponent<GridColumns>(99);
                    grid.AddAttribute(100, "ChildContent", (RenderFragment)(columns =>
                    {
                        columns.OpenComponent<GridColumn>(101);
                        columns.AddComponentParameter(102, "Type", Syncfusion.Blazor.Grids.ColumnType.CheckBox);
                        columns.AddComponentParameter(103, "AllowFiltering", false);
                        columns.AddComponentParameter(104, "AllowSorting", false);
                        columns.AddComponentParameter(105, "Width", "50");
                        columns.CloseComponent();
                        columns.OpenComponent<GridColumn>(107);
                        columns.AddComponentParameter(108, "Field", "RagioneSociale");
                        columns.AddComponentParameter(109, "HeaderText", "Ragione Sociale");
                        columns.AddComponentParameter(110, "TextAlign", Syncfusion.Blazor.Grids.TextAlign.Right);
                        columns.AddComponentParameter(111, "Width", "40%");
                        columns.CloseComponent();
                        columns.OpenComponent<GridColumn>(113);
                        columns.AddComponentParameter(114, "Field", "Indirizzo");
                        columns.AddComponentParameter(115, "HeaderText", "Indirizzo");
                        columns.AddComponentParameter(116, "Width", "20%");
                        columns.CloseComponent();
                        columns.OpenComponent<GridColumn>(118);
                        columns.AddComponentParameter(119, "Field", "CAP");
                        columns.AddComponentParameter(120, "HeaderText", "CAP");
                        columns.AddComponentParameter(121, "TextAlign", Syncfusion.Blazor.Grids.TextAlign.Right);
                        columns.AddComponentParameter(122, "Width", "10%");
                        columns.CloseComponent();
                        columns.OpenComponent<GridColumn>(124);
                        columns.AddComponentParameter(125, "Field", "Localita");
                        columns.AddComponentParameter(126, "HeaderText", "Localita'");
                        columns.AddComponentParameter(127, "Width", "20%");
                        columns.CloseComponent();
                        columns.OpenComponent<GridColumn>(129);
                        columns.AddComponentParameter(130, "Field", "Provincia");
                        columns.AddComponentParameter(131, "HeaderText", "Prov.");
                        columns.AddComponentParameter(132, "TextAlign", Syncfusion.Blazor.Grids.TextAlign.Right);
                        columns.AddComponentParameter(133, "Width", "10%");
                        columns.CloseComponent();
                    }));
                    grid.CloseComponent();
                }));
                // Gives onApplyEsportazione access to the rendered agents grid for reading its
                // checked rows.
                builder.AddComponentReferenceCapture(134, value => Grid = (SfGrid<Models.Agente>)value);
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();
            }

            // Rendered in both branches, below the grids; it appears only while fSpinnerVisible is
            // true, though its 500px row is always laid out.
            builder.OpenElement(135, "div");
            builder.AddAttribute(136, "class", "row mt-4");
            builder.AddAttribute(137, "style", "height:500px");
            builder.OpenElement(138, "div");
            builder.AddAttribute(139, "class", "col-sm");
            builder.OpenElement(140, "div");
            builder.AddAttribute(141, "class", "spin-row");
            builder.OpenComponent<SfSpinner>(142);
            builder.AddComponentParameter(143, "Size", "80");
            builder.AddComponentParameter(144, "Label", "Esportazione verso Zippy in corso... Attendere");
            builder.AddComponentParameter(145, "Type", Syncfusion.Blazor.Spinner.SpinnerType.Bootstrap4);
            builder.AddComponentParameter(146, "Visible", fSpinnerVisible);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // One modal dialog serves the load error, the missing-selection warning and the export
            // result; its text comes from MsgInfo.
            builder.OpenComponent<SfDialog>(148);
            builder.AddComponentParameter(149, "Width", "50%");
            builder.AddComponentParameter(150, "Height", "50%");
            builder.AddComponentParameter(151, "IsModal", true);
            builder.AddComponentParameter(152, "Visible", InfoDialogVisibility);
            // Keeps InfoDialogVisibility in step when the dialog closes by its own means.
            builder.AddComponentParameter(153, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => InfoDialogVisibility = value));
            builder.AddAttribute(154, "ChildContent", (RenderFragment)(dialog =>
            {
                dialog.OpenComponent<DialogTemplates>(155);
                dialog.AddAttribute(156, "Header", (RenderFragment)(header => header.AddContent(157, " Attenzione ")));
                dialog.AddAttribute(158, "Content", (RenderFragment)(content =>
                {
                    content.OpenElement(159, "div");
                    content.AddContent(160, MsgInfo);
                    content.CloseElement();
                }));
                dialog.CloseComponent();
                dialog.OpenComponent<DialogButtons>(162);
                dialog.AddAttribute(163, "ChildContent", (RenderFragment)(buttons =>
                {
                    buttons.OpenComponent<DialogButton>(164);
                    buttons.AddComponentParameter(165, "Content", "OK");
                    buttons.AddComponentParameter(166, "IsPrimary", true);
                    // Closes the dialog through InfoDlgOKButtonClick.
                    buttons.AddComponentParameter(167, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, InfoDlgOKButtonClick));
                    buttons.CloseComponent();
                }));
                dialog.CloseComponent();
                dialog.OpenComponent<DialogAnimationSettings>(169);
                // The dialog opens and closes with no animation.
                dialog.AddComponentParameter(170, "Effect", Syncfusion.Blazor.Popups.DialogEffect.None);
                dialog.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Sets authentication, builds the fixed list of export types and loads the agents, so that
        /// the grids can replace the loading spinner.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            // Must run before the GET below, because that request needs the bearer header set
            // here.
            SetHttpTokenAndDb();

            // Code and description are equal for each type; the Codice value is what is sent as
            // the request type.
            Models.CodiceDescrizione Rec1 = new Models.CodiceDescrizione() { Codice = "ANAGRAFE", Descrizione = "ANAGRAFE" };
            Models.CodiceDescrizione Rec2 = new Models.CodiceDescrizione() { Codice = "ALIQUOTE", Descrizione = "ALIQUOTE" };
            Models.CodiceDescrizione Rec3 = new Models.CodiceDescrizione() { Codice = "MAGART", Descrizione = "MAGART" };
            Models.CodiceDescrizione Rec4 = new Models.CodiceDescrizione() { Codice = "LISTINI", Descrizione = "LISTINI" };
            Models.CodiceDescrizione Rec5 = new Models.CodiceDescrizione() { Codice = "DOCANA", Descrizione = "DOCANA" };
            Models.CodiceDescrizione Rec6 = new Models.CodiceDescrizione() { Codice = "MAGAZZINO", Descrizione = "MAGAZZINO" };
            Models.CodiceDescrizione Rec7 = new Models.CodiceDescrizione() { Codice = "PAGAMENT", Descrizione = "PAGAMENT" };
            TipiExport.Add(Rec1);
            TipiExport.Add(Rec2);
            TipiExport.Add(Rec3);
            TipiExport.Add(Rec4);
            TipiExport.Add(Rec5);
            TipiExport.Add(Rec6);
            TipiExport.Add(Rec7);

            // A null body or a failed request falls back to an empty list, so the page leaves its
            // loading state and shows an empty agents grid.
            List<Models.Agente> response = null;
            try
            {
                // If the call throws, response stays null and the fallback below applies.
                response = await Http.GetFromJsonAsync<List<Models.Agente>>("api/Agenti/GetAll/NO_CHECK");
            }
            catch (Exception)
            {
                // The message is shown once the page renders with the empty agents list.
                MsgInfo = "Errore nella lettura degli Agenti";
                InfoDialogVisibility = true;
            }
            Array_Agenti = response ?? new();
            // Forces a render now, so the grids replace the loading spinner.
            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Clears all default headers, so any header set earlier on this client is removed, then
        /// sets the bearer token from MauiProgram.UserToken. It also copies the user's code, name
        /// and role into the page.
        /// </summary>
        protected void SetHttpTokenAndDb()
        {
            Http.DefaultRequestHeaders.Clear();
            Http.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("bearer", MauiProgram.UserToken);
            CodiceUtente = MauiProgram.Codice;
            UserName = MauiProgram.UserName;
            UserRole = MauiProgram.UserRole;
        }

        /// <summary>
        /// Registered as a plain MouseEventArgs callback, so the framework renders only when the
        /// handler first yields. The explicit InvokeAsync(StateHasChanged) calls are what show the
        /// later spinner and dialog changes.
        /// </summary>
        private async void onApplyEsportazione(MouseEventArgs args)
        {
            // Reads the checked rows from the captured grids; PersistSelection on the grids is
            // meant to keep checks across pages.
            SelectedRows = await Grid.GetSelectedRecordsAsync();
            SelectedTipiExport = await GridTipiExport.GetSelectedRecordsAsync();
            // Both selections must be non-empty; otherwise nothing is posted and a guidance
            // message is shown.
            if (SelectedRows.Count > 0 && SelectedTipiExport.Count > 0)
            {
                fSpinnerVisible = true;
                bool fErrori = false;

                // Renders the spinner before the first post, because the loop below can take a
                // while.
                await InvokeAsync(StateHasChanged);

                // Agents form the outer loop and types the inner loop, and the posts are sent one
                // at a time. For example, agents A1 and A2 with types T1, T2 and T3 give six posts
                // in the order A1T1, A1T2, A1T3, A2T1, A2T2, A2T3.
                foreach (var ag in SelectedRows)
                {
                    foreach (var e in SelectedTipiExport)
                    {
                        Models.ZippyRequest z = new Models.ZippyRequest();

                        // The type code tells the server what to export, and the agent code is
                        // passed as its parameter.
                        z.RequestType = e.Codice;
                        z.Parameter = ag.Codice;
                        // The checkbox value is sent as the text flag "S" or "N".
                        if (fCalcolaEsistenze == true)
                        {
                            z.CalcolaEsistenze = "S";
                        }
                        else
                        {
                            z.CalcolaEsistenze = "N";
                        }

                        try
                        {
                            // A non-success status or an exception thrown by the call is recorded,
                            // and the loop then continues with the next pair.
                            var resp = await Http.PostAsJsonAsync<Models.ZippyRequest>("api/Zippy/SendDati", z);
                            if (!resp.IsSuccessStatusCode)
                            {
                                fErrori = true;
                            }
                        }
                        catch (Exception)
                        {
                            fErrori = true;
                        }
                    }
                }
                // Unchecks the option and hides the spinner once every pair has been sent.
                fCalcolaEsistenze = false;
                fSpinnerVisible = false;
                // A single failed pair marks the whole run as ended with errors; the message does
                // not say which pair failed.
                MsgInfo = fErrori ? "Generazione Dati terminata con errori" : "Generazione Dati terminata con successo";
                InfoDialogVisibility = true;
                await InvokeAsync(StateHasChanged);

            }
            else
            {
                MsgInfo = "Seleziona uno o piu' Agenti e uno o piu' Tipi di Export prima di avviare la funzione";
                InfoDialogVisibility = true;
                await InvokeAsync(StateHasChanged);
            }
        }
        /// <summary>
        /// OK Button Click
        /// </summary>	
        private void InfoDlgOKButtonClick()
        {
            // Hides the dialog and asks for a render; the InvokeAsync call is not awaited.
            InfoDialogVisibility = false;
            InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Handles reservedClick click events
        /// </summary>
        /// <param name="args"></param>
        private void onReservedClick(MouseEventArgs args)
        {
            // Navigates to "reserved" relative to the app's base URI without a full reload, adding
            // a new history entry instead of replacing the current one.
            NavManager.NavigateTo("reserved", false, false);
        }
    }
}
