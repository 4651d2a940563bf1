/*
 * Shows customer categories loaded from the "api/CategorieClienti" endpoint in a Syncfusion grid,
 * lets the user open the add/edit page, and deletes checked rows after a confirmation dialog.
 * OnInitializedAsync puts the bearer token on the injected HttpClient and then loads the list.
 * While the list is still null, the render tree shows a spinner in place of the grid. The Remove
 * button copies the grid selection into SelectedRows and opens the confirmation dialog. Its "Si"
 * button deletes those rows one at a time, collects failures in MsgError, and then either shows
 * the error dialog or reloads the list.
 */
using SolmeRo.Components.Layout;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using Models;
using Syncfusion.Blazor.Grids;
using Syncfusion.Blazor.Navigations;
using System.Net.Http.Headers;
using System.Net.Http.Json;

namespace SolmeRo.Components.Pages.Reserved.TabelleForms.CategorieClienti
{
    /// <summary>
    /// The page is reached at "/categorieclienti" and rendered inside TabelleLayout. All markup is
    /// built by hand in BuildRenderTree rather than in a Razor template.
    /// </summary>
    [Layout(typeof(TabelleLayout))]
    [Route("/categorieclienti")]

    public class CategorieClientiPage : ComponentBase
    {
        /// <summary>
        /// The new() instance is only an initial value. The reference capture in BuildRenderTree
        /// replaces it with the rendered grid, and only that captured instance can answer
        /// GetSelectedRecordsAsync and ClearSelectionAsync.
        /// </summary>
        private SfGrid<Models.CategoriaClienti> Grid = new();
        /// <summary>
        /// Null means "still loading", and BuildRenderTree shows the spinner in that state. Both
        /// load paths store a list (empty on failure or null response) so the spinner goes away.
        /// </summary>
        public List<Models.CategoriaClienti> Array_CategorieClienti { get; set; }
        [Inject] private IJSRuntime JS { get; set; }
        [Inject] private NavigationManager NavManager { get; set; }
        [Inject] private HttpClient Http { get; set; }
        /// <summary>
        /// Drives the Visible attribute of the confirmation dialog. The dialog's VisibleChanged
        /// callback writes back to this field, so it stays in step when the dialog closes itself.
        /// </summary>
        public bool RemoveDialogVisibility = false;
        public string UserRole { get; set; } = string.Empty;
        public string CodiceUtente { get; set; } = string.Empty;
        public string UserName { get; set; } = string.Empty;
        /// <summary>
        /// Collects deletion failures during one "Si" click. It is reset at the start of each
        /// click, and a non-empty value is what opens the error dialog.
        /// </summary>
        private string MsgError = "";
        public bool ErrorDialogVisibility = false;


        /// <summary>
        /// Copy of the grid selection taken when Remove is clicked. RemoveDlgSiButtonClick reads it
        /// later, so the rows deleted are the ones selected when the dialog opened.
        /// </summary>
        public List<Models.CategoriaClienti> SelectedRows { get; set; }


        /// <summary>
        /// Sequence numbers must stay fixed per call site because Blazor diffs frames by them. The
        /// two dialogs are built after the if/else, so they exist in both the loading and loaded
        /// states.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Microsoft.AspNetCore.Components.Web.PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Lista Categorie Clienti")));
            builder.CloseComponent();

            // Loading branch: only the spinner is shown until OnInitializedAsync assigns the list.
            if (Array_CategorieClienti == null)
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
                builder.OpenElement(15, "div");
                builder.AddAttribute(16, "class", "container-fluid");
                builder.AddMarkupContent(17, "<div class=\"row\"><div class=\"col-12 d-flex justify-content-center \"><h1> Lista Categorie Clienti </h1></div></div>");

                builder.OpenElement(18, "div");
                builder.AddAttribute(19, "class", "row");

