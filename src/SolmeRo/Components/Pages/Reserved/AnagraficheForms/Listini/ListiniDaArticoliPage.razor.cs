/*
 * Builds and drives a page that generates a price list from articles: it loads suppliers and
 * price-list headers, lets the user filter articles by supplier, pick a target price list, a
 * percentage increase and a zero-price flag, and then asks the backend to generate the list. The
 * UI is built by hand in BuildRenderTree from fields that the handlers change. A null
 * Array_Articoli shows only a loading spinner, and the wait flags and the dialog flag switch the
 * spinners and the message dialog on and off. OnInitializedAsync calls SetHttpTokenAndDb before
 * any request, because every request goes through the shared HttpClient and the price-list URL
 * embeds the user code. ApplyFilter refills the grid for the chosen supplier code, and
 * onGeneraListino sends the chosen options in one GET whose boolean reply picks the message shown.
 */
using System;
using System.Collections.Generic;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using System.Net.Http.Json;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Models;
using System.Diagnostics.Metrics;
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components.Rendering;
using Syncfusion.Blazor.DropDowns;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.Inputs;
using Syncfusion.Blazor.Grids;
using Syncfusion.Blazor.Spinner;
using Syncfusion.Blazor.Popups;

namespace SolmeRo.Components.Pages.Reserved.AnagraficheForms.Listini
{
    /// <summary>
    /// The catch-all {*ParameterID} takes the rest of the path, slashes included, as the starting
    /// supplier code. When the path has no extra segment, ParameterID keeps its empty default.
    /// </summary>
    [Layout(typeof(SolmeRo.Components.Layout.AnagraficheLayout))]
    [Route("/ListiniDaArticoli/{*ParameterID}")]
    public class ListiniDaArticoliPage : ComponentBase
    {        

        [Inject]
        private IJSRuntime JS { get; set; }
        [Inject]
        private NavigationManager NavManager { get; set; }

        [Inject] private HttpClient Http { get; set; }

        [Parameter]
        public string ParameterID { get; set; } = string.Empty;

        /// <summary>
        /// Starts as a standalone instance. The reference capture in BuildRenderTree replaces it
        /// with the live grid, but only once the data branch renders.
        /// </summary>
        private Syncfusion.Blazor.Grids.SfGrid<Models.Articolo> Grid = new Syncfusion.Blazor.Grids.SfGrid<Models.Articolo>();
        /// <summary>
        /// "**" works as the all-suppliers code. It matches the first dropdown entry added in
        /// OnInitializedAsync, skips the article search at startup, and is put back when generation
        /// is refused.
        /// </summary>
        private string CodiceFornitoreFilter { get; set; } = "**";
        /// <summary>
        /// Stays null until OnInitializedAsync or ApplyFilter assigns it. BuildRenderTree treats
        /// null as "still loading", so every reset assigns an empty list instead of null.
        /// </summary>
        public List<Models.Articolo> Array_Articoli { get; set; }
        public List<Models.Articolo> SelectedRows { get; set; }
        /// <summary>
        /// Only ListinoDestinazioneValueChangeHandler writes it, and onGeneraListino will not run
        /// while it is empty.
        /// </summary>
        public string IDListinoDestinazione { get; set; } = string.Empty;

        /// <summary>
        /// Sent by onGeneraListino as a URL segment. The numeric box keeps it at zero or above.
        /// </summary>
        public decimal PercentualeIncremento { get; set; } = 0;

        public List<Models.Fornitore> Array_Fornitori { get; set; } = new List<Models.Fornitore>();
        /// <summary>
        /// Stays null until the request in OnInitializedAsync returns. The autocomplete that uses
        /// it renders only after Array_Articoli is set, which happens later in the same method.
        /// </summary>
        public List<Models.TestataListino> Array_Listini { get; set; }

