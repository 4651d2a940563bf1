/*
 * Shows a list of agent documents for a chosen agent and date range, and lets the user add a
 * document, open one by double click, or delete several at once. The page builds its markup by
 * hand in BuildRenderTree and BuildGridContent. OnInitializedAsync first sets the bearer token
 * from MauiProgram, then reads the filters from ParameterID, loads the agents and runs
 * ApplyFilter. The filter controls only change fields; the grid reloads only through ApplyFilter.
 * Deleting goes from onRemoveClick, which saves the grid's checked rows in SelectedRows, to the
 * confirmation dialog, and then to RemoveDlgSiButtonClick.
 */
using SolmeRo.Components.Layout;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Models;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.Calendars;
using Syncfusion.Blazor.DropDowns;
using Syncfusion.Blazor.Grids;
using Syncfusion.Blazor.Popups;
using Syncfusion.Blazor.Spinner;
using System.Globalization;
using System.Linq.Expressions;
using System.Net.Http.Headers;
using System.Net.Http.Json;

namespace SolmeRo.Components.Pages.Reserved.DocumentiAgenti
{
    /// <summary>
    /// Agent documents of a period. ParameterID is the date interval "yyyy-MM-dd|yyyy-MM-dd" that
    /// AddEditDocumentoAgentePage sends back ("documentiagenti/" + from|to); "agent|from|to" is
    /// read too. Without it the period is today and every agent is shown.
    /// </summary>
    [Layout(typeof(DocumentiLayout))]
    [Route("/documentiagenti/{*ParameterID}")]
    public class DocumentiAgentiPage : ComponentBase
    {
        [Inject] private IJSRuntime JS { get; set; }
        [Inject] private NavigationManager NavManager { get; set; }
        /// <summary>
        /// SetHttpTokenAndDb clears every default header on this client before it sets the token,
        /// so any default header added elsewhere on the same instance is removed.
        /// </summary>
        [Inject] private HttpClient Http { get; set; }

        /// <summary>
        /// Only OnInitializedAsync reads this, and it treats null as empty. A later navigation that
        /// reuses this component with a new value does not re-read the filters.
        /// </summary>
        [Parameter] public string ParameterID { get; set; } = string.Empty;

        /// <summary>"*ALL*" is the code of the "TUTTI GLI Agenti" entry appended to Array_Agenti.</summary>
        public string CodiceAgenteFilter { get; set; } = "*ALL*";
        /// <summary>
        /// Both dates come from the date pickers and go to the service through IntervalloDate,
        /// which keeps only the date part; nothing here forces the start to be before the end.
        /// </summary>
        private DateTime DataInizialeFilter { get; set; } = DateTime.Today;
        private DateTime DataFinaleFilter { get; set; } = DateTime.Today;

        /// <summary>
        /// After OnInitializedAsync this is never null again. ApplyFilter swaps in a new empty list
        /// before each request, so the grid empties while a search runs.
        /// </summary>
        public List<DocumentoAgente>? Array_Documenti { get; set; }
        public List<Agente> Array_Agenti { get; set; } = new List<Agente>();

        /// <summary>
        /// A placeholder instance, so the field is not null before the first render; the reference
        /// capture in BuildRenderTree replaces it.
        /// </summary>
        private SfGrid<DocumentoAgente> Grid = new SfGrid<DocumentoAgente>();
        /// <summary>
        /// A snapshot of the checked rows taken in onRemoveClick and read by
        /// RemoveDlgSiButtonClick; it is not cleared after a delete run.
        /// </summary>
        public List<DocumentoAgente>? SelectedRows { get; set; }

        /// <summary>
        /// Each flag feeds a Visible parameter in BuildRenderTree, so a change shows only after a
        /// re-render.
        /// </summary>
        public bool RicercaDatiWaitVisible = false;
        public bool RemoveDialogVisibility = false;
        public bool ErrorDialogVisibility = false;

        /// <summary>
        /// Copied from static MauiProgram values in SetHttpTokenAndDb.
        /// </summary>
        public string UserRole { get; set; } = string.Empty;
        public string CodiceUtente { get; set; } = string.Empty;
        public string UserName { get; set; } = string.Empty;
        /// <summary>
        /// Filled by RemoveDlgSiButtonClick, which empties it at the start of each run, and shown
        /// by the error dialog.
        /// </summary>
        private string MsgError = "";

