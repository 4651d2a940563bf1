/*
 * Lists fresh-produce orders grouped by supplier for a chosen date. The user can filter by
 * supplier and date, move the selected orders to a new date, and download two supplier reports for
 * the first selected row. OnInitializedAsync sets the auth header and loads the supplier list,
 * adding the "*ALL*" entry to it. It then sets an empty order list, which makes the render switch
 * from the loading spinner to the full page. Each action handler reads the grid selection through
 * the Grid reference captured during render, calls the API, and raises a wait flag around the
 * call. It then re-renders with InvokeAsync(StateHasChanged). A date change ends by reloading the
 * grid through ApplyFilter.
 */
using Syncfusion.Blazor.Grids;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.Calendars;
using Syncfusion.Blazor.DropDowns;
using Syncfusion.Blazor.Popups;
using Syncfusion.Blazor.Spinner;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using System.Linq.Expressions;
using System.Net.Http.Json;
using System.Threading.Tasks;

namespace SolmeRo.Components.Pages.Reserved.OrdiniFresco
{
    [Microsoft.AspNetCore.Components.Layout(typeof(SolmeRo.Components.Layout.OrdiniLayout))]
    [Route("/cambiodatafresco")]
    public class CambioDataFrescoPage : ComponentBase
    {
        /// <summary>
        /// BuildRenderTree replaces this instance through the reference capture on the rendered
        /// grid. The handlers call GetSelectedRecordsAsync on it, so they need the grid branch to
        /// have been rendered at least once.
        /// </summary>
        private SfGrid<Models.OrdineFresco> Grid = new SfGrid<Models.OrdineFresco>();

        [Inject]
        private IJSRuntime JS { get; set; }

        [Inject]
        private NavigationManager NavManager { get; set; }

        [Inject]
        private HttpClient Http { get; set; }



        /// <summary>
        /// Null means initialization has not finished, and the render shows only the loading
        /// spinner. OnInitializedAsync sets it to an empty list, and ApplyFilter later replaces it
        /// with query results.
        /// </summary>
        public List<Models.OrdineFresco> Array_OrdiniFresco { get; set; }

        /// <summary>
        /// Each of the first three flags drives the Visible parameter of one of the spinners
        /// rendered after the main content. A handler sets its flag to true before an awaited HTTP
        /// call and back to false afterwards.
        /// </summary>
        public bool RicercaDatiWaitVisible = false;
        public bool CambioDateWaitVisible = false;
        public bool PrintWaitVisible = false;
        public bool RemoveDialogVisibility = false;
        /// <summary>
        /// Bound two-way to the error dialog. The date-change and print handlers set it to true,
        /// and the dialog's OK button or VisibleChanged set it back to false.
        /// </summary>
        public bool ErrorDialogVisibility = false;
        /// <summary>
        /// Text shown inside the error dialog. It is always filled from the message of a caught
        /// exception.
        /// </summary>
        private string MsgError = "";

        /// <summary>
        /// Starts as the Codice of the extra supplier entry added in OnInitializedAsync, so the
        /// dropdown first shows "TUTTI I FORNITORI". Its value becomes the first part of the query
        /// string in ApplyFilter.
        /// </summary>
        public string CodiceFornitoreFilter { get; set; } = "*ALL*";
        public DateTime DataOrdiniFilter { get; set; } = DateTime.Today;

        /// <summary>
        /// Target date that onChangeDateClick sends for every selected order. After a change with
        /// no errors, it is copied into DataOrdiniFilter.
        /// </summary>
        public DateTime NewDataOrdini { get; set; } = DateTime.Today;

        /// <summary>
        /// Each action handler overwrites this with the grid's current selection before using it.
        /// </summary>
        public List<Models.OrdineFresco> SelectedRows { get; set; }

        public List<Models.Fornitore> Array_Fornitori { get; set; } = new List<Models.Fornitore>();

        /// <summary>
        /// Filled from MauiProgram by SetHttpTokenAndDb when the page initializes.
        /// </summary>
        public string UserRole { get; set; } = String.Empty;
        public string CodiceUtente { get; set; } = String.Empty;
        public string UserName { get; set; } = String.Empty;

        /// <summary>
        /// Builds the page by hand. Until Array_OrdiniFresco is set, only a loading spinner is
        /// shown; after that, the filter row, action buttons and grid appear. The three wait
        /// spinners and the error dialog are emitted after either branch, so they exist in both
        /// states. The sequence numbers are literal constants, which lets the renderer's diff match
        /// frames between renders, so each call site must keep its own unique fixed number.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Ordini Fresco")));
            builder.CloseComponent();

