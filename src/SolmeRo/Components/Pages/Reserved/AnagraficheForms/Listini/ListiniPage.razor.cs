#pragma warning disable 1591

namespace SolmeRo.Components.Pages.Reserved.AnagraficheForms.Listini
{
    using System;
    using System.Collections.Generic;
    using System.Net.Http;
    using System.Net.Http.Json;
    using System.Net.Http.Headers;
    using System.Threading.Tasks;
    using System.Net;
    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Components.Forms;
    using Microsoft.AspNetCore.Components.Rendering;
    using Microsoft.AspNetCore.Components.Sections;
    using Microsoft.AspNetCore.Components.Web.Virtualization;
    using Microsoft.AspNetCore.Components.Web;
    using Microsoft.JSInterop;
    using Syncfusion.Blazor.Grids;
    using Syncfusion.Blazor.Popups;
    using Syncfusion.Blazor.Navigations;
    using Syncfusion.Blazor.Spinner;
    using Syncfusion.Blazor.Buttons;
    using Blazored.FluentValidation;
    using SolmeRo.Components;
    using SolmeRo.Components.Layout;
    using Models;
    using Syncfusion.Blazor.Inputs;
    using Syncfusion.Blazor.DropDowns;
    using System.Linq.Expressions;
    using Syncfusion.Blazor.Calendars;

    /// <summary>
    /// The catch-all route segment puts the rest of the path, slashes included, into `ParameterID`.
    /// For example `/listini/ABC` starts the page with the filter "ABC", while plain `/listini`
    /// leaves it empty so no search runs at start.
    /// </summary>
    [Layout(typeof(AnagraficheLayout))] 
    [Route("/listini/{*ParameterID}")] 
    public class ListiniPage : ComponentBase 
    {
        /// <summary>
        /// Read only in `OnInitializedAsync`, where it becomes the initial value of
        /// `ListinoFilter`.
        /// </summary>
        [Parameter] public string ParameterID { get; set; } = string.Empty;

        [Inject] IJSRuntime JS { get; set; } = default!;
        [Inject] NavigationManager NavManager { get; set; } = default!;
        /// <summary>
        /// Every request in this page goes through this client, after `SetHttpTokenAndDb` has
        /// replaced its default headers with the bearer token.
        /// </summary>
        [Inject] HttpClient Http { get; set; } = default!;

        /// <summary>
        /// Starts as a standalone instance and is replaced by the reference capture in
        /// `BuildRenderTree` once the grid branch renders. The selection calls in the handlers need
        /// that rendered instance.
        /// </summary>
        SfGrid<TestataListino> Grid = new SfGrid<TestataListino>();

        /// <summary>
        /// Grid data source. While it is null the render shows the loading spinner instead of the
        /// page body. `ApplyFilter` replaces the whole list rather than editing it.
        /// </summary>
        public List<TestataListino>? Array_Listini { get; set; }

        /// <summary>
        /// Each of these flags drives the `Visible` parameter of one spinner or dialog. A handler
        /// sets it and then calls `StateHasChanged` so the change reaches the screen.
        /// </summary>
        public bool PrintWaitVisible = false;
        public bool RicercaDatiWaitVisible = false;
        public bool GenerazioneListinoWaitVisible = false;
        public bool RemoveDialogVisibility = false;
        public bool ErrorDialogVisibility = false;
        public bool DuplicazioneListinoDialogVisibility = false;

        private string ListinoFilter { get; set; } = string.Empty;

        /// <summary>
        /// Bound to the "Genera con Prezzi a Zero" checkbox and sent to the generation endpoint as
        /// "S" when true and "N" when false.
        /// </summary>
        public bool fGeneraZero = false;

        /// <summary>
        /// Role "U" shows the remove and generate-from-other-list buttons, and it also makes
        /// `SetHttpTokenAndDb` replace `CodiceUtente` with "0".
        /// </summary>
        public string UserRole { get; set; } = string.Empty;
        /// <summary>
        /// First segment of the `GetAll` request key, joined to the filter with "|".
        /// </summary>
        public string CodiceUtente { get; set; } = string.Empty;
        public string UserName { get; set; } = string.Empty;

        /// <summary>
        /// Text shown in the message dialog. It collects removal errors and is also set to the
        /// completion text after a successful generation.
        /// </summary>
        private string MsgError = "";

        /// <summary>
        /// Unfiltered list loaded once at start and offered in the source-list autocomplete of the
        /// duplication dialog.
        /// </summary>
        public List<TestataListino>? Array_ListiniFrom { get; set; }

        /// <summary>
        /// Refreshed from the grid by each action handler. Removal works on whatever value was
        /// stored last, normally the one read when the remove button opened the dialog.
        /// </summary>
        public List<TestataListino>? SelectedRows { get; set; }

