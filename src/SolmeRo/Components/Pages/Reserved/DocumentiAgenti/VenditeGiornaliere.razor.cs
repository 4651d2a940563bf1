/*
 * A Blazor page, built by hand with RenderTreeBuilder, that queries daily sales of one article
 * over a date range and can download the matching report. OnInitializedAsync puts the bearer token
 * from MauiProgram on the HttpClient and loads the article list. It then swaps the sales list from
 * null to empty, which moves the page from its loading spinner to the filter form and grid. The
 * filter button and the print button each build the same pipe-delimited filter from the shared
 * filter fields. Filtering loads grid rows and looks up the article description; printing fetches
 * the report text and passes it to the JavaScript function saveAsFile. Three flags drive the two
 * wait spinners and the error dialog, and they are set around each await.
 */
using Blazored.FluentValidation;
using FluentValidation;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Newtonsoft.Json;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.Calendars;
using Syncfusion.Blazor.Grids;
using Syncfusion.Blazor.Inputs;
using Syncfusion.Blazor.Popups;
using Syncfusion.Blazor.Spinner;
using System.Linq.Expressions;
using System.Net.Http.Json;
using System.Threading.Tasks;
using static SolmeRo.MauiProgram;

namespace SolmeRo.Components.Pages.Reserved.DocumentiAgenti
{
    /// <summary>
    /// Serves the page at /venditegiornaliere inside DocumentiLayout.
    /// </summary>
    [Microsoft.AspNetCore.Components.LayoutAttribute(typeof(SolmeRo.Components.Layout.DocumentiLayout))]
    [Microsoft.AspNetCore.Components.RouteAttribute("/venditegiornaliere")]
    public class VendiiteGiornalierePage : ComponentBase
    {

        /// <summary>
        /// Used only to hand the downloaded report to the browser function saveAsFile.
        /// </summary>
        [Inject] private IJSRuntime JS { get; set; } = null!;
        [Inject] private NavigationManager NavManager { get; set; } = null!;

        /// <summary>
        /// SetHttpTokenAndDb replaces its default headers during initialization, so every later
        /// request here carries that bearer token.
        /// </summary>
        [Inject] private HttpClient Http { get; set; } = null!;

        /// <summary>
        /// This initial instance is never added to the render tree; the reference capture in
        /// RenderGrid overwrites the field once the grid renders.
        /// </summary>
        SfGrid<Models.VenditeGiornaliere> Grid = new SfGrid<Models.VenditeGiornaliere>();
        public string DescrizioneArticolo { get; set; } = string.Empty;
        /// <summary>
        /// While this is exactly empty, the Apply button does nothing; a code made only of spaces
        /// still triggers a query.
        /// </summary>
        public string CodiceArticoloFilter { get; set; } = "";
        /// <summary>
        /// Both dates start at today, so the first query covers a single day.
        /// </summary>
        private DateTime DataInizialeFilter { get; set; } = DateTime.Today;
        private DateTime DataFinaleFilter { get; set; } = DateTime.Today;
        /// <summary>
        /// The two checkboxes set one totals letter in the filter; when both are ticked, the
        /// per-agent letter "A" overrides "S".
        /// </summary>
        public bool TotaleGeneraleFilter { get; set; } = false;
        public bool TotalePerAgenteFilter { get; set; } = false;

        public List<Models.Articolo> Array_Articoli { get; set; } = new List<Models.Articolo>();
        /// <summary>
        /// Null only until OnInitializedAsync finishes; BuildRenderTree treats null as "still
        /// loading" and shows only the spinner.
        /// </summary>
        public List<Models.VenditeGiornaliere> Array_VenditeGiornaliere { get; set; } = null!;
        public string UserRole { get; set; } = string.Empty;
        public string CodiceUtente { get; set; } = string.Empty;
        public string UserName { get; set; } = string.Empty;
        /// <summary>
        /// The three flags below are read by BuildRenderTree; handlers set them and call
        /// StateHasChanged before and after each HTTP call.
        /// </summary>
        public bool PrintWaitVisible = false;
        public bool RicercaDatiWaitVisible = false;
        public bool ErrorDialogVisibility = false;
        string MsgError = "";
        private double TotaleQta { get; set; } = 0;

