/*
 * Lists bank records in a Syncfusion grid and lets the user add, edit or delete them through a
 * remote API. On initialization the page puts a bearer token from static MauiProgram values on the
 * injected HttpClient and loads the list from api/Banche; until that finishes the render tree
 * shows a spinner instead of the grid. Add and row double-click navigate to the addeditbanca page
 * with a mode and a code. Remove reads the checked rows from the captured grid, keeps them in
 * SelectedRows and opens a confirmation dialog, whose Yes button deletes each row by code and then
 * either reloads the list or shows the collected failures in an error dialog.
 */
using SolmeRo.Components.Layout;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Models;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.Grids;
using Syncfusion.Blazor.Popups;
using Syncfusion.Blazor.Spinner;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Threading.Tasks;

namespace SolmeRo.Components.Pages.Reserved.TabelleForms.Banche
{
    [Route("/banche")]
    [Layout(typeof(TabelleLayout))]
    public class BanchePage : ComponentBase
    {
        [Inject]
        private IJSRuntime JS { get; set; }

        [Inject]
        private NavigationManager NavManager { get; set; }

        [Inject]
        private HttpClient Http { get; set; }

        /// <summary>
        /// Replaced by the rendered grid instance through the reference capture in BuildRenderTree
        /// each time the grid branch renders; onRemoveClick and the No button call selection
        /// methods on whatever instance it holds at that moment.
        /// </summary>
        private SfGrid<Banca> Grid = new SfGrid<Banca>();

        public string UserRole { get; set; } = string.Empty;

        public string CodiceUtente { get; set; } = string.Empty;

        public string UserName { get; set; } = string.Empty;

        /// <summary>
        /// Built up by RemoveDlgSiButtonClick, one fragment per failed deletion, and shown in the
        /// error dialog; an empty string means every deletion succeeded.
        /// </summary>
        private string MsgError = "";

        /// <summary>
        /// Null only before OnInitializedAsync finishes; both its success and its failure path
        /// assign a list, so the spinner branch of the render tree disappears after the first load
        /// even when the request throws.
        /// </summary>
        public List<Banca> Array_Banche { get; set; }

        /// <summary>
        /// Bound two-way to the confirmation dialog, so it also turns false when the dialog closes
        /// itself, not only through the No and Yes handlers.
        /// </summary>
        public bool RemoveDialogVisibility = false;

        public bool ErrorDialogVisibility = false;



        /// <summary>
        /// Snapshot of the checked rows taken when Remove is pressed; the Yes handler deletes from
        /// this list rather than querying the grid again.
        /// </summary>
        public List<Banca>? SelectedRows { get; set; }


        /// <summary>
        /// Builds the markup by hand with fixed sequence numbers; Blazor diffs renders by these
        /// numbers, so each call site must keep its own constant number and a new element needs a
        /// number not used elsewhere in this method.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Lista Banche")));
            builder.CloseComponent();

            // A null list shows an 80-pixel spinner in a 500px-high row; once the list exists,
            // even empty, the buttons and grid render instead.
            if (Array_Banche == null)
            {
                //Spinner di attesa durante la lettura dei dati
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
                builder.AddMarkupContent(17, "<div class=\"row\"><div class=\"col-12 d-flex justify-content-center \"><h1>Lista Banche</h1></div></div>\r\n\r\n\r\n\r\n        ");

                //Pulsanti Aggiungi e Rimuovi
                builder.OpenElement(18, "div");
                builder.AddAttribute(19, "class", "row");

                builder.OpenElement(20, "div");
                builder.AddAttribute(21, "class", "col-xs-1 col-sm-1 col-lg-1 col-md-1");
                builder.OpenComponent<SfButton>(22);
                builder.AddComponentParameter(23, "title", "Aggiungi");
                builder.AddComponentParameter(24, "IconCss", "fa fa-add");
                builder.AddComponentParameter(25, "CssClass", "e-small e-round mb-1");
                builder.AddComponentParameter(26, "IsPrimary", true);
                // The Add button does not touch the grid; it only navigates to the edit page in
                // creation mode.
                builder.AddComponentParameter(27, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onAddClick));
                builder.CloseComponent();
                builder.CloseElement();

                builder.AddMarkupContent(28, "\r\n\r\n            ");