            if (Array_OrdiniFresco == null)
            {
                builder.OpenElement(3, "div");
                builder.AddAttribute(4, "class", "row");
                builder.AddAttribute(5, "style", "height:500px");
                builder.OpenElement(6, "div");
                builder.AddAttribute(7, "class", "col-sm");
                builder.OpenElement(8, "div");
                builder.AddAttribute(9, "class", "spin-row");
                builder.OpenComponent<SfSpinner>(10);
                builder.AddAttribute(11, "Size", "80");
                builder.AddAttribute(12, "Label", "Lettura dati in corso... Attendere");
                builder.AddAttribute(13, "Type", SpinnerType.Bootstrap4);
                builder.AddAttribute(14, "Visible", true);
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(15, "div");
                builder.AddAttribute(16, "class", "container-fluid");
                builder.AddMarkupContent(17, "<div class=\"row\"><div class=\"col-10 d-flex justify-content-center \"><h1>Lista Ordini Fresco</h1></div></div>");

                //Filtri
                builder.OpenElement(18, "div");
                builder.AddAttribute(19, "class", "row");

                builder.OpenElement(20, "div");
                builder.AddAttribute(21, "class", "col-4");
                builder.AddMarkupContent(22, "<label class=\"e-form-label\">Fornitore:</label>");
                // Value, ValueChanged and ValueExpression together form the two-way binding.
                // Picking an item only updates CodiceFornitoreFilter; no query runs until the
                // Applica Filtro button is pressed.
                builder.OpenComponent<SfDropDownList<string, Models.Fornitore>>(23);
                builder.AddAttribute(24, "EnableVirtualization", true);
                builder.AddAttribute(25, "AllowFiltering", true);
                builder.AddAttribute(26, "FilterType", Syncfusion.Blazor.DropDowns.FilterType.Contains);
                builder.AddAttribute(27, "DataSource", (IEnumerable<Models.Fornitore>)Array_Fornitori);
                builder.AddAttribute(28, "Value", CodiceFornitoreFilter);
                builder.AddAttribute(29, "ValueChanged", EventCallback.Factory.Create<string>(this, value => CodiceFornitoreFilter = value));
                builder.AddAttribute(30, "ValueExpression", (Expression<Func<string>>)(() => CodiceFornitoreFilter));
                builder.AddAttribute(31, "ChildContent", (RenderFragment)(fields =>
                {
                    // Maps Codice to the item value and RagioneSociale to the displayed text, so
                    // the bound value is the supplier code string (or "*ALL*").
                    fields.OpenComponent<DropDownListFieldSettings>(32);
                    fields.AddAttribute(33, "Value", "Codice");
                    fields.AddAttribute(34, "Text", "RagioneSociale");
                    fields.CloseComponent();
                }));
                builder.CloseComponent();
                builder.CloseElement();

                builder.OpenElement(36, "div");
                builder.AddAttribute(37, "class", "col-3");
                builder.AddMarkupContent(38, "<label class=\"e-form-label\">Data Ordini:</label>");
                // Uses the same three-part binding pattern as the dropdown, writing
                // DataOrdiniFilter without triggering a reload.
                builder.OpenComponent<SfDatePicker<DateTime>>(39);
                builder.AddAttribute(40, "Value", DataOrdiniFilter);
                builder.AddAttribute(41, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, value => DataOrdiniFilter = value));
                builder.AddAttribute(42, "ValueExpression", (Expression<Func<DateTime>>)(() => DataOrdiniFilter));
                builder.CloseComponent();
                builder.CloseElement();

                builder.OpenElement(44, "div");
                builder.AddAttribute(45, "class", "col-3");
                builder.AddMarkupContent(46, "<label class=\"e-form-label\">Nuova Data:</label>");
                // Edits NewDataOrdini, which is used only when the change-date button is pressed.
                builder.OpenComponent<SfDatePicker<DateTime>>(47);
                builder.AddAttribute(48, "Value", NewDataOrdini);
                builder.AddAttribute(49, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, value => NewDataOrdini = value));
                builder.AddAttribute(50, "ValueExpression", (Expression<Func<DateTime>>)(() => NewDataOrdini));
                builder.CloseComponent();
                builder.CloseElement();

