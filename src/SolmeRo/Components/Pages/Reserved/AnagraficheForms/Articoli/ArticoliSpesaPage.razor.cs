/*
 * Shows the shopping-list articles in a Syncfusion grid, with a spinner until the list arrives,
 * and lets users with role "U" add, edit and remove them. On initialization the page copies the
 * token and user data from MauiProgram into the HttpClient headers and its own fields, then
 * fetches every record from the API. A null or failed result becomes an empty list, so the grid
 * still renders. Adding and double-click editing both go to a shared add/edit page whose parameter
 * has the form mode|id|variant. Removal takes two steps: the remove button stores the grid's
 * selected rows in SelectedRows and opens a confirmation dialog, and its "Si" button deletes each
 * stored row, then either shows the collected errors or reloads the list.
 */
using SolmeRo.Components.Layout;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.Grids;
using Syncfusion.Blazor.Popups;
using Syncfusion.Blazor.Spinner;
using Models;
using System.Net.Http.Json;

namespace SolmeRo.Components.Pages.Reserved.AnagraficheForms.Articoli
{
    /// <summary>
    /// Rendered inside AnagraficheLayout and reached at /articolispesa; the route template has no
    /// segments.
    /// </summary>
    [Layout(typeof(AnagraficheLayout))]
    [Route("/articolispesa")]
    public class ArticoliSpesaPage : ComponentBase
    {
        [Inject] private IJSRuntime JS { get; set; }
        [Inject] private NavigationManager NavManager { get; set; }
        /// <summary>
        /// SetHttpTokenAndDb replaces this client's default headers, which affects every later
        /// request made through this instance.
        /// </summary>
        [Inject] private HttpClient Http { get; set; }

        // Elenco da mostrare
        public List<ArticoloSpesa> Array_ArticoliSpesa { get; set; }
        /// <summary>
        /// The reference capture in BuildRenderTree overwrites this once the grid renders;
        /// onRemoveClick and RemoveDlgNoButtonClick call methods on whatever instance is held here.
        /// </summary>
        SfGrid<ArticoloSpesa> Grid = new SfGrid<ArticoloSpesa>();

       [Parameter] public string? ParameterID { get; set; } = string.Empty;


        // Record selezionati

        public List<ArticoloSpesa> SelectedRows { get; set; }
        /// <summary>
        /// Only the value "U" shows the add and remove buttons and enables double-click editing; it
        /// stays empty until SetHttpTokenAndDb runs.
        /// </summary>
        public string UserRole { get; set; } = string.Empty;
        public string CodiceUtente { get; set; } = string.Empty;
        public string UserName { get; set; } = string.Empty;
        /// <summary>
        /// Collects the removal errors shown as text in the error dialog; it is reset at the start
        /// of each confirmed removal.
        /// </summary>
        private string MsgError = "";


        /// <summary>
        /// Bound two-way through Visible and VisibleChanged, so closing the dialog from its own UI
        /// writes false back here.
        /// </summary>
        public bool RemoveDialogVisibility = false;//rimozione
        public bool ErrorDialogVisibility = false;//rimozione