                builder.OpenElement(20, "div");
                builder.AddAttribute(21, "class", "col-xs-2 col-sm-2 col-lg-2 col-md-2");
                builder.OpenComponent<Syncfusion.Blazor.Buttons.SfButton>(22);
                builder.AddAttribute(23, "title", "Aggiungi");
                builder.AddAttribute(24, "IconCss", "fa fa-add");
                builder.AddAttribute(25, "CssClass", "e-small e-round mb-2");
                builder.AddAttribute(26, "IsPrimary", true);
                // onAddClick receives the click through an EventCallback bound to this component,
                // so the page re-renders after the handler returns.
                builder.AddAttribute(27, "onclick", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, onAddClick));
                builder.CloseComponent();
                builder.CloseElement();

                builder.OpenElement(29, "div");
                builder.AddAttribute(30, "class", "col-xs-2 col-sm-2 col-lg-2 col-md-2");
                builder.OpenComponent<Syncfusion.Blazor.Buttons.SfButton>(31);
                builder.AddAttribute(32, "title", "Rimuovi");
                builder.AddAttribute(33, "IconCss", "fa fa-trash");
                builder.AddAttribute(34, "CssClass", "e-small e-round mb-2");
                builder.AddAttribute(35, "IsPrimary", true);
                builder.AddAttribute(36, "onclick", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, onRemoveClick));
                builder.CloseComponent();
                builder.CloseElement();

                builder.CloseElement();

                // The grid binds directly to Array_CategorieClienti. Replacing that list and
                // re-rendering is how the rows are refreshed after a delete.
                builder.OpenComponent<SfGrid<Models.CategoriaClienti>>(38);
                builder.AddAttribute(39, "DataSource", Array_CategorieClienti);
                builder.AddAttribute(40, "AllowPaging", true);
                builder.AddAttribute(41, "AllowSorting", true);
                builder.AddAttribute(42, "AllowFiltering", true);
                builder.AddAttribute(43, "ChildContent", (RenderFragment)(grid =>
                {
                    grid.OpenComponent<GridFilterSettings>(44);
                    grid.AddAttribute(45, "Type", Syncfusion.Blazor.Grids.FilterType.Menu);
                    grid.CloseComponent();

                    grid.OpenComponent<GridPageSettings>(47);
                    grid.AddAttribute(48, "PageSize", 20);
                    // Passing true to PageSizes shows the grid's page-size dropdown with its
                    // built-in choices, starting from the page size of 20 set above.
                    grid.AddAttribute(49, "PageSizes", (object)true);
                    grid.CloseComponent();

                    grid.OpenComponent<GridSelectionSettings>(51);
                    // With CheckboxOnly, clicking a row does not select it; only the checkbox
                    // column does. A double-click therefore opens the edit page without changing
                    // which rows are marked for removal.
                    grid.AddAttribute(52, "CheckboxOnly", true);
                    grid.AddAttribute(53, "PersistSelection", true);
                    grid.AddAttribute(54, "Type", Syncfusion.Blazor.Grids.SelectionType.Multiple);
                    grid.CloseComponent();

                    grid.OpenComponent<GridEvents<Models.CategoriaClienti>>(56);
                    grid.AddAttribute(57, "OnRecordDoubleClick", EventCallback.Factory.Create<RecordDoubleClickEventArgs<Models.CategoriaClienti>>(this, RecordDoubleClickHandler));
                    grid.CloseComponent();

                    grid.OpenComponent<GridColumns>(59);
                    grid.AddAttribute(60, "ChildContent", (RenderFragment)(columns =>
                    {
                        columns.OpenComponent<GridColumn>(61);
                        columns.AddAttribute(62, "Type", Syncfusion.Blazor.Grids.ColumnType.CheckBox);
                        columns.AddAttribute(63, "AllowFiltering", false);
                        columns.AddAttribute(64, "AllowSorting", false);
                        columns.AddAttribute(65, "Width", "50");
                        columns.CloseComponent();

                        columns.OpenComponent<GridColumn>(67);
                        columns.AddAttribute(68, "Field", "Codice");
                        columns.AddAttribute(69, "HeaderText", "Codice");
                        columns.AddAttribute(70, "TextAlign", Syncfusion.Blazor.Grids.TextAlign.Right);
                        columns.AddAttribute(71, "Width", "30%");
                        columns.CloseComponent();

                        columns.OpenComponent<GridColumn>(73);
                        columns.AddAttribute(74, "Field", "Descrizione");
                        columns.AddAttribute(75, "HeaderText", "Descrizione");
                        columns.AddAttribute(76, "TextAlign", Syncfusion.Blazor.Grids.TextAlign.Right);
                        columns.AddAttribute(77, "Width", "70%");
                        columns.CloseComponent();
                    }));
                    grid.CloseComponent();
                }));
                // Stores the rendered grid in the Grid field on every render of the loaded branch.
                builder.AddComponentReferenceCapture(78, component => Grid = (SfGrid<Models.CategoriaClienti>)component);
                builder.CloseComponent();

                builder.CloseElement();
            }

            // Confirmation dialog. Its "Si" button starts the deletion, and "No" clears the grid
            // selection.
            builder.OpenComponent<Syncfusion.Blazor.Popups.SfDialog>(79);
            builder.AddAttribute(80, "Width", "50%");
            builder.AddAttribute(81, "Height", "50%");
            builder.AddAttribute(82, "IsModal", true);
            builder.AddAttribute(83, "Visible", RemoveDialogVisibility);
            // Runs when the dialog changes its own visibility, for example when it closes from the
            // UI.
            builder.AddAttribute(84, "VisibleChanged", EventCallback.Factory.Create<bool>(this, (bool value) => { RemoveDialogVisibility = value; }));
            builder.AddAttribute(85, "ChildContent", (RenderFragment)(dialog =>
            {
                dialog.OpenComponent<Syncfusion.Blazor.Popups.DialogTemplates>(86);
                dialog.AddAttribute(87, "Header", (RenderFragment)(header => header.AddContent(88, " Attenzione ")));
                dialog.AddAttribute(89, "Content", (RenderFragment)(content => content.AddMarkupContent(90, "<p>Confermi la rimozione delle Categorie Clienti selezionate?</p>")));
                dialog.CloseComponent();

                dialog.OpenComponent<Syncfusion.Blazor.Popups.DialogButtons>(92);
                dialog.AddAttribute(93, "ChildContent", (RenderFragment)(buttons =>
                {
                    buttons.OpenComponent<Syncfusion.Blazor.Popups.DialogButton>(94);
                    buttons.AddAttribute(95, "Content", "No");
                    buttons.AddAttribute(96, "IsPrimary", true);
                    // Wrapping the method in new Action picks the EventCallback factory overload
                    // for a handler without arguments.
                    buttons.AddAttribute(97, "OnClick", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, new Action(RemoveDlgNoButtonClick)));
                    buttons.CloseComponent();

                    buttons.OpenComponent<Syncfusion.Blazor.Popups.DialogButton>(99);
                    buttons.AddAttribute(100, "Content", "Si");
                    buttons.AddAttribute(101, "IsPrimary", false);
                    buttons.AddAttribute(102, "OnClick", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, RemoveDlgSiButtonClick));
                    buttons.CloseComponent();
                }));
                dialog.CloseComponent();

                dialog.OpenComponent<Syncfusion.Blazor.Popups.DialogAnimationSettings>(104);
                dialog.AddAttribute(105, "Effect", Syncfusion.Blazor.Popups.DialogEffect.None);
                dialog.CloseComponent();
            }));
            builder.CloseComponent();

            // Error dialog. It shows MsgError after at least one deletion has failed.
            builder.OpenComponent<Syncfusion.Blazor.Popups.SfDialog>(107);
            builder.AddAttribute(108, "Width", "50%");
            builder.AddAttribute(109, "Height", "50%");
            builder.AddAttribute(110, "IsModal", true);
            builder.AddAttribute(111, "Visible", ErrorDialogVisibility);
            builder.AddAttribute(112, "VisibleChanged", EventCallback.Factory.Create<bool>(this, (bool value) => { ErrorDialogVisibility = value; }));
            builder.AddAttribute(113, "ChildContent", (RenderFragment)(dialog =>
            {
                dialog.OpenComponent<Syncfusion.Blazor.Popups.DialogTemplates>(114);
                dialog.AddAttribute(115, "Header", (RenderFragment)(header => header.AddContent(116, " Attenzione ")));
                dialog.AddAttribute(117, "Content", (RenderFragment)(content =>
                {
                    content.OpenElement(118, "div");
                    // AddContent writes MsgError as text, so category descriptions inside it are
                    // encoded, not parsed as markup.
                    content.AddContent(119, MsgError);
                    content.CloseElement();
                }));
                dialog.CloseComponent();

                dialog.OpenComponent<Syncfusion.Blazor.Popups.DialogButtons>(121);
                dialog.AddAttribute(122, "ChildContent", (RenderFragment)(buttons =>
                {
                    buttons.OpenComponent<Syncfusion.Blazor.Popups.DialogButton>(123);
                    buttons.AddAttribute(124, "Content", "OK");
                    buttons.AddAttribute(125, "IsPrimary", true);
                    buttons.AddAttribute(126, "OnClick", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, new Action(ErrorDlgOKButtonClick)));
                    buttons.CloseComponent();
                }));
                dialog.CloseComponent();

                dialog.OpenComponent<Syncfusion.Blazor.Popups.DialogAnimationSettings>(128);
                dialog.AddAttribute(129, "Effect", Syncfusion.Blazor.Popups.DialogEffect.None);
                dialog.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// The token must be set before the GET, because the header is applied to the shared
        /// client. Any exception, or a null body, leaves an empty list: the grid then shows no rows
        /// and no error is displayed.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            SetHttpTokenAndDb();
            try
            {
                Array_CategorieClienti = await Http.GetFromJsonAsync<List<Models.CategoriaClienti>>("api/CategorieClienti") ?? new List<Models.CategoriaClienti>();
            }
            catch (Exception ex)
            {
                var error = ex.Message;
                Array_CategorieClienti = new List<Models.CategoriaClienti>();
            }
            // Forces a render with the loaded list so the spinner branch is replaced by the grid.
            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Clearing DefaultRequestHeaders removes every default header on the injected client, not
        /// only Authorization, before the "bearer" value from MauiProgram.UserToken is set. The
        /// user code, name and role are copied into this page's properties at the same time.
        /// </summary>
        protected void SetHttpTokenAndDb()
        {
            Http.DefaultRequestHeaders.Clear();
            Http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("bearer", MauiProgram.UserToken);   // MAUI Blazor USA SOLO QUESTA !!!
            CodiceUtente = MauiProgram.Codice;
            UserName = MauiProgram.UserName;
            UserRole = MauiProgram.UserRole;
        }


        private void onReservedClick(Microsoft.AspNetCore.Components.Web.MouseEventArgs args)
        {
            NavManager.NavigateTo("reserved");
        }

        /// <summary>
        /// The route segment packs a mode and a code joined by "|". A new record uses mode "NEW"
        /// with the fixed text "XXX" as the code.
        /// </summary>
        private void onAddClick(Microsoft.AspNetCore.Components.Web.MouseEventArgs args)
        {
            NavManager.NavigateTo("addeditcategoriaclienti/" + "NEW" + "|" + "XXX");
        }

        /// <summary>
        /// Opens the same page in edit mode for the clicked row. For example, Codice "A1" navigates
        /// to "addeditcategoriaclienti/EDIT|A1".
        /// </summary>
        public void RecordDoubleClickHandler(Syncfusion.Blazor.Grids.RecordDoubleClickEventArgs<Models.CategoriaClienti> args)
        {
            NavManager.NavigateTo($"addeditcategoriaclienti/EDIT|{args.RowData.Codice}");
        }

        /// <summary>
        /// Reads the current checkbox selection from the captured grid. With nothing selected, the
        /// dialog stays closed and no other state changes, apart from SelectedRows now holding the
        /// empty result.
        /// </summary>
        private async void onRemoveClick(Microsoft.AspNetCore.Components.Web.MouseEventArgs args)
        {
            SelectedRows = await Grid.GetSelectedRecordsAsync();
            if (SelectedRows.Count > 0)
            {
                RemoveDialogVisibility = true;
                await InvokeAsync(StateHasChanged);

            }
        }

        /// <summary>
        /// Only hides the error dialog. The EventCallback wrapper causes the re-render that applies
        /// this change.
        /// </summary>
        private void ErrorDlgOKButtonClick()
        {
            ErrorDialogVisibility = false;
        }

        /// <summary>
        /// Cancels the removal: the grid checkboxes are cleared, so the next Remove click starts
        /// with no rows selected.
        /// </summary>
        private async void RemoveDlgNoButtonClick()
        {
            await Grid.ClearSelectionAsync();
            RemoveDialogVisibility = false;
            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// The dialog is hidden first so it closes while the deletes are still running. Each record
        /// is deleted in turn through DELETE "api/CategorieClienti/{Codice}". The response body is
        /// read as the deleted category, and a missing body becomes an empty CategoriaClienti.
        /// </summary>
        private async void RemoveDlgSiButtonClick(Microsoft.AspNetCore.Components.Web.MouseEventArgs args)
        {
            RemoveDialogVisibility = false;
            MsgError = "";
            if (SelectedRows != null)
            {
                if (SelectedRows.Count > 0)
                {
                    foreach (var record in SelectedRows)
                    {
                        try
                        {
                            // Each call is awaited before the next starts, so the server sees one
                            // delete at a time, in the order of the selection.
                            Models.CategoriaClienti flsret = await Http.DeleteFromJsonAsync<Models.CategoriaClienti>("api/CategorieClienti/" + record.Codice) ?? new Models.CategoriaClienti();
                            // Success is judged by the returned Codice matching the one sent. A
                            // null body, turned into an empty object above, counts as a failure
                            // unless record.Codice has the same value as a new CategoriaClienti.
                            if (flsret.Codice != record.Codice)
                            {
                                MsgError = MsgError + $"Errore rimozione Categoria Clienti: {record.Descrizione}";
                            }
                        }
                        catch (Exception ex)
                        {
                            var msg = ex.Message;
                            // Exceptions produce one message headed by the first failed
                            // description, followed by the others. For example, if descriptions
                            // "Rivenditori" and "Privati" both throw, the text is "Errore
                            // rimozione Categoria Clienti: Rivenditori - Privati".
                            if (MsgError == "")
                            {
                                MsgError = MsgError + $"Errore rimozione Categoria Clienti: {record.Descrizione}";
                            }
                            else
                            {
                                MsgError = MsgError + $" - {record.Descrizione}";
                            }
                        }
                    }
                    // The list is reloaded only when every delete succeeded. After any failure the
                    // grid keeps its current rows, including any that were deleted.
                    if (MsgError != "")
                    {
                        ErrorDialogVisibility = true;
                    }
                    else
                    {
                        // If this reload fails, the grid keeps its old data and the re-render
                        // below still runs.
                        try
                        {
                            Array_CategorieClienti = await Http.GetFromJsonAsync<List<Models.CategoriaClienti>>("api/CategorieClienti") ?? new List<Models.CategoriaClienti>();
                        }
                        catch (Exception ex)
                        {
                            var error = ex.Message;
                        }
                    }
                }
            }
            // One final render applies the hidden confirmation dialog together with either the
            // error dialog or the reloaded grid.
            await InvokeAsync(StateHasChanged);
        }
    }
}