        /// <summary>
        /// Sequence numbers are fixed per call site so Blazor can diff renders. Each helper starts
        /// its own numbering at 0, which is why each call is wrapped in OpenRegion to keep the
        /// numbers from colliding. The print spinner, search spinner and error dialog are always
        /// emitted, and their Visible parameters decide whether they show.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "\"");
            builder.OpenComponent<PageTitle>(1);
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(title => title.AddContent(3, "Vendite Giornaliere")));
            builder.CloseComponent();

            // Before initialization completes, only a 500px-high row with the loading spinner is
            // shown.
            if (Array_VenditeGiornaliere == null)
            {
                builder.OpenElement(4, "div");
                builder.AddAttribute(5, "class", "row");
                builder.AddAttribute(6, "style", "height:500px");
                builder.OpenElement(7, "div");
                builder.AddAttribute(8, "class", "col-sm");
                builder.OpenElement(9, "div");
                builder.AddAttribute(10, "class", "spin-row");
                builder.OpenRegion(11);
                RenderSpinner(builder, "Lettura dati in corso... Attendere", true);
                builder.CloseRegion();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(12, "div");
                builder.AddAttribute(13, "class", "container-fluid");
                builder.AddMarkupContent(14, "<div class=\"row\"><div class=\"col-12 d-flex justify-content-center \"><h1>Vendite Giornaliere</h1></div></div>");
                builder.OpenRegion(15);
                RenderFilterRow(builder);
                builder.CloseRegion();
                builder.OpenRegion(16);
                RenderDescrizioneRow(builder);
                builder.CloseRegion();
                builder.OpenRegion(17);
                RenderPrintRow(builder);
                builder.CloseRegion();
                builder.OpenRegion(18);
                RenderGrid(builder);
                builder.CloseRegion();
                builder.CloseElement();
            }

            // Always present in the tree; with PrintWaitVisible false the spinner is just hidden.
            builder.OpenElement(19, "div");
            builder.AddAttribute(20, "class", "spin-row");
            builder.OpenRegion(21);
            RenderSpinner(builder, "Stampa in Corso...", PrintWaitVisible);
            builder.CloseRegion();
            builder.CloseElement();

            builder.OpenElement(22, "div");
            builder.AddAttribute(23, "class", "spin-row");
            builder.OpenRegion(24);
            RenderSpinner(builder, "Ricerca Dati in Corso...", RicercaDatiWaitVisible);
            builder.CloseRegion();
            builder.CloseElement();