        public string UserRole { get; set; } = string.Empty;
        public string CodiceUtente { get; set; } = string.Empty;
        public string UserName { get; set; } = string.Empty;
        /// <summary>
        /// Holds both the success and the failure texts, and the dialog shows whatever was written
        /// last.
        /// </summary>
        private string MsgError = "";
        public bool ErrorDialogVisibility = false;
        /// <summary>
        /// Controls the generation spinner, which renders only inside the data branch.
        /// </summary>
        public bool GenerazioneWaitVisible = false;
        /// <summary>
        /// Controls the search spinner, which renders after the dialog and outside both branches,
        /// so it can show whichever branch is active.
        /// </summary>
        public bool RicercaDatiWaitVisible = false;

        /// <summary>
        /// Becomes "S" when true and "N" when false, as the last segment of the generation URL.
        /// </summary>
        public bool fGeneraZero = false;

        /// <summary>
        /// Every integer passed to the builder is a sequence number that Blazor uses to match this
        /// render's frames with those of the previous render. The numbers therefore stay literal
        /// constants, each used once in this method and increasing in source order. Computing them
        /// or reusing one in both branches would break the diffing.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title =>
            {
                title.AddContent(2, "Generazione Listini da Articoli");
            }));
            builder.CloseComponent();

            // During the first load only the title, this spinner, the dialog and the search
            // spinner render. The filters and the grid depend on all three lists being filled.
            if (Array_Articoli == null)
            {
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
                builder.OpenElement(15, "div");
                builder.AddAttribute(16, "class", "container-fluid");

                // Intestazione
                builder.OpenElement(17, "div");
                builder.AddAttribute(18, "class", "row");
                builder.OpenElement(19, "div");
                builder.AddAttribute(20, "class", "col-2");
                builder.OpenComponent<SfButton>(21);
                builder.AddComponentParameter(22, "title", "Home");
                builder.AddComponentParameter(23, "IconCss", "fa fa-arrow-left");
                builder.AddComponentParameter(24, "CssClass", "e-small e-round mb-2");
                builder.AddComponentParameter(25, "IsPrimary", true);
                // Returns to the listini page through onReservedClick.
                builder.AddComponentParameter(26, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onReservedClick));
                builder.CloseComponent();
                builder.CloseElement();
                builder.AddMarkupContent(27, "<div class=\"col-10 d-flex justify-content-center \"><h1>Generazione Listini da Articoli</h1></div>");
                builder.CloseElement();

                // Filtri
                builder.OpenElement(28, "div");
                builder.AddAttribute(29, "class", "row");

                builder.OpenElement(30, "div");
                builder.AddAttribute(31, "class", "col-4");
                builder.AddMarkupContent(32, "<label class=\"e-form-label\">Fornitore:</label>");
                // The field settings map each Fornitore's Codice as the value and RagioneSociale
                // as the text. Picking an entry stores its Codice in CodiceFornitoreFilter, but
                // the grid reloads only when Applica Filtro is pressed.
                builder.OpenComponent<SfDropDownList<string, Models.Fornitore>>(33);
                builder.AddComponentParameter(34, "EnableVirtualization", true);
                builder.AddComponentParameter(35, "AllowFiltering", true);
                builder.AddComponentParameter(36, "FilterType", Syncfusion.Blazor.DropDowns.FilterType.Contains);
                builder.AddComponentParameter(37, "DataSource", Array_Fornitori);
                builder.AddComponentParameter(38, "Value", CodiceFornitoreFilter);
                builder.AddComponentParameter(39, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { CodiceFornitoreFilter = value; }));
                // Tells the component which property the Value/ValueChanged pair is bound to, as
                // Blazor expects for two-way bound inputs.
                builder.AddComponentParameter(40, "ValueExpression", (Expression<Func<string>>)(() => CodiceFornitoreFilter));
                builder.AddAttribute(41, "ChildContent", (RenderFragment)(dropDown =>
                {
                    dropDown.OpenComponent<DropDownListFieldSettings>(42);
                    dropDown.AddComponentParameter(43, "Value", "Codice");
                    dropDown.AddComponentParameter(44, "Text", "RagioneSociale");
                    dropDown.CloseComponent();
                }));
                builder.CloseComponent();
                builder.CloseElement();

                builder.OpenElement(45, "div");
                builder.AddAttribute(46, "class", "col-4");
                builder.AddMarkupContent(47, "<label class=\"e-form-label\">Listino Destinazione:</label>");
                // The box's value is only the Descrizione text. The listino ID is read from the
                // selected item's data in ListinoDestinazioneValueChangeHandler, not parsed from
                // that text.
                builder.OpenComponent<SfAutoComplete<string, Models.TestataListino>>(48);
                builder.AddComponentParameter(49, "EnableVirtualization", true);
                builder.AddComponentParameter(50, "Placeholder", "Seleziona Listino");
                builder.AddComponentParameter(51, "AllowFiltering", true);
                builder.AddComponentParameter(52, "DataSource", Array_Listini);
                builder.AddAttribute(53, "ChildContent", (RenderFragment)(autoComplete =>
                {
                    autoComplete.OpenComponent<AutoCompleteFieldSettings>(54);
                    autoComplete.AddComponentParameter(55, "Value", "Descrizione");
                    autoComplete.CloseComponent();
                    autoComplete.OpenComponent<AutoCompleteEvents<string, Models.TestataListino>>(56);
                    autoComplete.AddComponentParameter(57, "ValueChange", EventCallback.Factory.Create<Syncfusion.Blazor.DropDowns.ChangeEventArgs<string, Models.TestataListino>>(this, ListinoDestinazioneValueChangeHandler));
                    autoComplete.CloseComponent();
                }));
                builder.CloseComponent();
                builder.CloseElement();

                builder.OpenElement(58, "div");
                builder.AddAttribute(59, "class", "col-2");
                builder.OpenComponent<SfNumericTextBox<decimal>>(60);
                // Min stops negative increments in the box. Each change is written back through
                // ValueChanged, so the next render passes the same value in again.
                builder.AddComponentParameter(61, "Min", decimal.Zero);
                builder.AddComponentParameter(62, "Placeholder", "Incremento %");
                builder.AddComponentParameter(63, "FloatLabelType", Syncfusion.Blazor.Inputs.FloatLabelType.Auto);
                builder.AddComponentParameter(64, "Value", PercentualeIncremento);
                builder.AddComponentParameter(65, "ValueChanged", EventCallback.Factory.Create<decimal>(this, value => { PercentualeIncremento = value; }));
                builder.AddComponentParameter(66, "ValueExpression", (Expression<Func<decimal>>)(() => PercentualeIncremento));
                builder.CloseComponent();
                builder.CloseElement();

                builder.OpenElement(67, "div");
                builder.AddAttribute(68, "class", "col-2");
                builder.AddMarkupContent(69, "<label class=\"e-form-label\"></label>");
                builder.OpenComponent<SfButton>(70);
                builder.AddComponentParameter(71, "style", "width:100%");
                builder.AddComponentParameter(72, "IsPrimary", true);
                // Runs onApplyFilterClick, which reloads the grid for the current supplier code.
                builder.AddComponentParameter(73, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onApplyFilterClick));
                builder.AddAttribute(74, "ChildContent", (RenderFragment)(button =>
                {
                    button.AddContent(75, "Applica Filtro");
                }));
                builder.CloseComponent();
                builder.CloseElement();

                builder.CloseElement();

                // Opzioni di generazione
                builder.OpenElement(76, "div");
                builder.AddAttribute(77, "class", "row mt-3 mb-3");

                builder.OpenElement(78, "div");
                builder.AddAttribute(79, "class", "col-2");
                builder.OpenComponent<SfCheckBox<bool>>(80);
                builder.AddComponentParameter(81, "Label", "Genera con Prezzi a Zero");
                // Two-way bound to fGeneraZero through Checked and CheckedChanged. The flag is
                // read only when generation starts.
                builder.AddComponentParameter(82, "Checked", fGeneraZero);
                builder.AddComponentParameter(83, "CheckedChanged", EventCallback.Factory.Create<bool>(this, value => { fGeneraZero = value; }));
                builder.AddComponentParameter(84, "CheckedExpression", (Expression<Func<bool>>)(() => fGeneraZero));
                builder.CloseComponent();
                builder.CloseElement();

                builder.OpenElement(85, "div");
                builder.AddAttribute(86, "class", "col-2 ");
                builder.OpenComponent<SfButton>(87);
                builder.AddComponentParameter(88, "title", "Genera Listino");
                builder.AddComponentParameter(89, "IconCss", "fa fa-list-ol");
                builder.AddComponentParameter(90, "CssClass", "e-small e-round mb-1");
                builder.AddComponentParameter(91, "IsPrimary", true);
                // onGeneraListino is async void. The callback's automatic re-render happens when
                // it returns at its first await, so its later state changes rely on its own
                // InvokeAsync(StateHasChanged) calls.
                builder.AddComponentParameter(92, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onGeneraListino));
                builder.CloseComponent();
                builder.CloseElement();

                builder.CloseElement();

                // Griglia articoli
                builder.OpenComponent<SfGrid<Models.Articolo>>(93);
                builder.AddComponentParameter(94, "DataSource", Array_Articoli);
                builder.AddComponentParameter(95, "AllowPaging", true);
                builder.AddComponentParameter(96, "AllowFiltering", true);
                builder.AddComponentParameter(97, "AllowSorting", true);
                builder.AddAttribute(98, "ChildContent", (RenderFragment)(grid =>
                {
                    grid.OpenComponent<GridFilterSettings>(99);
                    grid.AddComponentParameter(100, "Type", Syncfusion.Blazor.Grids.FilterType.Menu);
                    grid.CloseComponent();

                    grid.OpenComponent<GridPageSettings>(101);
                    grid.AddComponentParameter(102, "PageSize", 20);
                    // Passing true for PageSizes adds the page-size selector with the grid's
                    // default choices. PageSize 20 is the starting page length.
                    grid.AddComponentParameter(103, "PageSizes", (object)true);
                    grid.CloseComponent();

                    grid.OpenComponent<GridSelectionSettings>(104);
                    // Rows can be selected only through the checkbox column, several at a time,
                    // and PersistSelection is meant to keep those marks across page changes.
                    grid.AddComponentParameter(105, "CheckboxOnly", true);
                    grid.AddComponentParameter(106, "PersistSelection", true);
                    grid.AddComponentParameter(107, "Type", Syncfusion.Blazor.Grids.SelectionType.Multiple);
                    grid.CloseComponent();

                    grid.OpenComponent<GridEvents<Models.Articolo>>(108);
                    grid.CloseComponent();

                    grid.OpenComponent<GridColumns>(109);
                    grid.AddAttribute(110, "ChildContent", (RenderFragment)(columns =>
                    {
                        columns.OpenComponent<GridColumn>(111);
                        columns.AddComponentParameter(112, "Type", Syncfusion.Blazor.Grids.ColumnType.CheckBox);
                        columns.AddComponentParameter(113, "AllowFiltering", false);
                        columns.AddComponentParameter(114, "AllowSorting", false);
                        columns.AddComponentParameter(115, "Width", "50");
                        columns.CloseComponent();

                        columns.OpenComponent<GridColumn>(116);
                        columns.AddComponentParameter(117, "Field", "ID");
                        columns.AddComponentParameter(118, "HeaderText", "Codice");
                        columns.AddComponentParameter(119, "TextAlign", Syncfusion.Blazor.Grids.TextAlign.Right);
                        columns.AddComponentParameter(120, "Width", "10%");
                        columns.CloseComponent();

                        columns.OpenComponent<GridColumn>(121);
                        columns.AddComponentParameter(122, "Field", "Descrizione");
                        columns.AddComponentParameter(123, "HeaderText", "Descrizione");
                        columns.AddComponentParameter(124, "TextAlign", Syncfusion.Blazor.Grids.TextAlign.Right);
                        columns.AddComponentParameter(125, "Width", "40%");
                        columns.CloseComponent();

                        columns.OpenComponent<GridColumn>(126);
                        columns.AddComponentParameter(127, "Field", "Aggiuntiva");
                        columns.AddComponentParameter(128, "HeaderText", "Aggiuntiva");
                        columns.AddComponentParameter(129, "Width", "20%");
                        columns.CloseComponent();

                        columns.OpenComponent<GridColumn>(130);
                        columns.AddComponentParameter(131, "Field", "IDUm1");
                        columns.AddComponentParameter(132, "HeaderText", "UM");
                        columns.AddComponentParameter(133, "TextAlign", Syncfusion.Blazor.Grids.TextAlign.Right);
                        columns.AddComponentParameter(134, "Width", "10%");
                        columns.CloseComponent();

                        columns.OpenComponent<GridColumn>(135);
                        columns.AddComponentParameter(136, "Field", "IDTipoIVA");
                        columns.AddComponentParameter(137, "HeaderText", "IVA");
                        columns.AddComponentParameter(138, "TextAlign", Syncfusion.Blazor.Grids.TextAlign.Right);
                        columns.AddComponentParameter(139, "Width", "10%");
                        columns.CloseComponent();

                        columns.OpenComponent<GridColumn>(140);
                        columns.AddComponentParameter(141, "Field", "PrezzoBase");
                        // C2 shows the price as currency with two decimals in the current culture.
                        columns.AddComponentParameter(142, "Format", "C2");
                        columns.AddComponentParameter(143, "HeaderText", "Prz.Base");
                        columns.AddComponentParameter(144, "Width", "10%");
                        columns.CloseComponent();
                    }));
                    grid.CloseComponent();
                }));
                // Stores the rendered grid in Grid whenever the grid component is created. This
                // runs only while the data branch renders.
                builder.AddComponentReferenceCapture(145, reference => Grid = (SfGrid<Models.Articolo>)reference);
                builder.CloseComponent();

                builder.CloseElement();

                builder.OpenElement(146, "div");
                builder.AddAttribute(147, "class", "spin-row");
                builder.OpenComponent<SfSpinner>(148);
                builder.AddComponentParameter(149, "Size", "80");
                builder.AddComponentParameter(150, "Label", "Generazione Listino in Corso...");
                builder.AddComponentParameter(151, "Type", Syncfusion.Blazor.Spinner.SpinnerType.Bootstrap4);
                // Shown between the start of the generation request and its reply, whether the
                // reply is a success or a failure.
                builder.AddComponentParameter(152, "Visible", GenerazioneWaitVisible);
                builder.CloseComponent();
                builder.CloseElement();
            }

            // Dialogo messaggi
            builder.OpenComponent<SfDialog>(153);
            // The dialog sits outside the if/else, so messages can show in both page states.
            // VisibleChanged sets ErrorDialogVisibility back to false when the dialog closes by
            // itself, so the next true value reopens it.
            builder.AddComponentParameter(154, "Width", "50%");
            builder.AddComponentParameter(155, "Height", "50%");
            builder.AddComponentParameter(156, "IsModal", true);
            builder.AddComponentParameter(157, "Visible", ErrorDialogVisibility);
            builder.AddComponentParameter(158, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => { ErrorDialogVisibility = value; }));
            builder.AddAttribute(159, "ChildContent", (RenderFragment)(dialog =>
            {
                dialog.OpenComponent<DialogTemplates>(160);
                dialog.AddAttribute(161, "Header", (RenderFragment)(header =>
                {
                    header.AddContent(162, " Attenzione ");
                }));
                dialog.AddAttribute(163, "Content", (RenderFragment)(content =>
                {
                    content.OpenElement(164, "div");
                    content.AddContent(165, MsgError);
                    content.CloseElement();
                }));
                dialog.CloseComponent();

                dialog.OpenComponent<DialogButtons>(166);
                dialog.AddAttribute(167, "ChildContent", (RenderFragment)(buttons =>
                {
                    buttons.OpenComponent<DialogButton>(168);
                    buttons.AddComponentParameter(169, "Content", "OK");
                    buttons.AddComponentParameter(170, "IsPrimary", true);
                    // Closes the dialog through ErrorDlgOKButtonClick. The same button dismisses
                    // both success and error messages.
                    buttons.AddComponentParameter(171, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ErrorDlgOKButtonClick));
                    buttons.CloseComponent();
                }));
                dialog.CloseComponent();

                dialog.OpenComponent<DialogAnimationSettings>(172);
                dialog.AddComponentParameter(173, "Effect", Syncfusion.Blazor.Popups.DialogEffect.None);
                dialog.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenElement(174, "div");
            builder.AddAttribute(175, "class", "spin-row");
            // ApplyFilter switches this spinner on before its request and off after it.
            builder.OpenComponent<SfSpinner>(176);
            builder.AddComponentParameter(177, "Size", "80");
            builder.AddComponentParameter(178, "Label", "Ricerca Dati in Corso...");
            builder.AddComponentParameter(179, "Type", Syncfusion.Blazor.Spinner.SpinnerType.Bootstrap4);
            builder.AddComponentParameter(180, "Visible", RicercaDatiWaitVisible);
            builder.CloseComponent();
            builder.CloseElement();
        }
      
        protected override async Task OnInitializedAsync()
        {
            // Seeds the filter from the route. An empty route value keeps the "**" default, so
            // no article search runs at startup.
            if (!string.IsNullOrEmpty(ParameterID))
                CodiceFornitoreFilter = ParameterID;
           
            // Must run before the first request. It replaces the client's default headers with the
            // bearer token and fills CodiceUtente, which the listini URL below embeds.
            SetHttpTokenAndDb();
            
            // A pseudo-supplier with code "**" is added first, so the dropdown lists the
            // all-suppliers choice at the top and matches the default filter value.
            Models.Fornitore Tutti = new Models.Fornitore();
            Tutti.Codice = "**";
            Tutti.RagioneSociale = "TUTTI I FORNITORI";          

            Array_Fornitori.Add(Tutti);
            // A null reply becomes an empty list, because AddRange throws ArgumentNullException on
            // null.
            List<Models.Fornitore> Array_TmpFornitori = await Http.GetFromJsonAsync<List<Models.Fornitore>>("api/Fornitori/GetAll/" + "N") ?? new List<Fornitore>();
           

            Array_Fornitori.AddRange(Array_TmpFornitori);
            // The user code followed by "|" forms the last path segment of the price-list request.
            // A null reply becomes an empty list, so the autocomplete always gets a list.
            Array_Listini = await Http.GetFromJsonAsync<List<Models.TestataListino>>("api/TestateListini/GetAll/" + CodiceUtente + "|") ?? new List<Models.TestataListino>(); 

            // With "**", setting an empty list switches the page from the loading spinner to the
            // full layout without any article request. Any other code loads that supplier's
            // articles through ApplyFilter.
            if (CodiceFornitoreFilter == "**")
            {
                Array_Articoli  = new List<Models.Articolo>();

                await InvokeAsync(StateHasChanged);
            }
            else
            {
                await ApplyFilter();
            }

            // Renders the final state once both the lists and the articles are set.
            await InvokeAsync(StateHasChanged);

        }


        /// <summary>
        /// Being async void lets it match the Action&lt;MouseEventArgs&gt; shape of the callback.
        /// The callback's own re-render happens at the first await, so ApplyFilter handles the
        /// later renders itself.
        /// </summary>
        private async void onApplyFilterClick(Microsoft.AspNetCore.Components.Web.MouseEventArgs args)
        {
            await ApplyFilter();

        }

        private async Task ApplyFilter()
        {
            // Using an empty list rather than null clears the grid but keeps the full layout, so
            // the search spinner shows instead of the loading screen.
            Array_Articoli = new List<Models.Articolo>();

            // The spinner has to render before the await, so that it stays visible while the
            // request runs.
            RicercaDatiWaitVisible = true;
            await InvokeAsync(StateHasChanged);

            try
            {
                // The supplier code is the last URL segment, and "**" is sent unchanged when the
                // all-suppliers entry is chosen. A null body gives an empty grid.
                Array_Articoli = await Http.GetFromJsonAsync<List<Models.Articolo>>("api/Articoli/GetAll/"+ CodiceFornitoreFilter) ?? new List<Models.Articolo>();
            }
            catch (Exception ex)
            {
                string msgerrore = ex.Message;
                // Any request or parse failure leaves the grid empty, and the spinner is still
                // hidden afterwards.
                Array_Articoli = new List<Models.Articolo>();

            }
            RicercaDatiWaitVisible = false;

            await InvokeAsync(StateHasChanged);
        }


        protected void SetHttpTokenAndDb()
        {
            // Clear removes every default header of the shared HttpClient, not only Authorization,
            // before the bearer token is set again. The token is read from MauiProgram each time
            // this method runs.
            Http.DefaultRequestHeaders.Clear();
            Http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("bearer", MauiProgram.UserToken);
            
            // Copies the signed-in user's code, name and role into the page. CodiceUtente is the
            // one the listini request uses.
            CodiceUtente = MauiProgram.Codice;
            UserName = MauiProgram.UserName;
            UserRole = MauiProgram.UserRole;
        }

        #region Eventi di Click
        private void onReservedClick(Microsoft.AspNetCore.Components.Web.MouseEventArgs args)
        {
            // Navigates to the listini route inside the app, without a full reload and with a new
            // history entry.
            NavManager.NavigateTo("listini", false, false);
        }

        private void ErrorDlgOKButtonClick()
        {
            // Hides the dialog. Blazor re-renders after the click callback completes, so no
            // explicit StateHasChanged is needed.
            ErrorDialogVisibility = false;
        }
        #endregion

       
        private void ListinoDestinazioneValueChangeHandler(Syncfusion.Blazor.DropDowns.ChangeEventArgs<string, Models.TestataListino> args)
        {
            // A null value, as when the box is cleared, leaves the previous IDListinoDestinazione
            // in place.
            if (args.Value != null)
            {
                IDListinoDestinazione = args.ItemData.IDListino;
            }
        }

        private async void onGeneraListino(Microsoft.AspNetCore.Components.Web.MouseEventArgs args)
        {
            // Generation needs a supplier code and a chosen target listino. "**" counts as a
            // supplier code here and is sent unchanged.
            if (CodiceFornitoreFilter != null && IDListinoDestinazione != string.Empty)
            {
                // The spinner renders before the request starts, because the callback's own
                // re-render would come only at the first await.
                GenerazioneWaitVisible = true;
                await InvokeAsync(StateHasChanged);

                
                // Defaults to "N", which is sent whenever the zero-price checkbox is unchecked.
                string gnz = "N";
                if (fGeneraZero)
                {
                    gnz = "S";
                }
                // The percentage is formatted with the current culture. For example, 2.5 becomes
                // "2,5" under an Italian culture, and the backend must parse the same form. A
                // false result or a failed request shows an error message instead of the
                // completion message.
                bool result = false;
                try
                {
                    // With supplier F01, listino 7, an increment of 10 and the flag set, the
                    // request path is api/TestateListini/GeneraListinoDaArticoli/F01/7/10/S.
                    result = await Http.GetFromJsonAsync<bool>("api/TestateListini/GeneraListinoDaArticoli/"
                                                                + CodiceFornitoreFilter + "/" + IDListinoDestinazione + "/" + PercentualeIncremento.ToString() + '/' + gnz);
                }
                catch (Exception)
                {
                    result = false;
                }

               

                // The spinner is hidden whatever the outcome, before the message dialog opens.
                GenerazioneWaitVisible = false;

                // A true reply shows the completion text. A false reply or an exception shows the
                // error text.
                MsgError = result ? "Generazione Listino Terminata" : "Errore durante la Generazione del Listino";
                ErrorDialogVisibility = true;

                await InvokeAsync(StateHasChanged);
            }
            else
            {
                // This branch never awaits, so the callback's automatic re-render shows the
                // dialog. On that render the dropdown also shows the all-suppliers entry, because
                // the filter is reset to "**".
                CodiceFornitoreFilter = "**";

                MsgError = "Seleziona un Fornitore e/o un Listino destinazione prima di eseguire la Generazione";
                ErrorDialogVisibility = true;
            }
        }

    }
}
