/*
 * Shows a Blazor page that lists the articles of one supplier in a Syncfusion grid. From that grid
 * the user can add or edit an article, delete the checked rows after a confirmation, or download a
 * PDF report. OnInitializedAsync sets the bearer header and loads the supplier dropdown. It then
 * loads articles unless the route value is the "**" placeholder, which means no supplier is
 * chosen. CodiceFornitoreFilter is the shared state that builds every fetch, add, edit and print
 * URL. Deleting runs in two steps: onRemoveClick stores the grid selection in SelectedRows, and
 * the dialog's Si handler later deletes those rows and collects any failures in MsgError for the
 * error dialog.
 */
namespace SolmeRo.Components.Pages.Reserved.AnagraficheForms.Articoli
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Net.Http;
    using System.Net.Http.Json;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Components.Rendering;
    using Microsoft.AspNetCore.Components.Web;
    using Microsoft.JSInterop;
    using Models;
    using Syncfusion.Blazor.Buttons;
    using Syncfusion.Blazor.Grids;
    using Syncfusion.Blazor.DropDowns;
    using Syncfusion.Blazor.Popups;
    using Syncfusion.Blazor.Spinner;
    using System.Net.Http.Headers;

    /// <summary>
    /// The catch-all route parameter binds whatever follows "/articoli/" to ParameterID, and
    /// OnInitializedAsync copies it straight into CodiceFornitoreFilter as the starting supplier
    /// code.
    /// </summary>
    [Layout(typeof(SolmeRo.Components.Layout.AnagraficheLayout))]
    [Route("/articoli/{*ParameterID}")]
    public class ArticoliPage : ComponentBase
    {
        #region InjectSection

        /// <summary>
        /// The JS
        /// </summary>
        [Inject]
        private IJSRuntime JS { get; set; } = default!;

        /// <summary>
        /// The navigation manager
        /// </summary>
        [Inject]
        private NavigationManager NavManager { get; set; } = default!;

        /// <summary>
        /// The HTTP
        /// </summary>
        [Inject]
        private HttpClient Http { get; set; } = default!;

        #endregion

        /// <summary>
        /// Gets or sets the parameter identifier.
        /// </summary>
        /// <value>
        /// The parameter identifier.
        /// </value>
        [Parameter]
        public string ParameterID { get; set; } = string.Empty;

        /// <summary>
        /// The render tree's reference capture replaces this field with the rendered grid.
        /// Selection calls in onRemoveClick and RemoveDlgNoButtonClick therefore act on that
        /// captured instance, which exists only once the loaded branch has rendered.
        /// </summary>
        private SfGrid<Articolo> Grid = new SfGrid<Articolo>();

        // Valore di default del filtro
        private string CodiceFornitoreFilter { get; set; } = "**";
        // Array dei risultati della GetAll (filtrato)
        public List<Articolo> Array_Articoli { get; set; }

        // Righe selezionate
        public List<Articolo> SelectedRows { get; set; }

        // Array per il dropdown dei fornitori
        public List<Fornitore> Array_Fornitori { get; set; }

        // Ruolo utente
        public string UserRole { get; set; } = string.Empty;

        // Codice Utente
        public string CodiceUtente { get; set; } = string.Empty;

        // Nome Utente
        public string UserName { get; set; } = string.Empty;

        // Messaggio di Errore
        private string MsgError = "";

        /// <summary>
        /// The visibility remove dialog
        /// </summary>
        public bool RemoveDialogVisibility;

        /// <summary>
        /// The error dialog visibility
        /// </summary>
        public bool ErrorDialogVisibility;

        /// <summary>
        /// The print wait visible
        /// </summary>
        public bool PrintWaitVisible;

        /// <summary>
        /// The ricerca dati wait visible
        /// </summary>
        public bool RicercaDatiWaitVisible;

        /// <summary>
        /// Builds the page markup.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Every render emits the title, then either the loading spinner or the full page, and
            // always the two dialogs and the search spinner. The sequence numbers are fixed
            // literals so Blazor's diff can match each frame between renders, so any new frame
            // needs its own number.
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Lista Articoli")));
            builder.CloseComponent();

            // Array_Articoli is null only until OnInitializedAsync first assigns it. ApplyFilter
            // and the delete reload always replace it with a list, never with null, so this
            // spinner shows only on the first load.
            if (Array_Articoli == null)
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
                // Visible is hard-coded because this spinner exists only while the null branch is
                // rendered.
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
                builder.AddMarkupContent(17, "<div class=\"row\"><div class=\"col-12 d-flex justify-content-center \"><h1> Lista Articoli</h1></div></div>");

                // Filtro per fornitore
                builder.OpenElement(18, "div");
                builder.AddAttribute(19, "class", "row");
                builder.OpenElement(20, "div");
                builder.AddAttribute(21, "class", "col-8");
                builder.AddMarkupContent(22, "<label class=\"e-form-label\">Fornitore:</label>");
                // The dropdown is bound two-way to CodiceFornitoreFilter. Its value is the
                // supplier's Codice and its shown text is RagioneSociale. Picking a supplier only
                // updates the field, and no data is fetched until "Applica Filtro" is pressed.
                builder.OpenComponent<SfDropDownList<string, Fornitore>>(23);
                builder.AddComponentParameter(24, "EnableVirtualization", true);
                builder.AddComponentParameter(25, "AllowFiltering", true);
                builder.AddComponentParameter(26, "FilterType", Syncfusion.Blazor.DropDowns.FilterType.Contains);
                // Array_Fornitori is assigned in OnInitializedAsync before Array_Articoli leaves
                // null, so it is already set whenever this branch renders.
                builder.AddComponentParameter(27, "DataSource", (IEnumerable<Fornitore>)Array_Fornitori);
                builder.AddComponentParameter(28, "Value", CodiceFornitoreFilter);
                builder.AddComponentParameter(29, "ValueChanged", EventCallback.Factory.Create<string>(this, value => CodiceFornitoreFilter = value));
                builder.AddComponentParameter(30, "ValueExpression", (Expression<Func<string>>)(() => CodiceFornitoreFilter));
                builder.AddAttribute(31, "ChildContent", (RenderFragment)(dropDown =>
                {
                    dropDown.OpenComponent<DropDownListFieldSettings>(32);
                    dropDown.AddComponentParameter(33, "Value", "Codice");
                    dropDown.AddComponentParameter(34, "Text", "RagioneSociale");
                    dropDown.CloseComponent();
                }));
                builder.CloseComponent();
                builder.CloseElement();

                builder.OpenElement(36, "div");
                builder.AddAttribute(37, "class", "col-4");
                builder.AddMarkupContent(38, "<label class=\"e-form-label\"></label>");
                builder.OpenComponent<SfButton>(39);
                builder.AddComponentParameter(40, "style", "width:100%");
                builder.AddComponentParameter(41, "IsPrimary", true);
                // The filter button reloads the grid for whatever supplier code is in the dropdown
                // when it is clicked.
                builder.AddComponentParameter(42, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onApplyFilterClick));
                builder.AddAttribute(43, "ChildContent", (RenderFragment)(button => button.AddContent(44, "Applica Filtro")));
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();

                // Pulsanti Aggiungi / Rimuovi / Stampa
                builder.OpenElement(46, "div");
                builder.AddAttribute(47, "class", "row mt-3");

                builder.OpenElement(48, "div");
                builder.AddAttribute(49, "class", "col-xs-1 col-sm-1 col-lg-1 col-md-1");
                builder.OpenComponent<SfButton>(50);
                builder.AddComponentParameter(51, "title", "Aggiungi");
                builder.AddComponentParameter(52, "IconCss", "fa fa-add");
                builder.AddComponentParameter(53, "CssClass", "e-small e-round mb-1");
                builder.AddComponentParameter(54, "IsPrimary", true);
                // Add navigates only when a real supplier is selected; see onAddClick.
                builder.AddComponentParameter(55, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onAddClick));
                builder.CloseComponent();
                builder.CloseElement();

                builder.OpenElement(57, "div");
                builder.AddAttribute(58, "class", "col-xs-1 col-sm-1 col-lg-1 col-md-1");
                builder.OpenComponent<SfButton>(59);
                builder.AddComponentParameter(60, "title", "Rimuovi");
                builder.AddComponentParameter(61, "IconCss", "fa fa-trash");
                builder.AddComponentParameter(62, "CssClass", "e-small e-round mb-1");
                builder.AddComponentParameter(63, "IsPrimary", true);
                // Remove opens the confirmation dialog only when at least one row is checked.
                builder.AddComponentParameter(64, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onRemoveClick));
                builder.CloseComponent();
                builder.CloseElement();

                builder.OpenElement(66, "div");
                builder.AddAttribute(67, "class", "col-xs-10 col-sm-10 col-lg-10 col-md-10 text-end");
                builder.OpenComponent<SfButton>(68);
                builder.AddComponentParameter(69, "title", "Stampa");
                builder.AddComponentParameter(70, "IconCss", "fa fa-print");
                builder.AddComponentParameter(71, "CssClass", "e-small e-round mb-1");
                builder.AddComponentParameter(72, "IsPrimary", true);
                // Print downloads the PDF report for the selected supplier, or opens the error
                // dialog if none is chosen.
                builder.AddComponentParameter(73, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onPrintClick));
                builder.CloseComponent();
                builder.CloseElement();

                builder.CloseElement();

                // Griglia degli articoli
                builder.OpenComponent<SfGrid<Articolo>>(75);
                // The grid is given the whole list, so paging, sorting and filtering run in the
                // client over the rows of the last fetch.
                builder.AddComponentParameter(76, "DataSource", (IEnumerable<Articolo>)Array_Articoli);
                builder.AddComponentParameter(77, "AllowPaging", true);
                builder.AddComponentParameter(78, "AllowFiltering", true);
                builder.AddComponentParameter(79, "AllowSorting", true);
                builder.AddAttribute(80, "ChildContent", (RenderFragment)(grid =>
                {
                    grid.OpenComponent<GridFilterSettings>(81);
                    grid.AddComponentParameter(82, "Type", Syncfusion.Blazor.Grids.FilterType.Menu);
                    grid.CloseComponent();

                    grid.OpenComponent<GridPageSettings>(84);
                    // Rows are shown 20 per page, and passing true for PageSizes lets the user
                    // choose a different page size.
                    grid.AddComponentParameter(85, "PageSize", 20);
                    grid.AddComponentParameter(86, "PageSizes", (object)true);
                    grid.CloseComponent();

                    grid.OpenComponent<GridSelectionSettings>(88);
                    // Rows are selected only through the checkbox column, several at once, and the
                    // selection is kept across pages. GetSelectedRecordsAsync in onRemoveClick
                    // reads this selection.
                    grid.AddComponentParameter(89, "CheckboxOnly", true);
                    grid.AddComponentParameter(90, "PersistSelection", true);
                    grid.AddComponentParameter(91, "Type", SelectionType.Multiple);
                    grid.CloseComponent();

                    grid.OpenComponent<GridEvents<Articolo>>(93);
                    // Double-clicking a row opens it for editing through RecordDoubleClickHandler.
                    grid.AddComponentParameter(94, "OnRecordDoubleClick", EventCallback.Factory.Create<RecordDoubleClickEventArgs<Articolo>>(this, RecordDoubleClickHandler));
                    grid.CloseComponent();

                    grid.OpenComponent<GridColumns>(96);
                    grid.AddAttribute(97, "ChildContent", (RenderFragment)(columns =>
                    {
                        columns.OpenComponent<GridColumn>(98);
                        columns.AddComponentParameter(99, "Type", ColumnType.CheckBox);
                        columns.AddComponentParameter(100, "AllowFiltering", false);
                        columns.AddComponentParameter(101, "AllowSorting", false);
                        columns.AddComponentParameter(102, "Width", "50");
                        columns.CloseComponent();

                        columns.OpenComponent<GridColumn>(104);
                        // The ID field appears under the header "Codice" and is the value put into
                        // the edit and delete URLs.
                        columns.AddComponentParameter(105, "Field", "ID");
                        columns.AddComponentParameter(106, "HeaderText", "Codice");
                        columns.AddComponentParameter(107, "TextAlign", TextAlign.Right);
                        columns.AddComponentParameter(108, "Width", "10%");
                        columns.CloseComponent();

                        columns.OpenComponent<GridColumn>(110);
                        columns.AddComponentParameter(111, "Field", "Descrizione");
                        columns.AddComponentParameter(112, "HeaderText", "Descrizione");
                        columns.AddComponentParameter(113, "TextAlign", TextAlign.Right);
                        columns.AddComponentParameter(114, "Width", "40%");
                        columns.CloseComponent();

                        columns.OpenComponent<GridColumn>(116);
                        columns.AddComponentParameter(117, "Field", "Aggiuntiva");
                        columns.AddComponentParameter(118, "HeaderText", "Aggiuntiva");
                        columns.AddComponentParameter(119, "Width", "20%");
                        columns.CloseComponent();

                        columns.OpenComponent<GridColumn>(121);
                        columns.AddComponentParameter(122, "Field", "IDUm1");
                        columns.AddComponentParameter(123, "HeaderText", "UM");
                        columns.AddComponentParameter(124, "TextAlign", TextAlign.Right);
                        columns.AddComponentParameter(125, "Width", "10%");
                        columns.CloseComponent();

                        columns.OpenComponent<GridColumn>(127);
                        columns.AddComponentParameter(128, "Field", "IDTipoIVA");
                        columns.AddComponentParameter(129, "HeaderText", "IVA");
                        columns.AddComponentParameter(130, "TextAlign", TextAlign.Right);
                        columns.AddComponentParameter(131, "Width", "10%");
                        columns.CloseComponent();

                        columns.OpenComponent<GridColumn>(133);
                        columns.AddComponentParameter(134, "Field", "PrezzoBase");
                        // "C2" shows the base price as currency with two decimals, using the
                        // current culture's symbol and separators.
                        columns.AddComponentParameter(135, "Format", "C2");
                        columns.AddComponentParameter(136, "HeaderText", "Prz.Base");
                        columns.AddComponentParameter(137, "Width", "10%");
                        columns.CloseComponent();
                    }));
                    grid.CloseComponent();
                }));
                // The capture runs whenever the grid renders and keeps the Grid field pointing at
                // the live component.
                builder.AddComponentReferenceCapture(138, reference => Grid = (SfGrid<Articolo>)reference);
                builder.CloseComponent();

                builder.CloseElement();

                builder.OpenElement(139, "div");
                builder.AddAttribute(140, "class", "spin-row");
                builder.OpenComponent<SfSpinner>(141);
                builder.AddComponentParameter(142, "Size", "80");
                builder.AddComponentParameter(143, "Label", "Stampa in Corso...");
                builder.AddComponentParameter(144, "Type", SpinnerType.Bootstrap4);
                // The print spinner exists only in the loaded branch and is toggled by
                // onPrintClick around the report request.
                builder.AddComponentParameter(145, "Visible", PrintWaitVisible);
                builder.CloseComponent();
                builder.CloseElement();
            }

            // Dialog conferma rimozione
            builder.OpenComponent<SfDialog>(146);
            // The confirmation dialog is modal and is driven by RemoveDialogVisibility, which
            // onRemoveClick sets.
            builder.AddComponentParameter(147, "Width", "50%");
            builder.AddComponentParameter(148, "Height", "50%");
            builder.AddComponentParameter(149, "IsModal", true);
            builder.AddComponentParameter(150, "Visible", RemoveDialogVisibility);
            // VisibleChanged writes back when the dialog closes itself, so the field stays in step
            // and the dialog can be opened again.
            builder.AddComponentParameter(151, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => RemoveDialogVisibility = value));
            builder.AddAttribute(152, "ChildContent", (RenderFragment)(dialog =>
            {
                dialog.OpenComponent<DialogTemplates>(153);
                dialog.AddAttribute(154, "Header", (RenderFragment)(header => header.AddContent(155, " Attenzione ")));
                dialog.AddAttribute(156, "Content", (RenderFragment)(content => content.AddMarkupContent(157, "<p>Confermi la rimozione degli Articoli selezionati?</p>")));
                dialog.CloseComponent();

                dialog.OpenComponent<DialogButtons>(159);
                dialog.AddAttribute(160, "ChildContent", (RenderFragment)(buttons =>
                {
                    buttons.OpenComponent<DialogButton>(161);
                    buttons.AddComponentParameter(162, "Content", "No");
                    buttons.AddComponentParameter(163, "IsPrimary", true);
                    // "No" cancels the deletion and clears the grid's checkboxes.
                    buttons.AddComponentParameter(164, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, RemoveDlgNoButtonClick));
                    buttons.CloseComponent();

                    buttons.OpenComponent<DialogButton>(166);
                    buttons.AddComponentParameter(167, "Content", "Si");
                    buttons.AddComponentParameter(168, "IsPrimary", false);
                    // "Si" deletes every row stored in SelectedRows.
                    buttons.AddComponentParameter(169, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, RemoveDlgSiButtonClick));
                    buttons.CloseComponent();
                }));
                dialog.CloseComponent();

                dialog.OpenComponent<DialogAnimationSettings>(171);
                dialog.AddComponentParameter(172, "Effect", DialogEffect.None);
                dialog.CloseComponent();
            }));
            builder.CloseComponent();

            // Dialog errore
            builder.OpenComponent<SfDialog>(174);
            // The error dialog shows MsgError, which the delete handler or the print guard fills.
            builder.AddComponentParameter(175, "Width", "50%");
            builder.AddComponentParameter(176, "Height", "50%");
            builder.AddComponentParameter(177, "IsModal", true);
            builder.AddComponentParameter(178, "Visible", ErrorDialogVisibility);
            builder.AddComponentParameter(179, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => ErrorDialogVisibility = value));
            builder.AddAttribute(180, "ChildContent", (RenderFragment)(dialog =>
            {
                dialog.OpenComponent<DialogTemplates>(181);
                dialog.AddAttribute(182, "Header", (RenderFragment)(header => header.AddContent(183, " Attenzione ")));
                dialog.AddAttribute(184, "Content", (RenderFragment)(content =>
                {
                    content.OpenElement(185, "div");
                    // MsgError is read at render time, so the dialog shows whatever text was built
                    // before ErrorDialogVisibility was set.
                    content.AddContent(186, MsgError);
                    content.CloseElement();
                }));
                dialog.CloseComponent();

                dialog.OpenComponent<DialogButtons>(188);
                dialog.AddAttribute(189, "ChildContent", (RenderFragment)(buttons =>
                {
                    buttons.OpenComponent<DialogButton>(190);
                    buttons.AddComponentParameter(191, "Content", "OK");
                    buttons.AddComponentParameter(192, "IsPrimary", true);
                    buttons.AddComponentParameter(193, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ErrorDlgOKButtonClick));
                    buttons.CloseComponent();
                }));
                dialog.CloseComponent();

                dialog.OpenComponent<DialogAnimationSettings>(195);
                dialog.AddComponentParameter(196, "Effect", DialogEffect.None);
                dialog.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenElement(198, "div");
            builder.AddAttribute(199, "class", "spin-row");
            builder.OpenComponent<SfSpinner>(200);
            builder.AddComponentParameter(201, "Size", "80");
            builder.AddComponentParameter(202, "Label", "Ricerca Dati in Corso...");
            builder.AddComponentParameter(203, "Type", SpinnerType.Bootstrap4);
            // The search spinner sits outside both branches and shows while ApplyFilter's request
            // is running, on top of the emptied grid.
            builder.AddComponentParameter(204, "Visible", RicercaDatiWaitVisible);
            builder.CloseComponent();
            builder.CloseElement();
        }

        /// <summary>
        /// Called when [initialized asynchronous].
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            // ParameterID serve per il filtro iniziale, se passato dalla pagina
            CodiceFornitoreFilter = ParameterID;
            // This must run before the first request, because it sets the Authorization header
            // that every later call on Http sends.
            SetHttpTokenAndDb();

            // Carica tutti i fornitori GetAll
            var conti4 = await Http.GetFromJsonAsync<List<Fornitore>>("api/Fornitori/GetAll/N");
            Array_Fornitori = conti4 ?? new List<Fornitore>();

            // For the "**" placeholder an empty list is set in place of a fetch, so the page
            // renders with an empty grid and waits for a supplier to be chosen. Any other value,
            // including an empty one, goes through ApplyFilter.
            if (CodiceFornitoreFilter == "**")
            {
                Array_Articoli = new List<Articolo>(); // Inizializza vuoto
                await InvokeAsync(StateHasChanged);
            }
            else
            {
                await ApplyFilter();
            }

            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Called when [apply filter click].
        /// </summary>
        /// <param name="args">The <see cref="MouseEventArgs"/> instance containing the event data.</param>
        private async void onApplyFilterClick(MouseEventArgs args)
        {
            // The click handler only delegates to ApplyFilter, which does all state and render
            // updates.
            await ApplyFilter();
        }

        private async Task ApplyFilter()
        {
            // The list is reset to an empty one rather than null, so the page stays rendered with
            // an empty grid and the search spinner during the request.
            Array_Articoli = new List<Articolo>();
            RicercaDatiWaitVisible = true;
            await InvokeAsync(StateHasChanged);

            try
            {
                // The supplier code goes into the URL path as it is; for example, "F01" requests
                // "api/Articoli/GetAll/F01".
                var articoli = await Http.GetFromJsonAsync<List<Articolo>>($"api/Articoli/GetAll/{CodiceFornitoreFilter}");
                Array_Articoli = articoli ?? new List<Articolo>();
            }
            catch (Exception e)
            {
                // Any failure leaves the grid empty without opening the error dialog.
                var errore = e.Message;
                Array_Articoli = new List<Articolo>();
            }

            // The spinner is hidden whether the request worked or failed, because the catch does
            // not return early.
            RicercaDatiWaitVisible = false;
            await InvokeAsync(StateHasChanged);
        }

        // Sets the authorization token and db for the Http request
        protected void SetHttpTokenAndDb()
        {
            // Clear removes all default headers from this HttpClient, not only Authorization,
            // before the bearer token from MauiProgram is set. The header then applies to every
            // later request sent through this client.
            Http.DefaultRequestHeaders.Clear();
            Http.DefaultRequestHeaders.Authorization =
                new AuthenticationHeaderValue("bearer", MauiProgram.UserToken);

            // The user's code, name and role are copied from MauiProgram into the page's
            // properties.
            CodiceUtente = MauiProgram.Codice;
            UserName = MauiProgram.UserName;
            UserRole = MauiProgram.UserRole;
        }

        // Navigate to the reserved page
        private void onReservedClick(MouseEventArgs args)
        {
            NavManager.NavigateTo("reserved");
        }

        // Inserimento: apre la pagina "Articolo" vuota
        private void onAddClick(MouseEventArgs args)
        {
            // With no supplier, or the "**" placeholder, nothing happens and no message is shown.
            // For "F01" the target is "addeditarticolo/NEW|F01|XXX".
            if (CodiceFornitoreFilter != null && CodiceFornitoreFilter != "**")
            {
                NavManager.NavigateTo("addeditarticolo/NEW|" + CodiceFornitoreFilter + "|XXX");
            }
        }
        
        /// <summary>
        /// Records the double click handler.
        /// </summary>
        /// <param name="args">The <see cref="RecordDoubleClickEventArgs{Articolo}"/> instance containing the event data.</param>
        public void RecordDoubleClickHandler(Syncfusion.Blazor.Grids.RecordDoubleClickEventArgs<Articolo> args)
        {
            // The URL uses the current dropdown value, which can differ from the supplier whose
            // rows are listed if the dropdown changed without applying. For supplier "F01" and row
            // 123 the target is "addeditarticolo/EDIT|F01|123".
            NavManager.NavigateTo("addeditarticolo/EDIT|" + CodiceFornitoreFilter + "|" + args.RowData.ID); 
        }

        // Fn OnRemoveClick
        private async void onRemoveClick(MouseEventArgs args)
        {
            // This snapshot of the checked rows is what RemoveDlgSiButtonClick deletes later. With
            // nothing checked the dialog stays closed and nothing else happens.
            SelectedRows = await Grid.GetSelectedRecordsAsync();

            if (SelectedRows.Count > 0)
            {
                RemoveDialogVisibility = true;
            }
            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Handles the OK button click
        /// </summary>
        private void ErrorDlgOKButtonClick()
        {
            // Hiding the dialog is enough because the EventCallback re-renders after this handler
            // returns.
            ErrorDialogVisibility = false;
        }

        /// <summary>
        /// Handles the click handler when the NO button in the remove dialog has been clicked
        /// </summary>
        private async void RemoveDlgNoButtonClick()
        {
            // Clearing the selection unchecks the rows. SelectedRows keeps the old snapshot, but
            // the next onRemoveClick overwrites it before the dialog can open again.
            await Grid.ClearSelectionAsync();
            RemoveDialogVisibility = false;
            await InvokeAsync(StateHasChanged);
        }

        // Dialog remove conferma
        private async void RemoveDlgSiButtonClick(MouseEventArgs args)
        {
            // The dialog is hidden and old error text cleared before the deletes, so MsgError
            // holds only failures from this batch.
            RemoveDialogVisibility = false;
            MsgError = "";

            if (SelectedRows != null && SelectedRows.Count > 0)
            {
                foreach (var riga in SelectedRows)
                {
                    try
                    {
                        // Rows are deleted one at a time, in order. A delete counts as done only
                        // when the returned Articolo has the same ID as the row. A null body is
                        // swapped for an empty Articolo, and that empty Articolo's ID is what gets
                        // compared.
                        var result = await Http.DeleteFromJsonAsync<Articolo>($"api/Articoli/{riga.ID}");
                        var ok = result ?? new Articolo();

                        if (ok.ID != riga.ID)
                        {
                            // An ID mismatch always adds the full prefix with no separator. Two
                            // mismatches on A and B give "Errore rimozione Articolo: AErrore
                            // rimozione Articolo: B".
                            MsgError = MsgError + "Errore rimozione Articolo: " + riga.Descrizione;
                        }
                    }
                    catch (Exception)
                    {
                        // An exception uses the prefix only for the first failure and " - " after
                        // that. Exceptions on A then B give "Errore rimozione Articolo: A - B".
                        if (MsgError == "")
                        {
                            MsgError = MsgError + "Errore rimozione Articolo: " + riga.Descrizione;
                        }
                        else
                        {
                            MsgError = MsgError + " - " + riga.Descrizione;
                        }
                    }
                }

                // If any delete failed, the error dialog opens and the list is not reloaded, so
                // rows that were deleted stay in the grid until the filter is applied again.
                if (MsgError != "")
                {
                    ErrorDialogVisibility = true;
                }
                else
                {
                    // Ricarica la lista rispetto al fornitore selezionato
                    try
                    {
                        // After a clean batch the grid reloads for the current supplier code. A
                        // failed reload is swallowed and the old list stays.
                        var articoli = await Http.GetFromJsonAsync<List<Articolo>>($"api/Articoli/GetAll/{CodiceFornitoreFilter}");
                        Array_Articoli = articoli ?? new List<Articolo>();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            // One render at the end shows the closed confirmation dialog together with either the
            // error dialog or the reloaded grid.
            await InvokeAsync(StateHasChanged);
        }

        // Print
        private async void onPrintClick(MouseEventArgs args)
        {
            // Printing needs a real supplier code, the same rule onAddClick uses.
            if (CodiceFornitoreFilter != null && CodiceFornitoreFilter != "**")
            {
                PrintWaitVisible = true;
                await InvokeAsync(StateHasChanged);

                string strPDF;
                try
                {
                    // The report body is read as a plain string and passed unchanged to the
                    // JavaScript download.
                    strPDF = await Http.GetStringAsync($"/api/Articoli/GetListReport/{CodiceFornitoreFilter}/PDF");
                }
                catch (Exception)
                {
                    // If the request fails, the spinner is hidden and the handler returns without
                    // a message.
                    PrintWaitVisible = false;
                    await InvokeAsync(StateHasChanged);
                    return;
                }

                // The spinner is hidden before the JavaScript call, so it does not stay visible
                // while the file is saved.
                PrintWaitVisible = false;
                await InvokeAsync(StateHasChanged);

                try
                {
                    // This calls a page-level JavaScript function named "saveAsFile" with the file
                    // name and the report string. Any interop failure is ignored.
                    await JS.InvokeAsync<object>("saveAsFile", "Articoli.pdf", strPDF);
                }
                catch (Exception)
                {
                }
            }
            else
            {
                // This branch runs before any await, so the render that EventCallback triggers
                // after the handler returns already shows the error dialog. The filter is also
                // reset to the "**" placeholder.
                CodiceFornitoreFilter = "**";
                MsgError = "Seleziona un Fornitore prima di eseguire la Stampa";
                ErrorDialogVisibility = true;
            }
        }
    }
}
