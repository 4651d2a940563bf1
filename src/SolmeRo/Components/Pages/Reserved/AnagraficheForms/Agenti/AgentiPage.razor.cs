/*
 * Shows a list of Agente records in a Syncfusion grid, built by hand in BuildRenderTree instead of
 * Razor markup. On initialization it puts the bearer token from the MauiProgram statics onto the
 * injected HttpClient and loads the list from api/Agenti/GetAll/OK_CHECK; until that finishes, a
 * spinner takes the grid's place. Toolbar handlers read the checked rows through the captured Grid
 * reference. They then either navigate to another page keyed by the first selected Codice or set a
 * boolean field that shows one of three modal dialogs. PDF reports come back as strings and are
 * passed to a JavaScript saveAsFile function.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Models;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.Calendars;
using Syncfusion.Blazor.Grids;
using Syncfusion.Blazor.Popups;
using Syncfusion.Blazor.Spinner;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;

namespace SolmeRo.Components.Pages.Reserved.AnagraficheForms.Agenti
{
    /// <summary>
    /// The page is served at /agenti and rendered inside AnagraficheLayout.
    /// </summary>
    [Layout(typeof(SolmeRo.Components.Layout.AnagraficheLayout))]
    [Route("/agenti")]
    public class AgentiPage : ComponentBase
    {

        [Inject]
        private IJSRuntime JS { get; set; }
        [Inject]
        private NavigationManager NavManager { get; set; }
        [Inject]
        private HttpClient Http { get; set; }

        /// <summary>
        /// Starts as a detached instance and is replaced by the reference capture in AddGrid once
        /// the grid renders. Selection calls only see real rows after the data branch of
        /// BuildRenderTree has rendered at least once.
        /// </summary>
        private SfGrid<Agente> Grid = new SfGrid<Agente>();

        /// <summary>
        /// BuildRenderTree reads these flags and passes them as the Visible parameter of a dialog
        /// or spinner. Handlers flip them and then re-render to show or hide that element.
        /// </summary>
        public bool RemoveDialogVisibility = false;
        public bool ErrorDialogVisibility = false;
        public bool PrintWaitVisible = false;

        public bool PrintECSinteticoDialogVisibility = false;

        /// <summary>
        /// Default range is ninety days back through today. The E/C Sintetico dialog pickers edit
        /// these two fields, and the Esistenze and Inventari navigations reuse whatever values they
        /// hold at that moment.
        /// </summary>
        public DateTime dtStart = DateTime.Today.Subtract(new TimeSpan(90, 0, 0, 0));
        public DateTime dtEnd = DateTime.Today;

        /// <summary>
        /// Null means the first load has not finished, and BuildRenderTree shows the loading
        /// spinner instead of the grid. Every load path assigns a list (empty on failure), so the
        /// grid branch is reached even when the request fails.
        /// </summary>
        public List<Agente> Array_Agenti { get; set; }
        /// <summary>
        /// Each toolbar handler overwrites this from the grid before acting. The removal and E/C
        /// Sintetico dialog buttons then work on the rows stored when their dialog was opened.
        /// </summary>
        public List<Agente> SelectedRows { get; set; }
        public string UserRole { get; set; } = string.Empty;
        public string CodiceUtente { get; set; } = string.Empty;
        public string UserName { get; set; } = string.Empty;
        
        /// <summary>
        /// Built up during removal and shown as plain text in the error dialog.
        /// RemoveDlgSiButtonClick resets it at the start of each removal.
        /// </summary>
        private string MsgError = "";

        /// <summary>
        /// Sequence numbers here are fixed literals, so the diff algorithm matches each element
        /// across renders. The helpers open their own regions, so their internal numbering does not
        /// collide with the numbers used here.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(0, "Lista Agenti")));
            builder.CloseComponent();

            // First-load state: only the title, the full-height spinner and the dialogs are
            // rendered.
            if (Array_Agenti == null)
            {
                builder.OpenElement(2, "div");
                builder.AddAttribute(3, "class", "row");
                builder.AddAttribute(4, "style", "height:500px");
                builder.OpenElement(5, "div");
                builder.AddAttribute(6, "class", "col-sm");
                AddSpinner(builder, 7, "Lettura dati in corso... Attendere", true);
                builder.CloseElement();
                builder.CloseElement();
            }
            else
            {
                // Shared Bootstrap column class that gives each toolbar button one twelfth of the
                // row at every breakpoint.
                const string buttonColumn = "col-xs-1 col-sm-1 col-lg-1 col-md-1";

                builder.OpenElement(10, "div");
                builder.AddAttribute(11, "class", "container-fluid");
                builder.AddMarkupContent(12, "<div class=\"row\"><div class=\"col-12 d-flex justify-content-center \"><h1> Lista Agenti</h1></div></div>");
                builder.OpenElement(13, "div");
                builder.AddAttribute(14, "class", "row");
                // Each button gets its own outer sequence number. AddToolbarButton wraps its
                // content in a region keyed by that number.
                AddToolbarButton(builder, 15, buttonColumn, "Aggiungi", "fa fa-add", "e-small e-round mb-1", onAddClick);
                AddToolbarButton(builder, 16, buttonColumn, "Rimuovi", "fa fa-trash", "e-small e-round mb-1", onRemoveClick);
                AddToolbarButton(builder, 17, buttonColumn, "Acconti", "fa fa-eur", "e-small e-round mb-1", onAccontiClick);
                AddToolbarButton(builder, 18, buttonColumn, "Saldi", "fa fa-balance-scale", "e-small e-round mb-1", onSaldiClick);
                AddToolbarButton(builder, 19, buttonColumn, "Esistenze", "fa fa-truck", "e-small e-round mb-1", onEsistenzeClick);
                AddToolbarButton(builder, 20, buttonColumn, "Inventari", "fa fa-anchor", "e-small e-round mb-1", onInventariClick);
                AddToolbarButton(builder, 21, buttonColumn, "Lista Spesa", "fa fa-shopping-basket", "e-small e-round mb-1", onListaSpesaClick);
                AddToolbarButton(builder, 22, buttonColumn, "Genera Doc da Fresco", "fa fa-file", "e-small e-round mb-1", onGeneraDocDaFrescoClick);
                AddToolbarButton(builder, 23, buttonColumn, "E/C Sintetico ", "fa fa-line-chart", "e-small e-round mb-1", onECSinteticoClick);
                // Print takes a double-width, right-aligned column, so with nine single-width
                // buttons the row fills eleven of twelve columns.
                AddToolbarButton(builder, 24, "col-xs-2 col-sm-2 col-lg-2 col-md-2 text-end", "Stampa", "fa fa-print", "e-small e-round mb-2", onPrintClick);
                builder.CloseElement();
                AddGrid(builder, 25);
                builder.CloseElement();
                // The print spinner is always present once data is loaded; only its Visible
                // parameter changes, following PrintWaitVisible.
                AddSpinner(builder, 26, "Stampa in Corso...", PrintWaitVisible);
            }

            // The dialogs sit outside the if/else, so they exist in both loading and loaded
            // states. The setter lambda keeps each visibility field in step when the dialog itself
            // reports a change to Visible.
            AddDialog(builder, 30, RemoveDialogVisibility, value => RemoveDialogVisibility = value, " Attenzione ",
                content => content.AddMarkupContent(0, "<p>Confermi la rimozione degli Agenti selezionati?</p>"),
                buttons =>
                {
                    // No is passed as the primary button and Si as secondary. Si triggers the
                    // actual deletions.
                    AddDialogButton(buttons, 0, "No", true, EventCallback.Factory.Create<MouseEventArgs>(this, RemoveDlgNoButtonClick));
                    AddDialogButton(buttons, 1, "Si", false, EventCallback.Factory.Create<MouseEventArgs>(this, RemoveDlgSiButtonClick));
                });

            // The message is added with AddContent, so it is rendered as encoded text rather than
            // as markup.
            AddDialog(builder, 31, ErrorDialogVisibility, value => ErrorDialogVisibility = value, " Attenzione ",
                content =>
                {
                    content.OpenElement(0, "div");
                    content.AddContent(1, MsgError);
                    content.CloseElement();
                },
                buttons =>
                {
                    AddDialogButton(buttons, 0, "OK", true, EventCallback.Factory.Create<MouseEventArgs>(this, ErrorDlgOKButtonClick));
                });

            // Each date picker gets the Value, ValueChanged and ValueExpression trio, which is
            // what @bind-Value would generate. Picking a date writes straight into dtStart or
            // dtEnd.
            AddDialog(builder, 32, PrintECSinteticoDialogVisibility, value => PrintECSinteticoDialogVisibility = value, " Seleziona Date E/C Sintetico ",
                content =>
                {
                    content.OpenElement(0, "div");
                    content.AddAttribute(1, "class", "row");

                    content.OpenElement(2, "div");
                    content.AddAttribute(3, "class", "col-6");
                    content.OpenComponent<SfDatePicker<DateTime>>(4);
                    content.AddComponentParameter(5, "Value", dtStart);
                    content.AddComponentParameter(6, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, value => dtStart = value));
                    content.AddComponentParameter(7, "ValueExpression", (Expression<Func<DateTime>>)(() => dtStart));
                    content.CloseComponent();
                    content.CloseElement();

                    content.OpenElement(8, "div");
                    content.AddAttribute(9, "class", "col-6");
                    content.OpenComponent<SfDatePicker<DateTime>>(10);
                    content.AddComponentParameter(11, "Value", dtEnd);
                    content.AddComponentParameter(12, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, value => dtEnd = value));
                    content.AddComponentParameter(13, "ValueExpression", (Expression<Func<DateTime>>)(() => dtEnd));
                    content.CloseComponent();
                    content.CloseElement();

                    content.CloseElement();
                },
                buttons =>
                {
                    AddDialogButton(buttons, 0, "Annulla", true, EventCallback.Factory.Create<MouseEventArgs>(this, PrintECSinteticoCancelButtonClick));
                    AddDialogButton(buttons, 1, "OK", false, EventCallback.Factory.Create<MouseEventArgs>(this, PrintECSinteticoOKButtonClick));
                });
        }

        /// <summary>
        /// Opening a region lets this helper number its own frames from 0 whatever sequence the
        /// caller passes. Visibility is controlled only by the Visible parameter, so the element
        /// stays in the tree.
        /// </summary>
        private void AddSpinner(RenderTreeBuilder builder, int sequence, string label, bool visible)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "spin-row");
            builder.OpenComponent<SfSpinner>(2);
            builder.AddComponentParameter(3, "Size", "80");
            builder.AddComponentParameter(4, "Label", label);
            builder.AddComponentParameter(5, "Type", Syncfusion.Blazor.Spinner.SpinnerType.Bootstrap4);
            builder.AddComponentParameter(6, "Visible", visible);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Renders one SfButton inside a Bootstrap column div. The plain Action handler is turned
        /// into an EventCallback bound to this page.
        /// </summary>
        private void AddToolbarButton(RenderTreeBuilder builder, int sequence, string columnCss, string title, string iconCss, string cssClass, Action<MouseEventArgs> handler)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", columnCss);
            builder.OpenComponent<SfButton>(2);
            builder.AddComponentParameter(3, "title", title);
            builder.AddComponentParameter(4, "IconCss", iconCss);
            builder.AddComponentParameter(5, "CssClass", cssClass);
            builder.AddComponentParameter(6, "IsPrimary", true);
            // Because the callback is created with this as receiver, the page re-renders when the
            // handler returns. For the async void handlers that happens at their first await,
            // which is why they call StateHasChanged again themselves after changing state.
            builder.AddComponentParameter(7, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, handler));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Sets the grid to 20 rows per page with a page-size chooser, sorting, and menu-style
        /// filters. Multiple selection is by checkbox only and persists while paging.
        /// </summary>
        private void AddGrid(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<SfGrid<Agente>>(0);
            builder.AddComponentParameter(1, "DataSource", Array_Agenti);
            builder.AddComponentParameter(2, "AllowPaging", true);
            builder.AddComponentParameter(3, "AllowSorting", true);
            builder.AddComponentParameter(4, "AllowFiltering", true);
            builder.AddComponentParameter(5, "ChildContent", (RenderFragment)(grid =>
            {
                grid.OpenComponent<GridFilterSettings>(0);
                grid.AddComponentParameter(1, "Type", Syncfusion.Blazor.Grids.FilterType.Menu);
                grid.CloseComponent();

                grid.OpenComponent<GridPageSettings>(2);
                grid.AddComponentParameter(3, "PageSize", 20);
                grid.AddComponentParameter(4, "PageSizes", true);
                grid.CloseComponent();

                grid.OpenComponent<GridSelectionSettings>(5);
                grid.AddComponentParameter(6, "CheckboxOnly", true);
                grid.AddComponentParameter(7, "PersistSelection", true);
                grid.AddComponentParameter(8, "Type", Syncfusion.Blazor.Grids.SelectionType.Multiple);
                grid.CloseComponent();

                grid.OpenComponent<GridEvents<Agente>>(9);
                // Double-clicking a row opens the edit page for that row instead of selecting it.
                grid.AddComponentParameter(10, "OnRecordDoubleClick", EventCallback.Factory.Create<RecordDoubleClickEventArgs<Agente>>(this, RecordDoubleClickHandler));
                grid.CloseComponent();

                grid.OpenComponent<GridColumns>(11);
                grid.AddAttribute(12, "ChildContent", (RenderFragment)AddGridColumns);
                grid.CloseComponent();
            }));
            // Captures the rendered grid into the Grid field so the toolbar handlers can query and
            // clear its selection.
            builder.AddComponentReferenceCapture(6, component => Grid = (SfGrid<Agente>)component);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Column widths add up to 100 percent: 2+22+22+10+25+9+10, plus the fixed 50 px checkbox
        /// column.
        /// </summary>
        private void AddGridColumns(RenderTreeBuilder columns)
        {
            columns.OpenComponent<GridColumn>(0);
            columns.AddComponentParameter(1, "Type", Syncfusion.Blazor.Grids.ColumnType.CheckBox);
            columns.AddComponentParameter(2, "AllowFiltering", false);
            columns.AddComponentParameter(3, "AllowSorting", false);
            columns.AddComponentParameter(4, "Width", "50");
            columns.CloseComponent();

            columns.OpenComponent<GridColumn>(5);
            // Header-less narrow column that shows a warning icon for rows whose
            // ExistYesterdayDDTs is false and stays empty otherwise.
            columns.AddComponentParameter(6, "Field", "ExistYesterdayDDTs");
            columns.AddComponentParameter(7, "AllowFiltering", false);
            columns.AddComponentParameter(8, "HeaderText", "");
            columns.AddComponentParameter(9, "TextAlign", Syncfusion.Blazor.Grids.TextAlign.Justify);
            columns.AddComponentParameter(10, "Width", "2%");
            columns.AddAttribute(11, "Template", (RenderFragment<object>)(context => cell =>
            {
                // A context that is not an Agente falls back to a new Agente, so the template does
                // not throw on a null cast.
                if (!(context as Agente ?? new Agente()).ExistYesterdayDDTs)
                {
                    cell.AddMarkupContent(0, "<i class=\"fa fa-exclamation-triangle\" aria-hidden=\"true\"></i>");
                }
            }));
            columns.CloseComponent();

            columns.OpenComponent<GridColumn>(12);
            columns.AddComponentParameter(13, "Field", "RagioneSociale");
            columns.AddComponentParameter(14, "HeaderText", "Ragione Sociale");
            columns.AddComponentParameter(15, "TextAlign", Syncfusion.Blazor.Grids.TextAlign.Right);
            columns.AddComponentParameter(16, "Width", "22%");
            columns.CloseComponent();

            columns.OpenComponent<GridColumn>(17);
            columns.AddComponentParameter(18, "Field", "Indirizzo");
            columns.AddComponentParameter(19, "HeaderText", "Indirizzo");
            columns.AddComponentParameter(20, "Width", "22%");
            columns.CloseComponent();

            columns.OpenComponent<GridColumn>(21);
            columns.AddComponentParameter(22, "Field", "CAP");
            columns.AddComponentParameter(23, "HeaderText", "CAP");
            columns.AddComponentParameter(24, "TextAlign", Syncfusion.Blazor.Grids.TextAlign.Right);
            columns.AddComponentParameter(25, "Width", "10%");
            columns.CloseComponent();

            columns.OpenComponent<GridColumn>(26);
            columns.AddComponentParameter(27, "Field", "Localita");
            columns.AddComponentParameter(28, "HeaderText", "Localita'");
            columns.AddComponentParameter(29, "Width", "25%");
            columns.CloseComponent();

            columns.OpenComponent<GridColumn>(30);
            columns.AddComponentParameter(31, "Field", "Provincia");
            columns.AddComponentParameter(32, "HeaderText", "Prov.");
            columns.AddComponentParameter(33, "TextAlign", Syncfusion.Blazor.Grids.TextAlign.Right);
            columns.AddComponentParameter(34, "Width", "9%");
            columns.CloseComponent();

            columns.OpenComponent<GridColumn>(35);
            columns.AddComponentParameter(36, "Field", "Note");
            columns.AddComponentParameter(37, "HeaderText", "Note");
            columns.AddComponentParameter(38, "TextAlign", Syncfusion.Blazor.Grids.TextAlign.Right);
            columns.AddComponentParameter(39, "Width", "10%");
            // Note is rendered bold through a template instead of the plain field display. The
            // same null-safe fallback applies.
            columns.AddAttribute(40, "Template", (RenderFragment<object>)(context => cell =>
            {
                Agente agente = context as Agente ?? new Agente();
                cell.OpenElement(0, "span");
                cell.OpenElement(1, "b");
                cell.AddContent(2, agente.Note);
                cell.CloseElement();
                cell.CloseElement();
            }));
            columns.CloseComponent();
        }

        /// <summary>
        /// Wraps any content and button fragments in a modal SfDialog that takes half of the width
        /// and height, with no open or close animation. The three dialogs in BuildRenderTree differ
        /// only in visibility field, header, content and buttons.
        /// </summary>
        private void AddDialog(RenderTreeBuilder builder, int sequence, bool visible, Action<bool> visibleChanged, string header, RenderFragment content, RenderFragment buttons)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<SfDialog>(0);
            builder.AddComponentParameter(1, "Width", "50%");
            builder.AddComponentParameter(2, "Height", "50%");
            builder.AddComponentParameter(3, "IsModal", true);
            builder.AddComponentParameter(4, "Visible", visible);
            // The page receives visibility changes from the dialog through the caller's setter
            // lambda.
            builder.AddComponentParameter(5, "VisibleChanged", EventCallback.Factory.Create<bool>(this, visibleChanged));
            builder.AddAttribute(6, "ChildContent", (RenderFragment)(dialog =>
            {
                dialog.OpenComponent<DialogTemplates>(0);
                dialog.AddAttribute(1, "Header", (RenderFragment)(title => title.AddContent(0, header)));
                dialog.AddAttribute(2, "Content", content);
                dialog.CloseComponent();

                dialog.OpenComponent<DialogButtons>(3);
                dialog.AddAttribute(4, "ChildContent", buttons);
                dialog.CloseComponent();

                dialog.OpenComponent<DialogAnimationSettings>(5);
                dialog.AddComponentParameter(6, "Effect", Syncfusion.Blazor.Popups.DialogEffect.None);
                dialog.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Each dialog button gets its own region so the caller can number buttons 0, 1 and so on
        /// without clashes.
        /// </summary>
        private void AddDialogButton(RenderTreeBuilder builder, int sequence, string content, bool isPrimary, EventCallback<MouseEventArgs> onClick)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<DialogButton>(0);
            builder.AddComponentParameter(1, "Content", content);
            builder.AddComponentParameter(2, "IsPrimary", isPrimary);
            builder.AddComponentParameter(3, "OnClick", onClick);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        // OnInitialized method
        protected override async Task OnInitializedAsync()
        {

            // Must run before the request below, because it sets the Authorization header that the
            // GET carries.
            SetHttpTokenAndDb();

            try
            {
                // A null JSON body becomes an empty list, so Array_Agenti is never left null after
                // this point.
                var list = await Http.GetFromJsonAsync<List<Agente>>($"api/Agenti/GetAll/OK_CHECK");
                Array_Agenti = list ?? new List<Agente>();
            }
            catch (Exception ex)
            {
                // Any failure leaves an empty list. The grid then renders empty instead of the
                // spinner staying up.
                var message = ex.Message;
                Array_Agenti = new List<Agente>();
            }

            // Forces a render with the loaded list. Without it, the spinner could remain until the
            // next event.
            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Clears every default header on the injected client and sets only the bearer token. It
        /// also copies the user code, name and role from the MauiProgram statics into this page's
        /// properties.
        /// </summary>
        protected void SetHttpTokenAndDb()
        {
            Http.DefaultRequestHeaders.Clear();
            Http.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue
                 ("bearer",
                    MauiProgram.UserToken);

            CodiceUtente = MauiProgram.Codice;
            UserName = MauiProgram.UserName;
            UserRole = MauiProgram.UserRole;

        }

        private void onReservedClick(Microsoft.AspNetCore.Components.Web.MouseEventArgs args)
        {
            // Navigates to the reserved page without forcing a full reload.
            NavManager.NavigateTo("reserved", false);
        }

        private void onAddClick(Microsoft.AspNetCore.Components.Web.MouseEventArgs args)
        {
            // The add page receives a pipe-separated route value: a mode, NEW here, and a code
            // slot filled with XXX.
            NavManager.NavigateTo("addeditagente/NEW|XXX", false);
        }

        // Handler for double-click event on a grid record.
        public void RecordDoubleClickHandler(RecordDoubleClickEventArgs<Agente> args)
        {
            // Uses the same route as adding, with EDIT as the mode and the clicked row's Codice,
            // for example EDIT|A01.
            NavManager.NavigateTo("addeditagente/EDIT|" + args.RowData.Codice, false);

        }


        /// <summary>
        /// Only records the selection and opens the confirmation dialog. The deletions happen in
        /// RemoveDlgSiButtonClick using the SelectedRows stored here.
        /// </summary>
        private async void onRemoveClick(Microsoft.AspNetCore.Components.Web.MouseEventArgs args)
        {
            // Ottiene il dato corrente della Grid
            this.SelectedRows = await this.Grid.GetSelectedRecordsAsync();

            if (this.SelectedRows.Count > 0)
            {
                RemoveDialogVisibility = true;
                await InvokeAsync(StateHasChanged);
            }
        }


        /// <summary>
        /// Only the first selected row is used. dtFrom is today and dtTo is ninety days earlier, so
        /// the URL is anticipi/&lt;Codice&gt;|&lt;ninety days ago&gt;|&lt;today&gt;, with both
        /// dates as yyyy-MM-dd. The dtStart and dtEnd fields are not used here.
        /// </summary>
        private async void onAccontiClick(Microsoft.AspNetCore.Components.Web.MouseEventArgs args)
        {
            // Ottiene il dato corrente della Grid
            this.SelectedRows = await this.Grid.GetSelectedRecordsAsync();

            if (this.SelectedRows.Count > 0)
            {
                DateTime dtFrom = DateTime.Today;

                DateTime dtTo = dtFrom.Subtract(new TimeSpan(90, 0, 0, 0, 0));
                NavManager.NavigateTo("anticipi/" + this.SelectedRows[0].Codice + "|" +
                                       dtTo.ToString("yyyy-MM-dd") + "|" + dtFrom.ToString("yyyy-MM-dd"), false);
            }
        }


        /// <summary>
        /// The URL carries the first selected Codice and the current four-digit year, separated by
        /// a pipe.
        /// </summary>
        private async void onSaldiClick(Microsoft.AspNetCore.Components.Web.MouseEventArgs args)
        {
            // Ottiene il dato corrente della Grid
            this.SelectedRows = await this.Grid.GetSelectedRecordsAsync();

            if (this.SelectedRows.Count > 0)
            {
                NavManager.NavigateTo("saldi/" + this.SelectedRows[0].Codice + "|" + DateTime.Today.Year.ToString() , false);
            }
        }

        /// <summary>
        /// Uses the dtStart and dtEnd fields, so a range chosen earlier in the E/C Sintetico dialog
        /// carries over to this page.
        /// </summary>
        private async void onEsistenzeClick(Microsoft.AspNetCore.Components.Web.MouseEventArgs args)
        {
            // Ottiene il dato corrente della Grid
            this.SelectedRows = await this.Grid.GetSelectedRecordsAsync();

            if (this.SelectedRows.Count > 0)
            {
                NavManager.NavigateTo("esistenze/" + this.SelectedRows[0].Codice + "|" + 
                                       dtStart.ToString ("yyyy-MM-dd") + "|" +
                                       dtEnd.ToString("yyyy-MM-dd"), false);
            }
        }

        /// <summary>
        /// Builds the URL the same way as Esistenze but with the inventari route.
        /// </summary>
        private async void onInventariClick(Microsoft.AspNetCore.Components.Web.MouseEventArgs args)
        {
            // Ottiene il dato corrente della Grid
            this.SelectedRows = await this.Grid.GetSelectedRecordsAsync();

            if (this.SelectedRows.Count > 0)
            {
                NavManager.NavigateTo("inventari/" + this.SelectedRows[0].Codice + "|" +
                                       dtStart.ToString("yyyy-MM-dd") + "|" +
                                       dtEnd.ToString("yyyy-MM-dd"), false);
            }
        }


        /// <summary>
        /// Navigates only when the first selected row's Note contains "Lista". The match is
        /// case-sensitive; otherwise the click does nothing.
        /// </summary>
        private async void onListaSpesaClick(Microsoft.AspNetCore.Components.Web.MouseEventArgs args)
        {
            // Ottiene il dato corrente della Grid

            this.SelectedRows = await this.Grid.GetSelectedRecordsAsync();

            if (this.SelectedRows.Count > 0)
            {
                if (this.SelectedRows[0].Note.Contains ("Lista") )
                    NavManager.NavigateTo("addeditlistaspesa/EDIT|" + this.SelectedRows[0].Codice, false);

            }

        }

        /// <summary>
        /// Passes just the first selected Codice, with no date range.
        /// </summary>
        private async void onGeneraDocDaFrescoClick(Microsoft.AspNetCore.Components.Web.MouseEventArgs args)
        {
            // Ottiene il dato corrente della Grid

            this.SelectedRows = await this.Grid.GetSelectedRecordsAsync();

            if (this.SelectedRows.Count > 0)
            {
                NavManager.NavigateTo("generadocdafresco/" + this.SelectedRows[0].Codice, false);
            }

        }

        /// <summary>
        /// Opens the date range dialog only when something is selected. The report itself is
        /// requested from the dialog's OK button.
        /// </summary>
        private async void onECSinteticoClick(Microsoft.AspNetCore.Components.Web.MouseEventArgs args)
        {
            // Ottiene il dato corrente della Grid

            this.SelectedRows = await this.Grid.GetSelectedRecordsAsync();

            if (this.SelectedRows.Count > 0)
            {
                PrintECSinteticoDialogVisibility = true;
                await InvokeAsync(StateHasChanged);

            }
        }
        /// <summary>
        /// Hides the dialog and shows the print spinner before the request, then builds the code
        /// list from SelectedRows as stored when the dialog opened.
        /// </summary>
        private async void PrintECSinteticoOKButtonClick()
        {
            PrintECSinteticoDialogVisibility = false;
            PrintWaitVisible = true;
            await InvokeAsync(StateHasChanged);

            string crediti = "";

            // Joins codes with pipes, for example codes A1, B2 and C3 give "A1|B2|C3". The
            // separator is added only when crediti is already non-empty, so there is no leading
            // pipe.
            foreach (var item in this.SelectedRows ?? new List<Agente>())
            {
                if (crediti != "") crediti = crediti + "|";
                crediti = crediti + item.Codice;
            }

            string strPDF;
            try
            {
                // The joined codes become a single path segment, followed by the two dates as
                // yyyy-MM-dd and a trailing PDF marker.
                strPDF = await Http.GetStringAsync("/api/Agenti/GetECSintetico/" + crediti + "/" +
                                                       dtStart.ToString("yyyy-MM-dd") + "/" +
                                                       dtEnd.ToString("yyyy-MM-dd") + "/PDF");
            }
            catch (Exception)
            {
                // On a failed request the spinner is hidden and the method returns without a
                // message to the user.
                PrintWaitVisible = false;
                await InvokeAsync(StateHasChanged);
                return;
            }


            // The spinner is hidden before the download is handed to JavaScript, so it does not
            // stay up while the file is saved.
            PrintWaitVisible = false;
            await InvokeAsync(StateHasChanged);

            try
            {
                // Passes a fixed file name and the response string to the saveAsFile JavaScript
                // function. Any interop exception is swallowed.
                await JS.InvokeAsync<object>(
                      "saveAsFile", "ECSintetico.pdf", strPDF);
            }
            catch (Exception)
            {

            }
        }
        private void PrintECSinteticoCancelButtonClick()
        {
            // Only the flag is cleared. The re-render comes from the EventCallback that wraps this
            // handler.
            PrintECSinteticoDialogVisibility = false;
        }


        /// <summary>
        /// Prints the full list report regardless of selection, following the same spinner, GET and
        /// saveAsFile sequence as the E/C Sintetico print.
        /// </summary>
        private async void onPrintClick(Microsoft.AspNetCore.Components.Web.MouseEventArgs args)
        {

            PrintWaitVisible = true;
            await InvokeAsync(StateHasChanged);

            string strPDF;
            try
            {
                strPDF = await Http.GetStringAsync("/api/Agenti/GetListReport/PDF");
            }
            catch (Exception)
            {
                PrintWaitVisible = false;
                await InvokeAsync(StateHasChanged);
                return;
            }

            PrintWaitVisible = false;

            await InvokeAsync(StateHasChanged);

            try
            {
                await JS.InvokeAsync<object>(
                      "saveAsFile", "Agenti.pdf", strPDF);
            }
            catch (Exception)
            {

            }
        }

        private void ErrorDlgOKButtonClick()
        {
            ErrorDialogVisibility = false;
        }

        /// <summary>
        /// Clears the grid's checkbox selection so the cancelled rows are not left checked, then
        /// hides the dialog.
        /// </summary>
        private async void RemoveDlgNoButtonClick()
        {
            // Cancel row
            await Grid.ClearSelectionAsync();

            RemoveDialogVisibility = false;
            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Deletes the stored rows one request at a time. A failure on one row does not stop the
        /// others.
        /// </summary>
        private async void RemoveDlgSiButtonClick(Microsoft.AspNetCore.Components.Web.MouseEventArgs args)
        {
            RemoveDialogVisibility = false;

            MsgError = "";

            if (SelectedRows != null && SelectedRows.Count > 0)
            {
                foreach (Agente item in SelectedRows)
                {
                    try { 
                            // The response is read back as an Agente. A missing body or a
                            // different Codice counts as a failure; for example, a reply with
                            // Codice B02 for row A01 adds that row's name to MsgError.
                            var v1 = await Http.DeleteFromJsonAsync<Agente>($"api/Agenti/{item.Codice}");

                            if ((v1 ?? new Agente()).Codice != item.Codice)
                            {
                                MsgError = MsgError + "Errore rimozione Agente: " + item.RagioneSociale;
                        }
                    }
                    catch (Exception)
                    {
                        // The first failure gets the prefix and each later one is appended after "
                        // - ". For example, exceptions on X then Y give "Errore rimozione Agente:
                        // X - Y".
                        if (MsgError == "")
                        {
                            MsgError = MsgError + "Errore rimozione Agente: " + item.RagioneSociale;
                        }
                        else
                        {
                            MsgError = MsgError + " - " + item.RagioneSociale;
                        }

                    }

                }

                // The list is reloaded only if every deletion succeeded. After any failure the
                // error dialog is shown and the grid keeps its old rows.
                if (MsgError != "")
                {
                    ErrorDialogVisibility = true;
                }
                else
                {
                    try
                    {
                        var list = await Http.GetFromJsonAsync<List<Agente>>($"api/Agenti/GetAll/OK_CHECK");
                        Array_Agenti = list ?? new List<Agente>();
                    }
                    catch (Exception)
                    {
                        // If the reload fails, the grid keeps its current rows.
                    }
                }
            }
            // A single re-render at the end shows either the error dialog or the refreshed grid.
            // It also closes the confirmation dialog hidden at the start.
            await InvokeAsync(StateHasChanged);
                
        }

    }
}