        /// <summary>The date interval handed to the edit page, which sends it back on return.</summary>
        private string IntervalloDate => DataInizialeFilter.ToString("yyyy-MM-dd") + "|" + DataFinaleFilter.ToString("yyyy-MM-dd");

        /// <summary>
        /// The sequence numbers are fixed constants, and the two branches use separate ranges. The
        /// Blazor diff relies on each source position keeping the same number, so never compute
        /// them or reuse one for another element. The search spinner and both dialogs are outside
        /// the branch and render in either state.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Documenti Agenti")));
            builder.CloseComponent();

            // Array_Documenti is null only until OnInitializedAsync has loaded the agents.
            if (Array_Documenti == null)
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
                // Loaded state: a title, a row with the agent, the two dates and the apply button,
                // a row with the add and remove buttons, then the grid.
                builder.OpenElement(15, "div");
                builder.AddAttribute(16, "class", "container-fluid");
                builder.AddMarkupContent(17, "<div class=\"row\"><div class=\"col-12 d-flex justify-content-center \"><h1>Lista Documenti Agenti</h1></div></div>");

                builder.OpenElement(18, "div");
                builder.AddAttribute(19, "class", "row");

                builder.OpenElement(20, "div");
                builder.AddAttribute(21, "class", "col-3");
                builder.AddMarkupContent(22, "<label class=\"e-form-label\">Agente:</label>");
                // The dropdown value is the agent's Codice as a string. The Value, ValueChanged
                // and ValueExpression parameters together form the usual two-way binding to
                // CodiceAgenteFilter.
                builder.OpenComponent<SfDropDownList<string, Agente>>(23);
                builder.AddComponentParameter(24, "EnableVirtualization", true);
                builder.AddComponentParameter(25, "AllowFiltering", true);
                builder.AddComponentParameter(26, "FilterType", Syncfusion.Blazor.DropDowns.FilterType.Contains);
                builder.AddComponentParameter(27, "DataSource", (IEnumerable<Agente>)Array_Agenti);
                builder.AddComponentParameter(28, "Value", CodiceAgenteFilter);
                // Picking an agent only updates the field; the grid changes on "Applica Filtro".
                builder.AddComponentParameter(29, "ValueChanged", EventCallback.Factory.Create<string>(this, value => CodiceAgenteFilter = value));
                builder.AddComponentParameter(30, "ValueExpression", (Expression<Func<string>>)(() => CodiceAgenteFilter));
                // Maps the Agente fields: Codice is the bound value and RagioneSociale is the text
                // shown.
                builder.AddAttribute(31, "ChildContent", (RenderFragment)(fields =>
                {
                    fields.OpenComponent<DropDownListFieldSettings>(32);
                    fields.AddComponentParameter(33, "Value", "Codice");
                    fields.AddComponentParameter(34, "Text", "RagioneSociale");
                    fields.CloseComponent();
                }));
                builder.CloseComponent();
                builder.CloseElement();

                builder.OpenElement(36, "div");
                builder.AddAttribute(37, "class", "col-3");
                builder.AddMarkupContent(38, "<label class=\"e-form-label\">Dalla Data:</label>");
                // Same binding pattern as the agent dropdown; picking a date changes only
                // DataInizialeFilter until the filter is applied.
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
                // Full-width button that runs onApplyFilterClick, the only way the filter fields
                // reach the service after startup.
                builder.OpenComponent<SfButton>(55);
                builder.AddComponentParameter(56, "style", "width:100%");
                builder.AddComponentParameter(57, "IsPrimary", true);
                builder.AddComponentParameter(58, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onApplyFilterClick));
                builder.AddAttribute(59, "ChildContent", (RenderFragment)(text => text.AddContent(60, "Applica Filtro")));
                builder.CloseComponent();
                builder.CloseElement();

                builder.CloseElement();

                builder.OpenElement(62, "div");
                builder.AddAttribute(63, "class", "row mt-3");

