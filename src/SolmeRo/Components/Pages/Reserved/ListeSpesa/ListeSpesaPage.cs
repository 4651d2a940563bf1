/*
 * A routed Blazor page loads ListaSpesa records from an HTTP API, shows them in a Syncfusion grid
 * with checkbox selection, and offers add, remove and print actions. OnInitializedAsync first
 * calls SetHttpTokenAndDb, which copies the token, code, name and role from MauiProgram. It then
 * fetches either every list (role "U") or only the current user's. While the list is still null,
 * BuildRenderTree shows a loading spinner instead of the grid. The remove and print handlers read
 * the checked rows through the grid reference captured during rendering and keep them in
 * SelectedRows. The remove dialog's "Si" handler then deletes those rows one by one and reloads
 * the list, and any failure text collected in MsgError opens a second modal dialog.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.Grids;
using Syncfusion.Blazor.Popups;
using Syncfusion.Blazor.Spinner;

namespace SolmeRo.Components.Pages.Reserved.ListeSpesa
{
    /// <summary>
    /// The page renders inside OrdiniLayout and answers the "/listespesa" route.
    /// </summary>
    [Microsoft.AspNetCore.Components.LayoutAttribute(typeof(SolmeRo.Components.Layout.OrdiniLayout))]
    [Microsoft.AspNetCore.Components.RouteAttribute("/listespesa")]
    public class ListeSpesaPage : ComponentBase
    {
        /// <summary>
        /// JS is used only to hand the generated report to the browser-side "saveAsFile" function.
        /// </summary>
        [Inject]
        private IJSRuntime JS { get; set; }

        [Inject]
        private NavigationManager NavManager { get; set; }

        /// <summary>
        /// This HttpClient gets its default headers rewritten by SetHttpTokenAndDb before every
        /// request this page makes.
        /// </summary>
        [Inject]
        private HttpClient Http { get; set; }

        //------------------ GLOBAL
        private SfGrid<Models.ListaSpesa> Grid = new SfGrid<Models.ListaSpesa>();

        /// <summary>
        /// This flag is bound to the print spinner's Visible attribute. It is raised only while the
        /// report request is in flight.
        /// </summary>
        public bool PrintWaitVisible = false;

        /// <summary>
        /// Both dialog flags are kept in sync through VisibleChanged, so closing a dialog from its
        /// own UI also resets the matching field.
        /// </summary>
        public bool RemoveDialogVisibility = false;
        public bool ErrorDialogVisibility = false;

        /// <summary>
        /// These three values are filled by SetHttpTokenAndDb. Role "U" sees every list, while any
        /// other role sees only the lists fetched for CodiceUtente.
        /// </summary>
        public string UserRole { get; set; } = string.Empty;
        public string CodiceUtente { get; set; } = string.Empty;
        public string UserName { get; set; } = string.Empty;

        /// <summary>
        /// Null means the data has not arrived yet, and the page shows the loading spinner. After
        /// OnInitializedAsync finishes, the null and exception fallbacks leave a list here,
        /// possibly an empty one.
        /// </summary>
        public List<Models.ListaSpesa> Array_ListeSpesa { get; set; }

        /// <summary>
        /// This text is shown in the error dialog. It is reset at the start of each removal and is
        /// non-empty only when some deletion failed.
        /// </summary>
        private string MsgError = "";

        /// <summary>
        /// This is a snapshot of the grid's checked rows, taken on the remove or print click. The
        /// "Si" handler deletes exactly these rows, even if the grid selection changed meanwhile.
        /// </summary>
        public List<Models.ListaSpesa> SelectedRows { get; set; }

        /// <summary>
        /// The flag is set only when a non-"U" user has no list yet. The add button additionally
        /// requires role "A", so for other roles the flag has no visible effect.
        /// </summary>
        public bool fAddListaForAgente { get; set; }

        /// <summary>
        /// The sequence numbers are fixed constants that Blazor uses to diff renders, so reordering
        /// or reusing them can cause wrong UI updates.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Lista Spesa")));
            builder.CloseComponent();

            // Until the list is loaded, only the spinner is rendered here. The print spinner and
            // both dialogs below are rendered in either case.
            if (Array_ListeSpesa == null)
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
                builder.AddAttribute(13, "Type", Syncfusion.Blazor.Spinner.SpinnerType.Bootstrap4);
                builder.AddAttribute(14, "Visible", true);
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(15, "div");
                builder.AddAttribute(16, "class", "container-fluid");

                builder.OpenElement(17, "div");
                builder.AddAttribute(18, "class", "row");
                builder.OpenElement(19, "div");
                builder.AddAttribute(20, "class", "col-12 d-flex justify-content-center ");
                // The heading wording depends on whether the user sees all lists (role "U") or
                // only their own.
                if (UserRole == "U")
                {
                    builder.AddMarkupContent(21, "<h1>Liste Spesa Presenti</h1>");
                }
                else
                {
                    builder.AddMarkupContent(22, "<h1>La tua Lista Spesa</h1>");
                }
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(24, "div");
                builder.AddAttribute(25, "class", "row");
                // The add button appears only for an "A" user whose own list came back empty. This
                // limits such a user to creating a single list from this page.
                if (UserRole == "A" && fAddListaForAgente)
                {
                    builder.OpenElement(26, "div");
                    builder.AddAttribute(27, "class", "col-xs-1 col-sm-1 col-lg-1 col-md-1");
                    builder.OpenComponent<SfButton>(28);
                    builder.AddAttribute(29, "title", "Aggiungi");
                    builder.AddAttribute(30, "IconCss", "fa fa-add");
                    builder.AddAttribute(31, "CssClass", "e-small e-round mb-1");
                    builder.AddAttribute(32, "IsPrimary", true);
                    builder.AddAttribute(33, "onclick", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, onAddClick));
                    builder.CloseComponent();
                    builder.CloseElement();
                }

                // The remove button is shown to every role. It only opens the confirmation dialog
                // when at least one row is checked.
                builder.OpenElement(34, "div");
                builder.AddAttribute(35, "class", "col-xs-1 col-sm-1 col-lg-1 col-md-1");
                builder.OpenComponent<SfButton>(36);
                builder.AddAttribute(37, "title", "Rimuovi");
                builder.AddAttribute(38, "IconCss", "fa fa-trash");
                builder.AddAttribute(39, "CssClass", "e-small e-round mb-1");
                builder.AddAttribute(40, "IsPrimary", true);
                builder.AddAttribute(41, "onclick", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, onRemoveClick));
                builder.CloseComponent();
                builder.CloseElement();

                builder.OpenElement(43, "div");
                builder.AddAttribute(44, "class", "col-xs-2 col-sm-2 col-lg-2 col-md-2");
                builder.OpenComponent<SfButton>(45);
                builder.AddAttribute(46, "title", "Stampa Lista Spesa");
                builder.AddAttribute(47, "IconCss", "fa fa-print");
                builder.AddAttribute(48, "CssClass", "e-small e-round mb-2");
                builder.AddAttribute(49, "IsPrimary", true);
                builder.AddAttribute(50, "onclick", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, onPrintListaSpesaClick));
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();

                // The grid is bound directly to Array_ListeSpesa. Assigning a new list to that
                // property and re-rendering refreshes the rows.
                builder.OpenComponent<SfGrid<Models.ListaSpesa>>(52);
                builder.AddAttribute(53, "DataSource", Array_ListeSpesa);
                builder.AddAttribute(54, "AllowFiltering", true);
                builder.AddAttribute(55, "AllowSorting", true);
                builder.AddAttribute(56, "AllowPaging", true);
                builder.AddAttribute(57, "ChildContent", (RenderFragment)(grid =>
                {
                    grid.OpenComponent<GridFilterSettings>(58);
                    grid.AddAttribute(59, "Type", Syncfusion.Blazor.Grids.FilterType.Excel);
                    grid.CloseComponent();

                    grid.OpenComponent<GridPageSettings>(61);
                    grid.AddAttribute(62, "PageSize", 20);
                    grid.AddAttribute(63, "PageSizes", (object)true);
                    grid.CloseComponent();

                    // With CheckboxOnly, rows are selected only through the checkbox column.
                    // PersistSelection keeps checks across pages, so remove and print can act on
                    // rows checked on other pages.
                    grid.OpenComponent<GridSelectionSettings>(65);
                    grid.AddAttribute(66, "CheckboxOnly", true);
                    grid.AddAttribute(67, "PersistSelection", true);
                    grid.AddAttribute(68, "Type", Syncfusion.Blazor.Grids.SelectionType.Multiple);
                    grid.CloseComponent();

                    grid.OpenComponent<GridEvents<Models.ListaSpesa>>(70);
                    // A double click on a row opens the editor for that row's agent code.
                    grid.AddAttribute(71, "OnRecordDoubleClick", EventCallback.Factory.Create<RecordDoubleClickEventArgs<Models.ListaSpesa>>(this, RecordDoubleClickHandler));
                    grid.CloseComponent();

                    grid.OpenComponent<GridColumns>(73);
                    grid.AddAttribute(74, "ChildContent", (RenderFragment)(columns =>
                    {
                        columns.OpenComponent<GridColumn>(75);
                        columns.AddAttribute(76, "Type", Syncfusion.Blazor.Grids.ColumnType.CheckBox);
                        columns.AddAttribute(77, "AllowFiltering", false);
                        columns.AddAttribute(78, "AllowSorting", false);
                        columns.AddAttribute(79, "Width", "50");
                        columns.CloseComponent();

                        columns.OpenComponent<GridColumn>(81);
                        // The column reads the nested Agente object's RagioneSociale through a
                        // dotted field path.
                        columns.AddAttribute(82, "Field", "Agente.RagioneSociale");
                        columns.AddAttribute(83, "HeaderText", "Ragione Sociale");
                        columns.AddAttribute(84, "TextAlign", Syncfusion.Blazor.Grids.TextAlign.Left);
                        columns.AddAttribute(85, "Width", "100%");
                        columns.CloseComponent();
                    }));
                    grid.CloseComponent();
                }));
                // This capture stores the live grid instance into Grid, which
                // GetSelectedRecordsAsync and ClearSelectionAsync depend on.
                builder.AddComponentReferenceCapture(86, reference => Grid = (SfGrid<Models.ListaSpesa>)reference);
                builder.CloseComponent();

                builder.CloseElement();
            }

            builder.OpenElement(87, "div");
            builder.AddAttribute(88, "class", "spin-row");
            builder.OpenComponent<SfSpinner>(89);
            builder.AddAttribute(90, "Size", "80");
            builder.AddAttribute(91, "Label", "Stampa in Corso...");
            builder.AddAttribute(92, "Type", Syncfusion.Blazor.Spinner.SpinnerType.Bootstrap4);
            builder.AddAttribute(93, "Visible", PrintWaitVisible);
            builder.CloseComponent();
            builder.CloseElement();

            // The modal confirmation dialog is shown when RemoveDialogVisibility is true. "No"
            // clears the selection, while "Si" performs the deletions.
            builder.OpenComponent<SfDialog>(95);
            builder.AddAttribute(96, "Width", "50%");
            builder.AddAttribute(97, "Height", "50%");
            builder.AddAttribute(98, "IsModal", true);
            builder.AddAttribute(99, "Visible", RemoveDialogVisibility);
            builder.AddAttribute(100, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => RemoveDialogVisibility = value));
            builder.AddAttribute(101, "ChildContent", (RenderFragment)(dialog =>
            {
                dialog.OpenComponent<DialogTemplates>(102);
                dialog.AddAttribute(103, "Header", (RenderFragment)(header => header.AddContent(104, " Attenzione ")));
                dialog.AddAttribute(105, "Content", (RenderFragment)(content => content.AddMarkupContent(106, "<p>Confermi la rimozione delle Liste Spesa selezionate?</p>")));
                dialog.CloseComponent();

                dialog.OpenComponent<DialogButtons>(108);
                dialog.AddAttribute(109, "ChildContent", (RenderFragment)(buttons =>
                {
                    buttons.OpenComponent<DialogButton>(110);
                    buttons.AddAttribute(111, "Content", "No");
                    buttons.AddAttribute(112, "IsPrimary", true);
                    buttons.AddAttribute(113, "OnClick", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, RemoveDlgNoButtonClick));
                    buttons.CloseComponent();

                    buttons.OpenComponent<DialogButton>(115);
                    buttons.AddAttribute(116, "Content", "Si");
                    buttons.AddAttribute(117, "IsPrimary", false);
                    buttons.AddAttribute(118, "OnClick", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, RemoveDlgSiButtonClick));
                    buttons.CloseComponent();
                }));
                dialog.CloseComponent();

                dialog.OpenComponent<DialogAnimationSettings>(120);
                dialog.AddAttribute(121, "Effect", Syncfusion.Blazor.Popups.DialogEffect.Zoom);
                dialog.CloseComponent();
            }));
            builder.CloseComponent();

            // The error dialog displays MsgError as plain text content.
            builder.OpenComponent<SfDialog>(123);
            builder.AddAttribute(124, "Width", "50%");
            builder.AddAttribute(125, "Height", "50%");
            builder.AddAttribute(126, "IsModal", true);
            builder.AddAttribute(127, "Visible", ErrorDialogVisibility);
            builder.AddAttribute(128, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => ErrorDialogVisibility = value));
            builder.AddAttribute(129, "ChildContent", (RenderFragment)(dialog =>
            {
                dialog.OpenComponent<DialogTemplates>(130);
                dialog.AddAttribute(131, "Header", (RenderFragment)(header => header.AddContent(132, " Attenzione ")));
                dialog.AddAttribute(133, "Content", (RenderFragment)(content =>
                {
                    content.OpenElement(134, "div");
                    content.AddContent(135, MsgError);
                    content.CloseElement();
                }));
                dialog.CloseComponent();

                dialog.OpenComponent<DialogButtons>(137);
                dialog.AddAttribute(138, "ChildContent", (RenderFragment)(buttons =>
                {
                    buttons.OpenComponent<DialogButton>(139);
                    buttons.AddAttribute(140, "Content", "OK");
                    buttons.AddAttribute(141, "IsPrimary", true);
                    buttons.AddAttribute(142, "OnClick", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, ErrorDlgOKButtonClick));
                    buttons.CloseComponent();
                }));
                dialog.CloseComponent();

                dialog.OpenComponent<DialogAnimationSettings>(144);
                dialog.AddAttribute(145, "Effect", Syncfusion.Blazor.Popups.DialogEffect.Zoom);
                dialog.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// SetHttpTokenAndDb must run first, because both the bearer header and the role and code
        /// that choose the request URL come from it.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            SetHttpTokenAndDb();

            try
            {
                fAddListaForAgente = false;

                if (UserRole == "U")
                {
                    // The "*ALL*" path segment requests every list rather than one user's.
                    Array_ListeSpesa = await Http.GetFromJsonAsync<List<Models.ListaSpesa>>($"api/ListeSpesa/GetAll/*ALL*") ?? new List<Models.ListaSpesa>();
                }
                else
                {
                    Array_ListeSpesa = await Http.GetFromJsonAsync<List<Models.ListaSpesa>>($"api/ListeSpesa/GetAll/{CodiceUtente}") ?? new List<Models.ListaSpesa>();

                    // An empty result for the user's own code enables the add button in the next
                    // render.
                    if (Array_ListeSpesa.Count == 0)
                    {
                        fAddListaForAgente = true;
                    }
                }
            }
            catch (Exception e)
            {
                // On any failure the message is discarded and an empty list is set, so the page
                // leaves the spinner and shows an empty grid instead of loading forever.
                string m = e.Message;
                Array_ListeSpesa = new List<Models.ListaSpesa>();
            }

            // This forces a render with the loaded data and the updated add flag.
            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Every default header on the HttpClient is cleared first, then the bearer token from
        /// MauiProgram is set. The user's code, name and role are copied into the page's own
        /// properties.
        /// </summary>
        protected void SetHttpTokenAndDb()
        {
            Http.DefaultRequestHeaders.Clear();
            Http.DefaultRequestHeaders.Authorization = new
            System.Net.Http.Headers.AuthenticationHeaderValue("bearer", MauiProgram.UserToken);

            CodiceUtente = MauiProgram.Codice;
            UserName = MauiProgram.UserName;
            UserRole = MauiProgram.UserRole;
        }

        private void onReservedClick(Microsoft.AspNetCore.Components.Web.MouseEventArgs args)
        {
            NavManager.NavigateTo("reserved");
        }

        /// <summary>
        /// Role "U" users cannot create lists, so the handler returns without navigating. Otherwise
        /// the editor receives the mode and the user's code joined by '|' in one route segment, for
        /// example "NEW|123" when CodiceUtente is "123".
        /// </summary>
        private void onAddClick(Microsoft.AspNetCore.Components.Web.MouseEventArgs args)
        {
            if (UserRole == "U") { return; }

            NavManager.NavigateTo($"addeditlistaspesa/NEW|{CodiceUtente}");
        }

        /// <summary>
        /// The mode "EDIT" and the clicked row's CodiceAgente are passed in the same '|'-joined
        /// segment as the add route.
        /// </summary>
        public void RecordDoubleClickHandler(RecordDoubleClickEventArgs<Models.ListaSpesa> args)
        {
            NavManager.NavigateTo($"addeditlistaspesa/EDIT|{args.RowData.CodiceAgente}");
        }

        /// <summary>
        /// The current grid selection is stored in SelectedRows, and the dialog opens only when at
        /// least one row is checked. With nothing checked, the handler just re-renders.
        /// </summary>
        private async void onRemoveClick(Microsoft.AspNetCore.Components.Web.MouseEventArgs args)
        {
            SelectedRows = await Grid.GetSelectedRecordsAsync();
            if (SelectedRows.Count > 0)
            {
                RemoveDialogVisibility = true;
            }
            await InvokeAsync(StateHasChanged);
        }

        private void ErrorDlgOKButtonClick()
        {
            ErrorDialogVisibility = false;
        }

        /// <summary>
        /// Choosing "No" unchecks every row and hides the dialog, leaving the data unchanged.
        /// </summary>
        private async void RemoveDlgNoButtonClick()
        {
            await Grid.ClearSelectionAsync();
            RemoveDialogVisibility = false;
            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// The dialog is hidden and the error text is reset before the deletions start. Each
        /// selected row is then deleted by its CodiceAgente, one awaited request at a time.
        /// </summary>
        private async void RemoveDlgSiButtonClick(Microsoft.AspNetCore.Components.Web.MouseEventArgs args)
        {
            RemoveDialogVisibility = false;

            MsgError = "";

            if (SelectedRows != null && SelectedRows.Count > 0)
            {
                foreach (Models.ListaSpesa deleteRow in SelectedRows)
                {
                    try
                    {
                        // A null response body is replaced by a new ListaSpesa, whose CodiceAgente
                        // is then compared to the row's like any returned record.
                        Models.ListaSpesa deleted = await Http.DeleteFromJsonAsync<Models.ListaSpesa>($"api/ListeSpesa/{deleteRow.CodiceAgente}") ?? new Models.ListaSpesa();

                        // A deletion counts as successful only when the server echoes back the
                        // same CodiceAgente. Each mismatch appends the message again, so two
                        // mismatches show it twice in a row.
                        if (deleted.CodiceAgente != deleteRow.CodiceAgente)
                        {
                            MsgError += "Errore rimozione Lista Spesa";
                        }
                    }
                    catch (Exception)
                    {
                        // Exceptions append the message only when nothing has been recorded yet. A
                        // failure after an earlier mismatch therefore adds no further text.
                        if (MsgError == "")
                            MsgError += "Errore rimozione Lista Spesa";
                    }
                }


                // When any deletion failed, the error dialog is shown and the list is not
                // reloaded. Rows that were in fact deleted stay visible until the page loads
                // again.
                if (MsgError != "")
                {
                    ErrorDialogVisibility = true;
                }
                else
                {
                    // After a fully successful removal, the list is fetched again with the same
                    // role-based URL choice as on load.
                    try
                    {
                        if (UserRole == "U")
                        {
                            Array_ListeSpesa = await Http.GetFromJsonAsync<List<Models.ListaSpesa>>($"api/ListeSpesa/GetAll/*ALL*") ?? new List<Models.ListaSpesa>();
                        }
                        else
                        {
                            Array_ListeSpesa = await Http.GetFromJsonAsync<List<Models.ListaSpesa>>($"api/ListeSpesa/GetAll/{CodiceUtente}") ?? new List<Models.ListaSpesa>();
                        }
                    }
                    catch (Exception)
                    {
                        // If the reload fails, the grid keeps its current rows.
                    }
                }
            }

            // This single render applies the hidden dialog, any error dialog and the reloaded
            // rows.
            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Only the first selected row is printed. For example, with rows coded A1 and B2 checked,
        /// the report is requested only for A1 and is saved as "ListaSpesa_A1.pdf".
        /// </summary>
        public async void onPrintListaSpesaClick(Microsoft.AspNetCore.Components.Web.MouseEventArgs args)
        {
            SelectedRows = await Grid.GetSelectedRecordsAsync();

            if (SelectedRows.Count > 0)
            {
                // The spinner is rendered before the request is awaited, so it stays visible while
                // the report is generated.
                PrintWaitVisible = true;
                await InvokeAsync(StateHasChanged);

                string strPDF;
                try
                {
                    // The report arrives as a string built from the user's name and the agent code
                    // in the URL path. It is passed unchanged to the browser-side save function.
                    strPDF = await Http.GetStringAsync("/api/ListeSpesa/GetReport/" + UserName + "/" + SelectedRows[0].CodiceAgente);
                }
                catch (Exception)
                {
                    // If the request fails, the spinner is hidden and nothing is saved or reported
                    // to the user.
                    PrintWaitVisible = false;
                    await InvokeAsync(StateHasChanged);
                    return;
                }

                // The spinner is hidden before the file is handed to the browser, so the save runs
                // without the overlay.
                PrintWaitVisible = false;
                await InvokeAsync(StateHasChanged);

                try
                {
                    // The browser-side "saveAsFile" function receives the file name and the report
                    // string. Any error it raises is silently ignored.
                    await JS.InvokeAsync<object>("saveAsFile", $"ListaSpesa_{SelectedRows[0].CodiceAgente}.pdf", strPDF);
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