            builder.OpenRegion(25);
            RenderErrorDialog(builder);
            builder.CloseRegion();
        }

        /// <summary>
        /// Static because it uses only its arguments; the same spinner serves loading, searching
        /// and printing with different labels.
        /// </summary>
        private static void RenderSpinner(RenderTreeBuilder builder, string label, bool visible)
        {
            builder.OpenComponent<SfSpinner>(0);
            builder.AddComponentParameter(1, "Size", "80");
            builder.AddComponentParameter(2, "Label", label);
            builder.AddComponentParameter(3, "Type", SpinnerType.Bootstrap4);
            builder.AddComponentParameter(4, "Visible", visible);
            builder.CloseComponent();
        }

        private void RenderFilterRow(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "row");

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "col-2");
            builder.AddMarkupContent(4, "<label class=\"e-form-label\">Articolo:</label>");
            builder.OpenComponent<SfTextBox>(5);
            builder.AddComponentParameter(6, "Placeholder", "Cod. Articolo");
            builder.AddComponentParameter(7, "Value", CodiceArticoloFilter);
            // An EventCallback created with this as receiver re-renders this component after the
            // assignment, so the new value flows back as Value.
            builder.AddComponentParameter(8, "ValueChanged", EventCallback.Factory.Create<string>(this, value => CodiceArticoloFilter = value));
            builder.AddComponentParameter(9, "ValueExpression", (Expression<Func<string>>)(() => CodiceArticoloFilter));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "col-2");
            builder.AddMarkupContent(12, "<label class=\"e-form-label\">Dalla Data:</label>");
            builder.OpenComponent<SfDatePicker<DateTime>>(13);
            builder.AddComponentParameter(14, "Value", DataInizialeFilter);
            builder.AddComponentParameter(15, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, value => DataInizialeFilter = value));
            builder.AddComponentParameter(16, "ValueExpression", (Expression<Func<DateTime>>)(() => DataInizialeFilter));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(17, "div");
            builder.AddAttribute(18, "class", "col-2");
            builder.AddMarkupContent(19, "<label class=\"e-form-label\">Alla Data:</label>");
            builder.OpenComponent<SfDatePicker<DateTime>>(20);
            builder.AddComponentParameter(21, "Value", DataFinaleFilter);
            builder.AddComponentParameter(22, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, value => DataFinaleFilter = value));
            builder.AddComponentParameter(23, "ValueExpression", (Expression<Func<DateTime>>)(() => DataFinaleFilter));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(24, "div");
            builder.AddAttribute(25, "class", "col-2 mt-3");
            builder.OpenComponent<SfCheckBox<bool>>(26);
            builder.AddComponentParameter(27, "Label", "Tot.Generale");
            builder.AddComponentParameter(28, "Checked", TotaleGeneraleFilter);
            builder.AddComponentParameter(29, "CheckedChanged", EventCallback.Factory.Create<bool>(this, value => TotaleGeneraleFilter = value));
            builder.AddComponentParameter(30, "CheckedExpression", (Expression<Func<bool>>)(() => TotaleGeneraleFilter));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(31, "div");
            builder.AddAttribute(32, "class", "col-2 mt-3");
            builder.OpenComponent<SfCheckBox<bool>>(33);
            builder.AddComponentParameter(34, "Label", "Tot.Per Agente");
            builder.AddComponentParameter(35, "Checked", TotalePerAgenteFilter);
            builder.AddComponentParameter(36, "CheckedChanged", EventCallback.Factory.Create<bool>(this, value => TotalePerAgenteFilter = value));
            builder.AddComponentParameter(37, "CheckedExpression", (Expression<Func<bool>>)(() => TotalePerAgenteFilter));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(38, "div");
            builder.AddAttribute(39, "class", "col-2");
            builder.AddMarkupContent(40, "<label class=\"e-form-label\"></label>");
            builder.OpenComponent<SfButton>(41);
            builder.AddComponentParameter(42, "style", "width:100%");
            builder.AddComponentParameter(43, "IsPrimary", true);
            // Wires the async void handler that runs ApplyFilter only when a code was entered.
            builder.AddComponentParameter(44, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onApplyFilterClick));
            builder.AddAttribute(45, "ChildContent", (RenderFragment)(content => content.AddContent(46, "Applica Filtro")));
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();
        }

        /// <summary>
        /// Read-only box, Enabled false, that shows the description ApplyFilter finds for the
        /// searched code; the user cannot edit it.
        /// </summary>
        private void RenderDescrizioneRow(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "row mt-3");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "col-12");
            builder.OpenComponent<SfTextBox>(4);
            builder.AddComponentParameter(5, "Enabled", false);
            builder.AddComponentParameter(6, "Value", DescrizioneArticolo);
            builder.AddComponentParameter(7, "ValueChanged", EventCallback.Factory.Create<string>(this, value => DescrizioneArticolo = value));
            builder.AddComponentParameter(8, "ValueExpression", (Expression<Func<string>>)(() => DescrizioneArticolo));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// The print button reads the current filter fields, not the ones used for the rows in the
        /// grid, so changing a field without filtering prints a different selection.
        /// </summary>
        private void RenderPrintRow(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "row mt-3");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "col-xs-1 col-sm-1 col-lg-1 col-md-1");
            builder.OpenComponent<SfButton>(4);
            builder.AddComponentParameter(5, "title", "Stampa Riepilogo");
            builder.AddComponentParameter(6, "IconCss", "fa fa-print");
            builder.AddComponentParameter(7, "CssClass", "e-small e-round mb-2");
            builder.AddComponentParameter(8, "IsPrimary", true);
            builder.AddComponentParameter(9, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onPrintStampaRiepilogoClick));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// The grid is bound straight to Array_VenditeGiornaliere; ApplyFilter assigns a new list
        /// and re-renders, and that is how the rows refresh.
        /// </summary>
        private void RenderGrid(RenderTreeBuilder builder)
        {
            builder.OpenComponent<SfGrid<Models.VenditeGiornaliere>>(0);
            builder.AddComponentParameter(1, "DataSource", Array_VenditeGiornaliere);
            builder.AddComponentParameter(2, "AllowPaging", true);
            builder.AddComponentParameter(3, "AllowFiltering", true);
            builder.AddComponentParameter(4, "AllowSorting", true);
            builder.AddComponentParameter(5, "ChildContent", (RenderFragment)RenderGridContent);
            // Stores the rendered grid instance in Grid so code can reach the live component.
            builder.AddComponentReferenceCapture(6, grid => Grid = (SfGrid<Models.VenditeGiornaliere>)grid);
            builder.CloseComponent();
        }

        private void RenderGridContent(RenderTreeBuilder builder)
        {
            // Menu filtering gives each column header a filter popup instead of an inline filter
            // row.
            builder.OpenComponent<GridFilterSettings>(0);
            builder.AddComponentParameter(1, "Type", Syncfusion.Blazor.Grids.FilterType.Menu);
            builder.CloseComponent();

            builder.OpenComponent<GridPageSettings>(2);
            builder.AddComponentParameter(3, "PageSize", 20);
            // Passing true, boxed as object, shows the page-size dropdown with its default choices
            // beside the pager's 20-row default.
            builder.AddComponentParameter(4, "PageSizes", (object)true);
            builder.CloseComponent();

            // Rows can be multi-selected only through checkboxes, and selection is kept across
            // paging.
            builder.OpenComponent<GridSelectionSettings>(5);
            builder.AddComponentParameter(6, "CheckboxOnly", true);
            builder.AddComponentParameter(7, "PersistSelection", true);
            builder.AddComponentParameter(8, "Type", Syncfusion.Blazor.Grids.SelectionType.Multiple);
            builder.CloseComponent();

            builder.OpenComponent<GridColumns>(9);
            builder.AddAttribute(10, "ChildContent", (RenderFragment)RenderGridColumns);
            builder.CloseComponent();
        }

        /// <summary>
        /// Two columns: the agent name, right-aligned, takes 90% of the width and the quantity
        /// takes 10%.
        /// </summary>
        private void RenderGridColumns(RenderTreeBuilder builder)
        {
            builder.OpenComponent<GridColumn>(0);
            builder.AddComponentParameter(1, "Field", "Agente");
            builder.AddComponentParameter(2, "HeaderText", "Agente");
            builder.AddComponentParameter(3, "TextAlign", Syncfusion.Blazor.Grids.TextAlign.Right);
            builder.AddComponentParameter(4, "Width", "90%");
            builder.CloseComponent();

            builder.OpenComponent<GridColumn>(5);
            builder.AddComponentParameter(6, "Field", "Quantita");
            builder.AddComponentParameter(7, "HeaderText", "Quantita");
            builder.AddComponentParameter(8, "Type", Syncfusion.Blazor.Grids.ColumnType.Double);
            builder.AddComponentParameter(9, "TextAlign", Syncfusion.Blazor.Grids.TextAlign.Center);
            builder.AddComponentParameter(10, "Width", "10%");
            // The template shows the quantity with two decimals through "N2" in the current
            // culture; for example, 1234.5 becomes "1,234.50" under English formatting and
            // "1.234,50" under Italian.
            builder.AddAttribute(11, "Template", (RenderFragment<object>)(context => cell =>
            {
                // If the row context is not this model type, a new default instance is shown
                // instead of throwing on a null cast.
                var riga = context as Models.VenditeGiornaliere ?? new Models.VenditeGiornaliere();
                cell.OpenElement(12, "span");
                cell.AddContent(13, riga.Quantita.ToString("N2"));
                cell.CloseElement();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// A modal dialog that shows MsgError. Its visibility is two-way bound through
        /// VisibleChanged, so closing it from the dialog itself or with the OK button clears
        /// ErrorDialogVisibility.
        /// </summary>
        private void RenderErrorDialog(RenderTreeBuilder builder)
        {
            builder.OpenComponent<SfDialog>(0);
            builder.AddComponentParameter(1, "Width", "50%");
            builder.AddComponentParameter(2, "Height", "50%");
            builder.AddComponentParameter(3, "IsModal", true);
            builder.AddComponentParameter(4, "Visible", ErrorDialogVisibility);
            builder.AddComponentParameter(5, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => ErrorDialogVisibility = value));
            builder.AddAttribute(6, "ChildContent", (RenderFragment)(dialog =>
            {
                dialog.OpenComponent<DialogTemplates>(7);
                dialog.AddAttribute(8, "Header", (RenderFragment)(header => header.AddContent(9, " Attenzione ")));
                dialog.AddAttribute(10, "Content", (RenderFragment)(content =>
                {
                    content.OpenElement(11, "div");
                    content.AddContent(12, MsgError);
                    content.CloseElement();
                }));
                dialog.CloseComponent();

                dialog.OpenComponent<DialogButtons>(13);
                dialog.AddAttribute(14, "ChildContent", (RenderFragment)(buttons =>
                {
                    buttons.OpenComponent<DialogButton>(15);
                    buttons.AddComponentParameter(16, "Content", "OK");
                    buttons.AddComponentParameter(17, "IsPrimary", true);
                    // The cast to Action picks the parameterless EventCallback factory overload
                    // for the OK handler.
                    buttons.AddComponentParameter(18, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, (Action)ErrorDlgOKButtonClick));
                    buttons.CloseComponent();
                }));
                dialog.CloseComponent();

                dialog.OpenComponent<DialogAnimationSettings>(19);
                dialog.AddComponentParameter(20, "Effect", DialogEffect.None);
                dialog.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Headers are set before the first request so that it is authenticated. If loading the
        /// articles fails, the exception is swallowed and Array_Articoli keeps its initial empty
        /// list, so later lookups find no description. The sales list is set afterwards in every
        /// case, which ends the loading state.
        /// </summary>
        protected override async Task OnInitializedAsync()
  {
            SetHttpTokenAndDb();
            try
            {              
                var rList = await Http.GetFromJsonAsync<List<Models.Articolo>>("api/Articoli/GetAll/**");
                Array_Articoli = rList ?? new();
            }
            catch (Exception e)
            {
                e.Message.ToString();
            }

            // An empty, non-null list makes the next render show the form with an empty grid.
            Array_VenditeGiornaliere = new List<Models.VenditeGiornaliere>();

        }
  

        /// <summary>
        /// The async void event handler skips the query when no article code is entered;
        /// ApplyFilter catches its own HTTP failures.
        /// </summary>
        private async void onApplyFilterClick(MouseEventArgs args)
        {
      if (CodiceArticoloFilter != "") await ApplyFilter();

     }
        /// <summary>
        /// Clears the grid, then shows the search spinner and forces a render through InvokeAsync
        /// so the spinner paints before the request. It fetches the rows and the description. On
        /// any exception it stores the message, opens the error dialog and leaves the grid empty.
        /// The spinner is hidden in every outcome.
        /// </summary>
        private async Task ApplyFilter()
  {

      Array_VenditeGiornaliere = new List<Models.VenditeGiornaliere>();

      RicercaDatiWaitVisible = true;
       await InvokeAsync(StateHasChanged);
            try
            {
                // Totals letter: "N" with no box ticked, "S" for the general total, "A" per agent;
                // "A" wins because it is checked last.
                string strTotali = "N"; 
                if (TotaleGeneraleFilter == true) strTotali = "S";
                if (TotalePerAgenteFilter == true) strTotali = "A";
                // The filter is the code, the two dates as yyyy-MM-dd and the letter, joined by
                // "|". For code X1 on a single day with per-agent totals it becomes X1|d|d|A,
                // where d is that day in yyyy-MM-dd.
                string filter = CodiceArticoloFilter + "|" + DataInizialeFilter.ToString("yyyy-MM-dd") + "|" + DataFinaleFilter.ToString("yyyy-MM-dd") + "|" + strTotali;
                var rList = await Http.GetFromJsonAsync<List<Models.VenditeGiornaliere>>("api/DocumentiAgenti/GetRiepilogoVenduto/" + filter);
                Array_VenditeGiornaliere = rList ?? new();
                // Looks up the description by exact, case-sensitive equality of ID with the typed
                // code; with no match, the description comes from a newly created Articolo.
                var Articolo = Array_Articoli.Where(a => a.ID == CodiceArticoloFilter).FirstOrDefault() ?? new ();
                DescrizioneArticolo = Articolo.Descrizione;
            }
            catch (Exception e)
            {
                // The grid is reset again here so a failed search never leaves rows from the
                // response that was in progress.
                MsgError = e.Message;
                ErrorDialogVisibility = true;
                Array_VenditeGiornaliere = new ();
            }

            RicercaDatiWaitVisible = false;
            await InvokeAsync(StateHasChanged);
  }
        /// <summary>
        /// Clears every default request header and then sets the bearer token held in MauiProgram.
        /// It also copies the user code, name and role from MauiProgram into this page's
        /// properties. It must run before any request, because the clear also removes anything set
        /// earlier on this HttpClient.
        /// </summary>
        protected void SetHttpTokenAndDb()
        {
            Http.DefaultRequestHeaders.Clear();
            Http.DefaultRequestHeaders.Authorization =
                new System.Net.Http.Headers.AuthenticationHeaderValue("bearer", MauiProgram.UserToken);
            CodiceUtente = MauiProgram.Codice;
            UserName = MauiProgram.UserName;
            UserRole = MauiProgram.UserRole;
        }
        /// <summary>
        /// Navigates to "reserved", resolved relative to the app's base URI.
        /// </summary>
        private void onReservedClick(MouseEventArgs args)
        {
            NavManager.NavigateTo("reserved");
        }
        /// <summary>
        /// Hides the error dialog; since it runs through an EventCallback, the component re-renders
        /// afterwards.
        /// </summary>
        private void ErrorDlgOKButtonClick()
        {
            ErrorDialogVisibility = false;
        }
        /// <summary>
        /// Shows the print spinner and builds the same filter string as ApplyFilter. It then
        /// downloads the report body as a string and hides the spinner. Finally it passes the text
        /// to saveAsFile under the name VenditeGiornaliere.pdf. A failed download opens the error
        /// dialog and stops there; a failed JavaScript call is silently ignored.
        /// </summary>
        public async void onPrintStampaRiepilogoClick(MouseEventArgs args)
        {
            PrintWaitVisible = true;
            await InvokeAsync(StateHasChanged);

            string strTotali = "N";
            if (TotaleGeneraleFilter == true) strTotali = "S";
            if (TotalePerAgenteFilter == true) strTotali = "A";
            string filter = CodiceArticoloFilter + "|" + DataInizialeFilter.ToString("yyyy-MM-dd") + "|" + DataFinaleFilter.ToString("yyyy-MM-dd") + "|" + strTotali;
            string rPDF;
            try
            {
                // The leading slash makes this path resolve from the host root of the HttpClient
                // BaseAddress, unlike the other requests, which are relative to the base address
                // path.
                rPDF = await Http.GetStringAsync("/api/DocumentiAgenti/GetReportRiepilogoVenduto/" + filter);
            }
            catch (Exception e)
            {
                MsgError = e.Message;
                ErrorDialogVisibility = true;
                // The spinner is hidden before returning so it does not stay on screen after an
                // error.
                PrintWaitVisible = false;
                await InvokeAsync(StateHasChanged);
                return;
            }

            PrintWaitVisible = false;
            await InvokeAsync(StateHasChanged);

            try
            {
                // Runs only after the spinner is hidden, so a slow or failing browser save does
                // not keep the wait indicator up.
                await JS.InvokeAsync<object>("saveAsFile", "VenditeGiornaliere.pdf", rPDF);
            }
            catch (Exception)
            {
            }
        }
    }
}