                builder.OpenElement(64, "div");
                builder.AddAttribute(65, "class", "col-xs-1 col-sm-1 col-lg-1 col-md-1");
                // Round icon button that opens the edit page in NEW mode through onAddClick.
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
                // Round icon button that starts deletion through onRemoveClick; it does nothing
                // when no row is checked.
                builder.OpenComponent<SfButton>(75);
                builder.AddComponentParameter(76, "title", "Rimuovi");
                builder.AddComponentParameter(77, "IconCss", "fa fa-trash");
                builder.AddComponentParameter(78, "CssClass", "e-small e-round mb-1");
                builder.AddComponentParameter(79, "IsPrimary", true);
                builder.AddComponentParameter(80, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onRemoveClick));
                builder.CloseComponent();
                builder.CloseElement();

                builder.CloseElement();

                // Bound to Array_Documenti. ApplyFilter always assigns a new list, so the
                // parameter changes and the grid shows the new data on the next render.
                builder.OpenComponent<SfGrid<DocumentoAgente>>(91);
                builder.AddComponentParameter(92, "DataSource", (IEnumerable<DocumentoAgente>)Array_Documenti);
                builder.AddComponentParameter(93, "AllowPaging", true);
                builder.AddComponentParameter(94, "AllowFiltering", true);
                builder.AddComponentParameter(95, "AllowSorting", true);
                // BuildGridContent supplies the filter, paging and selection settings, the
                // double-click event and the columns.
                builder.AddAttribute(96, "ChildContent", (RenderFragment)BuildGridContent);
                // The capture replaces the placeholder grid; GetSelectedRecordsAsync and
                // ClearSelectionAsync only work on the rendered one.
                builder.AddComponentReferenceCapture(150, component => Grid = (SfGrid<DocumentoAgente>)component);
                builder.CloseComponent();

                builder.CloseElement();
            }

            // Shows over the loaded page while ApplyFilter runs, because it sits outside the
            // loading branch.
            builder.OpenElement(159, "div");
            builder.AddAttribute(160, "class", "spin-row");
            builder.OpenComponent<SfSpinner>(161);
            builder.AddComponentParameter(162, "Size", "80");
            builder.AddComponentParameter(163, "Label", "Ricerca Dati in Corso...");
            builder.AddComponentParameter(164, "Type", SpinnerType.Bootstrap4);
            builder.AddComponentParameter(165, "Visible", RicercaDatiWaitVisible);
            builder.CloseComponent();
            builder.CloseElement();

            // Modal confirmation for deletion. VisibleChanged writes back to
            // RemoveDialogVisibility whenever the dialog reports a change, so the flag and the
            // dialog stay in step.
            builder.OpenComponent<SfDialog>(167);
            builder.AddComponentParameter(168, "Width", "50%");
            builder.AddComponentParameter(169, "Height", "50%");
            builder.AddComponentParameter(170, "IsModal", true);
            builder.AddComponentParameter(171, "Visible", RemoveDialogVisibility);
            builder.AddComponentParameter(172, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => RemoveDialogVisibility = value));
            builder.AddAttribute(173, "ChildContent", (RenderFragment)(dialog =>
            {
                dialog.OpenComponent<DialogTemplates>(174);
                dialog.AddAttribute(175, "Header", (RenderFragment)(header => header.AddContent(176, " Attenzione ")));
                dialog.AddAttribute(177, "Content", (RenderFragment)(content => content.AddMarkupContent(178, "<p>Confermi la rimozione dei Documenti selezionati?</p>")));
                dialog.CloseComponent();

                dialog.OpenComponent<DialogButtons>(180);
                dialog.AddAttribute(181, "ChildContent", (RenderFragment)(buttons =>
                {
                    // "No" clears the grid selection and closes the dialog without deleting
                    // anything.
                    buttons.OpenComponent<DialogButton>(182);
                    buttons.AddComponentParameter(183, "Content", "No");
                    buttons.AddComponentParameter(184, "IsPrimary", true);
                    buttons.AddComponentParameter(185, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, RemoveDlgNoButtonClick));
                    buttons.CloseComponent();

                    // "Si" runs the deletion over SelectedRows.
                    buttons.OpenComponent<DialogButton>(187);
                    buttons.AddComponentParameter(188, "Content", "Si");
                    buttons.AddComponentParameter(189, "IsPrimary", false);
                    buttons.AddComponentParameter(190, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, RemoveDlgSiButtonClick));
                    buttons.CloseComponent();
                }));
                dialog.CloseComponent();

                dialog.OpenComponent<DialogAnimationSettings>(192);
                dialog.AddComponentParameter(193, "Effect", DialogEffect.None);
                dialog.CloseComponent();
            }));
            builder.CloseComponent();

            // Modal error dialog. AddContent renders MsgError as plain text, so any markup in the
            // message is shown literally.
            builder.OpenComponent<SfDialog>(195);
            builder.AddComponentParameter(196, "Width", "50%");
            builder.AddComponentParameter(197, "Height", "50%");
            builder.AddComponentParameter(198, "IsModal", true);
            builder.AddComponentParameter(199, "Visible", ErrorDialogVisibility);
            builder.AddComponentParameter(200, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => ErrorDialogVisibility = value));
            builder.AddAttribute(201, "ChildContent", (RenderFragment)(dialog =>
            {
                dialog.OpenComponent<DialogTemplates>(202);
                dialog.AddAttribute(203, "Header", (RenderFragment)(header => header.AddContent(204, " Attenzione ")));
                dialog.AddAttribute(205, "Content", (RenderFragment)(content =>
                {
                    content.OpenElement(206, "div");
                    content.AddContent(207, MsgError);
                    content.CloseElement();
                }));
                dialog.CloseComponent();

                dialog.OpenComponent<DialogButtons>(209);
                dialog.AddAttribute(210, "ChildContent", (RenderFragment)(buttons =>
                {
                    // Only hides the dialog. The EventCallback re-renders the component on its
                    // own, so no StateHasChanged call is needed here.
                    buttons.OpenComponent<DialogButton>(211);
                    buttons.AddComponentParameter(212, "Content", "OK");
                    buttons.AddComponentParameter(213, "IsPrimary", true);
                    buttons.AddComponentParameter(214, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ErrorDlgOKButtonClick));
                    buttons.CloseComponent();
                }));
                dialog.CloseComponent();

                dialog.OpenComponent<DialogAnimationSettings>(216);
                dialog.AddComponentParameter(217, "Effect", DialogEffect.None);
                dialog.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Renders inside its own RenderFragment, so its sequence numbers do not clash with those
        /// of BuildRenderTree. The grid uses a filter menu on each column and 20 rows per page.
        /// </summary>
        private void BuildGridContent(RenderTreeBuilder grid)
        {
            grid.OpenComponent<GridFilterSettings>(97);
            grid.AddComponentParameter(98, "Type", Syncfusion.Blazor.Grids.FilterType.Menu);
            grid.CloseComponent();

            grid.OpenComponent<GridPageSettings>(100);
            grid.AddComponentParameter(101, "PageSize", 20);
            grid.AddComponentParameter(102, "PageSizes", (object)true);
            grid.CloseComponent();

            // Several rows can be checked, and PersistSelection asks the grid to keep the checks
            // when the page changes.
            grid.OpenComponent<GridSelectionSettings>(104);
            // Checkbox-only selection: a double click opens the document without changing which
            // rows are queued for removal.
            grid.AddComponentParameter(105, "CheckboxOnly", true);
            grid.AddComponentParameter(106, "PersistSelection", true);
            grid.AddComponentParameter(107, "Type", SelectionType.Multiple);
            grid.CloseComponent();

            grid.OpenComponent<GridEvents<DocumentoAgente>>(109);
            grid.AddComponentParameter(110, "OnRecordDoubleClick", EventCallback.Factory.Create<RecordDoubleClickEventArgs<DocumentoAgente>>(this, RecordDoubleClickHandler));
            grid.CloseComponent();

            grid.OpenComponent<GridColumns>(112);
            grid.AddAttribute(113, "ChildContent", (RenderFragment)(columns =>
            {
                columns.OpenComponent<GridColumn>(114);
                columns.AddComponentParameter(115, "Type", ColumnType.CheckBox);
                columns.AddComponentParameter(116, "AllowFiltering", false);
                columns.AddComponentParameter(117, "AllowSorting", false);
                columns.AddComponentParameter(118, "Width", "50");
                columns.CloseComponent();

                // Each call gets its own region number, 120 to 127. "Agente.RagioneSociale" is a
                // nested property path. N2 shows two decimals and dd/MM/yyyy is the date format.
                AddColumn(columns, 120, "Anno", "Anno", null, TextAlign.Right, "8%");
                AddColumn(columns, 121, "Numero", "Numero", null, TextAlign.Right, "8%");
                AddColumn(columns, 122, "Data", "Data Documento", "dd/MM/yyyy", TextAlign.Justify, "10%");
                AddColumn(columns, 123, "Agente.RagioneSociale", "Agente", null, TextAlign.Left, "34%");
                AddColumn(columns, 124, "Merce", "Imponibile", "N2", TextAlign.Right, "11%");
                AddColumn(columns, 125, "IVA", "IVA", "N2", TextAlign.Right, "10%");
                AddColumn(columns, 126, "Valore", "Totale", "N2", TextAlign.Right, "11%");
                AddColumn(columns, 127, "Pagato", "Pagato", null, TextAlign.Center, "8%");
            }));
            grid.CloseComponent();
        }

        /// <summary>One data column; each call sits in its own region so its numbers stay local.</summary>
        private static void AddColumn(RenderTreeBuilder columns, int region, string field, string header, string? format, TextAlign align, string width)
        {
            columns.OpenRegion(region);
            columns.OpenComponent<GridColumn>(0);
            columns.AddComponentParameter(1, "Field", field);
            columns.AddComponentParameter(2, "HeaderText", header);
            if (format != null)
                columns.AddComponentParameter(3, "Format", format);
            columns.AddComponentParameter(4, "TextAlign", align);
            columns.AddComponentParameter(5, "Width", width);
            columns.CloseComponent();
            columns.CloseRegion();
        }

        /// <summary>
        /// The token must be set before the first request, so SetHttpTokenAndDb runs first. Setting
        /// Array_Documenti comes last because it switches the page out of the loading spinner.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            SetHttpTokenAndDb();

            // "from|to" as the edit page sends it back, or "agent|from|to".
            string[] dataFiltri = (ParameterID ?? string.Empty).Split("|");
            // The last two parts are always taken as the dates. With "A01|from|to", dal is from,
            // al is to and the agent becomes A01. With two parts only the dates change. With four
            // or more parts the dates are still read but the agent is ignored, because Length is
            // not 3. With one part, or if either date fails to parse, all the filters keep their
            // defaults, including any agent given.
            if (dataFiltri.Length >= 2
                && TryDay(dataFiltri[^2], out var dal)
                && TryDay(dataFiltri[^1], out var al))
            {
                DataInizialeFilter = dal;
                DataFinaleFilter = al;
                if (dataFiltri.Length == 3 && dataFiltri[0].Trim() != "")
                    CodiceAgenteFilter = dataFiltri[0].Trim();
            }

            try
            {
                // Any exception or null response gives an empty list, so the page still renders,
                // with the dropdown holding only the added entry.
                var agenti = await Http.GetFromJsonAsync<List<Agente>>("api/Agenti/GetAll/NO_CHECK");
                Array_Agenti = agenti ?? new List<Agente>();
            }
            catch (Exception ex)
            {
                string Msg = ex.Message;
                Array_Agenti = new List<Agente>();
            }
            // Added after both the success and failure paths, so the list always ends with this
            // entry, and the default "*ALL*" filter always matches an item.
            Array_Agenti.Add(new Agente { Codice = "*ALL*", RagioneSociale = "TUTTI GLI Agenti" });

            Array_Documenti = new List<DocumentoAgente>();
            // Renders the filter row and the empty grid before the document request, so the search
            // spinner is visible during the first load.
            await InvokeAsync(StateHasChanged);
            await ApplyFilter();
        }

        /// <summary>
        /// Tries the exact invariant yyyy-MM-dd form first. If that fails, it falls back to a parse
        /// in the current culture, so a date written in the local style is also accepted.
        /// </summary>
        private static bool TryDay(string text, out DateTime day) =>
            DateTime.TryParseExact(text.Trim(), "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out day)
            || DateTime.TryParse(text.Trim(), out day);

        private async void onApplyFilterClick(MouseEventArgs args)
        {
            await ApplyFilter();
        }

        /// <summary>
        /// Any failure in the request leaves an empty grid with no message shown, and the spinner
        /// is hidden on both paths.
        /// </summary>
        private async Task ApplyFilter()
        {
            Array_Documenti = new List<DocumentoAgente>();
            RicercaDatiWaitVisible = true;
            await InvokeAsync(StateHasChanged);
            try
            {
                // One URL segment, fields joined by "|": agent code ("*ALL*" for every agent),
                // then the start and end date as yyyy-MM-dd.
                string Params = (string.IsNullOrEmpty(CodiceAgenteFilter) ? "*ALL*" : CodiceAgenteFilter) + "|" + IntervalloDate;
                var documenti = await Http.GetFromJsonAsync<List<DocumentoAgente>>("api/DocumentiAgenti/GetAll/" + Params);
                Array_Documenti = documenti ?? new List<DocumentoAgente>();
            }
            catch (Exception ex)
            {
                string Msg = ex.Message;
                Array_Documenti = new List<DocumentoAgente>();
            }
            RicercaDatiWaitVisible = false;
            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// The "bearer" scheme and the token come from MauiProgram's static fields at the time of
        /// the call; the user's code, name and role are copied the same way.
        /// </summary>
        protected void SetHttpTokenAndDb()
        {
            Http.DefaultRequestHeaders.Clear();
            Http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("bearer", MauiProgram.UserToken);
            CodiceUtente = MauiProgram.Codice;
            UserName = MauiProgram.UserName;
            UserRole = MauiProgram.UserRole;
        }

        private void onReservedClick(MouseEventArgs args)
        {
            NavManager.NavigateTo("reserved");
        }

        private void onAddClick(MouseEventArgs args)
        {
            // The edit page reads parts 3 and 4 as the interval to send back; parts 1 and 2 are
            // only placeholders for year and number in NEW mode.
            NavManager.NavigateTo("addeditdocumentoagente/NEW|yyyy|xxxx|" + IntervalloDate);
        }

        /// <summary>
        /// The route is "EDIT|" followed by the row's Anno, its Numero and the current interval,
        /// all joined by "|". The edit page then returns to the same period.
        /// </summary>
        public void RecordDoubleClickHandler(RecordDoubleClickEventArgs<DocumentoAgente> args)
        {
            NavManager.NavigateTo("addeditdocumentoagente/EDIT|" +
                args.RowData.Anno.ToString() + "|" +
                args.RowData.Numero + "|" +
                IntervalloDate);
        }

        /// <summary>
        /// Reads the checked rows from the captured grid, so it depends on the reference capture
        /// having run. The confirmation dialog opens only when at least one row is checked.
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

        private void ErrorDlgOKButtonClick()
        {
            ErrorDialogVisibility = false;
        }

        /// <summary>
        /// Clears the checks so the same rows are not offered again on the next remove.
        /// </summary>
        private async void RemoveDlgNoButtonClick()
        {
            await Grid.ClearSelectionAsync();
            RemoveDialogVisibility = false;
            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Deletes the selected documents one at a time; a failure does not stop the rest. A delete
        /// counts as done only when the service echoes back the same year and number.
        /// </summary>
        private async void RemoveDlgSiButtonClick(MouseEventArgs args)
        {
            // The dialog is hidden and the message emptied before the loop, so errors from an
            // earlier run are not carried over.
            RemoveDialogVisibility = false;
            MsgError = "";

            if (SelectedRows != null && SelectedRows.Count > 0)
            {
                foreach (var rk in SelectedRows)
                {
                    // A label in the form Anno/Numero, used only in error messages.
                    string documento = rk.Anno + "/" + rk.Numero;
                    try
                    {
                        // Numero is URI-escaped as its own path segment. A null response becomes a
                        // new DocumentoAgente and is compared like any other response.
                        var Risultato = await Http.DeleteFromJsonAsync<DocumentoAgente>("api/DocumentiAgenti/" + rk.Anno + "/" + Uri.EscapeDataString(rk.Numero))
                            ?? new DocumentoAgente();

                        // A mismatch appends a full "Errore rimozione ..." text with no separator.
                        // An exception instead starts the message, or adds " - " and the label
                        // when a message already exists: two failed requests for A/1 and A/2 give
                        // "Errore rimozione Documento Agente: A/1 - A/2".
                        if (Risultato.Anno != rk.Anno || Risultato.Numero != rk.Numero)
                            MsgError = MsgError + "Errore rimozione Documento Agente: " + documento;
                    }
                    catch (Exception)
                    {
                        if (MsgError == "")
                            MsgError = MsgError + "Errore rimozione Documento Agente: " + documento;
                        else
                            MsgError += " - " + documento;
                    }
                }

                // After any error the list is not reloaded, so rows that were deleted stay visible
                // until the filter is applied again; if all deletes succeed, the grid reloads from
                // the service.
                if (MsgError != "")
                {
                    ErrorDialogVisibility = true;
                }
                else
                {
                    await ApplyFilter();
                }
            }

            // Re-renders so the dialog changes made above are shown.
            await InvokeAsync(StateHasChanged);
        }
    }
}
