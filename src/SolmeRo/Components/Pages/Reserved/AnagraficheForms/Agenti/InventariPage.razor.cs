/*
 * Shows one agent's inventory records for a date range in a Syncfusion grid, and lets the user
 * filter, add, edit, print and remove them. The route text is split on '|' into an agent code and
 * two dates. OnInitializedAsync sets the bearer header, loads the agent and calls ApplyFilter,
 * which fills Array_Inventari from the API. BuildRenderTree shows a loading spinner while that
 * list is null and the full page once it is set. Removal is two-step: onRemoveClick saves the grid
 * selection in SelectedRows and opens a confirm dialog, and RemoveDlgSiButtonClick deletes those
 * rows and then either shows MsgError or reloads the list.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Models;
using Newtonsoft.Json;
using System.Net.Http;
using System.Net.Http.Json;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.Extensions.Primitives;
using Newtonsoft.Json.Linq;
using Syncfusion.Blazor.Grids;
using Syncfusion.Blazor.DropDowns;
using static Microsoft.AspNetCore.Components.Web.RenderMode;

namespace SolmeRo.Components.Pages.Reserved.AnagraficheForms.Agenti
{
    /// <summary>
    /// The catch-all {*ParameterID} takes the whole rest of the path, which OnInitializedAsync
    /// expects in the form code|startDate|endDate.
    /// </summary>
    [Layout(typeof(SolmeRo.Components.Layout.AnagraficheLayout))]
    [Route("/inventari/{*ParameterID}")]
    public class InventariPage : ComponentBase
    {
        [Inject] private IJSRuntime JS { get; set; }
        [Inject] private NavigationManager NavManager { get; set; }
        /// <summary>
        /// The same client is used for every API call on the page; SetHttpTokenAndDb resets its
        /// default headers before the first request.
        /// </summary>
        [Inject] private HttpClient Http { get; set; }
        /// <summary>
        /// This placeholder is replaced by the rendered grid through the reference capture in
        /// BuildRenderTree, so the selection calls in onRemoveClick and RemoveDlgNoButtonClick act
        /// on the visible grid only after the first full render.
        /// </summary>
        private SfGrid<ArticoloInventario> Grid = new SfGrid<ArticoloInventario>();
        /// <summary>
        /// Needs at least three '|'-separated parts: fewer makes ArrParameters[2] throw
        /// IndexOutOfRangeException, and a date part DateTime.Parse cannot read throws
        /// FormatException, both during initialization.
        /// </summary>
        [Parameter] public string ParameterID { get; set; } = string.Empty;
        /// <summary>
        /// Starts as an empty Agente so the header and ApplyFilter's URL have an object to read
        /// before, or without, a successful agent load.
        /// </summary>
        public Agente SelectedAgente { get; set; } = new Agente();
        public string UserRole { get; set; } = string.Empty;
        public string CodiceUtente { get; set; } = string.Empty;
        public string UserName { get; set; } = string.Empty;
        /// <summary>
        /// Both dates are two-way bound to the date pickers and sent as yyyy-MM-dd in the list and
        /// print URLs. Changing a picker does not reload anything; only Applica Filtro does.
        /// </summary>
        public DateTime DataInizialeFilter { get; set; }
        public DateTime DataFinaleFilter { get; set; }
        /// <summary>
        /// Null means "not loaded yet" and selects the spinner branch in BuildRenderTree.
        /// ApplyFilter always leaves it non-null, even on failure, so the page cannot stay stuck on
        /// the spinner once a load has finished.
        /// </summary>
        public List<ArticoloInventario> Array_Inventari { get; set; }
        /// <summary>
        /// Snapshot of the grid selection taken when Rimuovi is pressed. RemoveDlgSiButtonClick
        /// deletes exactly these rows, not whatever is selected when the user confirms.
        /// </summary>
        public List<ArticoloInventario> SelectedRows { get; set; }
        public bool PrintWaitVisible = false;
        public bool CalcoloInventariWaitVisible = false;
        /// <summary>
        /// Gathers the text of every failed removal. It is cleared at the start of each confirmed
        /// removal and shown in the error dialog.
        /// </summary>
        private string MsgError = "";
        /// <summary>
        /// Both dialog flags are also written back through each dialog's VisibleChanged callback,
        /// so they follow the dialog when it closes itself.
        /// </summary>
        public bool RemoveDialogVisibility = false;
        public bool ErrorDialogVisibility = false;

        /// <summary>
        /// Builds the page by hand. Each sequence number marks a fixed spot in the code, and
        /// Blazor's diff uses these numbers to match frames between renders. They must stay
        /// constant and unique, so new content needs new numbers, not renumbered old ones.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(titleBuilder =>
            {
                titleBuilder.AddContent(2, "Inventari Agente");
            }));
            builder.CloseComponent();

            // Null list means data is still loading, so only the spinner is drawn in place of the
            // toolbar and grid.
            if (Array_Inventari == null)
            {
                builder.OpenElement(3, "div");
                builder.AddAttribute(4, "class", "row");
                builder.AddAttribute(5, "style", "height:500px");
                builder.OpenElement(6, "div");
                builder.AddAttribute(7, "class", "col-sm");
                builder.OpenElement(8, "div");
                builder.AddAttribute(9, "class", "spin-row");
                builder.OpenComponent<Syncfusion.Blazor.Spinner.SfSpinner>(10);
                builder.AddAttribute(11, "Size", "80");
                builder.AddAttribute(12, "Label", "Lettura dati in corso... Attendere");
                builder.AddAttribute(13, "Type", Syncfusion.Blazor.Spinner.SpinnerType.Bootstrap4);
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

                //Intestazione
                builder.OpenElement(17, "div");
                builder.AddAttribute(18, "class", "row");
                builder.OpenElement(19, "div");
                builder.AddAttribute(20, "class", "col-2");
                builder.OpenComponent<Syncfusion.Blazor.Buttons.SfButton>(21);
                builder.AddAttribute(22, "title", "Home");
                builder.AddAttribute(23, "IconCss", "fa fa-arrow-left");
                builder.AddAttribute(24, "CssClass", "e-small e-round mb-2");
                builder.AddAttribute(25, "IsPrimary", true);
                // Back button that leaves this page for the agents list through onAgentiClick.
                builder.AddAttribute(26, "onclick", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, onAgentiClick));
                builder.CloseComponent();
                builder.CloseElement();
                builder.OpenElement(28, "div");
                builder.AddAttribute(29, "class", "col-10 d-flex justify-content-center ");
                builder.OpenElement(30, "h1");
                builder.AddContent(31, " Inventari ");
                builder.AddContent(32, SelectedAgente.RagioneSociale);
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                //Filtri
                builder.OpenElement(34, "div");
                builder.AddAttribute(35, "class", "row");
                builder.OpenElement(36, "div");
                builder.AddAttribute(37, "class", "col-4");
                builder.AddMarkupContent(38, "<label class=\"e-form-label\">Dalla Data:</label>");
                builder.OpenComponent<Syncfusion.Blazor.Calendars.SfDatePicker<DateTime>>(39);
                // Value, ValueChanged and ValueExpression together do what @bind-Value does. The
                // ValueExpression lambda names the bound field for form validation.
                builder.AddAttribute(40, "Value", DataInizialeFilter);
                builder.AddAttribute(41, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, value => { DataInizialeFilter = value; }));
                builder.AddAttribute(42, "ValueExpression", (System.Linq.Expressions.Expression<Func<DateTime>>)(() => DataInizialeFilter));
                builder.CloseComponent();
                builder.CloseElement();

                builder.OpenElement(44, "div");
                builder.AddAttribute(45, "class", "col-4");
                builder.AddMarkupContent(46, "<label class=\"e-form-label\">Alla Data:</label>");
                builder.OpenComponent<Syncfusion.Blazor.Calendars.SfDatePicker<DateTime>>(47);
                builder.AddAttribute(48, "Value", DataFinaleFilter);
                builder.AddAttribute(49, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, value => { DataFinaleFilter = value; }));
                builder.AddAttribute(50, "ValueExpression", (System.Linq.Expressions.Expression<Func<DateTime>>)(() => DataFinaleFilter));
                builder.CloseComponent();
                builder.CloseElement();

                builder.OpenElement(52, "div");
                builder.AddAttribute(53, "class", "col-4");
                builder.AddMarkupContent(54, "<label class=\"e-form-label\"></label>");
                builder.OpenComponent<Syncfusion.Blazor.Buttons.SfButton>(55);
                builder.AddAttribute(56, "style", "width:100%");
                builder.AddAttribute(57, "IsPrimary", true);
                // Reloads the grid with the dates currently held in DataInizialeFilter and
                // DataFinaleFilter.
                builder.AddAttribute(58, "onclick", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, onApplyFilterClick));
                builder.AddAttribute(59, "ChildContent", (RenderFragment)(buttonBuilder =>
                {
                    buttonBuilder.AddContent(60, "Applica Filtro");
                }));
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();

                //Pulsanti
                builder.OpenElement(62, "div");
                builder.AddAttribute(63, "class", "row mt-3");
                builder.OpenElement(64, "div");
                builder.AddAttribute(65, "class", "col-xs-2 col-sm-2 col-lg-2 col-md-2");
                builder.OpenComponent<Syncfusion.Blazor.Buttons.SfButton>(66);
                builder.AddAttribute(67, "title", "Aggiungi");
                builder.AddAttribute(68, "IconCss", "fa fa-add");
                builder.AddAttribute(69, "CssClass", "e-small e-round mb-2");
                builder.AddAttribute(70, "IsPrimary", true);
                // Opens the add page in NEW mode for this agent.
                builder.AddAttribute(71, "onclick", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, onAddClick));
                builder.CloseComponent();
                builder.CloseElement();

                builder.OpenElement(73, "div");
                builder.AddAttribute(74, "class", "col-xs-2 col-sm-2 col-lg-2 col-md-2");
                builder.OpenComponent<Syncfusion.Blazor.Buttons.SfButton>(75);
                builder.AddAttribute(76, "title", "Rimuovi");
                builder.AddAttribute(77, "IconCss", "fa fa-trash");
                builder.AddAttribute(78, "CssClass", "e-small e-round mb-2");
                builder.AddAttribute(79, "IsPrimary", true);
                // Asks for confirmation only when at least one row is checked; the deletion itself
                // happens in RemoveDlgSiButtonClick.
                builder.AddAttribute(80, "onclick", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, onRemoveClick));
                builder.CloseComponent();
                builder.CloseElement();

                builder.OpenElement(82, "div");
                builder.AddAttribute(83, "class", "col-xs-2 col-sm-2 col-lg-2 col-md-2");
                builder.OpenComponent<Syncfusion.Blazor.Buttons.SfButton>(84);
                builder.AddAttribute(85, "title", "Stampa Lista Inventario");
                builder.AddAttribute(86, "IconCss", "fa fa-print");
                builder.AddAttribute(87, "CssClass", "e-small e-round mb-2");
                builder.AddAttribute(88, "IsPrimary", true);
                // Downloads the PDF list for the same agent and dates as the current filter.
                builder.AddAttribute(89, "onclick", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, onPrintListaInventarioClick));
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();

                //Griglia
                builder.OpenComponent<SfGrid<ArticoloInventario>>(91);
                // The grid binds straight to Array_Inventari. ApplyFilter swaps in a new list and
                // re-renders, which refreshes the rows.
                builder.AddAttribute(92, "DataSource", Array_Inventari);
                builder.AddAttribute(93, "AllowPaging", true);
                builder.AddAttribute(94, "AllowSorting", true);
                builder.AddAttribute(95, "AllowFiltering", true);
                builder.AddAttribute(96, "ChildContent", (RenderFragment)(gridBuilder =>
                {
                    gridBuilder.OpenComponent<GridFilterSettings>(97);
                    gridBuilder.AddAttribute(98, "Type", Syncfusion.Blazor.Grids.FilterType.Menu);
                    gridBuilder.CloseComponent();

                    gridBuilder.OpenComponent<GridPageSettings>(100);
                    gridBuilder.AddAttribute(101, "PageSize", 20);
                    // True turns on the library's default page-size dropdown next to the fixed
                    // starting size of 20.
                    gridBuilder.AddAttribute(102, "PageSizes", (object)true);
                    gridBuilder.CloseComponent();

                    gridBuilder.OpenComponent<GridSelectionSettings>(104);
                    // Rows are chosen only through the checkbox column, several at a time, and
                    // PersistSelection keeps choices across page changes. GetSelectedRecordsAsync
                    // can therefore return rows from more than one page.
                    gridBuilder.AddAttribute(105, "CheckboxOnly", true);
                    gridBuilder.AddAttribute(106, "PersistSelection", true);
                    gridBuilder.AddAttribute(107, "Type", Syncfusion.Blazor.Grids.SelectionType.Multiple);
                    gridBuilder.CloseComponent();

                    gridBuilder.OpenComponent<GridEvents<ArticoloInventario>>(109);
                    // Double-clicking a row opens it for editing, keyed by warehouse, article and
                    // date.
                    gridBuilder.AddAttribute(110, "OnRecordDoubleClick", EventCallback.Factory.Create<RecordDoubleClickEventArgs<ArticoloInventario>>(this, RecordDoubleClickHandler));
                    gridBuilder.CloseComponent();

                    gridBuilder.OpenComponent<GridColumns>(112);
                    gridBuilder.AddAttribute(113, "ChildContent", (RenderFragment)(columnsBuilder =>
                    {
                        columnsBuilder.OpenComponent<GridColumn>(114);
                        columnsBuilder.AddAttribute(115, "Type", Syncfusion.Blazor.Grids.ColumnType.CheckBox);
                        columnsBuilder.AddAttribute(116, "AllowFiltering", false);
                        columnsBuilder.AddAttribute(117, "AllowSorting", false);
                        columnsBuilder.AddAttribute(118, "Width", "50");
                        columnsBuilder.CloseComponent();

                        columnsBuilder.OpenComponent<GridColumn>(120);
                        // Each Field string must match an ArticoloInventario property name
                        // exactly; a mismatch leaves that column blank and raises no error.
                        columnsBuilder.AddAttribute(121, "Field", "IDArticolo");
                        columnsBuilder.AddAttribute(122, "HeaderText", "Codice");
                        columnsBuilder.AddAttribute(123, "TextAlign", Syncfusion.Blazor.Grids.TextAlign.Left);
                        columnsBuilder.AddAttribute(124, "Width", "10%");
                        columnsBuilder.CloseComponent();

                        columnsBuilder.OpenComponent<GridColumn>(126);
                        columnsBuilder.AddAttribute(127, "Field", "DescrizioneArticolo");
                        columnsBuilder.AddAttribute(128, "HeaderText", "Descrizione");
                        columnsBuilder.AddAttribute(129, "TextAlign", Syncfusion.Blazor.Grids.TextAlign.Left);
                        columnsBuilder.AddAttribute(130, "Width", "40%");
                        columnsBuilder.CloseComponent();

                        columnsBuilder.OpenComponent<GridColumn>(132);
                        columnsBuilder.AddAttribute(133, "Field", "AggiuntivaArticolo");
                        columnsBuilder.AddAttribute(134, "HeaderText", "Aggiuntiva");
                        columnsBuilder.AddAttribute(135, "TextAlign", Syncfusion.Blazor.Grids.TextAlign.Left);
                        columnsBuilder.AddAttribute(136, "Width", "15%");
                        columnsBuilder.CloseComponent();

                        columnsBuilder.OpenComponent<GridColumn>(138);
                        columnsBuilder.AddAttribute(139, "Field", "Data");
                        // The date is shown day/month/year; URLs built from the same value use
                        // yyyy-MM-dd instead.
                        columnsBuilder.AddAttribute(140, "Format", "dd/MM/yyyy");
                        columnsBuilder.AddAttribute(141, "HeaderText", "Data Saldo");
                        columnsBuilder.AddAttribute(142, "TextAlign", Syncfusion.Blazor.Grids.TextAlign.Center);
                        columnsBuilder.AddAttribute(143, "Width", "12%");
                        columnsBuilder.CloseComponent();

                        columnsBuilder.OpenComponent<GridColumn>(145);
                        columnsBuilder.AddAttribute(146, "Field", "IDUm");
                        columnsBuilder.AddAttribute(147, "HeaderText", "U.M");
                        columnsBuilder.AddAttribute(148, "TextAlign", Syncfusion.Blazor.Grids.TextAlign.Center);
                        columnsBuilder.AddAttribute(149, "Width", "8%");
                        columnsBuilder.CloseComponent();

                        columnsBuilder.OpenComponent<GridColumn>(151);
                        columnsBuilder.AddAttribute(152, "Field", "Saldo");
                        columnsBuilder.AddAttribute(153, "HeaderText", "Saldo");
                        columnsBuilder.AddAttribute(154, "TextAlign", Syncfusion.Blazor.Grids.TextAlign.Right);
                        columnsBuilder.AddAttribute(155, "Width", "15%");
                        columnsBuilder.CloseComponent();
                    }));
                    gridBuilder.CloseComponent();
                }));
                // The capture has to come before CloseComponent so it attaches to this grid. It is
                // what puts the live grid instance into the Grid field.
                builder.AddComponentReferenceCapture(156, value => { Grid = (SfGrid<ArticoloInventario>)value; });
                builder.CloseComponent();
                builder.CloseElement();

                builder.OpenElement(157, "div");
                builder.AddAttribute(158, "class", "spin-row");
                builder.OpenComponent<Syncfusion.Blazor.Spinner.SfSpinner>(159);
                builder.AddAttribute(160, "Size", "80");
                builder.AddAttribute(161, "Label", "Stampa in Corso...");
                builder.AddAttribute(162, "Type", Syncfusion.Blazor.Spinner.SpinnerType.Bootstrap4);
                // Shown only between the start and end of the print request in
                // onPrintListaInventarioClick.
                builder.AddAttribute(163, "Visible", PrintWaitVisible);
                builder.CloseComponent();
                builder.CloseElement();

                builder.OpenElement(164, "div");
                builder.AddAttribute(165, "class", "spin-row");
                builder.OpenComponent<Syncfusion.Blazor.Spinner.SfSpinner>(166);
                builder.AddAttribute(167, "Size", "80");
                builder.AddAttribute(168, "Label", "Calcolo Inventari in Corso...");
                builder.AddAttribute(169, "Type", Syncfusion.Blazor.Spinner.SpinnerType.Bootstrap4);
                builder.AddAttribute(170, "Visible", CalcoloInventariWaitVisible);
                builder.CloseComponent();
                builder.CloseElement();
            }

            //Dialog conferma rimozione
            builder.OpenComponent<Syncfusion.Blazor.Popups.SfDialog>(171);
            builder.AddAttribute(172, "Width", "50%");
            builder.AddAttribute(173, "Height", "50%");
            builder.AddAttribute(174, "IsModal", true);
            builder.AddAttribute(175, "Visible", RemoveDialogVisibility);
            builder.AddAttribute(176, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => { RemoveDialogVisibility = value; }));
            builder.AddAttribute(177, "ChildContent", (RenderFragment)(dialogBuilder =>
            {
                dialogBuilder.OpenComponent<Syncfusion.Blazor.Popups.DialogTemplates>(178);
                dialogBuilder.AddAttribute(179, "Header", (RenderFragment)(headerBuilder =>
                {
                    headerBuilder.AddContent(180, " Attenzione ");
                }));
                dialogBuilder.AddAttribute(181, "Content", (RenderFragment)(contentBuilder =>
                {
                    contentBuilder.AddMarkupContent(182, "<p>Confermi la rimozione degli Inventari selezionati?</p>");
                }));
                dialogBuilder.CloseComponent();

                dialogBuilder.OpenComponent<Syncfusion.Blazor.Popups.DialogButtons>(184);
                dialogBuilder.AddAttribute(185, "ChildContent", (RenderFragment)(buttonsBuilder =>
                {
                    buttonsBuilder.OpenComponent<Syncfusion.Blazor.Popups.DialogButton>(186);
                    buttonsBuilder.AddAttribute(187, "Content", "No");
                    buttonsBuilder.AddAttribute(188, "IsPrimary", true);
                    // Wrapping the method in an Action selects the parameterless Create overload,
                    // so the handler takes no mouse arguments.
                    buttonsBuilder.AddAttribute(189, "OnClick", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, new Action(RemoveDlgNoButtonClick)));
                    buttonsBuilder.CloseComponent();

                    buttonsBuilder.OpenComponent<Syncfusion.Blazor.Popups.DialogButton>(191);
                    buttonsBuilder.AddAttribute(192, "Content", "Si");
                    buttonsBuilder.AddAttribute(193, "IsPrimary", false);
                    buttonsBuilder.AddAttribute(194, "OnClick", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, RemoveDlgSiButtonClick));
                    buttonsBuilder.CloseComponent();
                }));
                dialogBuilder.CloseComponent();

                dialogBuilder.OpenComponent<Syncfusion.Blazor.Popups.DialogAnimationSettings>(196);
                dialogBuilder.AddAttribute(197, "Effect", Syncfusion.Blazor.Popups.DialogEffect.None);
                dialogBuilder.CloseComponent();
            }));
            builder.CloseComponent();

            //Dialog errore
            builder.OpenComponent<Syncfusion.Blazor.Popups.SfDialog>(199);
            builder.AddAttribute(200, "Width", "50%");
            builder.AddAttribute(201, "Height", "50%");
            builder.AddAttribute(202, "IsModal", true);
            builder.AddAttribute(203, "Visible", ErrorDialogVisibility);
            builder.AddAttribute(204, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => { ErrorDialogVisibility = value; }));
            builder.AddAttribute(205, "ChildContent", (RenderFragment)(dialogBuilder =>
            {
                dialogBuilder.OpenComponent<Syncfusion.Blazor.Popups.DialogTemplates>(206);
                dialogBuilder.AddAttribute(207, "Header", (RenderFragment)(headerBuilder =>
                {
                    headerBuilder.AddContent(208, " Attenzione ");
                }));
                dialogBuilder.AddAttribute(209, "Content", (RenderFragment)(contentBuilder =>
                {
                    contentBuilder.OpenElement(210, "div");
                    // Shows the message built by RemoveDlgSiButtonClick, which can list several
                    // failed articles.
                    contentBuilder.AddContent(211, MsgError);
                    contentBuilder.CloseElement();
                }));
                dialogBuilder.CloseComponent();

                dialogBuilder.OpenComponent<Syncfusion.Blazor.Popups.DialogButtons>(213);
                dialogBuilder.AddAttribute(214, "ChildContent", (RenderFragment)(buttonsBuilder =>
                {
                    buttonsBuilder.OpenComponent<Syncfusion.Blazor.Popups.DialogButton>(215);
                    buttonsBuilder.AddAttribute(216, "Content", "OK");
                    buttonsBuilder.AddAttribute(217, "IsPrimary", true);
                    buttonsBuilder.AddAttribute(218, "OnClick", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, new Action(ErrorDlgOKButtonClick)));
                    buttonsBuilder.CloseComponent();
                }));
                dialogBuilder.CloseComponent();

                dialogBuilder.OpenComponent<Syncfusion.Blazor.Popups.DialogAnimationSettings>(220);
                dialogBuilder.AddAttribute(221, "Effect", Syncfusion.Blazor.Popups.DialogEffect.None);
                dialogBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// The order matters. Headers are set before any request, and ApplyFilter runs only after
        /// SelectedAgente is set, because its URL uses the agent's Codice. For "C1|start|end",
        /// index 0 "C1" is the agent, index 1 the start date and index 2 the end date.
        /// DateTime.Parse reads the dates using the current culture.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            SetHttpTokenAndDb();
            string[] ArrParameters = ParameterID.Split('|');

            DataFinaleFilter = DateTime.Parse(ArrParameters[2]);
            DataInizialeFilter = DateTime.Parse(ArrParameters[1]);
            // GetFromJsonAsync throws on a non-success status code, and nothing here catches it,
            // so a failed agent lookup ends initialization before the list is loaded.
            Agente TmpAgente = await Http.GetFromJsonAsync<Agente>("api/Agenti/" + ArrParameters[0]);
            // A JSON null body gives an empty Agente instead of a null reference.
            SelectedAgente = TmpAgente ?? new Agente();
            await ApplyFilter();
        }

        /// <summary>
        /// Clear removes every default header, not just Authorization, before the bearer token from
        /// MauiProgram.UserToken is set. The user identity fields are copied from the same static
        /// source.
        /// </summary>
        protected void SetHttpTokenAndDb()
        {
            //Gestisce il Token
            Http.DefaultRequestHeaders.Clear();
            Http.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("bearer", MauiProgram.UserToken);
            //Per motivi di sicurezza selezioniamo solo il DB dell'App corrente e non permettiamo di farlo passare per parametri
            CodiceUtente = MauiProgram.Codice;
            UserName = MauiProgram.UserName;
            UserRole = MauiProgram.UserRole;
        }

        /// <summary>
        /// Runs the same reload as initialization, using the dates currently shown in the pickers.
        /// </summary>
        private async void onApplyFilterClick(Microsoft.AspNetCore.Components.Web.MouseEventArgs args)
        {
            await ApplyFilter();
        }

        /// <summary>
        /// For agent "A1" the request is
        /// api/ArticoliInventario/GetArticoliInventario/A1/{start}/{end}, with both dates in
        /// yyyy-MM-dd. A null body or any exception gives an empty list, so the grid shows no rows.
        /// The result is always true; callers only await it.
        /// </summary>
        private async Task<bool> ApplyFilter()
        {
            try
            {
                List<ArticoloInventario> TmpInventari = await Http.GetFromJsonAsync<List<ArticoloInventario>>("api/ArticoliInventario/GetArticoliInventario/" + SelectedAgente.Codice + "/" + DataInizialeFilter.ToString("yyyy-MM-dd") + "/" + DataFinaleFilter.ToString("yyyy-MM-dd"));
                Array_Inventari = TmpInventari ?? new List<ArticoloInventario>();
            }
            catch (Exception ex)
            {
                string Msg = ex.Message;
                Array_Inventari = new List<ArticoloInventario>();
            }

            // InvokeAsync runs the re-render on the component's dispatcher, since this method is
            // also called from event handlers after awaits.
            await InvokeAsync(StateHasChanged);
            return (true);
        }

        private void onAgentiClick(Microsoft.AspNetCore.Components.Web.MouseEventArgs args)
        {
            // A relative path, resolved against the app's base URI. The last two false arguments
            // mean no full page reload and no replacing of the history entry.
            NavManager!.NavigateTo("agenti", false, false);
        }


        private void onAddClick(Microsoft.AspNetCore.Components.Web.MouseEventArgs args)
        {
            // The add key keeps the same four '|'-separated parts as the edit key, with XXX and
            // YYY filling the article and date positions.
            NavManager!.NavigateTo("addeditinventario/NEW|" + SelectedAgente.Codice + "|XXX|YYY", false, false);
        }

        public void RecordDoubleClickHandler(RecordDoubleClickEventArgs<ArticoloInventario> args)
        {
            // The same three values, warehouse, article and yyyy-MM-dd date, also form the
            // record's key in the delete URL.
            NavManager!.NavigateTo("addeditinventario/EDIT|" + args.RowData.IDMagazzino + "|" + args.RowData.IDArticolo + "|" + args.RowData.Data.ToString("yyyy-MM-dd"), false, false);
        }

        private async void onRemoveClick(Microsoft.AspNetCore.Components.Web.MouseEventArgs args)
        {
            // Reads the selection from the grid instance captured at render. When nothing is
            // checked, the method just returns and no dialog opens.
            SelectedRows = await Grid.GetSelectedRecordsAsync();
            //Verifico che ci siano elementi selezionati
            if (SelectedRows.Count > 0)
            {
                RemoveDialogVisibility = true;
                await InvokeAsync(StateHasChanged);
            }
        }

        private async void onPrintListaInventarioClick(Microsoft.AspNetCore.Components.Web.MouseEventArgs args)
        {


            // The spinner is shown and rendered before the request, so it stays visible while the
            // download runs.
            PrintWaitVisible = true;
            await InvokeAsync(StateHasChanged);
            //Effettua la stampa
            string strPDF;
            try
            {
                strPDF = await Http.GetStringAsync("/api/ArticoliInventario/GetListaInventario/" + SelectedAgente.Codice + "/" + DataInizialeFilter.ToString("yyyy-MM-dd") + "/" + DataFinaleFilter.ToString("yyyy-MM-dd"));
            }
            catch (Exception)
            {
                // On a failed request the spinner is hidden and the method returns without calling
                // the browser download.
                PrintWaitVisible = false;
                await InvokeAsync(StateHasChanged);
                return;
            }

            PrintWaitVisible = false;
            await InvokeAsync(StateHasChanged);
            try
            {
                // The JS function saveAsFile gets a name such as ListaInventario_A1.pdf and the
                // response text exactly as the API returned it.
                await JS.InvokeAsync<object>(
                    "saveAsFile",
                    "ListaInventario_" + SelectedAgente.Codice + ".pdf",
                    strPDF);
            }
            catch (Exception exc)
            {

            }
        }

        private void ErrorDlgOKButtonClick()
        {
            // Only clears the flag; the framework re-renders after the click callback completes.
            ErrorDialogVisibility = false;
        }
        /// <summary>
        /// Cancelling also clears the grid's checkboxes, so the user must select the rows again for
        /// the next removal.
        /// </summary>
        private async void RemoveDlgNoButtonClick()
        {
            await Grid.ClearSelectionAsync();
            RemoveDialogVisibility = false;
            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// The dialog closes and MsgError is reset first. Each saved row is then deleted in turn,
        /// and a failure on one row does not stop the rest. A row fails when the call throws, or
        /// when the returned record's warehouse, article or date differs from the row's. An empty
        /// body becomes a blank ArticoloInventario, which fails that check unless the row's own key
        /// fields also hold default values.
        /// </summary>
        private async void RemoveDlgSiButtonClick(Microsoft.AspNetCore.Components.Web.MouseEventArgs args)
        {

            RemoveDialogVisibility = false;
            MsgError = "";
            if (SelectedRows != null && SelectedRows.Count > 0)
            {
                foreach (ArticoloInventario tArticoloInventario in SelectedRows)
                {
                    try
                    {
                        //Cancella il Elemento
                        ArticoloInventario objServizio = await Http.DeleteFromJsonAsync<ArticoloInventario>("api/ArticoliInventario/" + tArticoloInventario.IDMagazzino + "/" + tArticoloInventario.IDArticolo + "/" + tArticoloInventario.Data.ToString("yyyy-MM-dd")) ?? new ArticoloInventario();
                        if (objServizio.IDMagazzino != tArticoloInventario.IDMagazzino || objServizio.IDArticolo != tArticoloInventario.IDArticolo || objServizio.Data != tArticoloInventario.Data)
                        {
                            MsgError = MsgError + "Errore rimozione Inventario: " + tArticoloInventario.DescrizioneArticolo;
                        }

                    }
                    catch (Exception ex)
                    {
                        string Msg = ex.Message;
                        // On exceptions, only the first failure gets the full prefix; later ones
                        // add " - name". For two failing articles A and B this gives "Errore
                        // rimozione Inventario: A - B".
                        if (MsgError == "")
                        {
                            MsgError = MsgError + "Errore rimozione Inventario: " + tArticoloInventario.DescrizioneArticolo;
                        }
                        else
                            MsgError = MsgError + " - " + tArticoloInventario.DescrizioneArticolo;
                    }
                }
                // Any failure shows the error dialog and leaves the grid as it was. Only a fully
                // successful pass reloads the list from the API.
                if (MsgError != "")
                {
                    ErrorDialogVisibility = true;
                }
                else
                {
                    await ApplyFilter();
                }
            }
            // Re-renders in every case, so the closed confirm dialog and any error dialog show
            // even when SelectedRows is empty.
            await InvokeAsync(StateHasChanged);


        }

    }
}
