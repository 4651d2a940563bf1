/*
 * Shows one agent's stock levels (esistenze) in a paged, filterable grid and offers a stock
 * recalculation and two PDF prints for that agent. On initialization the page sets the bearer
 * token from MauiProgram and loads the agent whose id is the first '|'-separated part of the route
 * parameter. It then loads the stock list through ApplyFilter, and until that list exists only a
 * loading spinner is drawn. The markup is built by hand in BuildRenderTree, with helper methods
 * that each open their own region. Dialogs and spinners are driven by plain boolean fields that
 * the event handlers flip before calling StateHasChanged, and a confirmed recalculation that
 * returns true ends in ApplyFilter again.
 */
using SolmeRo.Components.Layout;
using Models;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.Grids;
using Microsoft.JSInterop;
using System.Linq.Expressions;
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using System.Net.Http.Headers;
using Syncfusion.Blazor.Inputs;
using Syncfusion.Blazor.Spinner;
using Syncfusion.Blazor.Popups;

namespace SolmeRo.Components.Pages.Reserved.AnagraficheForms.Agenti
{
    /// <summary>
    /// The catch-all parameter takes the rest of the path, but only the text before the first '|'
    /// is used, as the agent id: "/esistenze/42|x" loads agent 42.
    /// </summary>
    [Route("/esistenze/{*ParameterID}")]
    [Layout(typeof(AnagraficheLayout))]
    public class EsistenzePage : ComponentBase
    {
        #region Service e Variabili Iniettate        
        [Inject]
        private IJSRuntime JS { get; set; }
        [Inject]
        private NavigationManager NavManager { get; set; }
        [Inject]
        private HttpClient Http { get; set; }
        #endregion


        #region Proprietà Parametri
        /// <summary>
        /// An empty value splits into a single empty string, so the agent request then goes to
        /// "api/Agenti/" with no id.
        /// </summary>
        [Parameter] 
        public string ParameterID { get; set; } = string.Empty;        
        #endregion

        #region Proprietà Private

        #region Generiche
        /// <summary>
        /// Bound to the checkbox, so ticking it only changes this flag. The list is fetched again
        /// only when "Applica Filtro" is pressed. It starts true and is set true again in
        /// OnInitializedAsync.
        /// </summary>
        private bool fOnlyGreaterThanZero { get; set; }=true;
        /// <summary>
        /// Holds a placeholder instance until the reference capture in BuildRenderTree replaces it
        /// with the grid actually rendered. RicalcoloDlgNoButtonClick calls into it.
        /// </summary>
        private SfGrid<ArticoloEsistenza> Grid = new SfGrid<ArticoloEsistenza>();
        #endregion
        #endregion

        #region Proprietà Browsabili 
        #region Generiche        
        /// <summary>
        /// Stays an empty Agente if the agent request fails, so the heading and every later URL
        /// then use that empty object's RagioneSociale and Codice.
        /// </summary>
        public Agente SelectedAgente { get; set; } = new Agente();
        /// <summary>
        /// Copied from MauiProgram by SetHttpTokenAndDb when the page initializes, together with
        /// CodiceUtente and UserName.
        /// </summary>
        public string UserRole { get; set; } = string.Empty;
        public string CodiceUtente { get; set; } = string.Empty;
        public string UserName { get; set; } = string.Empty;
        #endregion        
        #endregion

        #region Layout
        /// <summary>
        /// Sequence numbers are fixed literals so Blazor's diff can match frames between renders.
        /// The loading branch uses 3–8 and the loaded branch 10–53, so the two branches never share
        /// a number. Both dialogs come after the if/else and are always emitted, so the error
        /// dialog can open whether or not the list has loaded.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Lista Esistenze Agente")));
            builder.CloseComponent();