        /// <summary>
        /// Hand-written render tree: each sequence number must stay fixed and unique for its
        /// position, because Blazor's diff matches frames by these numbers, and renumbering or
        /// reusing them across the branches would patch the wrong frames. Both dialogs are added
        /// outside the null check, so they exist in the loading state and in the loaded state.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title =>
            {
                title.AddContent(2, "Articoli Lista Spesa");
            }));
            builder.CloseComponent();

            // Null means the first fetch has not finished yet; both the success path and the
            // failure path of OnInitializedAsync assign a list, so after that the spinner is
            // replaced by the grid.
            if (Array_ArticoliSpesa == null)
            {
                // Attesa caricamento dati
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
                builder.AddMarkupContent(17, "<div class=\"row\"><div class=\"col-12 d-flex justify-content-center \"><h1>Articoli Lista Spesa</h1></div></div>");
                // Other roles get only the read-only grid.
                if (UserRole == "U")
                {
                    builder.OpenElement(18, "div");
                    builder.AddAttribute(19, "class", "row mt-3");
                    builder.OpenElement(20, "div");
                    builder.AddAttribute(21, "class", "col-xs-1 col-sm-1 col-lg-1 col-md-1");
                    builder.OpenComponent<SfButton>(22);
                    builder.AddComponentParameter(23, "title", "Aggiungi");
                    builder.AddComponentParameter(24, "IconCss", "fa fa-add");
                    builder.AddComponentParameter(25, "CssClass", "e-small e-round mb-1");
                    builder.AddComponentParameter(26, "IsPrimary", true);
                    // The handler is async void, so this callback's automatic re-render can run
                    // before the handler finishes; onRemoveClick calls StateHasChanged itself.
                    builder.AddComponentParameter(27, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onAddClick));
                    builder.CloseComponent();
                    builder.CloseElement();
                    builder.AddMarkupContent(28, "\r\n\r\n                ");
                    builder.OpenElement(29, "div");
                    builder.AddAttribute(30, "class", "col-xs-1 col-sm-1 col-lg-1 col-md-1");
                    builder.OpenComponent<SfButton>(31);
                    builder.AddComponentParameter(32, "title", "Rimuovi");
                    builder.AddComponentParameter(33, "IconCss", "fa fa-trash");
                    builder.AddComponentParameter(34, "CssClass", "e-small e-round mb-1");
                    builder.AddComponentParameter(35, "IsPrimary", true);
                    builder.AddComponentParameter(36, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onRemoveClick));
                    builder.CloseComponent();
                    builder.CloseElement();
                    builder.CloseElement();
                }

                builder.OpenComponent<SfGrid<ArticoloSpesa>>(37);
                builder.AddComponentParameter(38, "DataSource", Array_ArticoliSpesa);
                builder.AddComponentParameter(39, "AllowPaging", true);
                builder.AddComponentParameter(40, "AllowSorting", true);
                builder.AddComponentParameter(41, "AllowFiltering", true);
                builder.AddComponentParameter(42, "ChildContent", (RenderFragment)(grid =>
                {
                    grid.OpenComponent<GridFilterSettings>(43);
                    grid.AddComponentParameter(44, "Type", FilterType.Menu);
                    grid.CloseComponent();
                    grid.AddMarkupContent(45, "\r\n            ");
                    grid.OpenComponent<GridPageSettings>(46);
                    grid.AddComponentParameter(47, "PageSize", 20);
                    // Passing true shows the page-size dropdown with the grid's default choices
                    // next to the 20-row default.
                    grid.AddComponentParameter(48, "PageSizes", (object)true);
                    grid.CloseComponent();
                    grid.AddMarkupContent(49, "\r\n            ");
                    grid.OpenComponent<GridSelectionSettings>(50);
                    // Rows are selected only through the checkbox column, multiple at once, and
                    // the selection is kept across pages; GetSelectedRecordsAsync in onRemoveClick
                    // returns these rows.
                    grid.AddComponentParameter(51, "CheckboxOnly", true);
                    grid.AddComponentParameter(52, "PersistSelection", true);
                    grid.AddComponentParameter(53, "Type", SelectionType.Multiple);
                    grid.CloseComponent();
                    grid.AddMarkupContent(54, "\r\n            ");
                    grid.OpenComponent<GridEvents<ArticoloSpesa>>(55);
                    // Editing opens on double-click, but RecordDoubleClickHandler navigates only
                    // for role "U".
                    grid.AddComponentParameter(56, "OnRecordDoubleClick", EventCallback.Factory.Create<RecordDoubleClickEventArgs<ArticoloSpesa>>(this, RecordDoubleClickHandler));
                    grid.CloseComponent();
                    grid.AddMarkupContent(57, "\r\n            ");
                    grid.OpenComponent<GridColumns>(58);
                    grid.AddAttribute(59, "ChildContent", (RenderFragment)(columns =>
                    {
                        columns.OpenComponent<GridColumn>(60);
                        columns.AddComponentParameter(61, "Type", ColumnType.CheckBox);
                        columns.AddComponentParameter(62, "AllowFiltering", false);
                        columns.AddComponentParameter(63, "AllowSorting", false);
                        columns.AddComponentParameter(64, "Width", "50");
                        columns.CloseComponent();
                        columns.AddMarkupContent(65, "\r\n                ");
                        columns.OpenComponent<GridColumn>(66);
                        // Field strings are matched by name to ArticoloSpesa properties, so
                        // renaming a property means changing these strings too.
                        columns.AddComponentParameter(67, "Field", "IDArticolo");
                        columns.AddComponentParameter(68, "HeaderText", "Codice");
                        columns.AddComponentParameter(69, "TextAlign", TextAlign.Right);
                        columns.AddComponentParameter(70, "Width", "15%");
                        columns.CloseComponent();
                        columns.AddMarkupContent(71, "\r\n                ");
                        columns.OpenComponent<GridColumn>(72);
                        columns.AddComponentParameter(73, "Field", "Descrizione");
                        columns.AddComponentParameter(74, "HeaderText", "Descrizione");
                        columns.AddComponentParameter(75, "TextAlign", TextAlign.Right);
                        columns.AddComponentParameter(76, "Width", "55%");
                        columns.CloseComponent();
                        columns.AddMarkupContent(77, "\r\n                ");
                        columns.OpenComponent<GridColumn>(78);
                        columns.AddComponentParameter(79, "Field", "Variante");
                        columns.AddComponentParameter(80, "HeaderText", "Variante");
                        columns.AddComponentParameter(81, "TextAlign", TextAlign.Right);
                        columns.AddComponentParameter(82, "Width", "15%");
                        columns.CloseComponent();
                        columns.AddMarkupContent(83, "\r\n                ");
                        columns.OpenComponent<GridColumn>(84);
                        columns.AddComponentParameter(85, "Field", "UM");
                        columns.AddComponentParameter(86, "HeaderText", "U.M");
                        columns.AddComponentParameter(87, "TextAlign", TextAlign.Justify);
                        columns.AddComponentParameter(88, "Width", "15%");
                        columns.CloseComponent();
                    }));
                    grid.CloseComponent();
                }));
                // Keeps Grid pointing at the rendered instance so the selection methods act on the
                // grid the user sees.
                builder.AddComponentReferenceCapture(89, value => Grid = (SfGrid<ArticoloSpesa>)value);
                builder.CloseComponent();
                builder.CloseElement();
            }

            // Dialogo conferma rimozione
            builder.OpenComponent<SfDialog>(90);
            builder.AddComponentParameter(91, "Width", "50%");
            builder.AddComponentParameter(92, "Height", "50%");
            builder.AddComponentParameter(93, "IsModal", true);
            // Shown by onRemoveClick and hidden by either dialog button.
            builder.AddComponentParameter(94, "Visible", RemoveDialogVisibility);
            builder.AddComponentParameter(95, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => RemoveDialogVisibility = value));
            builder.AddAttribute(96, "ChildContent", (RenderFragment)(dialog =>
            {
                dialog.OpenComponent<DialogTemplates>(97);
                dialog.AddAttribute(98, "Header", (RenderFragment)(header =>
                {
                    header.AddContent(99, " Attenzione ");
                }));
                dialog.AddAttribute(100, "Content", (RenderFragment)(content =>
                {
                    content.AddMarkupContent(101, "<p>Confermi la rimozione degli Articoli Spesa selezionati?</p>");
                }));
                dialog.CloseComponent();
                dialog.AddMarkupContent(102, "\r\n    ");
                dialog.OpenComponent<DialogButtons>(103);
                dialog.AddAttribute(104, "ChildContent", (RenderFragment)(buttons =>
                {
                    buttons.OpenComponent<DialogButton>(105);
                    buttons.AddComponentParameter(106, "Content", "No");
                    buttons.AddComponentParameter(107, "IsPrimary", true);
                    buttons.AddComponentParameter(108, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, RemoveDlgNoButtonClick));
                    buttons.CloseComponent();
                    buttons.AddMarkupContent(109, "\r\n        ");
                    buttons.OpenComponent<DialogButton>(110);
                    buttons.AddComponentParameter(111, "Content", "Si");
                    buttons.AddComponentParameter(112, "IsPrimary", false);
                    buttons.AddComponentParameter(113, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, RemoveDlgSiButtonClick));
                    buttons.CloseComponent();
                }));
                dialog.CloseComponent();
                dialog.AddMarkupContent(114, "\r\n    ");
                dialog.OpenComponent<DialogAnimationSettings>(115);
                dialog.AddComponentParameter(116, "Effect", DialogEffect.None);
                dialog.CloseComponent();
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(117, "\r\n\r\n");

            // Dialogo errori
            builder.OpenComponent<SfDialog>(118);
            builder.AddComponentParameter(119, "Width", "50%");
            builder.AddComponentParameter(120, "Height", "50%");
            builder.AddComponentParameter(121, "IsModal", true);
            // Raised by RemoveDlgSiButtonClick when a delete or the reload fails.
            builder.AddComponentParameter(122, "Visible", ErrorDialogVisibility);
            builder.AddComponentParameter(123, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => ErrorDialogVisibility = value));
            builder.AddAttribute(124, "ChildContent", (RenderFragment)(dialog =>
            {
                dialog.OpenComponent<DialogTemplates>(125);
                dialog.AddAttribute(126, "Header", (RenderFragment)(header =>
                {
                    header.AddContent(127, " Attenzione ");
                }));
                dialog.AddAttribute(128, "Content", (RenderFragment)(content =>
                {
                    content.OpenElement(129, "div");
                    // AddContent encodes the text, so MsgError is shown literally and not as
                    // markup.
                    content.AddContent(130, MsgError);
                    content.CloseElement();
                }));
                dialog.CloseComponent();
                dialog.AddMarkupContent(131, "\r\n    ");
                dialog.OpenComponent<DialogButtons>(132);
                dialog.AddAttribute(133, "ChildContent", (RenderFragment)(buttons =>
                {
                    buttons.OpenComponent<DialogButton>(134);
                    buttons.AddComponentParameter(135, "Content", "OK");
                    buttons.AddComponentParameter(136, "IsPrimary", true);
                    buttons.AddComponentParameter(137, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ErrorDlgOKButtonClick));
                    buttons.CloseComponent();
                }));
                dialog.CloseComponent();
                dialog.AddMarkupContent(138, "\r\n    ");
                dialog.OpenComponent<DialogAnimationSettings>(139);
                dialog.AddComponentParameter(140, "Effect", DialogEffect.None);
                dialog.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Runs once per page instance; the grid appears only after this finishes, because
        /// Array_ArticoliSpesa stays null until then.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            // Must run before the request so the bearer header is present and UserRole is set
            // before the grid branch renders.
            SetHttpTokenAndDb();
            try
            {
                var resultGetData = await Http.GetFromJsonAsync<List<ArticoloSpesa>?>($"api/ArticoliSpesa/GetAll");
                // A null JSON body becomes an empty list, which keeps the page out of the spinner
                // state.
                Array_ArticoliSpesa = resultGetData ?? new List<ArticoloSpesa>();
            }
            catch (Exception ex)
            {
                string err = ex.Message;
                // The exception message is dropped, so a failed fetch shows the same empty grid as
                // an empty table.
                Array_ArticoliSpesa = new List<ArticoloSpesa>();
            }


            // Asks for one more render after the data is assigned.
            await InvokeAsync(() => StateHasChanged()); ;
        }



        /// <summary>
        /// Clears every default header before setting the bearer token, so headers set elsewhere on
        /// this HttpClient are removed. The token, code, name and role are read from static
        /// MauiProgram properties.
        /// </summary>
        protected void SetHttpTokenAndDb()
        {
            Http.DefaultRequestHeaders.Clear();
            Http.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("bearer", MauiProgram.UserToken);
            CodiceUtente = MauiProgram.Codice;
            UserName = MauiProgram.UserName;
            UserRole = MauiProgram.UserRole;
        }

        private void onReservedClick(Microsoft.AspNetCore.Components.Web.MouseEventArgs args)
        {
        // The false argument navigates inside the app without forcing a full page reload.
        NavManager.NavigateTo($"reserved",false);
        }
        private void onAddClick(Microsoft.AspNetCore.Components.Web.MouseEventArgs args)
        {
            // NEW with the placeholder id XXX and variant VVV keeps the same three-part layout
            // that RecordDoubleClickHandler uses for EDIT.
            NavManager.NavigateTo($"addeditarticolospesa/NEW|XXX|VVV",false);
        }
        public void RecordDoubleClickHandler(RecordDoubleClickEventArgs<ArticoloSpesa> args)
        {
            if (UserRole == "U")
            {
                // For example, IDArticolo 12 with Variante "A" navigates to
                // addeditarticolospesa/EDIT|12|A.
                NavManager.NavigateTo($"addeditarticolospesa/EDIT|{args.RowData.IDArticolo}|{args.RowData.Variante}",false);
            }
        }

        /// <summary>
        /// Stores the selection in SelectedRows for RemoveDlgSiButtonClick; with no rows selected,
        /// nothing happens.
        /// </summary>
        private async void onRemoveClick(Microsoft.AspNetCore.Components.Web.MouseEventArgs args)
        {
            SelectedRows = await Grid.GetSelectedRecordsAsync();
            if (SelectedRows.Count > 0)  //Se rimozione selezionato almeno un record...
            {
                RemoveDialogVisibility = true; //chiedere conferma di rimozione
                // Needed because the event callback already re-rendered at the first await, before
                // the dialog flag was set.
                StateHasChanged();
            }
        }

        private void ErrorDlgOKButtonClick()
        {
            // The event callback re-renders after this returns, which hides the dialog.
            ErrorDialogVisibility = false;
        }

        /// <summary>
        /// Clears the grid selection, so the next removal starts from an empty selection instead of
        /// the rows just declined.
        /// </summary>
        private async void RemoveDlgNoButtonClick()
        {
            //Annulla la rimozione
            await Grid.ClearSelectionAsync();
            RemoveDialogVisibility = false;
            StateHasChanged();
        }

        private async void RemoveDlgSiButtonClick(Microsoft.AspNetCore.Components.Web.MouseEventArgs args)
        {
            //Conferma la rimozione
            RemoveDialogVisibility = false;
            // Starts from empty so only this run's errors are shown and the check after the loop
            // knows whether any delete failed.
            MsgError = "";
            if (SelectedRows != null)//ho schiacciato OK = elenco righe selezionate
            {
                if (SelectedRows.Count > 0)//ho schiacciato OK = elenco righe selezionate
                {
                    foreach (ArticoloSpesa rk in SelectedRows)
                    {
                        try
                        {
                            // Sends DELETE to api/ArticoliSpesa/{IDArticolo}/{Variante} and
                            // expects the deleted record back as JSON.
                            var resultPost = await Http.
                                    DeleteFromJsonAsync<ArticoloSpesa?>
                                    ($"api/ArticoliSpesa/{rk.IDArticolo}/{rk.Variante}");


                            // Counts the delete as done only when the returned record has the same
                            // IDArticolo; a null body is replaced by a new ArticoloSpesa before
                            // the comparison.
                            if ((resultPost ?? new ArticoloSpesa()).IDArticolo != rk.IDArticolo)
                            {
                                MsgError = MsgError + "Errore rimozione Articolo Spesa: " + rk.IDArticolo+"/"+rk.Variante+"/" + rk.Descrizione;
                            }
                        }
                        catch (Exception ex)
                        {
                            // The first exception writes the full prefix with id, variant and
                            // description, and later ones add only the description. For example,
                            // two failing rows 7/X/Pane and 9/Y/Latte give "Errore rimozione
                            // Articolo Spesa: 7/X/Pane - Latte".
                            if (MsgError == "")  //Primo Errore
                            {
                                MsgError = MsgError + "Errore rimozione Articolo Spesa: " + rk.IDArticolo+"/"+rk.Variante+"/" + rk.Descrizione;
                            }
                            else
                            {
                                MsgError = MsgError + " - " + rk.Descrizione;
                            }

                        }

                    }//Fine ciclo foreach
                    // When any row failed, the list is not reloaded, so rows deleted in this run
                    // stay in the grid until the page loads the data again.
                    if (MsgError != "")
                    {
                        ErrorDialogVisibility = true;
                    }
                    else
                    {
                        // Riaggiorna l'elenco della grid
                        try
                        {
                            // Reloads the full list from the server after a delete run with no
                            // errors, so the grid shows the server state and not a local edit of
                            // the list.
                            var resultGetData = await Http.GetFromJsonAsync<List<ArticoloSpesa>?>($"api/ArticoliSpesa/GetAll");
                            Array_ArticoliSpesa = resultGetData ?? new List<ArticoloSpesa>();
                        }
                        catch (Exception ex)
                        {
                            MsgError = "Errore lettura Articoli Spesa: " + ex.Message;
                            ErrorDialogVisibility = true;
                        }
                    }
                }
            }


            // Needed because this async void handler continues after the callback's own render;
            // InvokeAsync runs the render on the renderer's dispatcher.
            await InvokeAsync(() => StateHasChanged());
        }


    }
}