                builder.OpenElement(29, "div");
                builder.AddAttribute(30, "class", "col-xs-1 col-sm-1 col-lg-1 col-md-1");
                builder.OpenComponent<SfButton>(31);
                builder.AddComponentParameter(32, "title", "Rimuovi");
                builder.AddComponentParameter(33, "IconCss", "fa fa-trash");
                builder.AddComponentParameter(34, "CssClass", "e-small e-round mb-1");
                builder.AddComponentParameter(35, "IsPrimary", true);
                // Remove only opens the confirmation dialog when at least one row is checked; the
                // deletion itself happens in RemoveDlgSiButtonClick.
                builder.AddComponentParameter(36, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onRemoveClick));
                builder.CloseComponent();
                builder.CloseElement();

                builder.CloseElement();
                builder.AddMarkupContent(37, "\r\n\r\n        ");

                //Griglia delle Banche
                builder.OpenComponent<SfGrid<Banca>>(38);
                // The grid pages, sorts and filters this in-memory list on the client; replacing
                // Array_Banche with a new list and re-rendering is how the grid picks up a reload.
                builder.AddComponentParameter(39, "DataSource", Array_Banche);
                builder.AddComponentParameter(40, "AllowPaging", true);
                builder.AddComponentParameter(41, "AllowSorting", true);
                builder.AddComponentParameter(42, "AllowFiltering", true);
                builder.AddAttribute(43, "ChildContent", (RenderFragment)(grid =>
                {
                    grid.OpenComponent<GridFilterSettings>(44);
                    grid.AddComponentParameter(45, "Type", FilterType.Menu);
                    grid.CloseComponent();
                    grid.AddMarkupContent(46, "\r\n            ");

                    grid.OpenComponent<GridPageSettings>(47);
                    grid.AddComponentParameter(48, "PageSize", 20);
                    // Boxed as object to match the parameter's type; true turns on the page-size
                    // selector next to the fixed default of 20 rows per page.
                    grid.AddComponentParameter(49, "PageSizes", (object)true);
                    grid.CloseComponent();
                    grid.AddMarkupContent(50, "\r\n            ");

                    grid.OpenComponent<GridSelectionSettings>(51);
                    // Rows are selected only through the checkbox column, several at a time, and
                    // PersistSelection asks the grid to keep the selection across paging, so
                    // Remove can see rows checked on other pages.
                    grid.AddComponentParameter(52, "CheckboxOnly", true);
                    grid.AddComponentParameter(53, "PersistSelection", true);
                    grid.AddComponentParameter(54, "Type", SelectionType.Multiple);
                    grid.CloseComponent();
                    grid.AddMarkupContent(55, "\r\n            ");

                    grid.OpenComponent<GridEvents<Banca>>(56);
                    // Double-clicking a row opens it for editing, independently of the checkbox
                    // selection.
                    grid.AddComponentParameter(57, "OnRecordDoubleClick", EventCallback.Factory.Create<RecordDoubleClickEventArgs<Banca>>(this, RecordDoubleClickHandler));
                    grid.CloseComponent();
                    grid.AddMarkupContent(58, "\r\n            ");

                    grid.OpenComponent<GridColumns>(59);
                    grid.AddAttribute(60, "ChildContent", (RenderFragment)(columns =>
                    {
                        columns.OpenComponent<GridColumn>(61);
                        columns.AddComponentParameter(62, "Type", ColumnType.CheckBox);
                        columns.AddComponentParameter(63, "AllowFiltering", false);
                        columns.AddComponentParameter(64, "AllowSorting", false);
                        columns.AddComponentParameter(65, "Width", "50");
                        columns.CloseComponent();
                        columns.AddMarkupContent(66, "\r\n                ");

                        columns.OpenComponent<GridColumn>(67);
                        // The Field strings must match the Banca property names exactly, since the
                        // grid binds columns by name.
                        columns.AddComponentParameter(68, "Field", "Codice");
                        columns.AddComponentParameter(69, "HeaderText", "Codice");
                        columns.AddComponentParameter(70, "TextAlign", TextAlign.Right);
                        columns.AddComponentParameter(71, "Width", "10%");
                        columns.CloseComponent();
                        columns.AddMarkupContent(72, "\r\n                ");

                        columns.OpenComponent<GridColumn>(73);
                        columns.AddComponentParameter(74, "Field", "Descrizione");
                        columns.AddComponentParameter(75, "HeaderText", "Descrizione");
                        columns.AddComponentParameter(76, "TextAlign", TextAlign.Right);
                        columns.AddComponentParameter(77, "Width", "40%");
                        columns.CloseComponent();
                        columns.AddMarkupContent(78, "\r\n                ");

                        columns.OpenComponent<GridColumn>(79);
                        columns.AddComponentParameter(80, "Field", "ABI");
                        columns.AddComponentParameter(81, "HeaderText", "ABI");
                        columns.AddComponentParameter(82, "Width", "25%");
                        columns.CloseComponent();
                        columns.AddMarkupContent(83, "\r\n                ");

                        columns.OpenComponent<GridColumn>(84);
                        columns.AddComponentParameter(85, "Field", "CAB");
                        columns.AddComponentParameter(86, "HeaderText", "CAB");
                        columns.AddComponentParameter(87, "TextAlign", TextAlign.Right);
                        columns.AddComponentParameter(88, "Width", "25%");
                        columns.CloseComponent();
                    }));
                    grid.CloseComponent();
                }));
                // Captured after the grid is created so Grid refers to the live component used by
                // GetSelectedRecordsAsync and ClearSelectionAsync.
                builder.AddComponentReferenceCapture(89, reference => Grid = (SfGrid<Banca>)reference);
                builder.CloseComponent();