            // Null only until the first ApplyFilter finishes. ApplyFilter assigns a list on both
            // success and failure (empty on failure), so from then on the grid branch is drawn.
            if (Array_Esistenze == null)
            {
                builder.OpenElement(3, "div");
                builder.AddAttribute(4, "class", "row");
                builder.AddAttribute(5, "style", "height:500px");
                builder.OpenElement(6, "div");
                builder.AddAttribute(7, "class", "col-sm");
                // Each helper numbers its own frames from 0. Wrapping every call in a region gives
                // those numbers their own scope, apart from the caller's.
                builder.OpenRegion(8);
                AddSpinner(builder, "Lettura dati in corso... Attendere", true);
                builder.CloseRegion();
                builder.CloseElement();
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(10, "div");
                builder.AddAttribute(11, "class", "container-fluid");

                builder.OpenElement(12, "div");
                builder.AddAttribute(13, "class", "row");
                builder.OpenElement(14, "div");
                builder.AddAttribute(15, "class", "col-2");
                builder.OpenRegion(16);
                // Returns to the agents list through onAgentiClick.
                AddIconButton(builder, "Home", "fa fa-arrow-left", onAgentiClick);
                builder.CloseRegion();
                builder.CloseElement();
                builder.OpenElement(17, "div");
                builder.AddAttribute(18, "class", "col-10 d-flex justify-content-center ");
                builder.OpenElement(19, "h1");
                builder.AddContent(20, " Esistenze ");
                // Empty when the agent could not be loaded.
                builder.AddContent(21, SelectedAgente.RagioneSociale);
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(22, "div");
                builder.AddAttribute(23, "class", "row");
                builder.OpenElement(24, "div");
                builder.AddAttribute(25, "class", "col-8");
                builder.AddMarkupContent(26, "<label class=\"e-form-label\">Solo Esistenze maggiori di Zero :</label>");
                // Checked, CheckedChanged and CheckedExpression together form a two-way binding,
                // as @bind-Checked would, so the component writes each new value back into
                // fOnlyGreaterThanZero.
                builder.OpenComponent<SfCheckBox<bool>>(27);
                builder.AddAttribute(28, "Checked", fOnlyGreaterThanZero);
                builder.AddAttribute(29, "CheckedChanged", EventCallback.Factory.Create<bool>(this, value => fOnlyGreaterThanZero = value));
                builder.AddAttribute(30, "CheckedExpression", (Expression<Func<bool>>)(() => fOnlyGreaterThanZero));
                builder.CloseComponent();
                builder.CloseElement();
                builder.OpenElement(31, "div");
                builder.AddAttribute(32, "class", "col-4");
                builder.AddMarkupContent(33, "<label class=\"e-form-label\"></label>");
                builder.OpenComponent<SfButton>(34);
                builder.AddAttribute(35, "style", "width:100%");
                builder.AddAttribute(36, "IsPrimary", true);
                builder.AddAttribute(37, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onApplyFilterClick));
                builder.AddAttribute(38, "ChildContent", (RenderFragment)(text => text.AddContent(39, "Applica Filtro")));
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(40, "div");
                builder.AddAttribute(41, "class", "row mt-3");
                builder.OpenRegion(42);
                // Each toolbar button sits in its own two-column div inside one shared row.
                AddToolbarButton(builder, "Ricalcola Esistenze / Inventari", "fa fa-calculator", onRecalculateClick);
                builder.CloseRegion();
                builder.OpenRegion(43);
                AddToolbarButton(builder, "Stampa Lista Carico", "fa fa-truck", onPrintListaCaricoClick);
                builder.CloseRegion();
                builder.OpenRegion(44);
                AddToolbarButton(builder, "Stampa Esistenze Valorizzata", "fa fa-print", onPrintEsistenzaValorizzataClick);
                builder.CloseRegion();
                builder.CloseElement();

                builder.OpenComponent<SfGrid<ArticoloEsistenza>>(45);
                // The grid gets the list reference, and each render after ApplyFilter passes the
                // newly assigned list.
                builder.AddAttribute(46, "DataSource", Array_Esistenze);
                builder.AddAttribute(47, "AllowPaging", true);
                builder.AddAttribute(48, "AllowFiltering", true);
                builder.AddAttribute(49, "AllowSorting", true);
                builder.AddAttribute(50, "ChildContent", (RenderFragment)BuildGridContent);
                // After each render this replaces whatever Grid held with the rendered instance,
                // so the clear-selection call in the recalculation dialog reaches the visible
                // grid.
                builder.AddComponentReferenceCapture(51, grid => Grid = (SfGrid<ArticoloEsistenza>)grid);
                builder.CloseComponent();
                builder.CloseElement();

                builder.OpenRegion(52);
                // Both spinners are always present in the loaded layout. Their flags, set by the
                // print and recalculation handlers, decide whether they show.
                AddSpinner(builder, "Stampa in Corso...", PrintWaitVisible);
                builder.CloseRegion();
                builder.OpenRegion(53);
                AddSpinner(builder, "Calcolo Esistenze in Corso...", CalcoloEsistenzeWaitVisible);
                builder.CloseRegion();
            }