        /// <summary>
        /// ID of the list to copy from. Empty means no usable source was chosen, and then
        /// confirmation only closes the dialog.
        /// </summary>
        private string IDListinoOrigine { get; set; } = string.Empty;

        /// <summary>
        /// Percentage increment entered in the duplication dialog. The numeric box sets a minimum
        /// of zero, and the value goes into the generation URL as text.
        /// </summary>
        public decimal PercentualeIncremento { get; set; } = 0;

        /// <summary>
        /// Builds the markup by hand: the page title, then either a loading spinner or the filter
        /// row, buttons and grid, and after them three spinners and three dialogs that stay in the
        /// tree and only change visibility. Blazor diffs by the sequence numbers, so each number
        /// must stay tied to the same position.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(titleBuilder =>
            {
                titleBuilder.AddContent(2, "Elenco Listini");
            }));
            builder.CloseComponent();

            // Only a null list shows the spinner. An empty list still renders the grid with no
            // rows.
            if (Array_Listini == null)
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
                builder.AddComponentParameter(13, "Type", Syncfusion.Blazor.Spinner.SpinnerType.Bootstrap5);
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
                builder.AddMarkupContent(17, "<div class=\"row\"><div class=\"col-12 d-flex justify-content-center \"><h1>Elenco Listini</h1></div></div>");

                builder.OpenElement(18, "div");
                builder.AddAttribute(19, "class", "row");
                builder.OpenElement(20, "div");
                builder.AddAttribute(21, "class", "col-9");
                builder.AddMarkupContent(22, "<label class=\"e-form-label\">Filtro Listini:</label>");
                builder.OpenComponent<SfTextBox>(23);
                // Two-way binding keeps `ListinoFilter` in step with the text box, but typing
                // sends no request; the search runs only from the "Applica Filtro" button.
                builder.AddComponentParameter(24, "Value", ListinoFilter);
                builder.AddComponentParameter(25, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => { ListinoFilter = value; }));
                builder.AddComponentParameter(26, "ValueExpression", (Expression<Func<string>>)(() => ListinoFilter));
                builder.CloseComponent();
                builder.CloseElement();

                builder.OpenElement(28, "div");
                builder.AddAttribute(29, "class", "col-3");
                builder.AddMarkupContent(30, "<label class=\"e-form-label\"></label>");
                builder.OpenComponent<SfButton>(31);
                builder.AddComponentParameter(32, "style", "width:100%");
                builder.AddComponentParameter(33, "IsPrimary", true);
                // Starts `ApplyFilter` with whatever text is currently in `ListinoFilter`.
                builder.AddComponentParameter(34, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onApplyFilterClick));
                builder.AddAttribute(35, "ChildContent", (RenderFragment)(buttonBuilder =>
                {
                    buttonBuilder.AddContent(36, "Applica Filtro");
                }));
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(38, "div");
                builder.AddAttribute(39, "class", "row mt-3");

                builder.OpenElement(40, "div");
                builder.AddAttribute(41, "class", "col-xs-1 col-sm-1 col-lg-1 col-md-1");
                builder.OpenComponent<SfButton>(42);
                builder.AddComponentParameter(43, "title", "Aggiungi");
                builder.AddComponentParameter(44, "IconCss", "fa fa-add");
                builder.AddComponentParameter(45, "CssClass", "e-small e-round mb-1");
                builder.AddComponentParameter(46, "IsPrimary", true);
                builder.AddComponentParameter(47, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onAddClick));
                builder.CloseComponent();
                builder.CloseElement();

                // Remove and generate-from-other-list are offered only to role "U". Add,
                // generate-from-articles and details are shown to every role.
                if (UserRole == "U")
                {
                    builder.OpenElement(48, "div");
                    builder.AddAttribute(49, "class", "col-xs-1 col-sm-1 col-lg-1 col-md-1");
                    builder.OpenComponent<SfButton>(50);
                    builder.AddComponentParameter(51, "title", "Rimuovi");
                    builder.AddComponentParameter(52, "IconCss", "fa fa-trash");
                    builder.AddComponentParameter(53, "CssClass", "e-small e-round mb-1");
                    builder.AddComponentParameter(54, "IsPrimary", true);
                    builder.AddComponentParameter(55, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onRemoveClick));
                    builder.CloseComponent();
                    builder.CloseElement();

                    builder.OpenElement(56, "div");
                    builder.AddAttribute(57, "class", "col-xs-1 col-sm-1 col-lg-1 col-md-1");
                    builder.OpenComponent<SfButton>(58);
                    builder.AddComponentParameter(59, "title", "Genera da Altro Listino");
                    builder.AddComponentParameter(60, "IconCss", "fa fa-code-fork");
                    builder.AddComponentParameter(61, "CssClass", "e-small e-round mb-1");
                    builder.AddComponentParameter(62, "IsPrimary", true);
                    builder.AddComponentParameter(63, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onGeneraDaAltroListinoClick));
                    builder.CloseComponent();
                    builder.CloseElement();
                }

                builder.OpenElement(64, "div");
                builder.AddAttribute(65, "class", "col-xs-1 col-sm-1 col-lg-1 col-md-1");
                builder.OpenComponent<SfButton>(66);
                builder.AddComponentParameter(67, "title", "Genera da Articoli");
                builder.AddComponentParameter(68, "IconCss", "fa fa-list-ol");
                builder.AddComponentParameter(69, "CssClass", "e-small e-round mb-1");
                builder.AddComponentParameter(70, "IsPrimary", true);
                builder.AddComponentParameter(71, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onGeneraDaArticoliClick));
                builder.CloseComponent();
                builder.CloseElement();

                builder.OpenElement(73, "div");
                builder.AddAttribute(74, "class", "col-xs-1 col-sm-1 col-lg-1 col-md-1");
                builder.OpenComponent<SfButton>(75);
                builder.AddComponentParameter(76, "title", "Dettagli Listino");
                builder.AddComponentParameter(77, "IconCss", "fa fa-list");
                builder.AddComponentParameter(78, "CssClass", "e-small e-round mb-1");
                builder.AddComponentParameter(79, "IsPrimary", true);
                builder.AddComponentParameter(80, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onDetailClick));
                builder.CloseComponent();
                builder.CloseElement();

                builder.CloseElement();

                // Multiple selection by checkbox only, persisted across paging, is what the
                // toolbar handlers read through `GetSelectedRecordsAsync`.
                builder.OpenComponent<SfGrid<TestataListino>>(82);
                builder.AddComponentParameter(83, "DataSource", Array_Listini);
                builder.AddComponentParameter(84, "AllowPaging", true);
                builder.AddComponentParameter(85, "AllowSorting", true);
                builder.AddComponentParameter(86, "AllowFiltering", true);
                builder.AddAttribute(87, "ChildContent", (RenderFragment)(gridBuilder =>
                {
                    gridBuilder.OpenComponent<GridFilterSettings>(88);
                    gridBuilder.AddComponentParameter(89, "Type", Syncfusion.Blazor.Grids.FilterType.Menu);
                    gridBuilder.CloseComponent();

                    gridBuilder.OpenComponent<GridPageSettings>(91);
                    // Twenty rows per page by default. `PageSizes` set to true also lets the user
                    // pick another size.
                    gridBuilder.AddComponentParameter(92, "PageSize", 20);
                    gridBuilder.AddComponentParameter(93, "PageSizes", true);
                    gridBuilder.CloseComponent();

                    gridBuilder.OpenComponent<GridSelectionSettings>(95);
                    gridBuilder.AddComponentParameter(96, "CheckboxOnly", true);
                    gridBuilder.AddComponentParameter(97, "PersistSelection", true);
                    gridBuilder.AddComponentParameter(98, "Type", Syncfusion.Blazor.Grids.SelectionType.Multiple);
                    gridBuilder.CloseComponent();

                    gridBuilder.OpenComponent<GridEvents<TestataListino>>(100);
                    // Double-clicking a row opens the edit form for that row, without going
                    // through the selection.
                    gridBuilder.AddComponentParameter(101, "OnRecordDoubleClick", EventCallback.Factory.Create<RecordDoubleClickEventArgs<TestataListino>>(this, RecordDoubleClickHandler));
                    gridBuilder.CloseComponent();

                    gridBuilder.OpenComponent<GridColumns>(103);
                    gridBuilder.AddAttribute(104, "ChildContent", (RenderFragment)(columnsBuilder =>
                    {
                        columnsBuilder.OpenComponent<GridColumn>(105);
                        columnsBuilder.AddComponentParameter(106, "Type", Syncfusion.Blazor.Grids.ColumnType.CheckBox);
                        columnsBuilder.AddComponentParameter(107, "AllowFiltering", false);
                        columnsBuilder.AddComponentParameter(108, "AllowSorting", false);
                        columnsBuilder.AddComponentParameter(109, "Width", "50");
                        columnsBuilder.CloseComponent();

                        columnsBuilder.OpenComponent<GridColumn>(111);
                        columnsBuilder.AddComponentParameter(112, "Field", "IDListino");
                        columnsBuilder.AddComponentParameter(113, "HeaderText", "Codice");
                        columnsBuilder.AddComponentParameter(114, "TextAlign", Syncfusion.Blazor.Grids.TextAlign.Right);
                        columnsBuilder.AddComponentParameter(115, "Width", "10%");
                        columnsBuilder.CloseComponent();

                        columnsBuilder.OpenComponent<GridColumn>(117);
                        columnsBuilder.AddComponentParameter(118, "Field", "Descrizione");
                        columnsBuilder.AddComponentParameter(119, "HeaderText", "Descrizione");
                        columnsBuilder.AddComponentParameter(120, "Width", "90%");
                        columnsBuilder.CloseComponent();
                    }));
                    gridBuilder.CloseComponent();
                }));
                // Stores the rendered grid in `Grid`, replacing the instance created at field
                // initialisation, so that selection calls act on the visible grid.
                builder.AddComponentReferenceCapture(121, reference => Grid = (SfGrid<TestataListino>)reference);
                builder.CloseComponent();

                builder.CloseElement();
            }

            // These spinners are always in the tree and appear only while their flag is true
            // during printing, searching or generating.
            builder.OpenElement(122, "div");
            builder.AddAttribute(123, "class", "spin-row");
            builder.OpenComponent<SfSpinner>(124);
            builder.AddComponentParameter(125, "Size", "80");
            builder.AddComponentParameter(126, "Label", "Stampa in Corso...");
            builder.AddComponentParameter(127, "Type", Syncfusion.Blazor.Spinner.SpinnerType.Bootstrap5);
            builder.AddComponentParameter(128, "Visible", PrintWaitVisible);
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(130, "div");
            builder.AddAttribute(131, "class", "spin-row");
            builder.OpenComponent<SfSpinner>(132);
            builder.AddComponentParameter(133, "Size", "80");
            builder.AddComponentParameter(134, "Label", "Ricerca Dati in Corso...");
            builder.AddComponentParameter(135, "Type", Syncfusion.Blazor.Spinner.SpinnerType.Bootstrap5);
            builder.AddComponentParameter(136, "Visible", RicercaDatiWaitVisible);
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(138, "div");
            builder.AddAttribute(139, "class", "spin-row");
            builder.OpenComponent<SfSpinner>(140);
            builder.AddComponentParameter(141, "Size", "80");
            builder.AddComponentParameter(142, "Label", "Generazione Listino in Corso...");
            builder.AddComponentParameter(143, "Type", Syncfusion.Blazor.Spinner.SpinnerType.Bootstrap5);
            builder.AddComponentParameter(144, "Visible", GenerazioneListinoWaitVisible);
            builder.CloseComponent();
            builder.CloseElement();

            // Confirmation dialog for removal. "No" clears the grid selection and "Si" deletes the
            // rows stored in `SelectedRows`.
            builder.OpenComponent<SfDialog>(146);
            builder.AddComponentParameter(147, "Width", "50%");
            builder.AddComponentParameter(148, "Height", "50%");
            builder.AddComponentParameter(149, "IsModal", true);
            builder.AddComponentParameter(150, "Visible", RemoveDialogVisibility);
            builder.AddComponentParameter(151, "VisibleChanged", EventCallback.Factory.Create<bool>(this, (bool value) => { RemoveDialogVisibility = value; }));
            builder.AddAttribute(152, "ChildContent", (RenderFragment)(dialogBuilder =>
            {
                dialogBuilder.OpenComponent<DialogTemplates>(153);
                dialogBuilder.AddAttribute(154, "Header", (RenderFragment)(headerBuilder =>
                {
                    headerBuilder.AddContent(155, " Attenzione ");
                }));
                dialogBuilder.AddAttribute(156, "Content", (RenderFragment)(contentBuilder =>
                {
                    contentBuilder.AddMarkupContent(157, "<p>Confermi la rimozione dei Listini selezionati?</p>");
                }));
                dialogBuilder.CloseComponent();

                dialogBuilder.OpenComponent<DialogButtons>(159);
                dialogBuilder.AddAttribute(160, "ChildContent", (RenderFragment)(buttonsBuilder =>
                {
                    buttonsBuilder.OpenComponent<DialogButton>(161);
                    buttonsBuilder.AddComponentParameter(162, "Content", "No");
                    buttonsBuilder.AddComponentParameter(163, "IsPrimary", true);
                    buttonsBuilder.AddComponentParameter(164, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, RemoveDlgNoButtonClick));
                    buttonsBuilder.CloseComponent();

                    buttonsBuilder.OpenComponent<DialogButton>(166);
                    buttonsBuilder.AddComponentParameter(167, "Content", "Si");
                    buttonsBuilder.AddComponentParameter(168, "IsPrimary", false);
                    buttonsBuilder.AddComponentParameter(169, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, RemoveDlgSiButtonClick));
                    buttonsBuilder.CloseComponent();
                }));
                dialogBuilder.CloseComponent();

                dialogBuilder.OpenComponent<DialogAnimationSettings>(171);
                dialogBuilder.AddComponentParameter(172, "Effect", DialogEffect.None);
                dialogBuilder.CloseComponent();
            }));
            builder.CloseComponent();

            // Message dialog that shows `MsgError`, used both for removal errors and for the
            // generation completion notice.
            builder.OpenComponent<SfDialog>(174);
            builder.AddComponentParameter(175, "Width", "50%");
            builder.AddComponentParameter(176, "Height", "50%");
            builder.AddComponentParameter(177, "IsModal", true);
            builder.AddComponentParameter(178, "Visible", ErrorDialogVisibility);
            builder.AddComponentParameter(179, "VisibleChanged", EventCallback.Factory.Create<bool>(this, (bool value) => { ErrorDialogVisibility = value; }));
            builder.AddAttribute(180, "ChildContent", (RenderFragment)(dialogBuilder =>
            {
                dialogBuilder.OpenComponent<DialogTemplates>(181);
                dialogBuilder.AddAttribute(182, "Header", (RenderFragment)(headerBuilder =>
                {
                    headerBuilder.AddContent(183, " Attenzione ");
                }));
                dialogBuilder.AddAttribute(184, "Content", (RenderFragment)(contentBuilder =>
                {
                    contentBuilder.OpenElement(185, "div");
                    contentBuilder.AddContent(186, MsgError);
                    contentBuilder.CloseElement();
                }));
                dialogBuilder.CloseComponent();

                dialogBuilder.OpenComponent<DialogButtons>(188);
                dialogBuilder.AddAttribute(189, "ChildContent", (RenderFragment)(buttonsBuilder =>
                {
                    buttonsBuilder.OpenComponent<DialogButton>(190);
                    buttonsBuilder.AddComponentParameter(191, "Content", "OK");
                    buttonsBuilder.AddComponentParameter(192, "IsPrimary", true);
                    buttonsBuilder.AddComponentParameter(193, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ErrorDlgOKButtonClick));
                    buttonsBuilder.CloseComponent();
                }));
                dialogBuilder.CloseComponent();

                dialogBuilder.OpenComponent<DialogAnimationSettings>(195);
                dialogBuilder.AddComponentParameter(196, "Effect", DialogEffect.None);
                dialogBuilder.CloseComponent();
            }));
            builder.CloseComponent();

            // Dialog for generating the list selected in the grid from another list. It collects
            // the source list, the percentage increment and the zero-price flag.
            builder.OpenComponent<SfDialog>(198);
            builder.AddComponentParameter(199, "Width", "50%");
            builder.AddComponentParameter(200, "Height", "20%");
            builder.AddComponentParameter(201, "IsModal", true);
            builder.AddComponentParameter(202, "Visible", DuplicazioneListinoDialogVisibility);
            builder.AddComponentParameter(203, "VisibleChanged", EventCallback.Factory.Create<bool>(this, (bool value) => { DuplicazioneListinoDialogVisibility = value; }));
            builder.AddAttribute(204, "ChildContent", (RenderFragment)(dialogBuilder =>
            {
                dialogBuilder.OpenComponent<DialogTemplates>(205);
                dialogBuilder.AddAttribute(206, "Header", (RenderFragment)(headerBuilder =>
                {
                    headerBuilder.AddContent(207, " Seleziona Listino di Origine ");
                }));
                dialogBuilder.AddAttribute(208, "Content", (RenderFragment)(contentBuilder =>
                {
                    contentBuilder.OpenElement(209, "div");
                    contentBuilder.AddAttribute(210, "class", "row");

                    contentBuilder.OpenElement(211, "div");
                    contentBuilder.AddAttribute(212, "class", "col-6 ml-3 mr-3 mt-4");
                    contentBuilder.OpenComponent<SfAutoComplete<string, TestataListino>>(213);
                    contentBuilder.AddComponentParameter(214, "EnableVirtualization", true);
                    contentBuilder.AddComponentParameter(215, "Placeholder", "Seleziona Listino");
                    contentBuilder.AddComponentParameter(216, "AllowFiltering", true);
                    // Suggestions come from the unfiltered `Array_ListiniFrom`, so any list that
                    // list contains can be picked as the source.
                    contentBuilder.AddComponentParameter(217, "DataSource", (IEnumerable<TestataListino>?)Array_ListiniFrom);
                    contentBuilder.AddAttribute(218, "ChildContent", (RenderFragment)(autoCompleteBuilder =>
                    {
                        autoCompleteBuilder.OpenComponent<AutoCompleteFieldSettings>(219);
                        // The autocomplete value is the description text. The handler takes the
                        // source ID from `args.ItemData`, not from the value.
                        autoCompleteBuilder.AddComponentParameter(220, "Value", "Descrizione");
                        autoCompleteBuilder.CloseComponent();

                        autoCompleteBuilder.OpenComponent<AutoCompleteEvents<string, TestataListino>>(222);
                        autoCompleteBuilder.AddComponentParameter(223, "ValueChange", EventCallback.Factory.Create<ChangeEventArgs<string, TestataListino>>(this, ListinoOrigineValueChangeHandler));
                        autoCompleteBuilder.CloseComponent();
                    }));
                    contentBuilder.CloseComponent();
                    contentBuilder.CloseElement();

                    contentBuilder.OpenElement(225, "div");
                    contentBuilder.AddAttribute(226, "class", "col-3 ml-2");
                    contentBuilder.OpenComponent<SfNumericTextBox<decimal>>(227);
                    contentBuilder.AddComponentParameter(228, "Min", decimal.Zero);
                    contentBuilder.AddComponentParameter(229, "Placeholder", "Incremento %");
                    contentBuilder.AddComponentParameter(230, "FloatLabelType", Syncfusion.Blazor.Inputs.FloatLabelType.Auto);
                    contentBuilder.AddComponentParameter(231, "Value", PercentualeIncremento);
                    contentBuilder.AddComponentParameter(232, "ValueChanged", EventCallback.Factory.Create<decimal>(this, (decimal value) => { PercentualeIncremento = value; }));
                    contentBuilder.AddComponentParameter(233, "ValueExpression", (Expression<Func<decimal>>)(() => PercentualeIncremento));
                    contentBuilder.CloseComponent();
                    contentBuilder.CloseElement();

                    contentBuilder.OpenElement(235, "div");
                    contentBuilder.AddAttribute(236, "class", "col-3 ml-2 mt-4");
                    contentBuilder.OpenComponent<SfCheckBox<bool>>(237);
                    contentBuilder.AddComponentParameter(238, "Label", "Genera con Prezzi a Zero");
                    contentBuilder.AddComponentParameter(239, "Checked", fGeneraZero);
                    contentBuilder.AddComponentParameter(240, "CheckedChanged", EventCallback.Factory.Create<bool>(this, (bool value) => { fGeneraZero = value; }));
                    contentBuilder.AddComponentParameter(241, "CheckedExpression", (Expression<Func<bool>>)(() => fGeneraZero));
                    contentBuilder.CloseComponent();
                    contentBuilder.CloseElement();

                    contentBuilder.CloseElement();
                }));
                dialogBuilder.CloseComponent();

                dialogBuilder.OpenComponent<DialogButtons>(243);
                dialogBuilder.AddAttribute(244, "ChildContent", (RenderFragment)(buttonsBuilder =>
                {
                    buttonsBuilder.OpenComponent<DialogButton>(245);
                    buttonsBuilder.AddComponentParameter(246, "Content", "Annulla");
                    buttonsBuilder.AddComponentParameter(247, "IsPrimary", true);
                    buttonsBuilder.AddComponentParameter(248, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, DuplicazioneListinoDialogAnnullaClick));
                    buttonsBuilder.CloseComponent();

                    buttonsBuilder.OpenComponent<DialogButton>(250);
                    buttonsBuilder.AddComponentParameter(251, "Content", "Duplica Listino");
                    buttonsBuilder.AddComponentParameter(252, "IsPrimary", false);
                    buttonsBuilder.AddComponentParameter(253, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, DuplicazioneListinoDialogConfermaClick));
                    buttonsBuilder.CloseComponent();
                }));
                dialogBuilder.CloseComponent();

                dialogBuilder.OpenComponent<DialogAnimationSettings>(255);
                dialogBuilder.AddComponentParameter(256, "Effect", DialogEffect.None);
                dialogBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Runs once at start. It normalises the route parameter, sets up the client and user
        /// fields, loads the autocomplete list, and then searches only if a filter came from the
        /// route.
        /// </summary>
        protected override async Task OnInitializedAsync()
        { 
            // A null parameter becomes empty, so that the filter comparisons and string
            // concatenations below work on a string.
            if (ParameterID == null)
            {
                ParameterID = string.Empty;
            }

            ListinoFilter = ParameterID;

            // Must run before any request, because it sets the authorization header and the
            // `CodiceUtente` used in the request keys.
            SetHttpTokenAndDb();

            // Set before the first await, so the render that happens while the requests are
            // pending shows the empty grid rather than the loading spinner.
            Array_Listini = new List<TestataListino>();

            // An empty filter part asks for the whole set for this user. For role "U" the key is
            // "0|", giving `api/TestateListini/GetAll/0|`.
            string str = CodiceUtente + "|";
            try
            {
                var ArrayFrom = await Http.GetFromJsonAsync<List<TestataListino>>("api/TestateListini/GetAll/"
                    + str);
                Array_ListiniFrom = ArrayFrom ?? new List<TestataListino>();
            }
            catch (Exception)
            {
                // On any failure the autocomplete simply has no entries, and the page continues.
                Array_ListiniFrom = new List<TestataListino>();
            }

            // Without a route filter the grid stays empty until the user applies a filter.
            if (ListinoFilter != string.Empty)
            {
                await ApplyFilter();
            }

            await InvokeAsync(StateHasChanged);
        }
        /// <summary>
        /// Clears all default headers on the shared client and then sets the bearer token, so any
        /// header added earlier is dropped. The user fields are copied from the static
        /// `MauiProgram` values. Role "U" then has its code forced to "0", which changes the key
        /// sent to `GetAll`.
        /// </summary>
        protected void SetHttpTokenAndDb()
        {
            Http.DefaultRequestHeaders.Clear();
            Http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("bearer", MauiProgram.UserToken); 

            CodiceUtente = MauiProgram.Codice;
            UserName = MauiProgram.UserName;
            UserRole = MauiProgram.UserRole;

            if (UserRole == "U")
            {
                CodiceUtente = "0";
            }
        }
        /// <summary>
        /// Adapts the button's click event to the awaitable `ApplyFilter`.
        /// </summary>
        private async void onApplyFilterClick(MouseEventArgs args)
        {
            await ApplyFilter();
        }
        /// <summary>
        /// Empties the grid, shows the search spinner and renders before the request, so the
        /// spinner is visible while the call is pending. It then replaces the list with the result
        /// and hides the spinner. For example, code "12" and filter "ABC" request
        /// `api/TestateListini/GetAll/12|ABC`. A null result or any exception leaves an empty grid.
        /// </summary>
        private async Task ApplyFilter()
        {
            Array_Listini = new List<TestataListino>();

            RicercaDatiWaitVisible = true;
            await InvokeAsync(StateHasChanged);

            try
            {
                string str = CodiceUtente + "|" + ListinoFilter;
                var ArrayTestate = await Http.GetFromJsonAsync<List<TestataListino>>("api/TestateListini/GetAll/"
                    + str);
                Array_Listini = ArrayTestate ?? new List<TestataListino>();
            }
            catch (Exception ex) 
            { 
                string errore = ex.Message;
                Array_Listini = new List<TestataListino>();
            }

            RicercaDatiWaitVisible = false;

            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Fires when the autocomplete value changes. A null value, or an empty grid selection,
        /// leaves `IDListinoOrigine` unchanged. Choosing the same list as the first selected row
        /// clears it, so a list is never generated from itself. For example, with row "L1"
        /// selected, picking "L2" stores "L2" and picking "L1" stores an empty string.
        /// </summary>
        private async void ListinoOrigineValueChangeHandler(ChangeEventArgs<string, TestataListino> args)
        {
            if (args.Value != null)
            {
                SelectedRows = await Grid.GetSelectedRecordsAsync();

                if (SelectedRows.Count > 0)
                {
                    if (args.ItemData.IDListino != SelectedRows[0].IDListino)
                    {
                        IDListinoOrigine = args.ItemData.IDListino;
                    }
                    else
                    {
                        IDListinoOrigine = string.Empty;
                    }
                }
            }
        }


        private void onReservedClick(MouseEventArgs args)
        {
            NavManager.NavigateTo("reserved", false);
        }

        private void onAddClick(MouseEventArgs args)
        {
            // Opens the header form in add mode, with the mode and placeholder ID joined by "|".
            NavManager.NavigateTo("addedittestatalistino/NEW|XXX", false);
        }
        /// <summary>
        /// Opens the details of the first selected row only. With nothing selected the click does
        /// nothing.
        /// </summary>
        private async void onDetailClick(MouseEventArgs args)
        {
            SelectedRows = await Grid.GetSelectedRecordsAsync();

            if (SelectedRows.Count > 0)
            {
                NavManager.NavigateTo("dettagliolistino/" + SelectedRows[0].IDListino, false); // Uso del navigatore per visualizzare i dettagli
            }
        }

        /// <summary>
        /// Opens the header form in edit mode for the clicked row, using the same "mode|ID" form as
        /// the add button.
        /// </summary>
        public void RecordDoubleClickHandler(RecordDoubleClickEventArgs<TestataListino> args)
        {
            NavManager.NavigateTo("addedittestatalistino/EDIT|" + args.RowData.IDListino, false);
        }

        /// <summary>
        /// Stores the current selection for the confirmation handler and opens the dialog only when
        /// at least one row is selected.
        /// </summary>
        private async void onRemoveClick(MouseEventArgs args)
        {
            SelectedRows = await Grid.GetSelectedRecordsAsync();

            if (SelectedRows.Count > 0)
            {
                RemoveDialogVisibility = true;
                await InvokeAsync(StateHasChanged);
            }
        }
        /// <summary>
        /// Opens the duplication dialog only when a row is selected. The first selected row becomes
        /// the target list of the generation.
        /// </summary>
        private async void onGeneraDaAltroListinoClick(MouseEventArgs args)
        {
            SelectedRows = await Grid.GetSelectedRecordsAsync();

            if (SelectedRows.Count > 0)
            {
                DuplicazioneListinoDialogVisibility = true;
                await InvokeAsync(StateHasChanged);
            }
        }

        private async void onGeneraDaArticoliClick(MouseEventArgs args)
        {
            // Navigates to the generate-from-articles page, passing "**" as its route parameter.
            NavManager.NavigateTo("listinidaarticoli/**", false); 
        }

        /// <summary>
        /// Only hides the dialog. The chosen source, the percentage and the zero flag keep their
        /// values for the next time the dialog opens.
        /// </summary>
        private void DuplicazioneListinoDialogAnnullaClick()
        {
            DuplicazioneListinoDialogVisibility = false;
        }
        /// <summary>
        /// Re-reads the selection so the target is the first row selected now. With no valid source
        /// it just closes the dialog. Otherwise it swaps the dialog for the generation spinner and
        /// calls the generation endpoint.
        /// </summary>
        private async void DuplicazioneListinoDialogConfermaClick()
        {
            SelectedRows = await Grid.GetSelectedRecordsAsync();

            if (IDListinoOrigine != string.Empty)
            {
                DuplicazioneListinoDialogVisibility = false;
                GenerazioneListinoWaitVisible = true;
                await InvokeAsync(StateHasChanged);

                // The zero-price choice travels as "S" or "N" in the last URL segment.
                string strZero = "N";

                if (fGeneraZero == true)
                    strZero = "S";

                try
                {
                    // Path segments are source ID, target ID, percentage and zero flag. For
                    // example, source "L2", target "L1", 5 and unchecked give
                    // `api/TestateListini/GeneraListino/L2/L1/5/N`. The percentage uses the
                    // current culture's `ToString`, so 2.5 is written "2,5" under a comma-decimal
                    // culture.
                    var Duplicato = await Http.GetFromJsonAsync<bool>("api/TestateListini/GeneraListino/"
                        + IDListinoOrigine + "/"
                        + SelectedRows[0].IDListino + "/"
                        + PercentualeIncremento.ToString() + "/"
                        + strZero);
                }
                catch (Exception)
                {
                    // On failure it only hides the spinner and returns, without opening the
                    // message dialog.
                    GenerazioneListinoWaitVisible = false;
                    await InvokeAsync(StateHasChanged);
                    return;
                }
                
                GenerazioneListinoWaitVisible = false;
                    
                // Reuses the message dialog to tell the user that generation completed.
                MsgError = "Generazione Listino Terminata";

                ErrorDialogVisibility = true;

                await InvokeAsync(StateHasChanged);
            }
            else
            {
                DuplicazioneListinoDialogVisibility = false;
                await InvokeAsync(StateHasChanged);
            }
        }

        /// <summary>
        /// Closes the message dialog; `MsgError` is left as is until the next removal or generation
        /// resets it.
        /// </summary>
        private void ErrorDlgOKButtonClick()
        {
            ErrorDialogVisibility = false;
        }

        /// <summary>
        /// Clearing the selection matters because it is persisted, so the rows would otherwise stay
        /// checked after the dialog closes.
        /// </summary>
        private async void RemoveDlgNoButtonClick()
        {
            await Grid.ClearSelectionAsync();
            RemoveDialogVisibility = false;
            await InvokeAsync(StateHasChanged);
        }
        /// <summary>
        /// Closes the dialog, resets the message and deletes the stored rows one at a time. A
        /// delete counts as failed when it throws, or when the returned record is null or has a
        /// different ID. Exception failures after the first are appended as " - " plus the
        /// description. For example, two failing lists "A" and "B" give "Errore rimozione Listino:
        /// A - B".
        /// </summary>
        private async void RemoveDlgSiButtonClick(MouseEventArgs args)
        {
            RemoveDialogVisibility = false;
            MsgError = "";

            if (SelectedRows != null && SelectedRows.Count > 0)
            {
                foreach (TestataListino item in SelectedRows)
                {
                    try
                    {
                        var TestateListiniDelete = await Http.DeleteFromJsonAsync<TestataListino>("api/TestateListini/" + item.IDListino);

                        if (TestateListiniDelete == null || TestateListiniDelete.IDListino != item.IDListino)
                        {
                            MsgError += "Errore rimozione Listino: " + item.Descrizione;
                        }
                    }
                    catch (Exception)
                    {
                        if (MsgError == "")
                        {
                            MsgError += "Errore rimozione Listino: " + item.Descrizione;
                        }
                        else
                        {
                            MsgError += " - " + item.Descrizione;
                        }

                    }
                }

                // With any error it shows the message and leaves the grid as it was. Otherwise it
                // reloads the grid with the current filter, so the removed rows disappear.
                if (MsgError != "")
                {
                    ErrorDialogVisibility = true;
                }
                else
                {
                    await ApplyFilter();
                }
            }

            // Final render so the closed dialog, the message dialog or the reloaded grid appears
            // in every branch.
            await InvokeAsync(StateHasChanged);
        }
    }
}

#pragma warning restore 1591
