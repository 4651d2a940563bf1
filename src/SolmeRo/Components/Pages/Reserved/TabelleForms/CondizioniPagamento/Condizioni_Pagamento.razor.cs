/*
 * Shows the list of payment conditions in a Syncfusion grid and lets the user add, edit and remove
 * them. The page is built in code through BuildRenderTree, not markup. OnInitializedAsync sets the
 * bearer header from the static MauiProgram values and loads the list with a GET. A spinner shows
 * until the list arrives, and then the grid does. Add and double-click navigate to the edit page
 * with a "MODE|code" route segment. Remove snapshots the selected rows, asks for confirmation,
 * deletes each row with DELETE calls, and then either reloads the list or shows the collected
 * failures in an error dialog.
 */
namespace SolmeRo.Components.Pages.Reserved.TabelleForms.CondizioniPagamento
{
using System.Net.Http.Json;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.Grids;
using Syncfusion.Blazor.Popups;
using Syncfusion.Blazor.Spinner;
using Models;

    /// <summary>
    /// The layout attribute wraps the page in TabelleLayout, and the route makes it reachable at
    /// /condizionipagamento.
    /// </summary>
    [Layout(typeof(SolmeRo.Components.Layout.TabelleLayout))]
    [Route("/condizionipagamento")]
    public class CondizioniPagamentoPage : ComponentBase
    {
        [Inject]
        IJSRuntime? JS { get; set; }

        [Inject]
        private NavigationManager? NavManager { get; set; }

        [Inject]
        private HttpClient Http { get; set; }


        /// <summary>
        /// The reference capture in BuildList replaces this instance once the grid renders, so the
        /// remove handlers query the rendered grid's selection.
        /// </summary>
        private SfGrid<CondizionePagamento> Grid = new();
        
        public string UserRole { get; set; } = string.Empty;
        /// <summary>
        /// Null means loading is still in progress and the spinner shows. After initialization this
        /// list is never null, because a null response or an exception falls back to an empty list.
        /// </summary>
        public List<CondizionePagamento>? Array_CondizioniPagamento { get; set; }

        public string CodiceUtente { get; set; } = string.Empty;
        public string UserName { get; set; } = string.Empty;
        /// <summary>
        /// onRemoveClick captures this snapshot, and RemoveDlgSiButtonClick deletes exactly these
        /// rows, even if the grid selection changes while the dialog is open.
        /// </summary>
        public List<CondizionePagamento>? SelectedRows { get; set; }

        /// <summary>
        /// Collects the descriptions of rows that failed to delete. An empty string is how
        /// RemoveDlgSiButtonClick tells that every deletion succeeded.
        /// </summary>
        private string MsgError = "";

        /// <summary>
        /// Sequence numbers are fixed per source position so the diff can match frames between
        /// renders. The title uses 0–2, the spinner 3–14, BuildList 20–47, and the two dialogs
        /// 100–106 and 200–206, so the ranges never collide.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Lista Condizioni di Pagamento")));
            builder.CloseComponent();

            // The spinner branch covers only the interval before OnInitializedAsync assigns the
            // list.
            if (Array_CondizioniPagamento == null)
            {
                builder.OpenElement(3, "div");
                builder.AddAttribute(4, "class", "row");
                builder.AddAttribute(5, "style", "height:500px");
                builder.OpenElement(6, "div");
                builder.AddAttribute(7, "class", "col-sm");
                builder.OpenElement(8, "div");
                builder.AddAttribute(9, "class", "spin-row");
                builder.OpenComponent<SfSpinner>(10);
                builder.AddAttribute(11, "Size", "80");
                builder.AddAttribute(12, "Label", "Lettura dati in corso... Attendere");
                builder.AddAttribute(13, "Type", SpinnerType.Bootstrap4);
                builder.AddAttribute(14, "Visible", true);
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
            else
            {
                BuildList(builder);
            }

            // Both dialogs render in either branch of the if. The visibility value and a setter
            // lambda are passed in so the dialog's own VisibleChanged event can write back into
            // RemoveDialogVisibility.
            BuildDialog(builder, 100, RemoveDialogVisibility, value => RemoveDialogVisibility = value,
                content => content.AddMarkupContent(0, "<p>Confermi la rimozione delle Condizioni di Pagamento selezionate?</p>"),
                buttons =>
                {
                    buttons.OpenComponent<DialogButton>(0);
                    buttons.AddAttribute(1, "Content", "No");
                    buttons.AddAttribute(2, "IsPrimary", true);
                    buttons.AddAttribute(3, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, RemoveDlgNoButtonClick));
                    buttons.CloseComponent();
                    buttons.OpenComponent<DialogButton>(4);
                    buttons.AddAttribute(5, "Content", "Si");
                    buttons.AddAttribute(6, "IsPrimary", false);
                    buttons.AddAttribute(7, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, RemoveDlgSiButtonClick));
                    buttons.CloseComponent();
                });