            // VisibleChanged writes back whenever the dialog changes its own visibility. This
            // keeps ErrorDialogVisibility in step, so setting it true again reopens the dialog.
            builder.OpenComponent<SfDialog>(60);
            builder.AddAttribute(61, "Width", "50%");
            builder.AddAttribute(62, "Height", "50%");
            builder.AddAttribute(63, "IsModal", true);
            builder.AddAttribute(64, "Visible", ErrorDialogVisibility);
            builder.AddAttribute(65, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => ErrorDialogVisibility = value));
            builder.AddAttribute(66, "ChildContent", (RenderFragment)BuildErrorDialogContent);
            builder.CloseComponent();

            // Recalculation confirmation, opened by onRecalculateClick. Its buttons are wired in
            // BuildRicalcoloDialogContent.
            builder.OpenComponent<SfDialog>(70);
            builder.AddAttribute(71, "Width", "50%");
            builder.AddAttribute(72, "Height", "50%");
            builder.AddAttribute(73, "IsModal", true);
            builder.AddAttribute(74, "Visible", RicalcoloDialogVisibility);
            builder.AddAttribute(75, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => RicalcoloDialogVisibility = value));
            builder.AddAttribute(76, "ChildContent", (RenderFragment)BuildRicalcoloDialogContent);
            builder.CloseComponent();
        }

        /// <summary>
        /// Frames start at 0, so every caller wraps this call in OpenRegion.
        /// </summary>
        private void AddSpinner(RenderTreeBuilder builder, string label, bool visible)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "spin-row");
            builder.OpenComponent<SfSpinner>(2);
            builder.AddAttribute(3, "Size", "80");
            builder.AddAttribute(4, "Label", label);
            builder.AddAttribute(5, "Type", SpinnerType.Bootstrap4);
            builder.AddAttribute(6, "Visible", visible);
            builder.CloseComponent();
            builder.CloseElement();
        }

        /// <summary>
        /// onClick is a synchronous Action. An async void handler passed here returns at its first
        /// await, the callback renders once at that point, and any later change must be rendered by
        /// the handler itself through StateHasChanged.
        /// </summary>
        private void AddIconButton(RenderTreeBuilder builder, string title, string iconCss, Action<MouseEventArgs> onClick)
        {
            builder.OpenComponent<SfButton>(0);
            builder.AddAttribute(1, "title", title);
            builder.AddAttribute(2, "IconCss", iconCss);
            builder.AddAttribute(3, "CssClass", "e-small e-round mb-2");
            builder.AddAttribute(4, "IsPrimary", true);
            builder.AddAttribute(5, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
            builder.CloseComponent();
        }

        /// <summary>
        /// Places AddIconButton inside a grid column. The inner region keeps the button's numbering
        /// from 0 apart from the div's.
        /// </summary>
        private void AddToolbarButton(RenderTreeBuilder builder, string title, string iconCss, Action<MouseEventArgs> onClick)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "col-xs-2 col-sm-2 col-lg-2 col-md-2");
            builder.OpenRegion(2);
            AddIconButton(builder, title, iconCss, onClick);
            builder.CloseRegion();
            builder.CloseElement();
        }

        /// <summary>
        /// Gives a filter menu per column and 20 rows per page with a page-size picker. Several
        /// rows can be selected, only through checkboxes, and the selection is kept across pages.
        /// </summary>
        private void BuildGridContent(RenderTreeBuilder builder)
        {
            builder.OpenComponent<GridFilterSettings>(0);
            builder.AddAttribute(1, "Type", Syncfusion.Blazor.Grids.FilterType.Menu);
            builder.CloseComponent();
            builder.OpenComponent<GridPageSettings>(2);
            builder.AddAttribute(3, "PageSize", 20);
            // Passing true makes the pager offer its own default page-size choices.
            builder.AddAttribute(4, "PageSizes", (object)true);
            builder.CloseComponent();
            builder.OpenComponent<GridSelectionSettings>(5);
            builder.AddAttribute(6, "CheckboxOnly", true);
            builder.AddAttribute(7, "PersistSelection", true);
            builder.AddAttribute(8, "Type", SelectionType.Multiple);
            builder.CloseComponent();
            builder.OpenComponent<GridColumns>(9);
            builder.AddAttribute(10, "ChildContent", (RenderFragment)(columns =>
            {
                // Each column gets a distinct outer sequence (11–14), which AddColumn uses as its
                // region number.
                AddColumn(columns, 11, "IDArticolo", "Codice", TextAlign.Right, "15%");
                AddColumn(columns, 12, "Descrizione", "Descrizione", TextAlign.Right, "55%");
                AddColumn(columns, 13, "IDUm1", "U.M", TextAlign.Justify, "10%");
                // Field names must match ArticoloEsistenza property names, or the grid has no
                // value to show.
                AddColumn(columns, 14, "EsistenzaUM1", "Esistenza", TextAlign.Center, "20%");
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// The region at the given sequence lets every column reuse the inner numbers 0–4 without
        /// clashing.
        /// </summary>
        private static void AddColumn(RenderTreeBuilder builder, int sequence, string field, string headerText, TextAlign textAlign, string width)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<GridColumn>(0);
            builder.AddAttribute(1, "Field", field);
            builder.AddAttribute(2, "HeaderText", headerText);
            builder.AddAttribute(3, "TextAlign", textAlign);
            builder.AddAttribute(4, "Width", width);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Builds a modal showing the current MsgError text and one OK button that hides the
        /// dialog.
        /// </summary>
        private void BuildErrorDialogContent(RenderTreeBuilder builder)
        {
            builder.OpenComponent<DialogTemplates>(0);
            builder.AddAttribute(1, "Header", (RenderFragment)(header => header.AddContent(2, " Attenzione ")));
            builder.AddAttribute(3, "Content", (RenderFragment)(content =>
            {
                content.OpenElement(4, "div");
                // Added as text, not markup, so an exception message shows exactly as received.
                content.AddContent(5, MsgError);
                content.CloseElement();
            }));
            builder.CloseComponent();
            builder.OpenComponent<DialogButtons>(6);
            builder.AddAttribute(7, "ChildContent", (RenderFragment)(buttons =>
            {
                buttons.OpenComponent<DialogButton>(8);
                buttons.AddAttribute(9, "Content", "OK");
                buttons.AddAttribute(10, "IsPrimary", true);
                buttons.AddAttribute(11, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ErrorDlgOKButtonClick));
                buttons.CloseComponent();
            }));
            builder.CloseComponent();
            builder.OpenComponent<DialogAnimationSettings>(12);
            builder.AddAttribute(13, "Effect", DialogEffect.None);
            builder.CloseComponent();
        }

        /// <summary>
        /// Holds the confirmation text, a checkbox bound two-way to fGeneraInventario, and the
        /// No/Si buttons. Nothing resets the checkbox, so its last value carries over to the next
        /// opening.
        /// </summary>
        private void BuildRicalcoloDialogContent(RenderTreeBuilder builder)
        {
            builder.OpenComponent<DialogTemplates>(0);
            builder.AddAttribute(1, "Header", (RenderFragment)(header => header.AddContent(2, " Attenzione ")));
            builder.AddAttribute(3, "Content", (RenderFragment)(content =>
            {
                content.AddMarkupContent(4, "<div class=\"row\"><div class=\"col-12\"><p>Confermi il ricalcolo esistenza Agente selezionato?</p></div></div>");
                content.OpenElement(5, "div");
                content.AddAttribute(6, "class", "row");
                content.OpenElement(7, "div");
                content.AddAttribute(8, "class", "col-12");
                content.OpenComponent<SfCheckBox<bool>>(9);
                content.AddAttribute(10, "Label", "Vuoi generare anche un inventario del Saldo?");
                content.AddAttribute(11, "Checked", fGeneraInventario);
                content.AddAttribute(12, "CheckedChanged", EventCallback.Factory.Create<bool>(this, value => fGeneraInventario = value));
                content.AddAttribute(13, "CheckedExpression", (Expression<Func<bool>>)(() => fGeneraInventario));
                content.CloseComponent();
                content.CloseElement();
                content.CloseElement();
            }));
            builder.CloseComponent();
            builder.OpenComponent<DialogButtons>(14);
            builder.AddAttribute(15, "ChildContent", (RenderFragment)(buttons =>
            {
                buttons.OpenComponent<DialogButton>(16);
                buttons.AddAttribute(17, "Content", "No");
                buttons.AddAttribute(18, "IsPrimary", true);
                buttons.AddAttribute(19, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, RicalcoloDlgNoButtonClick));
                buttons.CloseComponent();
                buttons.OpenComponent<DialogButton>(20);
                buttons.AddAttribute(21, "Content", "Si");
                buttons.AddAttribute(22, "IsPrimary", false);
                buttons.AddAttribute(23, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, RicalcoloDlgSiButtonClick));
                buttons.CloseComponent();
            }));
            builder.CloseComponent();
            builder.OpenComponent<DialogAnimationSettings>(24);
            builder.AddAttribute(25, "Effect", DialogEffect.None);
            builder.CloseComponent();
        }
        #endregion

        #region Metodi Private

        #region Database Functions

        /// <summary>
        /// The order matters. Headers must be set before the first request, and the agent must be
        /// loaded before ApplyFilter, because the stock URL uses SelectedAgente.Codice. An agent
        /// failure does not stop the page: the error flag is set and the list is still requested
        /// with the empty agent.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            SetHttpTokenAndDb();
            fOnlyGreaterThanZero = true;
            // "42|abc" splits into ["42","abc"] and StrArgs[0] is "42". With no '|' the whole
            // value is used.
            string[] StrArgs = ParameterID.Split("|");
            Agente? data = null;
            try
            {
                data = await Http.GetFromJsonAsync<Agente>("api/Agenti/" + StrArgs[0]);
            }
            catch (Exception ex)
            {
                MsgError = ex.Message;
                ErrorDialogVisibility = true;
            }
            SelectedAgente = data ?? new Agente();
            // Assigns Array_Esistenze, which switches the render from the spinner to the grid.
            await ApplyFilter();
        }
        #endregion

        /// <summary>
        /// Clears every default header before setting Authorization, so any other default header
        /// already set on this HttpClient is removed. The token is sent with the scheme "bearer".
        /// </summary>
        protected void SetHttpTokenAndDb()
        {
            Http.DefaultRequestHeaders.Clear();
            Http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("bearer", MauiProgram.UserToken);
            CodiceUtente = MauiProgram.Codice;
            UserName = MauiProgram.UserName;
            UserRole = MauiProgram.UserRole;
        }
        /// <summary>
        /// Reads the list again using the checkbox's current value.
        /// </summary>
        private async void onApplyFilterClick(MouseEventArgs args)
        {
            await ApplyFilter();
        }
        /// <summary>
        /// Returns true on both success and failure, so callers learn of a failure only through the
        /// error dialog. InvokeAsync runs StateHasChanged on the renderer's dispatcher, because
        /// this is also reached after awaits inside async void handlers.
        /// </summary>
        private async Task<bool> ApplyFilter()
        {
            try
            {
                // With Codice "A01" and the box ticked, this requests
                // ".../GetArticoliEsistenza/A01/True", since bool.ToString gives "True" or
                // "False". A null body becomes an empty list.
                List<ArticoloEsistenza>? data = await Http.GetFromJsonAsync<List<ArticoloEsistenza>>("api/ArticoliEsistenza/GetArticoliEsistenza/" + SelectedAgente.Codice+"/"+ fOnlyGreaterThanZero.ToString());
                Array_Esistenze = data ?? new List<ArticoloEsistenza>();
                
            }
            catch (Exception ex)
            {
                string tmp = ex.Message;
                // An empty list rather than null lets the page leave the loading state even after
                // a failed read.
                Array_Esistenze = new List<ArticoloEsistenza>();                
                MsgError = tmp;
                ErrorDialogVisibility = true;
            }
            await InvokeAsync(StateHasChanged);
            return true;
        }
        private void onAgentiClick(MouseEventArgs args)
        {
            // The relative "agenti" is resolved against the base URI. forceLoad and replace are
            // both false, so this is a client-side navigation that adds a history entry.
            NavManager.NavigateTo("agenti", false, false);
        }
        private void onRecalculateClick(MouseEventArgs args)
        {
            // Only opens the confirmation; the request itself runs from RicalcoloDlgSiButtonClick.
            RicalcoloDialogVisibility = true;
        }
        private async void onPrintListaCaricoClick(MouseEventArgs args)
        {
            // The render is forced here so the spinner appears before the request starts.
            PrintWaitVisible = true;
            await InvokeAsync(StateHasChanged);
            // The response is read as a string and passed unchanged to the saveAsFile script, so
            // its encoding must match what that script expects. A failing request hides the
            // spinner and shows the error message.
            string strPDF;
            try
            {
                strPDF = await Http.GetStringAsync("/api/ArticoliEsistenza/GetListaCarico/"+ SelectedAgente.Codice);
            }
            catch (Exception ex)
            {
                PrintWaitVisible = false;
                MsgError = ex.Message;
                ErrorDialogVisibility = true;
                await InvokeAsync(StateHasChanged);
                return;
            }
            // The spinner is hidden before the script call, so it does not stay up while the file
            // is saved.
            PrintWaitVisible = false;
            await InvokeAsync(StateHasChanged);
            try
            {
                // Any error from the script call is dropped, so a failed save shows no message.
                await JS.InvokeAsync<object>("saveAsFile", "ListaCarico_" + SelectedAgente.Codice + ".pdf", strPDF);
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Follows the same flow as onPrintListaCaricoClick, but the URL also carries the
        /// checkbox's current value. That value can differ from the one the grid was loaded with if
        /// "Applica Filtro" was not pressed since.
        /// </summary>
        public async void onPrintEsistenzaValorizzataClick(MouseEventArgs args)
        {
            PrintWaitVisible = true;
            await InvokeAsync(StateHasChanged);
            string strPDF;
            try
            {
                strPDF = await Http.GetStringAsync("/api/ArticoliEsistenza/GetEsistenzaValorizzata/" + SelectedAgente.Codice+"/"+ fOnlyGreaterThanZero.ToString());
            }
            catch (Exception ex)
            {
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
                await JS.InvokeAsync<object>("saveAsFile", "EsistenzaValorizzata_" + SelectedAgente.Codice + ".pdf", strPDF);
            }
            catch (Exception)
            {
            }
        }
        #endregion
        #region Bottoni Dialog Variabili
        /// <summary>
        /// The EventCallback re-renders after this returns, which is what closes the dialog.
        /// </summary>
        private void ErrorDlgOKButtonClick()
        {
            ErrorDialogVisibility = false;
        }
        /// <summary>
        /// Clears any rows selected in the rendered grid, then closes the dialog and renders.
        /// </summary>
        private async void RicalcoloDlgNoButtonClick()
        {
            await Grid.ClearSelectionAsync();
            RicalcoloDialogVisibility = false;
            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Hiding the dialog and showing the spinner take effect on the render that the callback
        /// performs when this handler yields at its first await.
        /// </summary>
        private async void RicalcoloDlgSiButtonClick(MouseEventArgs args)
        {
            RicalcoloDialogVisibility = false;
            CalcoloEsistenzeWaitVisible =true;
            // The inventory choice travels in the path as "S" or "N", e.g.
            // ".../RicalcolaEsistenza/A01/S" when the box is ticked.
            string tmp = fGeneraInventario ? "S" : "N";
            bool data;
            try
            {
                data = await Http.GetFromJsonAsync<bool>("api/ArticoliEsistenza/RicalcolaEsistenza/" + SelectedAgente.Codice+"/" + tmp);
            }
            catch (Exception ex)
            {
                CalcoloEsistenzeWaitVisible = false;
                MsgError = ex.Message;
                ErrorDialogVisibility = true;
                await InvokeAsync(StateHasChanged);
                return;
            }
            // A false result leaves the list as it was and shows no message.
            CalcoloEsistenzeWaitVisible=false;
            await InvokeAsync(StateHasChanged);
            if (data==true)
            {
                // Reloads with the current checkbox value so the grid shows the recalculated
                // stock.
                await ApplyFilter();
            }
            
        }
        #endregion
        #region Variabili Dialog
        /// <summary>
        /// Set true by onRecalculateClick and false by either dialog button or by the dialog
        /// through VisibleChanged.
        /// </summary>
        private bool RicalcoloDialogVisibility = false ;
        /// <summary>
        /// Shared by both print handlers, which each set it true before their request and false
        /// once it ends.
        /// </summary>
        public bool PrintWaitVisible = false;
        public bool CalcoloEsistenzeWaitVisible = false;
        public bool ErrorDialogVisibility =false ;
        /// <summary>
        /// Holds the text of the latest failure; each new error overwrites it before the dialog
        /// opens.
        /// </summary>
        private string MsgError = "";
        #endregion

        #region Variabili Public
        /// <summary>
        /// Defaults to false and is sent to the recalculation endpoint as "S" or "N".
        /// </summary>
        public bool fGeneraInventario { get; set; }
        /// <summary>
        /// Null means the first load has not finished, which drives the choice between the spinner
        /// and the grid.
        /// </summary>
        public List<ArticoloEsistenza>? Array_Esistenze { get; set; }
        public List<ArticoloEsistenza>? SelectedRows { get; set; }
        #endregion
    }
}