                builder.OpenElement(52, "div");
                builder.AddAttribute(53, "class", "col-2");
                builder.AddMarkupContent(54, "<label class=\"e-form-label\"></label>");
                builder.OpenComponent<SfButton>(55);
                builder.AddAttribute(56, "style", "width:100%");
                builder.AddAttribute(57, "IsPrimary", true);
                // Runs ApplyFilter with the spinner shown.
                builder.AddAttribute(58, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onApplyFilterClick));
                builder.AddAttribute(59, "ChildContent", (RenderFragment)(text => text.AddContent(60, "Applica Filtro")));
                builder.CloseComponent();
                builder.CloseElement();

                builder.CloseElement();

                //Pulsanti
                builder.OpenElement(62, "div");
                builder.AddAttribute(63, "class", "row mt-3");

                builder.OpenElement(64, "div");
                builder.AddAttribute(65, "class", "col-xs-1 col-sm-1 col-lg-1 col-md-1");
                // Each of the three round buttons calls a handler that works on the grid's checked
                // rows, and each does nothing when no row is checked.
                builder.OpenComponent<SfButton>(66);
                builder.AddAttribute(67, "title", "Stampa Ordine Fresco Fornitore");
                builder.AddAttribute(68, "IconCss", "fa fa-cubes");
                builder.AddAttribute(69, "CssClass", "e-small e-round mb-2");
                builder.AddAttribute(70, "IsPrimary", true);
                builder.AddAttribute(71, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onPrintOrdineFrescoFornitoreClick));
                builder.CloseComponent();
                builder.CloseElement();

                builder.OpenElement(73, "div");
                builder.AddAttribute(74, "class", "col-xs-1 col-sm-1 col-lg-1 col-md-1");
                builder.OpenComponent<SfButton>(75);
                builder.AddAttribute(76, "title", "Stampa Pivot Fornitore");
                builder.AddAttribute(77, "IconCss", "fa fa-table");
                builder.AddAttribute(78, "CssClass", "e-small e-round mb-2");
                builder.AddAttribute(79, "IsPrimary", true);
                builder.AddAttribute(80, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onPrintPivotFornitoreClick));
                builder.CloseComponent();
                builder.CloseElement();

                builder.OpenElement(82, "div");
                builder.AddAttribute(83, "class", "col-xs-1 col-sm-1 col-lg-1 col-md-1");
                builder.OpenComponent<SfButton>(84);
                builder.AddAttribute(85, "title", "Cambia Data");
                builder.AddAttribute(86, "IconCss", "fa fa-calendar");
                builder.AddAttribute(87, "CssClass", "e-small e-round mb-2");
                builder.AddAttribute(88, "IsPrimary", true);
                builder.AddAttribute(89, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onChangeDateClick));
                builder.CloseComponent();
                builder.CloseElement();

                builder.CloseElement();

                //Griglia Ordini
                builder.OpenComponent<SfGrid<Models.OrdineFresco>>(91);
                // Rows are the grouped orders returned by ApplyFilter. An empty list gives an
                // empty grid.
                builder.AddAttribute(92, "DataSource", (IEnumerable<Models.OrdineFresco>)Array_OrdiniFresco);
                builder.AddAttribute(93, "AllowPaging", true);
                builder.AddAttribute(94, "AllowFiltering", true);
                builder.AddAttribute(95, "AllowSorting", true);
                builder.AddAttribute(96, "ChildContent", (RenderFragment)(grid =>
                {
                    grid.OpenComponent<GridFilterSettings>(97);
                    grid.AddAttribute(98, "Type", Syncfusion.Blazor.Grids.FilterType.Menu);
                    grid.CloseComponent();

                    grid.OpenComponent<GridPageSettings>(100);
                    grid.AddAttribute(101, "PageSize", 20);
                    grid.AddAttribute(102, "PageSizes", (object)true);
                    grid.CloseComponent();

                    // Rows are selected only by their checkbox, several at a time. The handlers
                    // read the selection with GetSelectedRecordsAsync.
                    grid.OpenComponent<GridSelectionSettings>(104);
                    grid.AddAttribute(105, "CheckboxOnly", true);
                    grid.AddAttribute(106, "PersistSelection", true);
                    grid.AddAttribute(107, "Type", SelectionType.Multiple);
                    grid.CloseComponent();

                    grid.OpenComponent<GridColumns>(109);
                    grid.AddAttribute(110, "ChildContent", (RenderFragment)(columns =>
                    {
                        columns.OpenComponent<GridColumn>(111);
                        columns.AddAttribute(112, "Type", ColumnType.CheckBox);
                        columns.AddAttribute(113, "AllowFiltering", false);
                        columns.AddAttribute(114, "AllowSorting", false);
                        columns.AddAttribute(115, "Width", "50");
                        columns.CloseComponent();

                        columns.OpenComponent<GridColumn>(117);
                        // A dotted path binds the column to the nested Fornitore object of each
                        // row. The handlers instead send the row's own CodiceFornitore to the API.
                        columns.AddAttribute(118, "Field", "Fornitore.Codice");
                        columns.AddAttribute(119, "HeaderText", "Cod.Forn.");
                        columns.AddAttribute(120, "TextAlign", TextAlign.Right);
                        columns.AddAttribute(121, "Width", "10%");
                        columns.CloseComponent();

                        columns.OpenComponent<GridColumn>(123);
                        columns.AddAttribute(124, "Field", "Fornitore.RagioneSociale");
                        columns.AddAttribute(125, "HeaderText", "Fornitore");
                        columns.AddAttribute(126, "TextAlign", TextAlign.Right);
                        columns.AddAttribute(127, "Width", "70%");
                        columns.CloseComponent();

                        columns.OpenComponent<GridColumn>(129);
                        columns.AddAttribute(130, "Field", "DataOrdine");
                        columns.AddAttribute(131, "HeaderText", "Data Ord.");
                        // Shows the order date as day/month/year. The API calls use yyyy-MM-dd
                        // instead.
                        columns.AddAttribute(132, "Format", "dd/MM/yyyy");
                        columns.AddAttribute(133, "TextAlign", TextAlign.Justify);
                        columns.AddAttribute(134, "Width", "20%");
                        columns.CloseComponent();
                    }));
                    grid.CloseComponent();
                }));
                // Stores the rendered grid instance in Grid so the button handlers can query its
                // selection.
                builder.AddComponentReferenceCapture(135, reference => Grid = (SfGrid<Models.OrdineFresco>)reference);
                builder.CloseComponent();

                builder.CloseElement();
            }

            // The three wait spinners below are always in the tree, and only their Visible flags
            // change.
            builder.OpenElement(136, "div");
            builder.AddAttribute(137, "class", "spin-row");
            builder.OpenComponent<SfSpinner>(138);
            builder.AddAttribute(139, "Size", "80");
            builder.AddAttribute(140, "Label", "Stampa in Corso...");
            builder.AddAttribute(141, "Type", SpinnerType.Bootstrap4);
            builder.AddAttribute(142, "Visible", PrintWaitVisible);
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(144, "div");
            builder.AddAttribute(145, "class", "spin-row");
            builder.OpenComponent<SfSpinner>(146);
            builder.AddAttribute(147, "Size", "80");
            builder.AddAttribute(148, "Label", "Ricerca Dati in Corso...");
            builder.AddAttribute(149, "Type", SpinnerType.Bootstrap4);
            builder.AddAttribute(150, "Visible", RicercaDatiWaitVisible);
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(152, "div");
            builder.AddAttribute(153, "class", "spin-row");
            builder.OpenComponent<SfSpinner>(154);
            builder.AddAttribute(155, "Size", "80");
            builder.AddAttribute(156, "Label", "Cambio Date in Corso...");
            builder.AddAttribute(157, "Type", SpinnerType.Bootstrap4);
            builder.AddAttribute(158, "Visible", CambioDateWaitVisible);
            builder.CloseComponent();
            builder.CloseElement();

            //Dialog Errore
            builder.OpenComponent<SfDialog>(160);
            builder.AddAttribute(161, "Width", "50%");
            builder.AddAttribute(162, "Height", "50%");
            builder.AddAttribute(163, "IsModal", true);
            builder.AddAttribute(164, "Visible", ErrorDialogVisibility);
            // Keeps ErrorDialogVisibility in step when the dialog closes itself. Without this, the
            // next render would reopen it from the stale flag.
            builder.AddAttribute(165, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => ErrorDialogVisibility = value));
            builder.AddAttribute(166, "ChildContent", (RenderFragment)(dialog =>
            {
                dialog.OpenComponent<DialogTemplates>(167);
                dialog.AddAttribute(168, "Header", (RenderFragment)(header => header.AddContent(169, " Attenzione ")));
                dialog.AddAttribute(170, "Content", (RenderFragment)(content =>
                {
                    content.OpenElement(171, "div");
                    content.AddContent(172, MsgError);
                    content.CloseElement();
                }));
                dialog.CloseComponent();

                dialog.OpenComponent<DialogButtons>(174);
                dialog.AddAttribute(175, "ChildContent", (RenderFragment)(buttons =>
                {
                    buttons.OpenComponent<DialogButton>(176);
                    buttons.AddAttribute(177, "Content", "OK");
                    buttons.AddAttribute(178, "IsPrimary", true);
                    // Closing through OK only clears the flag. MsgError keeps its text until the
                    // next error.
                    buttons.AddAttribute(179, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ErrorDlgOKButtonClick));
                    buttons.CloseComponent();
                }));
                dialog.CloseComponent();

                dialog.OpenComponent<DialogAnimationSettings>(181);
                dialog.AddAttribute(182, "Effect", DialogEffect.None);
                dialog.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Sets up the shared HttpClient headers first, because every request on this page goes
        /// through it.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            SetHttpTokenAndDb();

            try
            {
                //Recupero Lista Fornitori
                var Array_ForextractTask = Http.GetFromJsonAsync<List<Models.Fornitore>>("api/Fornitori/GetAll/N");
                Array_Fornitori = await Array_ForextractTask ?? new List<Models.Fornitore>();

                // The synthetic "all suppliers" entry goes at the end of the list. If the fetch
                // throws, the catch skips this step and the list stays at its empty initial value.
                var addSName = new Models.Fornitore { Codice = "*ALL*", RagioneSociale = "TUTTI I FORNITORI" };
                Array_Fornitori.Add(addSName!);

            }
            catch (Exception ex)
            {
                string msg = ex.Message + "";
            }
            // Setting a non-null list here is what swaps the loading spinner for the page. No
            // orders are fetched until the filter is applied.
            Array_OrdiniFresco = new List<Models.OrdineFresco>();

            await InvokeAsync(StateHasChanged);

        }

        /// <summary>
        /// Event callback wrapper that always shows the search spinner.
        /// </summary>
        private async void onApplyFilterClick(MouseEventArgs args)
        {
            await ApplyFilter(false);
        }

        /// <summary>
        /// Loads the grouped orders for the current filters. fFirstApply set to true skips raising
        /// the search spinner, though the callers shown all pass false. The supplier code and the
        /// date are joined with a pipe into a single path segment, for example "*ALL*|" followed by
        /// the date as yyyy-MM-dd.
        /// </summary>
        private async Task ApplyFilter(bool fFirstApply)
        {
            if (!fFirstApply)
            {
                RicercaDatiWaitVisible = true;
            }
            // Renders once before the request so the spinner is visible while waiting.
            await InvokeAsync(StateHasChanged);

            try
            {
                string query = CodiceFornitoreFilter + "|" + DataOrdiniFilter.ToString("yyyy-MM-dd");

                var extractTask = Http.GetFromJsonAsync<List<Models.OrdineFresco>>("api/OrdiniFresco/GetAllGroupByFornitore/" + query);
                Array_OrdiniFresco = await extractTask ?? new List<Models.OrdineFresco>();

            }
            catch (Exception e)
            {
                // On any failure the grid is reset to empty and no error dialog is opened.
                string msgEx = e.Message;
                //If Error...Re-initialize array
                Array_OrdiniFresco = new List<Models.OrdineFresco>();
            }

            RicercaDatiWaitVisible = false;
            await InvokeAsync(StateHasChanged);

        }

        /// <summary>
        /// Clearing first removes every previous default header, then adds the bearer token taken
        /// from MauiProgram.UserToken. The user code, name and role are copied from MauiProgram as
        /// well.
        /// </summary>
        protected void SetHttpTokenAndDb()
        {
            Http.DefaultRequestHeaders.Clear();
            Http.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("bearer", MauiProgram.UserToken);

            CodiceUtente = MauiProgram.Codice;
            UserName = MauiProgram.UserName;
            UserRole = MauiProgram.UserRole;
        }

        private void ErrorDlgOKButtonClick()
        {
            ErrorDialogVisibility = false;
        }

        /// <summary>
        /// Moves each selected order from its own date to NewDataOrdini with one GET per row, in
        /// selection order. The loop stops at the first failure, so earlier rows are already
        /// changed and later ones are not. For example, with three rows selected and the second
        /// call throwing, only the first row moves and the dialog shows the exception message. The
        /// handler does nothing when no row is selected.
        /// </summary>
        public async void onChangeDateClick(MouseEventArgs args)
        {
            SelectedRows = await Grid.GetSelectedRecordsAsync();

            if (SelectedRows.Count > 0)
            {
                CambioDateWaitVisible = true;
                bool fErroreCambio = false;
                // Renders before the loop so the change-date spinner is visible during the calls.
                await InvokeAsync(StateHasChanged);

                try
                {
                    foreach (Models.OrdineFresco? OF in SelectedRows)
                    {
                        // The path carries the supplier code, the row's current date and the
                        // target date, both dates as yyyy-MM-dd.
                        await Http.GetStringAsync("/api/OrdiniFresco/CambioDataOrdini/" + OF.CodiceFornitore + "/" + OF.DataOrdine.ToString("yyyy-MM-dd")+ "/"  + NewDataOrdini.ToString("yyyy-MM-dd"));
                    }
                }
                catch (Exception ex)
                {
                    fErroreCambio = true;
                    MsgError = ex.Message;
                    ErrorDialogVisibility = true;
                    
                }

                CambioDateWaitVisible = false;
                await InvokeAsync(StateHasChanged);

                //Aggiorno Filtro con la New Data
                if (!fErroreCambio)
                {
                    DataOrdiniFilter = NewDataOrdini;
                }
                await ApplyFilter(false);

            }
        }

        /// <summary>
        /// Downloads the supplier order report for the first selected row only, however many rows
        /// are checked. The API returns a string, which is passed unchanged to the browser function
        /// saveAsFile with a file name built from the supplier code.
        /// </summary>
        public async void onPrintOrdineFrescoFornitoreClick(MouseEventArgs args)
        {
            SelectedRows = await Grid.GetSelectedRecordsAsync();

            if (SelectedRows.Count > 0)
            {
                PrintWaitVisible = true;
                await InvokeAsync(StateHasChanged);

              
                string strPDF;
                try
                {
                    strPDF = await Http.GetStringAsync("/api/OrdiniFresco/GetReportFornitore/" + SelectedRows[0].CodiceFornitore + "/" + SelectedRows[0].DataOrdine.ToString("yyyy-MM-dd"));
                }
                catch (Exception ex)
                {
                    // On a failed request the spinner is hidden and the error dialog is opened in
                    // the same render, and nothing is saved.
                    PrintWaitVisible = false;
                    MsgError = ex.Message;
                    ErrorDialogVisibility = true;
                    await InvokeAsync(StateHasChanged);
                    return;
                }

                // The spinner is hidden before the save call, so the save runs with no wait
                // indicator.
                PrintWaitVisible = false;
                await InvokeAsync(StateHasChanged);

                try
                {
                    // Any exception from the saveAsFile call is caught and ends the handler
                    // without opening the error dialog.
                    await JS.InvokeAsync<object>("saveAsFile", "OrdineFrescoFornitore_" + SelectedRows[0].CodiceFornitore + ".pdf", strPDF);

                }
                catch (Exception)
                {

                }
            }
        }

        /// <summary>
        /// Works like onPrintOrdineFrescoFornitoreClick, but uses the GetPivotFornitore endpoint
        /// and a file name starting with PivotFornitore_. It also uses only the first selected row.
        /// </summary>
        public async void onPrintPivotFornitoreClick(MouseEventArgs args)
        {
            SelectedRows = await Grid.GetSelectedRecordsAsync();

            if (SelectedRows.Count > 0)
            {

                PrintWaitVisible = true;

                await InvokeAsync(StateHasChanged);


                string strPDF;
                try
                {
                    strPDF = await Http.GetStringAsync("/api/OrdiniFresco/GetPivotFornitore/" + SelectedRows[0].CodiceFornitore + "/" + SelectedRows[0].DataOrdine.ToString("yyyy-MM-dd"));
                }
                catch (Exception ex)
                {
                    // A failed request hides the spinner and shows the exception message, and
                    // skips the save.
                    PrintWaitVisible = false;
                    MsgError = ex.Message;
                    ErrorDialogVisibility = true;
                    await InvokeAsync(StateHasChanged);
                    return;
                }

                PrintWaitVisible = false;
                await InvokeAsync(StateHasChanged);

                try
                {
                    // Passes the returned string to saveAsFile. Failures here are caught with no
                    // dialog, as in the other print handler.
                    await JS.InvokeAsync<object>("saveAsFile", "PivotFornitore_" + SelectedRows[0].CodiceFornitore + ".pdf", strPDF);

                }
                catch (Exception)
                {

                }
            }
        }
    }
}
