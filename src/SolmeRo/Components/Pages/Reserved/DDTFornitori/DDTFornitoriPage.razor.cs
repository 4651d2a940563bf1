/*
 * Shows a filterable list of DDTFornitore records loaded from a web API, and lets the user open,
 * add, delete or print them. On initialization the page puts a bearer token on the injected
 * HttpClient and loads the supplier dropdown, adding a synthetic "*ALL*" entry. It then runs
 * ApplyFilter, which replaces Array_DDT with the API result for the chosen supplier and date
 * range. While Array_DDT is null, the render tree shows only a loading spinner. Deletion has two
 * steps: onRemoveClick stores the grid's checked rows in SelectedRows and opens a confirmation
 * dialog, then the "Si" handler deletes each stored row and either shows an error dialog or
 * reloads the list.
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
using System.Linq.Expressions;
using System.Net.Http.Headers;
using System.Net.Http.Json;

namespace SolmeRo.Components.Pages.Reserved.DDTFornitori
{
    /// <summary>
    /// The layout attribute renders the page inside DDTLayout, and the route serves it at
    /// /ddtfornitori; all markup is produced by the BuildRenderTree override below.
    /// </summary>
    [Microsoft.AspNetCore.Components.Layout(typeof(DDTLayout))]
    [Route("/ddtfornitori")]
    public class DDTFornitoriPage : ComponentBase
    {
        [Inject] private IJSRuntime JS { get; set; }
        [Inject] private NavigationManager NavManager { get; set; }
        /// <summary>
        /// SetHttpTokenAndDb clears this instance's default request headers before setting
        /// Authorization, so any default header already placed on it is removed.
        /// </summary>
        [Inject] private HttpClient Http { get; set; }

        /// <summary>
        /// "*ALL*" equals the Codice of the synthetic supplier added in OnInitializedAsync, so the
        /// dropdown starts on that entry; the value is sent unchanged as the first segment of the
        /// DDT request.
        /// </summary>
        public string CodiceFornitoreFilter { get; set; } = "*ALL*";
        /// <summary>
        /// Both dates start as today, so the first load requests a range that starts and ends on
        /// the same day.
        /// </summary>
        private DateTime DataFinaleFilter { get; set; } = DateTime.Today;
        private DateTime DataInizialeFilter { get; set; } = DateTime.Today;

        /// <summary>
        /// Stays null only until OnInitializedAsync assigns an empty list; BuildRenderTree treats
        /// null as "still loading" and shows only the spinner branch.
        /// </summary>
        public List<DDTFornitore>? Array_DDT { get; set; }
        public List<Fornitore> Array_Fornitori { get; set; } = new List<Fornitore>();

        /// <summary>
        /// The reference capture in BuildRenderTree replaces this with the rendered grid, and that
        /// is the instance GetSelectedRecordsAsync and ClearSelectionAsync are called on.
        /// </summary>
        private SfGrid<DDTFornitore> Grid = new SfGrid<DDTFornitore>();
        /// <summary>
        /// A snapshot of the checked rows, taken when remove or print is clicked; the delete
        /// confirmation works on this snapshot, not on the grid's live selection.
        /// </summary>
        public List<DDTFornitore>? SelectedRows { get; set; }

        /// <summary>
        /// These flags only drive Visible parameters in BuildRenderTree, so a change appears on
        /// screen only after a re-render, which is why each handler calls StateHasChanged after
        /// setting them.
        /// </summary>
        public bool PrintWaitVisible = false;
        public bool RicercaDatiWaitVisible = false;
        public bool RemoveDialogVisibility = false;
        public bool ErrorDialogVisibility = false;

        public string UserRole { get; set; } = string.Empty;
        public string CodiceUtente { get; set; } = string.Empty;
        public string UserName { get; set; } = string.Empty;
        /// <summary>
        /// Filled during deletion; a non-empty value after the loop opens the error dialog, which
        /// displays this text.
        /// </summary>
        private string MsgError = "";

        /// <summary>
        /// Sequence numbers are fixed literals so that Blazor's diff can match frames between
        /// renders. They must stay constant per call site, never computed. The loading branch uses
        /// 3–14, the list branch 15–150, and the spinners and dialogs that render in both cases use
        /// 151 and up.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "DDT Fornitori")));
            builder.CloseComponent();

            // Only null selects the spinner; an empty list still renders the filters and an empty
            // grid.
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
                builder.AddMarkupContent(17, "<div class=\"row\"><div class=\"col-12 d-flex justify-content-center \"><h1>Lista DDT Fornitori</h1></div></div>");

                builder.OpenElement(18, "div");
                builder.AddAttribute(19, "class", "row");

                builder.OpenElement(20, "div");
                builder.AddAttribute(21, "class", "col-3");
                builder.AddMarkupContent(22, "<label class=\"e-form-label\">Fornitore:</label>");
                // The dropdown stores the supplier's Codice and shows its RagioneSociale. Choosing
                // an item only updates CodiceFornitoreFilter; data reloads only when Applica
                // Filtro is clicked.
                builder.OpenComponent<SfDropDownList<string, Fornitore>>(23);
                // Virtualization renders only the visible items of a possibly long supplier list,
                // and Contains filtering matches typed text anywhere in the displayed name.
                builder.AddComponentParameter(24, "EnableVirtualization", true);
                builder.AddComponentParameter(25, "AllowFiltering", true);
                builder.AddComponentParameter(26, "FilterType", Syncfusion.Blazor.DropDowns.FilterType.Contains);
                builder.AddComponentParameter(27, "DataSource", (IEnumerable<Fornitore>)Array_Fornitori);
                builder.AddComponentParameter(28, "Value", CodiceFornitoreFilter);
                builder.AddComponentParameter(29, "ValueChanged", EventCallback.Factory.Create<string>(this, value => CodiceFornitoreFilter = value));
                // Value, ValueChanged and ValueExpression together are what a two-way binding
                // would generate in markup; the expression tells the component which field it is
                // bound to.
                builder.AddComponentParameter(30, "ValueExpression", (Expression<Func<string>>)(() => CodiceFornitoreFilter));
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
                // The picked dates are stored as they are and only sent to the API on the next
                // ApplyFilter; nothing here compares the start date with the end date.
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
                builder.OpenComponent<SfButton>(55);
                builder.AddComponentParameter(56, "style", "width:100%");
                builder.AddComponentParameter(57, "IsPrimary", true);
                // Applica Filtro runs the same ApplyFilter used at startup, with the current
                // dropdown and date values.
                builder.AddComponentParameter(58, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onApplyFilterClick));
                builder.AddAttribute(59, "ChildContent", (RenderFragment)(text => text.AddContent(60, "Applica Filtro")));
                builder.CloseComponent();
                builder.CloseElement();

                builder.CloseElement();

                builder.OpenElement(62, "div");
                builder.AddAttribute(63, "class", "row mt-3");

                builder.OpenElement(64, "div");
                builder.AddAttribute(65, "class", "col-xs-1 col-sm-1 col-lg-1 col-md-1");
                builder.OpenComponent<SfButton>(66);
                builder.AddComponentParameter(67, "title", "Aggiungi");
                builder.AddComponentParameter(68, "IconCss", "fa fa-add");
                builder.AddComponentParameter(69, "CssClass", "e-small e-round mb-1");
                builder.AddComponentParameter(70, "IsPrimary", true);
                // Add opens the editor with the NEW route segment; the editor page handles
                // creation.
                builder.AddComponentParameter(71, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onAddClick));
                builder.CloseComponent();
                builder.CloseElement();

                builder.OpenElement(73, "div");
                builder.AddAttribute(74, "class", "col-xs-1 col-sm-1 col-lg-1 col-md-1");
                builder.OpenComponent<SfButton>(75);
                builder.AddComponentParameter(76, "title", "Rimuovi");
                builder.AddComponentParameter(77, "IconCss", "fa fa-trash");
                builder.AddComponentParameter(78, "CssClass", "e-small e-round mb-1");
                builder.AddComponentParameter(79, "IsPrimary", true);
                // Remove does not delete anything directly; it only collects the checked rows and
                // asks for confirmation.
                builder.AddComponentParameter(80, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onRemoveClick));
                builder.CloseComponent();
                builder.CloseElement();

                builder.OpenElement(82, "div");
                builder.AddAttribute(83, "class", "col-xs-1 col-sm-1 col-lg-1 col-md-1");
                builder.OpenComponent<SfButton>(84);
                builder.AddComponentParameter(85, "title", "Stampa DDT");
                builder.AddComponentParameter(86, "IconCss", "fa fa-print");
                builder.AddComponentParameter(87, "CssClass", "e-small e-round mb-2");
                builder.AddComponentParameter(88, "IsPrimary", true);
                // Print acts on the first checked row only, even when several are checked.
                builder.AddComponentParameter(89, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onPrintDDTClick));
                builder.CloseComponent();
                builder.CloseElement();

                builder.CloseElement();

                // The grid pages, filters and sorts Array_DDT in memory; the API is called again
                // only through ApplyFilter.
                builder.OpenComponent<SfGrid<DDTFornitore>>(91);
                builder.AddComponentParameter(92, "DataSource", (IEnumerable<DDTFornitore>)Array_DDT);
                builder.AddComponentParameter(93, "AllowPaging", true);
                builder.AddComponentParameter(94, "AllowFiltering", true);
                builder.AddComponentParameter(95, "AllowSorting", true);
                builder.AddAttribute(96, "ChildContent", (RenderFragment)(grid =>
                {
                    grid.OpenComponent<GridFilterSettings>(97);
                    grid.AddComponentParameter(98, "Type", Syncfusion.Blazor.Grids.FilterType.Menu);
                    grid.CloseComponent();

                    grid.OpenComponent<GridPageSettings>(100);
                    grid.AddComponentParameter(101, "PageSize", 20);
                    // Passing true to PageSizes shows the grid's page-size selector with its
                    // built-in options, while PageSize sets 20 rows as the starting size.
                    grid.AddComponentParameter(102, "PageSizes", (object)true);
                    grid.CloseComponent();

                    grid.OpenComponent<GridSelectionSettings>(104);
                    // With CheckboxOnly, a row is selected only through its checkbox, so a double
                    // click opens the editor without changing the selection; PersistSelection
                    // keeps checked rows when the user moves between pages.
                    grid.AddComponentParameter(105, "CheckboxOnly", true);
                    grid.AddComponentParameter(106, "PersistSelection", true);
                    grid.AddComponentParameter(107, "Type", SelectionType.Multiple);
                    grid.CloseComponent();

                    grid.OpenComponent<GridEvents<DDTFornitore>>(109);
                    // A double click on a row opens the editor for that record, keyed by Anno and
                    // Numero.
                    grid.AddComponentParameter(110, "OnRecordDoubleClick", EventCallback.Factory.Create<RecordDoubleClickEventArgs<DDTFornitore>>(this, RecordDoubleClickHandler));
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

                        columns.OpenComponent<GridColumn>(120);
                        // Field values are property paths on DDTFornitore; the supplier column
                        // below uses the nested path Fornitore.RagioneSociale.
                        columns.AddComponentParameter(121, "Field", "Anno");
                        columns.AddComponentParameter(122, "HeaderText", "Anno");
                        columns.AddComponentParameter(123, "TextAlign", TextAlign.Right);
                        columns.AddComponentParameter(124, "Width", "10%");
                        columns.CloseComponent();

                        columns.OpenComponent<GridColumn>(126);
                        columns.AddComponentParameter(127, "Field", "Numero");
                        columns.AddComponentParameter(128, "HeaderText", "Numero");
                        columns.AddComponentParameter(129, "TextAlign", TextAlign.Right);
                        columns.AddComponentParameter(130, "Width", "10%");
                        columns.CloseComponent();

                        columns.OpenComponent<GridColumn>(132);
                        columns.AddComponentParameter(133, "Field", "RifNumeroDDTFornitore");
                        columns.AddComponentParameter(134, "HeaderText", "N. DDT Fornitore");
                        columns.AddComponentParameter(135, "TextAlign", TextAlign.Right);
                        columns.AddComponentParameter(136, "Width", "15%");
                        columns.CloseComponent();

                        columns.OpenComponent<GridColumn>(138);
                        columns.AddComponentParameter(139, "Field", "Data");
                        columns.AddComponentParameter(140, "HeaderText", "Data DDT");
                        // Format only affects how the date is displayed.
                        columns.AddComponentParameter(141, "Format", "dd/MM/yyyy");
                        columns.AddComponentParameter(142, "TextAlign", TextAlign.Justify);
                        columns.AddComponentParameter(143, "Width", "10%");
                        columns.CloseComponent();

                        columns.OpenComponent<GridColumn>(145);
                        columns.AddComponentParameter(146, "Field", "Fornitore.RagioneSociale");
                        columns.AddComponentParameter(147, "HeaderText", "Fornitore");
                        columns.AddComponentParameter(148, "TextAlign", TextAlign.Right);
                        columns.AddComponentParameter(149, "Width", "55%");
                        columns.CloseComponent();
                    }));
                    grid.CloseComponent();
                }));
                // Runs on each render of the grid and assigns the live component to Grid,
                // replacing the placeholder instance created in the field initializer.
                builder.AddComponentReferenceCapture(150, component => Grid = (SfGrid<DDTFornitore>)component);
                builder.CloseComponent();

                builder.CloseElement();
            }

            // This spinner and the next one sit outside the if/else, so they are in the tree in
            // both states; only their Visible flags decide whether they show.
            builder.OpenElement(151, "div");
            builder.AddAttribute(152, "class", "spin-row");
            builder.OpenComponent<SfSpinner>(153);
            builder.AddComponentParameter(154, "Size", "80");
            builder.AddComponentParameter(155, "Label", "Stampa in Corso...");
            builder.AddComponentParameter(156, "Type", SpinnerType.Bootstrap4);
            builder.AddComponentParameter(157, "Visible", PrintWaitVisible);
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(159, "div");
            builder.AddAttribute(160, "class", "spin-row");
            builder.OpenComponent<SfSpinner>(161);
            builder.AddComponentParameter(162, "Size", "80");
            builder.AddComponentParameter(163, "Label", "Ricerca Dati in Corso...");
            builder.AddComponentParameter(164, "Type", SpinnerType.Bootstrap4);
            builder.AddComponentParameter(165, "Visible", RicercaDatiWaitVisible);
            builder.CloseComponent();
            builder.CloseElement();

            // Confirmation dialog for deletion. VisibleChanged writes back to
            // RemoveDialogVisibility when the dialog closes on its own, so the flag matches what
            // is on screen.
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
                dialog.AddAttribute(177, "Content", (RenderFragment)(content => content.AddMarkupContent(178, "<p>Confermi la rimozione dei DDT selezionati?</p>")));
                dialog.CloseComponent();

                dialog.OpenComponent<DialogButtons>(180);
                dialog.AddAttribute(181, "ChildContent", (RenderFragment)(buttons =>
                {
                    buttons.OpenComponent<DialogButton>(182);
                    buttons.AddComponentParameter(183, "Content", "No");
                    buttons.AddComponentParameter(184, "IsPrimary", true);
                    // "No" also clears the grid's checked rows, so a later Remove starts from an
                    // empty selection.
                    buttons.AddComponentParameter(185, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, RemoveDlgNoButtonClick));
                    buttons.CloseComponent();

                    buttons.OpenComponent<DialogButton>(187);
                    buttons.AddComponentParameter(188, "Content", "Si");
                    buttons.AddComponentParameter(189, "IsPrimary", false);
                    // "Si" runs the deletion loop over the SelectedRows snapshot.
                    buttons.AddComponentParameter(190, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, RemoveDlgSiButtonClick));
                    buttons.CloseComponent();
                }));
                dialog.CloseComponent();

                dialog.OpenComponent<DialogAnimationSettings>(192);
                dialog.AddComponentParameter(193, "Effect", DialogEffect.None);
                dialog.CloseComponent();
            }));
            builder.CloseComponent();

            // Error dialog whose body is MsgError, built during deletion; OK only hides it and
            // leaves MsgError as it is.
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
        /// Order matters: the token must be set before the first request, and Array_DDT is set only
        /// after the supplier request finishes, so the loading spinner stays up for the whole
        /// supplier fetch.
        /// </summary>
        protected async override Task OnInitializedAsync()
        {
            SetHttpTokenAndDb();
            try
            {
                // The trailing N route segment is passed to the API as it is.
                List<Fornitore>? fornitori = await Http.GetFromJsonAsync<List<Fornitore>>("api/Fornitori/GetAll/N");
                // A null body becomes an empty list, so the synthetic entry can still be added.
                Array_Fornitori = fornitori ?? new List<Fornitore>();
                Fornitore Rec = new()
                {
                    Codice = "*ALL*",
                    RagioneSociale = "TUTTI i Fornitori"
                };
                // Appended after the fetched suppliers, it gives the default "*ALL*" filter a
                // matching dropdown item. If the request throws, this line is skipped and
                // Array_Fornitori keeps its initial empty list.
                Array_Fornitori.Add(Rec);
            }
            catch (Exception ex)
            {
                // The message is stored in a local and not shown; the page continues with whatever
                // Array_Fornitori holds.
                string Msg = ex.Message;
            }
            // Setting a non-null list switches the render tree from the loading spinner to the
            // filters and grid before the DDT request starts.
            Array_DDT = new List<DDTFornitore>();
            await InvokeAsync(StateHasChanged);
            // The first data load uses the default filter: "*ALL*" with today's date as both
            // bounds.
            await ApplyFilter();
        }
        /// <summary>
        /// As an async void handler, it returns to the event callback at its first await, so the
        /// re-render triggered by the click can happen before the data arrives. ApplyFilter renders
        /// again on its own when it finishes.
        /// </summary>
        private async void onApplyFilterClick(MouseEventArgs args)
        {
            await ApplyFilter();
        }
        private async Task ApplyFilter()
        {
            // Emptying the list first clears the grid while the search spinner is shown, so stale
            // rows are not displayed during the request.
            Array_DDT = new List<DDTFornitore>();
            RicercaDatiWaitVisible = true;
            await InvokeAsync(StateHasChanged);
            try
            {
                // Supplier code, start date and end date are joined with "|" into one path
                // segment. For example, code ABC gives ABC|start|end, with each date written as
                // yyyy-MM-dd. The string is appended to the path without URL encoding.
                string Params = CodiceFornitoreFilter + "|" +
                                DataInizialeFilter.ToString("yyyy-MM-dd") + "|" +
                                DataFinaleFilter.ToString("yyyy-MM-dd");
                List<DDTFornitore>? DDT = await Http.GetFromJsonAsync<List<DDTFornitore>>("api/DDTFornitori/GetAll/" + Params);
                // A null body is treated as no results.
                Array_DDT = DDT ?? new List<DDTFornitore>();
            }
            catch (Exception ex)
            {
                string Msg = ex.Message;
                // On any failure the grid is left empty and no message is shown.
                Array_DDT = new List<DDTFornitore>();
            }
            // The spinner is hidden on both the success and the failure path, because this runs
            // after the try/catch.
            RicercaDatiWaitVisible = false;
            await InvokeAsync(StateHasChanged);
        }
        /// <summary>
        /// Replaces all default headers on Http with a bearer Authorization header built from
        /// MauiProgram.UserToken, then copies the user code, name and role from MauiProgram into
        /// this page's properties.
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
            NavManager.NavigateTo("addeditddtfornitore/NEW");
        }
        /// <summary>
        /// Edit route example: Anno 7 and Numero 15 give addeditddtfornitore/EDIT|7|15.
        /// </summary>
        public void RecordDoubleClickHandler(RecordDoubleClickEventArgs<DDTFornitore> args)
        {
            NavManager.NavigateTo("addeditddtfornitore/EDIT|" + args.RowData.Anno.ToString() + "|" + args.RowData.Numero);
        }
        private async void onRemoveClick(MouseEventArgs args)
        {
            // Stores the rows checked at this moment. If none are checked, the dialog stays closed
            // and nothing else happens.
            SelectedRows = await Grid.GetSelectedRecordsAsync();
            if (SelectedRows.Count > 0)
                RemoveDialogVisibility = true;
            await InvokeAsync(StateHasChanged);
        }
        /// <summary>
        /// Hiding the dialog is enough here; the Blazor event callback re-renders the component
        /// after this handler returns.
        /// </summary>
        private void ErrorDlgOKButtonClick()
        {
            ErrorDialogVisibility = false;
        }
        private async void RemoveDlgNoButtonClick()
        {
            // The selection is cleared before the dialog is hidden, so the grid shows no checked
            // rows after a cancel.
            await Grid.ClearSelectionAsync();
            RemoveDialogVisibility = false;
            await InvokeAsync(StateHasChanged);
        }
        private async void RemoveDlgSiButtonClick(MouseEventArgs args)
        {
            // The dialog is closed and MsgError is reset before the loop, so errors from an
            // earlier attempt do not carry over.
            RemoveDialogVisibility = false;
            MsgError = "";
            if (SelectedRows != null && SelectedRows.Count > 0)
            {
                foreach (DDTFornitore item in SelectedRows)
                {
                    try
                    {
                        // The API is expected to return the deleted record. A null response
                        // becomes a new DDTFornitore, so the check that follows compares the row
                        // against that object's default Anno and Numero.
                        DDTFornitore? Rec = await Http.DeleteFromJsonAsync<DDTFornitore?>("api/DDTFornitori/" + item.Anno.ToString() + "/" + item.Numero) ?? new DDTFornitore();
                        // A mismatch appends the message each time, with no separator, so two
                        // mismatched rows produce the text twice in a row.
                        if (Rec.Anno != item.Anno || Rec.Numero != item.Numero)
                            MsgError = MsgError + "Errore rimozione DDT Fornitore";
                    }
                    catch (Exception)
                    {
                        // An exception adds the message only if nothing has been recorded yet, so
                        // several failing requests still produce a single copy.
                        if (MsgError == "")
                            MsgError = MsgError + "Errore rimozione DDT Fornitore";
                    }
                }
                // After any error the list is not reloaded, so rows that were deleted successfully
                // stay in the grid until the next ApplyFilter; with no errors the list is fetched
                // again.
                if (MsgError != "")
                    ErrorDialogVisibility = true;
                else
                    await ApplyFilter();
            }
            // This render shows the error dialog or hides the closed confirmation dialog, since
            // the flags changed after the awaits.
            await InvokeAsync(StateHasChanged);
        }
        public async void onPrintDDTClick(MouseEventArgs args)
        {
            // Print re-reads the current selection and uses only SelectedRows[0]; with no checked
            // rows the method ends without showing the spinner.
            SelectedRows = await Grid.GetSelectedRecordsAsync();
            if (SelectedRows.Count > 0)
            {
                PrintWaitVisible = true;
                await InvokeAsync(StateHasChanged);
                // The report comes back as a string and is handed unchanged to the saveAsFile
                // JavaScript function. If this request throws, the spinner is hidden and nothing is saved.
                string strPDF;
                try
                {
                    strPDF = await Http.GetStringAsync("/api/DDTFornitori/GetReportDDT/" + SelectedRows[0].Anno.ToString() + "/" + SelectedRows[0].Numero);
                }
                catch (Exception)
                {
                    PrintWaitVisible = false;
                    await InvokeAsync(StateHasChanged);
                    return;
                }
                PrintWaitVisible = false;
                await InvokeAsync(StateHasChanged);

                // The file name is built from the same first row, e.g. Anno 7 and Numero 15 give
                // DDTFornitore_7_15.pdf.
                string fileName = "DDTFornitore_" + SelectedRows[0].Anno.ToString() + "_" + SelectedRows[0].Numero + ".pdf";

                try
                {
                    // Errors from the JavaScript call are ignored, so a failed save gives the user
                    // no feedback; the spinner has already been hidden before this call.
                    await JS.InvokeAsync<object>("saveAsFile", fileName, strPDF);
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