            // AddContent renders MsgError as encoded text, not markup, so row descriptions cannot
            // inject HTML into the dialog.
            BuildDialog(builder, 200, ErrorDialogVisibility, value => ErrorDialogVisibility = value,
                content =>
                {
                    content.OpenElement(0, "div");
                    content.AddContent(1, MsgError);
                    content.CloseElement();
                },
                buttons =>
                {
                    buttons.OpenComponent<DialogButton>(0);
                    buttons.AddAttribute(1, "Content", "OK");
                    buttons.AddAttribute(2, "IsPrimary", true);
                    buttons.AddAttribute(3, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ErrorDlgOKButtonClick));
                    buttons.CloseComponent();
                });
        }

        /// <summary>
        /// Renders the header, the Add and Remove buttons side by side in one row, and then the
        /// grid bound to Array_CondizioniPagamento.
        /// </summary>
        private void BuildList(RenderTreeBuilder builder)
        {
            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "class", "container-fluid");
            builder.AddMarkupContent(22, "<div class=\"row\"><div class=\"col-12 d-flex justify-content-center \"><h1> Lista Condizioni di Pagamento</h1></div></div>");

            builder.OpenElement(23, "div");
            builder.AddAttribute(24, "class", "row");

            builder.OpenElement(25, "div");
            builder.AddAttribute(26, "class", "col-xs-1 col-sm-1 col-lg-1 col-md-1");
            builder.OpenComponent<SfButton>(27);
            builder.AddAttribute(28, "title", "Aggiungi");
            builder.AddAttribute(29, "IconCss", "fa fa-add");
            builder.AddAttribute(30, "CssClass", "e-small e-round mb-1");
            builder.AddAttribute(31, "IsPrimary", true);
            builder.AddAttribute(32, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onAddClick));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(33, "div");
            builder.AddAttribute(34, "class", "col-xs-1 col-sm-1 col-lg-1 col-md-1");
            builder.OpenComponent<SfButton>(35);
            builder.AddAttribute(36, "title", "Rimuovi");
            builder.AddAttribute(37, "IconCss", "fa fa-trash");
            builder.AddAttribute(38, "CssClass", "e-small e-round mb-1");
            builder.AddAttribute(39, "IsPrimary", true);
            builder.AddAttribute(40, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onRemoveClick));
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();

            builder.OpenComponent<SfGrid<CondizionePagamento>>(41);
            builder.AddAttribute(42, "DataSource", Array_CondizioniPagamento);
            builder.AddAttribute(43, "AllowPaging", true);
            builder.AddAttribute(44, "AllowFiltering", true);
            builder.AddAttribute(45, "AllowSorting", true);
            builder.AddAttribute(46, "ChildContent", (RenderFragment)BuildGridContent);
            // Assigns the live grid component to Grid after render, which GetSelectedRecordsAsync
            // and ClearSelectionAsync depend on.
            builder.AddComponentReferenceCapture(47, reference => Grid = (SfGrid<CondizionePagamento>)reference);
            builder.CloseComponent();

            builder.CloseElement();
        }

        /// <summary>
        /// Sets up menu filtering, paging at 20 rows with a page-size chooser, and checkbox-only
        /// multiple selection kept across pages. A double-click on a row opens that record for
        /// editing.
        /// </summary>
        private void BuildGridContent(RenderTreeBuilder grid)
        {
            grid.OpenComponent<GridFilterSettings>(0);
            grid.AddAttribute(1, "Type", FilterType.Menu);
            grid.CloseComponent();

            grid.OpenComponent<GridPageSettings>(2);
            grid.AddAttribute(3, "PageSize", 20);
            // The cast passes the boolean as the parameter's object value, which turns on the
            // default page-size dropdown.
            grid.AddAttribute(4, "PageSizes", (object)true);
            grid.CloseComponent();

            grid.OpenComponent<GridSelectionSettings>(5);
            grid.AddAttribute(6, "CheckboxOnly", true);
            grid.AddAttribute(7, "PersistSelection", true);
            grid.AddAttribute(8, "Type", SelectionType.Multiple);
            grid.CloseComponent();

            grid.OpenComponent<GridEvents<CondizionePagamento>>(9);
            grid.AddAttribute(10, "OnRecordDoubleClick", EventCallback.Factory.Create<RecordDoubleClickEventArgs<CondizionePagamento>>(this, RecordDoubleClickHandler));
            grid.CloseComponent();

            grid.OpenComponent<GridColumns>(11);
            grid.AddAttribute(12, "ChildContent", (RenderFragment)BuildGridColumns);
            grid.CloseComponent();
        }

        private void BuildGridColumns(RenderTreeBuilder columns)
        {
            // The first column holds only the selection checkboxes, so filtering and sorting are
            // turned off for it.
            columns.OpenComponent<GridColumn>(0);
            columns.AddAttribute(1, "Type", ColumnType.CheckBox);
            columns.AddAttribute(2, "AllowFiltering", false);
            columns.AddAttribute(3, "AllowSorting", false);
            columns.AddAttribute(4, "Width", "50");
            columns.CloseComponent();

            columns.OpenComponent<GridColumn>(5);
            columns.AddAttribute(6, "Field", "Codice");
            columns.AddAttribute(7, "HeaderText", "Codice");
            columns.AddAttribute(8, "TextAlign", TextAlign.Right);
            columns.AddAttribute(9, "Width", "10%");
            columns.CloseComponent();

            columns.OpenComponent<GridColumn>(10);
            columns.AddAttribute(11, "Field", "Descrizione");
            columns.AddAttribute(12, "HeaderText", "Descrizione");
            columns.AddAttribute(13, "TextAlign", TextAlign.Right);
            columns.AddAttribute(14, "Width", "80%");
            columns.CloseComponent();

            // Maps the stored code to a label. "B" shows Bancario, and every other value,
            // including null or empty, shows Diretto. If the context is not a CondizionePagamento,
            // a new default record is used instead of throwing.
            RenderFragment<object> tipoTemplate = context => cell =>
            {
                var condizione = context as CondizionePagamento ?? new CondizionePagamento();
                if (condizione.Tipo == "B")
                {
                    cell.AddMarkupContent(0, "<span>Bancario</span>");
                }
                else
                {
                    cell.AddMarkupContent(1, "<span>Diretto</span>");
                }
            };

            columns.OpenComponent<GridColumn>(15);
            columns.AddAttribute(16, "Field", "Tipo");
            columns.AddAttribute(17, "HeaderText", "Tipo");
            columns.AddAttribute(18, "TextAlign", TextAlign.Right);
            columns.AddAttribute(19, "Width", "10%");
            columns.AddAttribute(20, "Template", tipoTemplate);
            columns.CloseComponent();
        }

        /// <summary>
        /// Each dialog uses sequence numbers from sequence to sequence+6, so callers start them at
        /// 100 and 200 to keep the ranges apart. The fragments inside have their own numbering from
        /// 0 because they are separate render frames.
        /// </summary>
        private void BuildDialog(RenderTreeBuilder builder, int sequence, bool visible, Action<bool> setVisible, RenderFragment content, RenderFragment buttons)
        {
            builder.OpenComponent<SfDialog>(sequence);
            builder.AddAttribute(sequence + 1, "Width", "50%");
            builder.AddAttribute(sequence + 2, "Height", "50%");
            builder.AddAttribute(sequence + 3, "IsModal", true);
            builder.AddAttribute(sequence + 4, "Visible", visible);
            // Lets the dialog report visibility changes it makes itself, routed through setVisible
            // into the page field.
            builder.AddAttribute(sequence + 5, "VisibleChanged", EventCallback.Factory.Create<bool>(this, setVisible));
            builder.AddAttribute(sequence + 6, "ChildContent", (RenderFragment)(dialog =>
            {
                dialog.OpenComponent<DialogTemplates>(0);
                dialog.AddAttribute(1, "Header", (RenderFragment)(header => header.AddContent(2, " Attenzione ")));
                dialog.AddAttribute(3, "Content", content);
                dialog.CloseComponent();

                dialog.OpenComponent<DialogButtons>(4);
                dialog.AddAttribute(5, "ChildContent", buttons);
                dialog.CloseComponent();

                dialog.OpenComponent<DialogAnimationSettings>(6);
                dialog.AddAttribute(7, "Effect", DialogEffect.None);
                dialog.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Runs once when the page starts. The headers are set first so the GET carries the bearer
        /// token.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            SetHttpTokenAndDb();

            try
            {
                // A null body or any exception leaves an empty list, so the spinner gives way to
                // an empty grid instead of staying forever. The error is not shown to the user.
                Array_CondizioniPagamento = await Http.GetFromJsonAsync<List<CondizionePagamento>>("api/CondizioniPagamento") ?? new List<CondizionePagamento>();
            }
            catch (Exception Ex)
            {
                var excmsg = Ex.Message;
                Array_CondizioniPagamento = new List<CondizionePagamento>();
            }

            // Forces a render with the loaded list, replacing the spinner.
            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Must run before any request from this page, because every API call relies on the
        /// Authorization header set here. It also copies the user's code, name and role from
        /// MauiProgram into the page.
        /// </summary>
        protected void SetHttpTokenAndDb()
        {
            // Clear drops every default header on the injected client, not only Authorization,
            // before the bearer token is added back.
            Http.DefaultRequestHeaders.Clear();
            Http.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("bearer", MauiProgram.UserToken);

            CodiceUtente = MauiProgram.Codice;
            UserName = MauiProgram.UserName;
            UserRole = MauiProgram.UserRole;

        }

        private void onReservedClick(MouseEventArgs args)
        {
            NavManager?.NavigateTo("reserved");
        }

        private void onAddClick(MouseEventArgs args)
        {
            // The route segment packs a mode and a code separated by "|". NEW uses the fixed code
            // XXX, while editing sends the real one. For example, code 30GG gives
            // addeditcondizionepagamento/EDIT|30GG.
            NavManager?.NavigateTo("addeditcondizionepagamento/NEW|XXX");
        }

        public void RecordDoubleClickHandler(RecordDoubleClickEventArgs<CondizionePagamento> args)
        {
            NavManager?.NavigateTo("addeditcondizionepagamento/EDIT" + "|" + args.RowData.Codice);
        }

        public bool RemoveDialogVisibility = false;
        /// <summary>
        /// Opens the confirmation dialog only when at least one row is checked. With zero rows
        /// selected the click does nothing.
        /// </summary>
        private async void onRemoveClick(MouseEventArgs args)
        {
            SelectedRows = await this.Grid.GetSelectedRecordsAsync();
            if (SelectedRows.Count > 0)
            { 
                this.RemoveDialogVisibility = true;
                await InvokeAsync(StateHasChanged);
            }
        }

        public bool ErrorDialogVisibility = false;
        /// <summary>
        /// Only hides the dialog. MsgError keeps its text until the next confirmed removal resets
        /// it.
        /// </summary>
        private void ErrorDlgOKButtonClick()
        {
            this.ErrorDialogVisibility = false;
        }

        /// <summary>
        /// Declining clears the grid's checkboxes and hides the dialog. SelectedRows keeps the old
        /// snapshot, but the next Remove click overwrites it.
        /// </summary>
        private async void RemoveDlgNoButtonClick()
        {
            await this.Grid.ClearSelectionAsync();
            this.RemoveDialogVisibility = false;
            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Deletes the snapshot rows one at a time by Codice, in selection order. A failure on one
        /// row does not stop the rest.
        /// </summary>
        private async void RemoveDlgSiButtonClick(MouseEventArgs args)
        {
            this.RemoveDialogVisibility = false;
            MsgError = "";
            if (SelectedRows != null && SelectedRows.Count > 0)
            {
                foreach (var item in SelectedRows)
                {
                    try
                    {
                        // A deletion counts as successful only when the returned record's Codice
                        // matches the requested one. A null body is replaced by a new record and
                        // checked the same way.
                        var Record = await Http.DeleteFromJsonAsync<CondizionePagamento>("api/CondizioniPagamento" + "/" + item.Codice) ?? new CondizionePagamento();
                        // A mismatch appends the full prefix plus the description each time it
                        // happens.
                        if (Record.Codice != item.Codice)
                        {
                            MsgError += "Errore rimozione Condizione di Pagamento: " + item.Descrizione;
                        }
                    }
                    catch (Exception)
                    {
                        // A thrown request writes the prefix once and then appends " -
                        // description". For example, if rows A and B both throw, MsgError becomes
                        // "Errore rimozione Condizione di Pagamento: A - B".
                        if (MsgError == "")
                        {
                            MsgError += "Errore rimozione Condizione di Pagamento: " + item.Descrizione;
                        }
                        else
                        {
                            MsgError += " - " + item.Descrizione;
                        }

                    }
                }
                // If anything failed, the error dialog opens and the list is not reloaded, so rows
                // that were deleted successfully stay in the grid until the page loads again.
                if (MsgError != "")
                {
                    this.ErrorDialogVisibility = true;
                }
                else
                {
                    try
                    {
                        // Reloads from the API only after every deletion succeeded, so the grid
                        // reflects the server state.
                        Array_CondizioniPagamento = await Http.GetFromJsonAsync<List<CondizionePagamento>>("api/CondizioniPagamento") ?? new List<CondizionePagamento>();
                    }
                    catch (Exception)
                    {
                        // A failed reload keeps the current rows until the page loads again.
                    }
                }

            }
            // Re-renders on every path, so the confirmation dialog closes even when there was
            // nothing to delete.
            await InvokeAsync(StateHasChanged);
        }

    }
}
