/*
 * Renders a page that lists stock movements fetched from a web API, filtered by agent code and a
 * date range, with checkbox row selection, add and edit navigation, confirmed bulk deletion and a
 * PDF report download. OnInitializedAsync first sets the bearer token on the injected HttpClient,
 * then loads the agent list, then runs the first ApplyFilter. Until that load assigns a list,
 * BuildRenderTree shows a full-page spinner. The agent and date fields feed the list query, the
 * report query and the add navigation. Deleting needs two steps: onRemoveClick stores the grid's
 * selected rows in SelectedRows, then the confirmation dialog's Si handler deletes exactly those
 * rows.
 */
using Models;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Syncfusion.Blazor.Grids;
using System.Linq.Expressions;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Json;

namespace SolmeRo.Components.Pages.Reserved.MovimentiMagazzino
{
    /// <summary>
    /// The page is rendered inside DDTLayout and is reachable at /movimentimagazzino.
    /// </summary>
    [Microsoft.AspNetCore.Components.LayoutAttribute(typeof(SolmeRo.Components.Layout.DDTLayout))]
    [Route("/movimentimagazzino")]
    public class MovimentiMagazzinoPage : ComponentBase
    {
        [Inject] private IJSRuntime JS { get; set; }
        [Inject] private NavigationManager NavManager { get; set; }
        /// <summary>
        /// Every request from this page uses this client, and its default headers are reset by
        /// SetHttpTokenAndDb when the page initializes.
        /// </summary>
        [Inject] private HttpClient Http { get; set; }
        /// <summary>
        /// The reference capture in BuildRenderTree replaces this instance with the rendered grid,
        /// and the selection calls in onRemoveClick and RemoveDlgNoButtonClick go through it.
        /// </summary>
        private SfGrid<MovimentoMagazzino> Grid = new SfGrid<MovimentoMagazzino>();
        /// <summary>
        /// The selected agent's Codice, used as-is as a path segment in the list URL, the report
        /// URL, the add navigation and the PDF file name; "0" is also the value OnInitializedAsync
        /// resets it to.
        /// </summary>
        public string CodiceAgenteFilter { get; set; } = "0";
        /// <summary>
        /// The start and end dates are sent to the server exactly as chosen, formatted yyyy-MM-dd;
        /// the page never compares them.
        /// </summary>
        private DateTime DataFinaleFilter { get; set; } = DateTime.Today;
        private DateTime DataInizialeFilter { get; set; } = DateTime.Today;
        /// <summary>
        /// Starts empty so the dropdown has a data source before the agents arrive;
        /// OnInitializedAsync replaces it with the fetched list.
        /// </summary>
        public List<Agente> Array_Agenti { get; set; } = new List<Agente>();
        /// <summary>
        /// Each load replaces the whole list instead of editing it, so the grid receives a new
        /// DataSource reference.
        /// </summary>
        public List<MovimentoMagazzino> Array_Movimenti { get; set; }
        /// <summary>
        /// A snapshot of the grid selection taken when Rimuovi is clicked; only the Si handler
        /// reads it, and the dialog that leads there opens only from onRemoveClick, which refreshes
        /// it first.
        /// </summary>
        public List<MovimentoMagazzino> SelectedRows { get; set; }
        /// <summary>
        /// This field and the two below are copied from MauiProgram each time SetHttpTokenAndDb
        /// runs.
        /// </summary>
        public string UserRole { get; set; } = string.Empty;
        public string CodiceUtente { get; set; } = string.Empty;
        public string UserName { get; set; } = string.Empty;
        /// <summary>
        /// These two flags drive the print and search spinners, which are rendered after both
        /// branches, so they can show over either the spinner page or the grid page.
        /// </summary>
        public bool PrintWaitVisible = false;
        public bool RicercaDatiWaitVisible = false;
        /// <summary>
        /// The text shown in the error dialog: exception handlers overwrite it, while the deletion
        /// loop appends to it.
        /// </summary>
        private string MsgError = "";
        /// <summary>
        /// The two dialog flags are two-way bound through VisibleChanged, so they stay in step when
        /// a dialog closes itself.
        /// </summary>
        public bool RemoveDialogVisibility = false;
        public bool ErrorDialogVisibility = false;

