/*
 * Shows a filterable, pageable grid of DDTReso records and handles adding, editing, removing and
 * printing them through a REST API reached with the injected HttpClient. OnInitializedAsync sets
 * the bearer header, loads the supplier list for the filter dropdown and then sets Array_DDT to an
 * empty list, which switches the render from the loading spinner to the page. The grid stays empty
 * until Applica Filtro runs ApplyFilter, which sends the supplier code and both dates as one
 * pipe-separated path segment. Remove is a two-step flow: onRemoveClick stores the grid selection
 * in SelectedRows, and the confirm dialog's Si handler deletes each stored row, then shows the
 * error dialog or reloads the grid. Print fetches a report for the first selected row and passes
 * it to a JavaScript saveAsFile function.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Syncfusion.Blazor.Grids;
using Syncfusion.Blazor.Spinner;
using Syncfusion.Blazor.DropDowns;
using Syncfusion.Blazor.Calendars;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.Popups;
using System.Linq.Expressions;
using Microsoft.JSInterop;
using Models;
using Syncfusion.Blazor.Inputs;
using System.Net.Http.Json;

namespace SolmeRo.Components.Pages.Reserved.DDTReso
{
    /// <summary>
    /// The component derives directly from ComponentBase and overrides BuildRenderTree, so all of
    /// its UI comes from the builder calls below rather than from Razor markup.
    /// </summary>
    [Layout(typeof(Layout.DDTLayout))]
    [Route("/ddtreso")]
    public class DDTResoPage : ComponentBase
    {
        /// <summary>
        /// Used only by onPrintDDTClick to call the page-level saveAsFile script function.
        /// </summary>
        [Inject]
        private IJSRuntime JS { get; set; }

        [Inject]
        private NavigationManager NavManager { get; set; }

        /// <summary>
        /// SetHttpTokenAndDb rewrites this client's default headers, so every request made
        /// afterwards through this instance carries the bearer token set there.
        /// </summary>
        [Inject]
        private HttpClient Http { get; set; }

        /// <summary>
        /// The reference capture in BuildRenderTree overwrites this field with the grid that is
        /// actually rendered. The selection calls in the remove, cancel and print handlers go
        /// through this field, so they act on the live grid only once it has rendered, which
        /// happens once Array_DDT is non-null.
        /// </summary>
        private SfGrid<Models.DDTReso> Grid = new SfGrid<Models.DDTReso>();

        /// <summary>
        /// Drives the "Stampa in Corso..." spinner, which onPrintDDTClick turns on only while the
        /// report request is running.
        /// </summary>
        public bool PrintWaitVisible = false;

        /// <summary>
        /// Drives the "Ricerca Dati in Corso..." spinner, which ApplyFilter turns on for the
        /// duration of its request.
        /// </summary>
        public bool RicercaDatiWaitVisible = false;

        /// <summary>
        /// "*ALL*" equals the Codice of the extra entry that OnInitializedAsync appends to
        /// Array_Fornitori, so the dropdown opens showing "TUTTI i Fornitori". The value is sent
        /// unchanged as the first segment of the filter string.
        /// </summary>
        public string CodiceFornitoreFilter { get; set; } = "*ALL*";

        private DateTime DataFinaleFilter { get; set; } = DateTime.Today;

        /// <summary>
        /// Both dates default to today, so a search with untouched pickers covers a single day.
        /// </summary>
        private DateTime DataInizialeFilter { get; set; } = DateTime.Today;

        public bool RemoveDialogVisibility = false;

        public bool ErrorDialogVisibility = false;

        public List<Models.Fornitore> Array_Fornitori { get; set; } = new List<Models.Fornitore>();

        /// <summary>
        /// A null value means "still loading": BuildRenderTree then shows only the loading spinner
        /// instead of the filters and grid.
        /// </summary>
        public List<Models.DDTReso> Array_DDT { get; set; }

        /// <summary>
        /// Holds the rows captured when Rimuovi or Stampa is pressed. RemoveDlgSiButtonClick reads
        /// this list, so deletion acts on the selection taken before the dialog opened, not on
        /// whatever is selected when Si is clicked.
        /// </summary>
        public List<Models.DDTReso> SelectedRows { get; set; }

        /// <summary>
        /// These three values are copied from MauiProgram by SetHttpTokenAndDb.
        /// </summary>
        public string UserRole { get; set; } = string.Empty;
        public string CodiceUtente { get; set; } = string.Empty;
        public string UserName { get; set; } = string.Empty;

        /// <summary>
        /// Collects the removal error text. The error dialog shows it as its body, and
        /// RemoveDlgSiButtonClick resets it before every run.
        /// </summary>
        private string MsgError = "";

        /// <summary>
        /// Sequence numbers are fixed literals that Blazor's diffing uses to match frames between
        /// renders, so each one must stay constant and unique for its position. The else branch
        /// starts at 15 so that it does not reuse the loading branch's 3–14.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(b => b.AddContent(2, "DDT Reso")));
            builder.CloseComponent();

            // This branch is shown only before OnInitializedAsync finishes, because nothing else
            // in the component sets Array_DDT back to null.
            if (Array_DDT == null)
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
                builder.AddComponentParameter(13, "Type", SpinnerType.Bootstrap4);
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
                builder.AddMarkupContent(17, "<div class=\"row\"><div class=\"col-12 d-flex justify-content-center \"><h1>Lista DDT Reso</h1></div></div>");

                //Filtri
                builder.OpenElement(18, "div");
                builder.AddAttribute(19, "class", "row");

                builder.OpenElement(20, "div");
                builder.AddAttribute(21, "class", "col-3");
                builder.AddMarkupContent(22, "<label class=\"e-form-label\">Fornitore:</label>");
                // The Value, ValueChanged and ValueExpression trio is the same binding that
                // @bind-Value produces. Picking a supplier only updates CodiceFornitoreFilter and
                // does not start a search.
                builder.OpenComponent<SfDropDownList<string, Models.Fornitore>>(23);
                builder.AddComponentParameter(24, "EnableVirtualization", true);
                builder.AddComponentParameter(25, "AllowFiltering", true);
                builder.AddComponentParameter(26, "FilterType", Syncfusion.Blazor.DropDowns.FilterType.Contains);
                builder.AddComponentParameter(27, "DataSource", (IEnumerable<Models.Fornitore>)Array_Fornitori);
                builder.AddComponentParameter(28, "Value", CodiceFornitoreFilter);
                builder.AddComponentParameter(29, "ValueChanged", EventCallback.Factory.Create<string>(this, value => CodiceFornitoreFilter = value));
                builder.AddComponentParameter(30, "ValueExpression", (Expression<Func<string>>)(() => CodiceFornitoreFilter));
                builder.AddAttribute(31, "ChildContent", (RenderFragment)(b =>
                {
                    // Maps Codice to the bound value and RagioneSociale to the shown text, so the
                    // filter receives the supplier code and not the name.
                    b.OpenComponent<DropDownListFieldSettings>(32);
                    b.AddComponentParameter(33, "Value", "Codice");
                    b.AddComponentParameter(34, "Text", "RagioneSociale");
                    b.CloseComponent();
                }));
                builder.CloseComponent();
                builder.CloseElement();

                builder.OpenElement(36, "div");
                builder.AddAttribute(37, "class", "col-3");
                builder.AddMarkupContent(38, "<label class=\"e-form-label\">Dalla Data:</label>");
                // Same binding pattern as the dropdown. Changing a date only updates the field
                // until the filter is applied.
                builder.OpenComponent<SfDatePicker<DateTime>>(39);
                builder.AddComponentParameter(40, "Value", DataInizialeFilter);
                builder.AddComponentParameter(41, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, value => DataInizialeFilter = value));
                builder.AddComponentParameter(42, "ValueExpression", (Expression<Func<DateTime>>)(() => DataInizialeFilter));
                builder.CloseComponent();
                builder.CloseElement();

                builder.OpenElement(44, "div");
                builder.AddAttribute(45, "class", "col-3");
                builder.AddMarkupContent(46, "<label class=\"e-form-label\">Alla Data:</label>");
                builder.OpenComponent<SfDatePicker<DateTime>>(47);
                builder.AddComponentParameter(48, "Value", DataFinaleFilter);
                builder.AddComponentParameter(49, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, value => DataFinaleFilter = value));
                builder.AddComponentParameter(50, "ValueExpression", (Expression<Func<DateTime>>)(() => DataFinaleFilter));
                builder.CloseComponent();
                builder.CloseElement();

                builder.OpenElement(52, "div");
                builder.AddAttribute(53, "class", "col-3");
                builder.AddMarkupContent(54, "<label class=\"e-form-label\"></label>");
                // The empty label above keeps the button aligned vertically with the labelled
                // inputs in the other columns.
                builder.OpenComponent<SfButton>(55);
                builder.AddComponentParameter(56, "style", "width:100%");
                builder.AddComponentParameter(57, "IsPrimary", true);
                builder.AddComponentParameter(58, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onApplyFilterClick));
                builder.AddAttribute(59, "ChildContent", (RenderFragment)(b => b.AddContent(60, "Applica Filtro")));
                builder.CloseComponent();
                builder.CloseElement();

                builder.CloseElement();

                //Pulsanti
                builder.OpenElement(62, "div");
                builder.AddAttribute(63, "class", "row mt-3");

                builder.OpenElement(64, "div");
                builder.AddAttribute(65, "class", "col-xs-1 col-sm-1 col-lg-1 col-md-1");
                // Opens the add/edit page in NEW mode.
                builder.OpenComponent<SfButton>(66);
                builder.AddComponentParameter(67, "title", "Aggiungi");
                builder.AddComponentParameter(68, "IconCss", "fa fa-add");
                builder.AddComponentParameter(69, "CssClass", "e-small e-round mb-1");
                builder.AddComponentParameter(70, "IsPrimary", true);
                builder.AddComponentParameter(71, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onAddClick));
                builder.CloseComponent();
                builder.CloseElement();

                builder.OpenElement(73, "div");
                builder.AddAttribute(74, "class", "col-xs-1 col-sm-1 col-lg-1 col-md-1");
                // Starts the remove flow. Nothing happens unless at least one row is checked.
                builder.OpenComponent<SfButton>(75);
                builder.AddComponentParameter(76, "title", "Rimuovi");
                builder.AddComponentParameter(77, "IconCss", "fa fa-trash");
                builder.AddComponentParameter(78, "CssClass", "e-small e-round mb-1");
                builder.AddComponentParameter(79, "IsPrimary", true);
                builder.AddComponentParameter(80, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onRemoveClick));
                builder.CloseComponent();
                builder.CloseElement();

                builder.OpenElement(82, "div");
                builder.AddAttribute(83, "class", "col-xs-1 col-sm-1 col-lg-1 col-md-1");
                // Prints only the first checked row.
                builder.OpenComponent<SfButton>(84);
                builder.AddComponentParameter(85, "title", "Stampa DDT");
                builder.AddComponentParameter(86, "IconCss", "fa fa-print");
                builder.AddComponentParameter(87, "CssClass", "e-small e-round mb-2");
                builder.AddComponentParameter(88, "IsPrimary", true);
                builder.AddComponentParameter(89, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onPrintDDTClick));
                builder.CloseComponent();
                builder.CloseElement();

                builder.CloseElement();

                //Griglia
                builder.OpenComponent<SfGrid<Models.DDTReso>>(91);
                builder.AddComponentParameter(92, "DataSource", (IEnumerable<Models.DDTReso>)Array_DDT);
                builder.AddComponentParameter(93, "AllowPaging", true);
                builder.AddComponentParameter(94, "AllowFiltering", true);
                builder.AddComponentParameter(95, "AllowSorting", true);
                builder.AddAttribute(96, "ChildContent", (RenderFragment)(b =>
                {
                    b.OpenComponent<GridFilterSettings>(97);
                    b.AddComponentParameter(98, "Type", Syncfusion.Blazor.Grids.FilterType.Menu);
                    b.CloseComponent();

                    b.OpenComponent<GridPageSettings>(100);
                    b.AddComponentParameter(101, "PageSize", 20);
                    // Passing true makes the pager show its page-size dropdown, starting from the
                    // page size of 20 set above.
                    b.AddComponentParameter(102, "PageSizes", (object)true);
                    b.CloseComponent();

                    // With checkbox-only, persistent, multiple selection, rows are selected only
                    // through the checkbox column, and GetSelectedRecordsAsync can return rows
                    // checked on other pages.
                    b.OpenComponent<GridSelectionSettings>(104);
                    b.AddComponentParameter(105, "CheckboxOnly", true);
                    b.AddComponentParameter(106, "PersistSelection", true);
                    b.AddComponentParameter(107, "Type", SelectionType.Multiple);
                    b.CloseComponent();

                    b.OpenComponent<GridEvents<Models.DDTReso>>(109);
                    // A double-click opens the clicked row in the add/edit page without going
                    // through the checkbox selection.
                    b.AddComponentParameter(110, "OnRecordDoubleClick", EventCallback.Factory.Create<RecordDoubleClickEventArgs<Models.DDTReso>>(this, RecordDoubleClickHandler));
                    b.CloseComponent();

                    b.OpenComponent<GridColumns>(112);
                    b.AddAttribute(113, "ChildContent", (RenderFragment)(c =>
                    {
                        // A column of type CheckBox renders the selection checkboxes. Filtering
                        // and sorting are turned off for it because it holds no data field.
                        c.OpenComponent<GridColumn>(114);
                        c.AddComponentParameter(115, "Type", ColumnType.CheckBox);
                        c.AddComponentParameter(116, "AllowFiltering", false);
                        c.AddComponentParameter(117, "AllowSorting", false);
                        c.AddComponentParameter(118, "Width", "50");
                        c.CloseComponent();

                        c.OpenComponent<GridColumn>(120);
                        c.AddComponentParameter(121, "Field", "Anno");
                        c.AddComponentParameter(122, "HeaderText", "Anno");
                        c.AddComponentParameter(123, "TextAlign", TextAlign.Right);
                        c.AddComponentParameter(124, "Width", "10%");
                        c.CloseComponent();

                        c.OpenComponent<GridColumn>(126);
                        c.AddComponentParameter(127, "Field", "Numero");
                        c.AddComponentParameter(128, "HeaderText", "Numero");
                        c.AddComponentParameter(129, "TextAlign", TextAlign.Right);
                        c.AddComponentParameter(130, "Width", "10%");
                        c.CloseComponent();

                        c.OpenComponent<GridColumn>(132);
                        c.AddComponentParameter(133, "Field", "Data");
                        c.AddComponentParameter(134, "HeaderText", "Data DDT");
                        c.AddComponentParameter(135, "Format", "dd/MM/yyyy");
                        c.AddComponentParameter(136, "TextAlign", TextAlign.Justify);
                        c.AddComponentParameter(137, "Width", "10%");
                        c.CloseComponent();

                        c.OpenComponent<GridColumn>(139);
                        // The dotted path binds to the nested Fornitore object's RagioneSociale,
                        // so the supplier name is shown rather than its code.
                        c.AddComponentParameter(140, "Field", "Fornitore.RagioneSociale");
                        c.AddComponentParameter(141, "HeaderText", "Fornitore");
                        c.AddComponentParameter(142, "TextAlign", TextAlign.Right);
                        c.AddComponentParameter(143, "Width", "70%");
                        c.CloseComponent();
                    }));
                    b.CloseComponent();
                }));
                // Keeps the Grid field pointing at the rendered SfGrid instance after every render
                // of this branch.
                builder.AddComponentReferenceCapture(144, reference => Grid = (SfGrid<Models.DDTReso>)reference);
                builder.CloseComponent();

                builder.CloseElement();
            }

            // Both working spinners sit outside the if/else, so they can be shown over either
            // layout. Their Visible flags alone decide whether they appear.
            builder.OpenElement(145, "div");
            builder.AddAttribute(146, "class", "spin-row");
            builder.OpenComponent<SfSpinner>(147);
            builder.AddComponentParameter(148, "Size", "80");
            builder.AddComponentParameter(149, "Label", "Stampa in Corso...");
            builder.AddComponentParameter(150, "Type", SpinnerType.Bootstrap4);
            builder.AddComponentParameter(151, "Visible", PrintWaitVisible);
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(153, "div");
            builder.AddAttribute(154, "class", "spin-row");
            builder.OpenComponent<SfSpinner>(155);
            builder.AddComponentParameter(156, "Size", "80");
            builder.AddComponentParameter(157, "Label", "Ricerca Dati in Corso...");
            builder.AddComponentParameter(158, "Type", SpinnerType.Bootstrap4);
            builder.AddComponentParameter(159, "Visible", RicercaDatiWaitVisible);
            builder.CloseComponent();
            builder.CloseElement();

            //Dialog conferma rimozione
            builder.OpenComponent<SfDialog>(161);
            builder.AddComponentParameter(162, "Width", "50%");
            builder.AddComponentParameter(163, "Height", "50%");
            builder.AddComponentParameter(164, "IsModal", true);
            builder.AddComponentParameter(165, "Visible", RemoveDialogVisibility);
            builder.AddComponentParameter(166, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => RemoveDialogVisibility = value));
            builder.AddAttribute(167, "ChildContent", (RenderFragment)(b =>
            {
                b.OpenComponent<DialogTemplates>(168);
                b.AddAttribute(169, "Header", (RenderFragment)(c => c.AddContent(170, " Attenzione ")));
                b.AddAttribute(171, "Content", (RenderFragment)(c => c.AddMarkupContent(172, "<p>Confermi la rimozione dei DDT selezionati?</p>")));
                b.CloseComponent();

                b.OpenComponent<DialogButtons>(174);
                b.AddAttribute(175, "ChildContent", (RenderFragment)(c =>
                {
                    // "No" is the primary button, and "Si" is the one that runs the deletion.
                    c.OpenComponent<DialogButton>(176);
                    c.AddComponentParameter(177, "Content", "No");
                    c.AddComponentParameter(178, "IsPrimary", true);
                    c.AddComponentParameter(179, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, RemoveDlgNoButtonClick));
                    c.CloseComponent();

                    c.OpenComponent<DialogButton>(181);
                    c.AddComponentParameter(182, "Content", "Si");
                    c.AddComponentParameter(183, "IsPrimary", false);
                    c.AddComponentParameter(184, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, RemoveDlgSiButtonClick));
                    c.CloseComponent();
                }));
                b.CloseComponent();

                b.OpenComponent<DialogAnimationSettings>(186);
                b.AddComponentParameter(187, "Effect", DialogEffect.None);
                b.CloseComponent();
            }));
            builder.CloseComponent();

            //Dialog errore
            builder.OpenComponent<SfDialog>(189);
            builder.AddComponentParameter(190, "Width", "50%");
            builder.AddComponentParameter(191, "Height", "50%");
            builder.AddComponentParameter(192, "IsModal", true);
            builder.AddComponentParameter(193, "Visible", ErrorDialogVisibility);
            builder.AddComponentParameter(194, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => ErrorDialogVisibility = value));
            builder.AddAttribute(195, "ChildContent", (RenderFragment)(b =>
            {
                b.OpenComponent<DialogTemplates>(196);
                b.AddAttribute(197, "Header", (RenderFragment)(c => c.AddContent(198, " Attenzione ")));
                b.AddAttribute(199, "Content", (RenderFragment)(c =>
                {
                    c.OpenElement(200, "div");
                    // AddContent inserts MsgError as text rather than markup.
                    c.AddContent(201, MsgError);
                    c.CloseElement();
                }));
                b.CloseComponent();

                b.OpenComponent<DialogButtons>(203);
                b.AddAttribute(204, "ChildContent", (RenderFragment)(c =>
                {
                    c.OpenComponent<DialogButton>(205);
                    c.AddComponentParameter(206, "Content", "OK");
                    c.AddComponentParameter(207, "IsPrimary", true);
                    c.AddComponentParameter(208, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ErrorDlgOKButtonClick));
                    c.CloseComponent();
                }));
                b.CloseComponent();

                b.OpenComponent<DialogAnimationSettings>(210);
                b.AddComponentParameter(211, "Effect", DialogEffect.None);
                b.CloseComponent();
            }));
            builder.CloseComponent();
        }


        /// <summary>
        /// SetHttpTokenAndDb runs first so that the supplier request already carries the bearer
        /// token.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {

            SetHttpTokenAndDb();
            //Popolo la lista dei fornitori
            try
            {

                // The "N" segment is passed unchanged as part of the route.
                var v = await Http.GetFromJsonAsync<List<Models.Fornitore>>($"api/Fornitori/GetAll/N");

                // A null JSON body becomes an empty list, so the Add below always has a list to
                // work on.
                Array_Fornitori = v ?? new List<Models.Fornitore>();

                var item = new Fornitore
                {
                    Codice = "*ALL*",
                    RagioneSociale = "TUTTI i Fornitori"
                };

                // The "*ALL*" entry is added after the fetched suppliers, so it appears last in
                // the dropdown. If the request throws, this line is skipped and the list stays
                // empty.
                Array_Fornitori.Add(item);

            }
            catch (Exception e)
            {
                string strErr = e.Message;
            }

            // Setting a non-null empty list ends the loading state: the next render shows the
            // filters and an empty grid.
            Array_DDT = new List<Models.DDTReso>();
        }

        /// <summary>
        /// The handler is async void, so Blazor renders after its synchronous part only.
        /// ApplyFilter therefore triggers its own renders.
        /// </summary>
        private async void onApplyFilterClick(Microsoft.AspNetCore.Components.Web.MouseEventArgs args)
        {
            await ApplyFilter();
        }

        /// <summary>
        /// Clears the grid, shows the search spinner, fetches the matching records and hides the
        /// spinner again. It is called from the filter button and after a successful removal.
        /// </summary>
        private async Task ApplyFilter()
        {
            Array_DDT = new List<Models.DDTReso>();

            this.RicercaDatiWaitVisible = true;

            // This forces a render before the request so the spinner and the empty grid appear
            // while the await is pending.
            await InvokeAsync(StateHasChanged);

            //Scarico i DDT Reso del fornitore e delle date specificate
            try
            {
                // Joins the supplier code and both dates with '|'. For example, supplier F01 with
                // both pickers on the same day gives "F01|yyyy-MM-dd|yyyy-MM-dd" with that day's
                // digits, and the untouched dropdown gives "*ALL*|…|…".
                string filterString = this.CodiceFornitoreFilter + "|" + this.DataInizialeFilter.ToString("yyyy-MM-dd") + "|" + this.DataFinaleFilter.ToString("yyyy-MM-dd");

                var v = await Http.GetFromJsonAsync<List<Models.DDTReso>>($"api/DDTReso/GetAll/" + filterString);

                // A null response body leaves the grid empty, the same as an empty result.
                Array_DDT = v ?? new List<Models.DDTReso>();

            }
            catch (Exception e)
            {
                string strErr = e.Message;
                // A failed request also leaves the grid empty, and no error dialog is shown.
                Array_DDT = new List<Models.DDTReso>();
            }

            this.RicercaDatiWaitVisible = false;

            // This render is required because the method runs after awaits inside async void
            // handlers, whose later changes Blazor does not render by itself.
            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Clear drops every default header on the injected client, not just Authorization, before
        /// the bearer token read from MauiProgram is set. The user fields are refreshed from the
        /// same static values each time this runs.
        /// </summary>
        protected void SetHttpTokenAndDb()
        {
            Http.DefaultRequestHeaders.Clear();
            Http.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("bearer", MauiProgram.UserToken);
            this.CodiceUtente = MauiProgram.Codice;
            this.UserName = MauiProgram.UserName;
            this.UserRole = MauiProgram.UserRole;
        }

        private void onReservedClick(Microsoft.AspNetCore.Components.Web.MouseEventArgs args)
        {
            NavManager.NavigateTo("reserved");
        }

        private void onAddClick(Microsoft.AspNetCore.Components.Web.MouseEventArgs args)
        {
            // "NEW" tells the add/edit page to start a blank record.
            NavManager.NavigateTo("addeditDDTReso/NEW");
        }

        public void RecordDoubleClickHandler(RecordDoubleClickEventArgs<Models.DDTReso> args)
        {

            // Builds the key as "EDIT|Anno|Numero". For example, a row with Anno A and Numero N
            // navigates to addeditDDTReso/EDIT|A|N.
            NavManager.NavigateTo("addeditDDTReso/EDIT|" + args.RowData.Anno.ToString() + "|" + args.RowData.Numero);

        }

        private async void onRemoveClick(Microsoft.AspNetCore.Components.Web.MouseEventArgs args)
        {
            // The selection is stored for the confirm handler. It is read from the grid here
            // because the dialog buttons receive no row data.
            SelectedRows = await this.Grid.GetSelectedRecordsAsync();

            // The dialog opens only when at least one row is checked. An empty selection does
            // nothing.
            if (SelectedRows.Count > 0)
            {
                this.RemoveDialogVisibility = true;
                await InvokeAsync(StateHasChanged);
            }

        }

        private void ErrorDlgOKButtonClick()
        {
            this.ErrorDialogVisibility = false;
        }

        /// <summary>
        /// Cancelling also clears the grid selection, so the rows must be checked again before
        /// another attempt.
        /// </summary>
        private async void RemoveDlgNoButtonClick()
        {
            await this.Grid.ClearSelectionAsync();
            this.RemoveDialogVisibility = false;
            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Closes the dialog at once and resets MsgError, then deletes the stored rows one at a
        /// time in selection order.
        /// </summary>
        private async void RemoveDlgSiButtonClick(Microsoft.AspNetCore.Components.Web.MouseEventArgs args)
        {
            this.RemoveDialogVisibility = false;
            MsgError = "";

            if (SelectedRows != null && SelectedRows.Count > 0)
            {
                //Cicla sulle righe selezionate e si effettua la rimozione di ciascun elemento selezionato
                foreach (Models.DDTReso rec in SelectedRows)
                {
                    try
                    {
                        // The DELETE address is api/DDTReso/{Anno}/{Numero}. A null response body
                        // is replaced by a new DDTReso and then compared like any other response.
                        Models.DDTReso v = await Http.DeleteFromJsonAsync<Models.DDTReso>("api/DDTReso/" +
                                                                                                                    rec.Anno.ToString() + "/" +
                                                                                                                    rec.Numero) ?? new Models.DDTReso();

                        // A deletion counts as successful only when the returned record carries
                        // the same Anno and Numero as the row that was sent.
                        if ((v.Anno != rec.Anno) || (v.Numero != rec.Numero))
                        {
                            // Each mismatch appends the text again, so two failed rows show the
                            // message twice in a row.
                            MsgError += "Errore rimozione DDT Reso";
                        }
                    }
                    catch (Exception)
                    {
                        // An exception adds the message only when no error has been recorded yet.
                        if (MsgError == "")
                        {
                            MsgError += "Errore rimozione DDT Reso";
                        }
                    }
                }

                // Any error opens the error dialog and skips the reload, so the grid keeps showing
                // its previous rows. Only a fully clean run refreshes the grid with the current
                // filters.
                if (MsgError != "")
                {
                    this.ErrorDialogVisibility = true;
                }
                else
                {
                    //Aggiorna la pagina selezionati i dati di nuovo con i filtri immessi
                    await ApplyFilter();
                }
            }

            // The dialog flags change after awaits inside an async void handler, so this explicit
            // render is what actually shows or hides the dialogs.
            await InvokeAsync(StateHasChanged);

        }

        /// <summary>
        /// Prints only the first selected row: its report is fetched as a string and handed to the
        /// page script together with a file name of the form DDTReso_{Anno}_{Numero}.pdf.
        /// </summary>
        public async void onPrintDDTClick(Microsoft.AspNetCore.Components.Web.MouseEventArgs args)
        {
            this.SelectedRows = await this.Grid.GetSelectedRecordsAsync();

            // A missing selection does nothing. Unlike remove, this handler has no null guard of
            // its own and relies on the grid returning a list.
            if (this.SelectedRows.Count > 0)
            {
                this.PrintWaitVisible = true;
                await InvokeAsync(StateHasChanged);

                string strPDF;
                try
                {
                    // The leading slash resolves against the root of the client's BaseAddress,
                    // whereas the other calls use relative "api/..." paths that resolve under the
                    // BaseAddress path.
                    strPDF = await this.Http.GetStringAsync("/api/DDTReso/GetReportDDT/" + SelectedRows[0].Anno.ToString() + "/" + SelectedRows[0].Numero);
                }
                catch (Exception)
                {
                    // On a failed fetch the spinner is hidden and the handler returns without
                    // telling the user.
                    this.PrintWaitVisible = false;
                    await InvokeAsync(StateHasChanged);
                    return;
                }

                // The spinner is hidden before the save call, so it covers only the network
                // request.
                this.PrintWaitVisible = false;
                await InvokeAsync(StateHasChanged);

                try
                {
                    // "saveAsFile" must exist as a global JavaScript function on the hosting page.
                    // Any error it raises is caught and ignored here.
                    await JS.InvokeAsync<object>("saveAsFile", "DDTReso_" + SelectedRows[0].Anno.ToString() + "_" + SelectedRows[0].Numero + ".pdf", strPDF);
                }
                catch (Exception e)
                {

                }
            }
        }

    }
}