                builder.CloseElement();
            }

            //Box di conferma rimozione
            builder.OpenComponent<SfDialog>(90);
            builder.AddComponentParameter(91, "Width", "50%");
            builder.AddComponentParameter(92, "Height", "50%");
            builder.AddComponentParameter(93, "IsModal", true);
            // Visible and VisibleChanged together form a two-way binding: the page opens the
            // dialog by setting the field, and a close from inside the dialog writes false back.
            builder.AddComponentParameter(94, "Visible", RemoveDialogVisibility);
            builder.AddComponentParameter(95, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => RemoveDialogVisibility = value));
            builder.AddAttribute(96, "ChildContent", (RenderFragment)(dialog =>
            {
                dialog.OpenComponent<DialogTemplates>(97);
                dialog.AddAttribute(98, "Header", (RenderFragment)(header => header.AddContent(99, " Attenzione ")));
                // The dialog does not list the banks; the rows it refers to are the ones stored in
                // SelectedRows when Remove was pressed.
                dialog.AddAttribute(100, "Content", (RenderFragment)(content => content.AddMarkupContent(101, "<p>Confermi la rimozione delle Banche selezionate?</p>")));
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

            //Box messaggio di errore
            builder.OpenComponent<SfDialog>(118);
            builder.AddComponentParameter(119, "Width", "50%");
            builder.AddComponentParameter(120, "Height", "50%");
            builder.AddComponentParameter(121, "IsModal", true);
            builder.AddComponentParameter(122, "Visible", ErrorDialogVisibility);
            builder.AddComponentParameter(123, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => ErrorDialogVisibility = value));
            builder.AddAttribute(124, "ChildContent", (RenderFragment)(dialog =>
            {
                dialog.OpenComponent<DialogTemplates>(125);
                dialog.AddAttribute(126, "Header", (RenderFragment)(header => header.AddContent(127, " Attenzione ")));
                dialog.AddAttribute(128, "Content", (RenderFragment)(content =>
                {
                    content.OpenElement(129, "div");
                    // Added as text content, so the messages collected in RemoveDlgSiButtonClick
                    // appear as typed and are not parsed as markup.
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

        protected override async Task OnInitializedAsync()
        {
            //La funzione SetHttpTokenAndDb legge i valori del client http e riformatta il token
            //in base a quanto richiesto da url di chiamata 
            SetHttpTokenAndDb();

            //Legge le banche dal server
            try
            {
                // The first render happens while this request is pending, which is when the
                // spinner is visible; a null JSON body is turned into an empty list on the next
                // line.
                var leggibanche = await Http.GetFromJsonAsync<List<Banca>>("api/Banche");

                Array_Banche = leggibanche ?? new List<Banca>();
            }
            catch (Exception e)
            {
                // Any failure, such as a network error, a non-success status or invalid JSON,
                // leaves the page with an empty grid and no error dialog.
                string Msg = e.Message;
                Array_Banche = new List<Banca>();
            }

            // Asks for a render so the grid replaces the spinner as soon as the list is assigned.
            await InvokeAsync(StateHasChanged);
        }

        protected void SetHttpTokenAndDb()
        {
            // Clearing first removes every default header on the injected client, so only the
            // Authorization header set next goes out with later requests made through it.
            Http.DefaultRequestHeaders.Clear();
            // The token is read from a static field on MauiProgram, so it must be set before this
            // page initializes, otherwise the header carries whatever value that field holds.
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
            // The route segment carries a mode and a code joined by a vertical bar; here the mode
            // is NEW with a fixed code placeholder.
            NavManager.NavigateTo("addeditbanca/NEW|XXX");
        }

        public void RecordDoubleClickHandler(Syncfusion.Blazor.Grids.RecordDoubleClickEventArgs<Banca> args)
        {
            // Same route shape in edit mode: a row whose Codice is 01 navigates to
            // addeditbanca/EDIT|01.
            NavManager.NavigateTo("addeditbanca/EDIT|" + args.RowData.Codice);
        }


        /// <summary>
        /// Must run after the grid has rendered, since it asks the grid captured in Grid for the
        /// checked records.
        /// </summary>
        private async void onRemoveClick(MouseEventArgs args)
        {
            //1. Leggo selezione
            SelectedRows = await Grid!.GetSelectedRecordsAsync();
            //2. Apro Box conferma eliminazione

            if (SelectedRows.Count() > 0)
                RemoveDialogVisibility = true;
            // Re-renders even when nothing is selected, in which case the dialog stays closed.
            await InvokeAsync(StateHasChanged);

        }

        void ErrorDlgOKButtonClick()
        {
            //Cancello Messaggio di Errore e chiudo il box messaggio
            ErrorDialogVisibility = false;
        }

        /// <summary>
        /// Clearing the grid selection on No means a later Remove starts from no checked rows.
        /// </summary>
        private async void RemoveDlgNoButtonClick()
        {
            //Non eseguo la cancellazione e richiudo il box di cancellazione
            //della Banca
            await Grid!.ClearSelectionAsync();
            // Closing happens after the selection is cleared; SelectedRows keeps the old snapshot
            // until the next Remove overwrites it.
            RemoveDialogVisibility = false;
            await InvokeAsync(StateHasChanged);
        }

        private async void RemoveDlgSiButtonClick(MouseEventArgs args)
        {
            //E' stata data la conferma di cancellazioni delle Banche
            //Procedo a cancellare le banche selezionate
            RemoveDialogVisibility = false;
            // Reset before the loop so errors from an earlier confirmation are not shown again.
            MsgError = "";

            if (SelectedRows != null && SelectedRows.Count() > 0)
            {
                foreach (Banca item in SelectedRows)
                {
                    try
                    {
                        // Deletions run one after another, each awaited, so a failure on one bank
                        // does not stop the next ones.
                        var data = await Http.DeleteFromJsonAsync<Banca>("api/Banche/" + item.Codice);
                        // The server is expected to return the deleted record; a null body is
                        // replaced by a new Banca, and a returned code differing from the
                        // requested one is counted as a failure.
                        if ((data ?? new Banca()).Codice != item.Codice)
                        {
                            MsgError += "Errore rimozione Banca: " + item.Descrizione;
                        }

                    }
                    catch (Exception r)
                    {
                        // The first exception starts the message and later ones only append their
                        // description: failures on banks A and B give Errore rimozione Banca: A -
                        // B.
                        if (MsgError == "")
                        {
                            MsgError += "Errore rimozione Banca: " + item.Descrizione;
                        }
                        else
                        {
                            MsgError += " - " + item.Descrizione;
                        }
                    }
                }

                // After any failure the error dialog opens and the list is not reloaded, so the
                // grid keeps showing the rows it had before the confirmation.
                if (MsgError != "")
                {
                    ErrorDialogVisibility = true;
                }
                else
                {
                    //Leggo le banche dal server di nuovo per aggiornamento Griglia
                    try
                    {
                        // With every deletion successful the full list is fetched again, so the
                        // grid shows the server's state rather than a local removal.
                        var banche = await Http.GetFromJsonAsync<List<Banca>>("api/Banche");
                        Array_Banche = banche ?? new List<Banca>();
                    }
                    catch (Exception)
                    {
                        // If the reload fails, the grid keeps its current rows.
                    }
                }
            }

            // One render at the end shows both the closed confirmation dialog and either the error
            // dialog or the reloaded grid.
            await InvokeAsync(StateHasChanged);
        }


    }
}