        /// <summary>
        /// The render tree is built by hand; each sequence number is fixed per call site so
        /// Blazor's diff can match frames between renders, and any new frame needs its own number
        /// instead of reusing one.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sets the browser tab title through PageTitle.
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Movimenti Magazzino")));
            builder.CloseComponent();

            // Array_Movimenti stays null only until the first ApplyFilter finishes, because
            // ApplyFilter always assigns a non-null list. If fetching the agents throws,
            // OnInitializedAsync assigns an empty list so this full-page spinner goes away.
            if (Array_Movimenti == null)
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
                // The main view: filter row, action buttons and grid, rendered once
                // Array_Movimenti is non-null.
                builder.OpenElement(15, "div");
                builder.AddAttribute(16, "class", "container-fluid");
                builder.AddMarkupContent(17, "<div class=\"row\"><div class=\"col-12 d-flex justify-content-center \"><h1>Lista Movimenti Magazzino</h1></div></div>");

                builder.OpenElement(18, "div");
                builder.AddAttribute(19, "class", "row");

                builder.OpenElement(20, "div");
                builder.AddAttribute(21, "class", "col-6");
                builder.AddMarkupContent(22, "<label class=\"e-form-label\">Agente:</label>");
                // Changing the agent only updates CodiceAgenteFilter; nothing is fetched until
                // Applica Filtro is clicked. Virtualization keeps long agent lists light, and
                // Contains filtering matches typed text anywhere in the name.
                builder.OpenComponent<Syncfusion.Blazor.DropDowns.SfDropDownList<string, Agente>>(23);
                builder.AddAttribute(24, "EnableVirtualization", true);
                builder.AddAttribute(25, "AllowFiltering", true);
                builder.AddAttribute(26, "FilterType", Syncfusion.Blazor.DropDowns.FilterType.Contains);
                builder.AddAttribute(27, "DataSource", (IEnumerable<Agente>)Array_Agenti);
                builder.AddAttribute(28, "Value", CodiceAgenteFilter);
                builder.AddAttribute(29, "ValueChanged", EventCallback.Factory.Create<string>(this, value => CodiceAgenteFilter = value));
                builder.AddAttribute(30, "ValueExpression", (Expression<Func<string>>)(() => CodiceAgenteFilter));
                // The field settings make each item's Codice the bound value and RagioneSociale
                // the shown text, so CodiceAgenteFilter holds a Codice string, not a name.
                builder.AddAttribute(31, "ChildContent", (RenderFragment)(fields =>
                {
                    fields.OpenComponent<Syncfusion.Blazor.DropDowns.DropDownListFieldSettings>(32);
                    fields.AddAttribute(33, "Value", "Codice");
                    fields.AddAttribute(34, "Text", "RagioneSociale");
                    fields.CloseComponent();
                }));
                builder.CloseComponent();
                builder.CloseElement();

                builder.OpenElement(36, "div");
                builder.AddAttribute(37, "class", "col-2");
                builder.AddMarkupContent(38, "<label class=\"e-form-label\">Dalla Data:</label>");
                // Like the agent list, the date pickers only update their fields; the query runs
                // on the button below.
                builder.OpenComponent<Syncfusion.Blazor.Calendars.SfDatePicker<DateTime>>(39);
                builder.AddAttribute(40, "Value", DataInizialeFilter);
                builder.AddAttribute(41, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, value => DataInizialeFilter = value));
                builder.AddAttribute(42, "ValueExpression", (Expression<Func<DateTime>>)(() => DataInizialeFilter));
                builder.CloseComponent();
                builder.CloseElement();

                builder.OpenElement(44, "div");
                builder.AddAttribute(45, "class", "col-2");
                builder.AddMarkupContent(46, "<label class=\"e-form-label\">Alla Data:</label>");
                builder.OpenComponent<Syncfusion.Blazor.Calendars.SfDatePicker<DateTime>>(47);
                builder.AddAttribute(48, "Value", DataFinaleFilter);
                builder.AddAttribute(49, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, value => DataFinaleFilter = value));
                builder.AddAttribute(50, "ValueExpression", (Expression<Func<DateTime>>)(() => DataFinaleFilter));
                builder.CloseComponent();
                builder.CloseElement();

                builder.OpenElement(52, "div");
                builder.AddAttribute(53, "class", "col-2");
                builder.AddMarkupContent(54, "<label class=\"e-form-label\"></label>");
                builder.OpenComponent<Syncfusion.Blazor.Buttons.SfButton>(55);
                builder.AddAttribute(56, "style", "width:100%");
                builder.AddAttribute(57, "IsPrimary", true);
                // The only control that reloads the grid with the current filter values.
                builder.AddAttribute(58, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onApplyFilterClick));
                builder.AddAttribute(59, "ChildContent", (RenderFragment)(button => button.AddContent(60, "Applica Filtro")));
                builder.CloseComponent();
                builder.CloseElement();

                builder.CloseElement();

                builder.OpenElement(62, "div");
                builder.AddAttribute(63, "class", "row mt-3");

                builder.OpenElement(64, "div");
                builder.AddAttribute(65, "class", "col-xs-1 col-sm-1 col-lg-1 col-md-1");
                builder.OpenComponent<Syncfusion.Blazor.Buttons.SfButton>(66);
                builder.AddAttribute(67, "title", "Aggiungi");
                builder.AddAttribute(68, "IconCss", "fa fa-add");
                builder.AddAttribute(69, "CssClass", "e-small e-round mb-1");
                builder.AddAttribute(70, "IsPrimary", true);
                // Opens the new-movement form for the currently selected agent.
                builder.AddAttribute(71, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onAddClick));
                builder.CloseComponent();
                builder.CloseElement();

                builder.OpenElement(73, "div");
                builder.AddAttribute(74, "class", "col-xs-1 col-sm-1 col-lg-1 col-md-1");
                builder.OpenComponent<Syncfusion.Blazor.Buttons.SfButton>(75);
                builder.AddAttribute(76, "title", "Rimuovi");
                builder.AddAttribute(77, "IconCss", "fa fa-trash");
                builder.AddAttribute(78, "CssClass", "e-small e-round mb-1");
                builder.AddAttribute(79, "IsPrimary", true);
                // Asks for confirmation only when at least one row is checked.
                builder.AddAttribute(80, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onRemoveClick));
                builder.CloseComponent();
                builder.CloseElement();

                builder.OpenElement(82, "div");
                builder.AddAttribute(83, "class", "col-xs-6 col-sm-6 col-lg-6 col-md-6 text-end");
                builder.OpenComponent<Syncfusion.Blazor.Buttons.SfButton>(84);
                builder.AddAttribute(85, "title", "Stampa");
                builder.AddAttribute(86, "IconCss", "fa fa-print");
                builder.AddAttribute(87, "CssClass", "e-small e-round mb-2");
                builder.AddAttribute(88, "IsPrimary", true);
                // Downloads a report built from the same filter values as the grid, including
                // changes not yet applied with Applica Filtro.
                builder.AddAttribute(89, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onPrintClick));
                builder.CloseComponent();
                builder.CloseElement();

                builder.CloseElement();

                // Filtering, paging and sorting work on the list already loaded; only ApplyFilter
                // asks the server again.
                builder.OpenComponent<SfGrid<MovimentoMagazzino>>(91);
                builder.AddAttribute(92, "DataSource", (IEnumerable<MovimentoMagazzino>)Array_Movimenti);
                builder.AddAttribute(93, "AllowFiltering", true);
                builder.AddAttribute(94, "AllowPaging", true);
                builder.AddAttribute(95, "AllowSorting", true);
                builder.AddAttribute(96, "ChildContent", (RenderFragment)(grid =>
                {
                    grid.OpenComponent<GridFilterSettings>(97);
                    grid.AddAttribute(98, "Type", Syncfusion.Blazor.Grids.FilterType.Menu);
                    grid.CloseComponent();

                    grid.OpenComponent<GridPageSettings>(100);
                    // Shows 20 rows per page; PageSizes set to true adds the grid's standard
                    // page-size picker.
                    grid.AddAttribute(101, "PageSize", 20);
                    grid.AddAttribute(102, "PageSizes", (object)true);
                    grid.CloseComponent();

                    grid.OpenComponent<GridSelectionSettings>(104);
                    // With CheckboxOnly, rows are selected only through the checkbox column, so
                    // clicking or double-clicking a row does not change the selection.
                    // PersistSelection keeps checked rows across pages.
                    grid.AddAttribute(105, "CheckboxOnly", true);
                    grid.AddAttribute(106, "PersistSelection", true);
                    grid.AddAttribute(107, "Type", SelectionType.Multiple);
                    grid.CloseComponent();

                    grid.OpenComponent<GridEvents<MovimentoMagazzino>>(109);
                    // A double-click opens the edit form for that row through
                    // RecordDoubleClickHandler.
                    grid.AddAttribute(110, "OnRecordDoubleClick", EventCallback.Factory.Create<RecordDoubleClickEventArgs<MovimentoMagazzino>>(this, RecordDoubleClickHandler));
                    grid.CloseComponent();

                    grid.OpenComponent<GridColumns>(112);
                    grid.AddAttribute(113, "ChildContent", (RenderFragment)(columns =>
                    {
                        columns.OpenComponent<GridColumn>(114);
                        // This column renders the selection checkboxes and is left out of
                        // filtering and sorting.
                        columns.AddAttribute(115, "Type", ColumnType.CheckBox);
                        columns.AddAttribute(116, "AllowFiltering", false);
                        columns.AddAttribute(117, "AllowSorting", false);
                        columns.AddAttribute(118, "Width", "50");
                        columns.CloseComponent();

                        columns.OpenComponent<GridColumn>(120);
                        columns.AddAttribute(121, "Field", "Data");
                        columns.AddAttribute(122, "HeaderText", "Data");
                        columns.AddAttribute(123, "Format", "dd/MM/yyyy");
                        columns.AddAttribute(124, "TextAlign", TextAlign.Center);
                        columns.AddAttribute(125, "Width", "10%");
                        columns.CloseComponent();

                        columns.OpenComponent<GridColumn>(127);
                        columns.AddAttribute(128, "Field", "DescrizioneCausale");
                        columns.AddAttribute(129, "HeaderText", "Causale");
                        columns.AddAttribute(130, "TextAlign", TextAlign.Left);
                        columns.AddAttribute(131, "Width", "25%");
                        columns.CloseComponent();

                        columns.OpenComponent<GridColumn>(133);
                        columns.AddAttribute(134, "Field", "IDArticolo");
                        columns.AddAttribute(135, "HeaderText", "Cod.Art.");
                        columns.AddAttribute(136, "TextAlign", TextAlign.Center);
                        columns.AddAttribute(137, "Width", "15%");
                        columns.CloseComponent();

                        columns.OpenComponent<GridColumn>(139);
                        // A dotted field path: the grid reads Descrizione from each row's Articolo
                        // object.
                        columns.AddAttribute(140, "Field", "Articolo.Descrizione");
                        columns.AddAttribute(141, "HeaderText", "Articolo");
                        columns.AddAttribute(142, "TextAlign", TextAlign.Left);
                        columns.AddAttribute(143, "Width", "25%");
                        columns.CloseComponent();

                        columns.OpenComponent<GridColumn>(145);
                        columns.AddAttribute(146, "Field", "UM");
                        columns.AddAttribute(147, "HeaderText", "U.M");
                        columns.AddAttribute(148, "TextAlign", TextAlign.Center);
                        columns.AddAttribute(149, "Width", "10%");
                        columns.CloseComponent();

                        columns.OpenComponent<GridColumn>(151);
                        columns.AddAttribute(152, "Field", "Qta");
                        columns.AddAttribute(153, "HeaderText", "Qta");
                        columns.AddAttribute(154, "TextAlign", TextAlign.Right);
                        columns.AddAttribute(155, "Width", "15%");
                        columns.CloseComponent();
                    }));
                    grid.CloseComponent();
                }));
                // Runs on every render of the grid and stores the live component in Grid.
                builder.AddComponentReferenceCapture(156, reference => Grid = (SfGrid<MovimentoMagazzino>)reference);
                builder.CloseComponent();

                builder.CloseElement();
            }

            builder.OpenElement(157, "div");
            builder.AddAttribute(158, "class", "spin-row");
            builder.OpenComponent<Syncfusion.Blazor.Spinner.SfSpinner>(159);
            builder.AddAttribute(160, "Size", "80");
            builder.AddAttribute(161, "Label", "Stampa in Corso...");
            builder.AddAttribute(162, "Type", Syncfusion.Blazor.Spinner.SpinnerType.Bootstrap4);
            builder.AddAttribute(163, "Visible", PrintWaitVisible);
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(165, "div");
            builder.AddAttribute(166, "class", "spin-row");
            builder.OpenComponent<Syncfusion.Blazor.Spinner.SfSpinner>(167);
            builder.AddAttribute(168, "Size", "80");
            builder.AddAttribute(169, "Label", "Ricerca Dati in Corso...");
            builder.AddAttribute(170, "Type", Syncfusion.Blazor.Spinner.SpinnerType.Bootstrap4);
            builder.AddAttribute(171, "Visible", RicercaDatiWaitVisible);
            builder.CloseComponent();
            builder.CloseElement();

            // The remove confirmation. It opens only from onRemoveClick. No clears the selection,
            // and Si deletes SelectedRows.
            builder.OpenComponent<Syncfusion.Blazor.Popups.SfDialog>(173);
            builder.AddAttribute(174, "Width", "50%");
            builder.AddAttribute(175, "Height", "50%");
            builder.AddAttribute(176, "IsModal", true);
            builder.AddAttribute(177, "Visible", RemoveDialogVisibility);
            builder.AddAttribute(178, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => RemoveDialogVisibility = value));
            builder.AddAttribute(179, "ChildContent", (RenderFragment)(dialog =>
            {
                dialog.OpenComponent<Syncfusion.Blazor.Popups.DialogTemplates>(180);
                dialog.AddAttribute(181, "Header", (RenderFragment)(header => header.AddContent(182, " Attenzione ")));
                // A fixed markup string, safe to render as markup because no data goes into it.
                dialog.AddAttribute(183, "Content", (RenderFragment)(content => content.AddMarkupContent(184, "<p>Confermi la rimozione dei Movimenti selezionati?</p>")));
                dialog.CloseComponent();

                dialog.OpenComponent<Syncfusion.Blazor.Popups.DialogButtons>(186);
                dialog.AddAttribute(187, "ChildContent", (RenderFragment)(buttons =>
                {
                    buttons.OpenComponent<Syncfusion.Blazor.Popups.DialogButton>(188);
                    buttons.AddAttribute(189, "Content", "No");
                    buttons.AddAttribute(190, "IsPrimary", true);
                    buttons.AddAttribute(191, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, RemoveDlgNoButtonClick));
                    buttons.CloseComponent();

                    // Si is deliberately non-primary, so No is the highlighted choice.
                    buttons.OpenComponent<Syncfusion.Blazor.Popups.DialogButton>(193);
                    buttons.AddAttribute(194, "Content", "Si");
                    buttons.AddAttribute(195, "IsPrimary", false);
                    buttons.AddAttribute(196, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, RemoveDlgSiButtonClick));
                    buttons.CloseComponent();
                }));
                dialog.CloseComponent();

                dialog.OpenComponent<Syncfusion.Blazor.Popups.DialogAnimationSettings>(198);
                dialog.AddAttribute(199, "Effect", Syncfusion.Blazor.Popups.DialogEffect.None);
                dialog.CloseComponent();
            }));
            builder.CloseComponent();

            // The error dialog shows MsgError through AddContent, so Blazor escapes the exception
            // text and renders it as plain text.
            builder.OpenComponent<Syncfusion.Blazor.Popups.SfDialog>(201);
            builder.AddAttribute(202, "Width", "50%");
            builder.AddAttribute(203, "Height", "50%");
            builder.AddAttribute(204, "IsModal", true);
            builder.AddAttribute(205, "Visible", ErrorDialogVisibility);
            builder.AddAttribute(206, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => ErrorDialogVisibility = value));
            builder.AddAttribute(207, "ChildContent", (RenderFragment)(dialog =>
            {
                dialog.OpenComponent<Syncfusion.Blazor.Popups.DialogTemplates>(208);
                dialog.AddAttribute(209, "Header", (RenderFragment)(header => header.AddContent(210, " Attenzione ")));
                dialog.AddAttribute(211, "Content", (RenderFragment)(content =>
                {
                    content.OpenElement(212, "div");
                    content.AddContent(213, MsgError);
                    content.CloseElement();
                }));
                dialog.CloseComponent();

                dialog.OpenComponent<Syncfusion.Blazor.Popups.DialogButtons>(215);
                dialog.AddAttribute(216, "ChildContent", (RenderFragment)(buttons =>
                {
                    buttons.OpenComponent<Syncfusion.Blazor.Popups.DialogButton>(217);
                    buttons.AddAttribute(218, "Content", "OK");
                    buttons.AddAttribute(219, "IsPrimary", true);
                    buttons.AddAttribute(220, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ErrorDlgOKButtonClick));
                    buttons.CloseComponent();
                }));
                dialog.CloseComponent();

                dialog.OpenComponent<Syncfusion.Blazor.Popups.DialogAnimationSettings>(222);
                dialog.AddAttribute(223, "Effect", Syncfusion.Blazor.Popups.DialogEffect.None);
                dialog.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// SetHttpTokenAndDb must run first so the agent request and the first ApplyFilter both
        /// carry the bearer token. ApplyFilter catches its own fetch errors, so this catch mainly
        /// handles a failed agent load.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            SetHttpTokenAndDb();
            try
            {
                // The path asks the server for the full agent list.
                var list = await Http.GetFromJsonAsync<List<Agente>>("api/Agenti/GetAll/NO_CHECK");
                // A JSON null body gives a null list, which is replaced by an empty one so the
                // dropdown still has a source.
                Array_Agenti = list ?? new List<Agente>();
                // The filters are reset to the same starting values as their initializers, so the
                // first query uses agent "0" and today as both start and end.
                CodiceAgenteFilter = "0";
                DataInizialeFilter = DateTime.Today;
                DataFinaleFilter = DateTime.Today;

                // Passing true skips the search spinner and the list clearing, because the
                // full-page spinner is already shown while Array_Movimenti is null.
                await ApplyFilter(true);
            }
            catch (Exception ex)
            {
                this.MsgError = ex.Message;
                this.ErrorDialogVisibility = true;
                // Assigns only when the list is still null, which removes the full-page spinner
                // without discarding a list ApplyFilter may already have set.
                Array_Movimenti ??= new List<MovimentoMagazzino>();
            }
        }

        /// <summary>
        /// Clear removes every default header before Authorization is added, so each request from
        /// this client carries only the bearer token from MauiProgram.UserToken.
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
        /// Runs a non-initial load, so the search spinner appears and the grid empties while the
        /// query runs.
        /// </summary>
        private async void onApplyFilterClick(Microsoft.AspNetCore.Components.Web.MouseEventArgs args)
        {
            await ApplyFilter(false);
        }

        /// <summary>
        /// ffirstApply is true only on the call from OnInitializedAsync; the button and a
        /// successful deletion pass false. The URL is built as
        /// api/MovimentiMagazzino/GetAll/{agent}/{from}/{to}; with the starting values it begins
        /// api/MovimentiMagazzino/GetAll/0/ followed by today's date twice.
        /// </summary>
        private async Task ApplyFilter(bool ffirstApply)
        {
            if(ffirstApply== false)
            {
                // An empty list, not null, is used so the grid shows no rows while the old data is
                // gone, without falling back to the full-page spinner.
                this.Array_Movimenti = new List<MovimentoMagazzino>();
                this.RicercaDatiWaitVisible = true;

                // Renders before the HTTP call is awaited, so the spinner and the emptied grid
                // appear at once.
                await InvokeAsync(StateHasChanged);
            }

            try
            {
                var list = await Http.GetFromJsonAsync<List<MovimentoMagazzino>>("api/MovimentiMagazzino/GetAll/" + CodiceAgenteFilter + "/" + DataInizialeFilter.ToString("yyyy-MM-dd") + "/" + DataFinaleFilter.ToString("yyyy-MM-dd"));
                // A JSON null body is treated as no movements.
                Array_Movimenti = list ?? new List<MovimentoMagazzino>();
            }
            catch (Exception ex)
            {
                this.MsgError = ex.Message;
                this.ErrorDialogVisibility = true;
                // After a failed query the grid shows no rows instead of the previous results,
                // next to the error dialog.
                Array_Movimenti = new List<MovimentoMagazzino>();
            }

            // The search spinner is hidden only on the path that showed it.
            if (ffirstApply == false)
            {
                this.RicercaDatiWaitVisible = false;
            }
            // Both modes end with a render so the new list reaches the grid.
            await InvokeAsync(StateHasChanged);
        }

        private void onReservedClick(Microsoft.AspNetCore.Components.Web.MouseEventArgs args)
        {
            // With forceLoad false, navigation stays inside the running app.
            NavManager.NavigateTo("reserved", false);
        }

        private void onAddClick(Microsoft.AspNetCore.Components.Web.MouseEventArgs args)
        {
            // The agent code is packed into the route with '|' separators; for agent "0" the
            // target becomes addeditmovimentomagazzino/NEW|0|0.
            NavManager.NavigateTo("addeditmovimentomagazzino/NEW" + '|' + CodiceAgenteFilter + "|0", false);
        }

        public void RecordDoubleClickHandler(RecordDoubleClickEventArgs<MovimentoMagazzino> args)
        {
            // Builds EDIT|IDMagazzino|ID from the clicked row; for a row with IDMagazzino 3 and ID
            // 42 the target is addeditmovimentomagazzino/EDIT|3|42.
            NavManager.NavigateTo("addeditmovimentomagazzino/EDIT" + '|' + args.RowData.IDMagazzino + "|" + args!.RowData.ID.ToString(), false);
        }

        private async void onRemoveClick(Microsoft.AspNetCore.Components.Web.MouseEventArgs args)
        {
            // Takes the snapshot that the Si handler will delete; with nothing checked the dialog
            // stays closed and only a re-render happens.
            this.SelectedRows = await this.Grid.GetSelectedRecordsAsync();
            if(this.SelectedRows.Count > 0)
            {
                this.RemoveDialogVisibility = true;
            }
            await InvokeAsync(StateHasChanged);
        }

        private async void onPrintClick(Microsoft.AspNetCore.Components.Web.MouseEventArgs args)
        {
            // The print spinner is rendered before the download starts, because the await that
            // follows can take a while.
            this.PrintWaitVisible = true;
            await InvokeAsync(StateHasChanged);

            string strPDF;
            try
            {
                // The leading slash resolves against the root of the client's BaseAddress host.
                // The list and delete URLs have no leading slash and resolve under BaseAddress's
                // path, so both forms point to the same place only when BaseAddress has no path.
                strPDF = await Http.GetStringAsync("/api/MovimentiMagazzino/GetListReport/" + CodiceAgenteFilter + "/" + DataInizialeFilter.ToString("yyyy-MM-dd") + "/" + DataFinaleFilter.ToString("yyyy-MM-dd") + "/PDF");
            }
            catch (Exception ex)
            {
                // On failure the spinner is hidden and the error shown, and the method returns
                // before any file is offered.
                this.PrintWaitVisible = false;
                this.MsgError = ex.Message;
                this.ErrorDialogVisibility = true;
                await InvokeAsync(StateHasChanged);
                return;
            }

            // The spinner is hidden before the file is saved, so the page is usable again whatever
            // the JavaScript call does.
            this.PrintWaitVisible = false;
            await InvokeAsync(StateHasChanged);

            try
            {
                // saveAsFile is looked up by name on the host page's JavaScript. It receives the
                // file name, MovimentiMagazzino_0.pdf for agent "0", and the response text
                // unchanged.
                await JS.InvokeAsync<object>("saveAsFile", "MovimentiMagazzino_" + CodiceAgenteFilter + ".pdf", strPDF);
            }
            catch (Exception ex)
            {
            }
        }

        private void ErrorDlgOKButtonClick()
        {
            // Only hides the dialog; MsgError keeps its text until the next error path or deletion
            // overwrites it.
            this.ErrorDialogVisibility = false;
        }

        private async void RemoveDlgNoButtonClick()
        {
            // Unchecks the grid rows so a later Rimuovi click starts from an empty selection.
            await this.Grid.ClearSelectionAsync();
            this.RemoveDialogVisibility = false;
            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Hides the dialog and resets MsgError, then sends one DELETE per selected row in order. A
        /// row counts as deleted when the server echoes back a movement with the same ID. The loop
        /// continues after failures, so rows deleted before an error stay deleted.
        /// </summary>
        private async void RemoveDlgSiButtonClick(Microsoft.AspNetCore.Components.Web.MouseEventArgs args)
        {
            this.RemoveDialogVisibility = false;
            this.MsgError = "";

            if (this.SelectedRows != null && this.SelectedRows.Count > 0)
            {
                foreach (MovimentoMagazzino riga in this.SelectedRows)
                {
                    try
                    {
                        // A null response is replaced by a new MovimentoMagazzino, so it counts as
                        // a failure unless the row's ID equals that new instance's default ID.
                        MovimentoMagazzino removedRiga = await Http.DeleteFromJsonAsync<MovimentoMagazzino>("api/MovimentiMagazzino/" + riga.ID.ToString()) ?? new MovimentoMagazzino();
                        if (removedRiga.ID == riga.ID)
                        {
                            //Riga rimossa correttamente
                        }
                        else
                        {
                            // Each mismatch appends the same text with no separator, so two
                            // mismatching rows repeat it twice in one line.
                            MsgError += "Errore rimozione Movimento di Magazzino";
                        }
                    }
                    catch (Exception ex)
                    {
                        if(MsgError == "")
                        {
                            // An exception adds the text only when no failure has been recorded
                            // yet.
                            MsgError += "Errore rimozione Movimento di Magazzino";
                        }
                    }
                }

                // After any failure the list is not reloaded, so the grid keeps showing every
                // previously loaded row until the next Applica Filtro.
                if (this.MsgError != "")
                {
                    //Presentazione Errore
                    this.ErrorDialogVisibility = true;
                }
                else
                {
                    //Rimozione OK
                   
                    await this.ApplyFilter(false);
                }
            }
            // Renders in every case, including when SelectedRows was empty and nothing was
            // deleted.
            await InvokeAsync(StateHasChanged);
        }
    }
}
