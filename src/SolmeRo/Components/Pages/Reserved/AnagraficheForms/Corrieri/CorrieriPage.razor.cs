/*
 * Shows the courier records served by api/Corrieri in a Syncfusion grid, and lets the user add,
 * edit or bulk-remove them. OnInitializedAsync puts the stored bearer token on the HttpClient and
 * loads the list into Array_Corrieri. BuildRenderTree shows a spinner until that list exists, then
 * the toolbar and the grid. Adding and double-clicking a row navigate to the addeditcorriere page
 * with a mode and code segment. Removal is a two-step flow: onRemoveClick copies the checked rows
 * into SelectedRows and opens a confirmation dialog, then the "Si" button deletes each row,
 * gathers failures in MsgError, and either shows the error dialog or reloads the list.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Models; 
using System;
using Microsoft.JSInterop;
using System.Collections.Generic;
using Newtonsoft.Json.Serialization;
using Newtonsoft.Json;

namespace SolmeRo.Components.Pages.Reserved.AnagraficheForms.Corrieri
{
   [Layout(typeof(Components.Layout.AnagraficheLayout))]
   [Route("/corrieri")]
   public class CorrieriPage :  ComponentBase
    {
       
        [Inject]   private IJSRuntime JS { get; set; } = null!;
        [Inject]   private NavigationManager NavManager { get; set; } = null!;
        [Inject]   private HttpClient Http { get; set; } = null!;

        /// <summary>
        /// Replaced by the reference capture at 168 once the grid renders; onRemoveClick and
        /// RemoveDlgNoButtonClick call into whichever instance it holds.
        /// </summary>
        private Syncfusion.Blazor.Grids.SfGrid<Models.Corriere> Grid = new Syncfusion.Blazor.Grids.SfGrid<Models.Corriere>();    
        /// <summary>
        /// Null only until the first load finishes, because both the success and failure paths in
        /// OnInitializedAsync assign a list; BuildRenderTree uses null to choose the spinner.
        /// </summary>
        public System.Collections.Generic.List<Models.Corriere>? Array_Corrieri { get; set; } = null;
        /// <summary>
        /// Snapshot of the checked rows taken by onRemoveClick; RemoveDlgSiButtonClick deletes
        /// exactly these, not a fresh selection.
        /// </summary>
        public System.Collections.Generic.List<Models.Corriere>? SelectedRows { get; set; } = null;
        public  string UserRole { get; set; } = string.Empty; 
        public  string CodiceUtente { get; set; } = string.Empty;
        public  string UserName { get; set; } = string.Empty;   
    
        /// <summary>
        /// Accumulates the names of couriers whose deletion failed during one confirmation; shown
        /// as the error dialog's body at 223.
        /// </summary>
        private string MsgError = "";
        /// <summary>
        /// Two-way bound to the confirmation dialog at 178-179, so the dialog closing itself also
        /// writes false back here.
        /// </summary>
        public bool RemoveDialogVisibility;
        /// <summary>
        /// Bound the same way to the error dialog at 214-215.
        /// </summary>
        public bool ErrorDialogVisibility;

        /// <summary>
        /// Every sequence number passed to the builder is a fixed literal, so Blazor can match
        /// elements between renders; new nodes need their own unused numbers in increasing order
        /// within each builder.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(titleBuilder => titleBuilder.AddContent(2, "Lista Corrieri")));
            builder.CloseComponent();

            // Spinner branch: before the first load completes there is no grid, and so no Add or
            // Remove buttons either.
            if (Array_Corrieri == null)
            {
                builder.OpenElement(3, "div");
                builder.AddAttribute(4, "class", "row");
                builder.AddAttribute(5, "style", "height:500px");
                builder.OpenElement(6, "div");
                builder.AddAttribute(7, "class", "col-sm");
                builder.OpenElement(8, "div");
                builder.AddAttribute(9, "class", "spin-row");
                builder.OpenComponent<Syncfusion.Blazor.Spinner.SfSpinner>(10);
                builder.AddComponentParameter(11, "Size", "80");
                builder.AddComponentParameter(12, "Label", "Lettura dati in corso... Attendere");
                builder.AddComponentParameter(13, "Type", Syncfusion.Blazor.Spinner.SpinnerType.Bootstrap4);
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
                builder.AddMarkupContent(17, "<div class=\"row\"><div class=\"col-12 d-flex justify-content-center \"><h1> Lista Corrieri</h1></div></div>");

                builder.OpenElement(18, "div");
                builder.AddAttribute(19, "class", "row");

                builder.OpenElement(20, "div");
                builder.AddAttribute(21, "class", "col-xs-1 col-sm-1 col-lg-1 col-md-1");
                builder.OpenComponent<Syncfusion.Blazor.Buttons.SfButton>(22);
                builder.AddComponentParameter(23, "title", "Aggiungi");
                builder.AddComponentParameter(24, "IconCss", "fa fa-add");
                builder.AddComponentParameter(25, "CssClass", "e-small e-round mb-1");
                builder.AddComponentParameter(26, "IsPrimary", true);
                // Add navigates straight away; no data is changed on this page.
                builder.AddComponentParameter(27, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onAddClick));
                builder.CloseComponent();
                builder.CloseElement();

                builder.OpenElement(29, "div");
                builder.AddAttribute(30, "class", "col-xs-1 col-sm-1 col-lg-1 col-md-1");
                builder.OpenComponent<Syncfusion.Blazor.Buttons.SfButton>(31);
                builder.AddComponentParameter(32, "title", "Rimuovi");
                builder.AddComponentParameter(33, "IconCss", "fa fa-trash");
                builder.AddComponentParameter(34, "CssClass", "e-small e-round mb-1");
                builder.AddComponentParameter(35, "IsPrimary", true);
                // Opens the confirmation only when rows are checked; see onRemoveClick.
                builder.AddComponentParameter(36, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onRemoveClick));
                builder.CloseComponent();
                builder.CloseElement();

                builder.CloseElement();

                builder.OpenComponent<Syncfusion.Blazor.Grids.SfGrid<Models.Corriere>>(38);
                // The grid reads the current list, so reassigning Array_Corrieri and re-rendering
                // is how the reload at 349 reaches the screen.
                builder.AddComponentParameter(39, "DataSource", Array_Corrieri);
                builder.AddComponentParameter(40, "AllowPaging", true);
                builder.AddComponentParameter(41, "AllowSorting", true);
                builder.AddComponentParameter(42, "AllowFiltering", true);
                builder.AddAttribute(43, "ChildContent", (RenderFragment)(gridBuilder =>
                {
                    gridBuilder.OpenComponent<Syncfusion.Blazor.Grids.GridFilterSettings>(44);
                    gridBuilder.AddComponentParameter(45, "Type", Syncfusion.Blazor.Grids.FilterType.Menu);
                    gridBuilder.CloseComponent();

                    gridBuilder.OpenComponent<Syncfusion.Blazor.Grids.GridPageSettings>(47);
                    gridBuilder.AddComponentParameter(48, "PageSize", 20);
                    gridBuilder.AddComponentParameter(49, "PageSizes", (object)true);
                    gridBuilder.CloseComponent();

                    gridBuilder.OpenComponent<Syncfusion.Blazor.Grids.GridSelectionSettings>(51);
                    // Rows are picked only through the checkbox column at 126, and
                    // PersistSelection keeps them checked across pages; GetSelectedRecordsAsync at
                    // 289 returns this set.
                    gridBuilder.AddComponentParameter(52, "CheckboxOnly", true);
                    gridBuilder.AddComponentParameter(53, "PersistSelection", true);
                    gridBuilder.AddComponentParameter(54, "Type", Syncfusion.Blazor.Grids.SelectionType.Multiple);
                    gridBuilder.CloseComponent();

                    gridBuilder.OpenComponent<Syncfusion.Blazor.Grids.GridEvents<Models.Corriere>>(56);
                    // Double-click opens the edit page for that row.
                    gridBuilder.AddComponentParameter(57, "OnRecordDoubleClick", EventCallback.Factory.Create<Syncfusion.Blazor.Grids.RecordDoubleClickEventArgs<Models.Corriere>>(this, RecordDoubleClickHandler));
                    gridBuilder.CloseComponent();

                    gridBuilder.OpenComponent<Syncfusion.Blazor.Grids.GridColumns>(59);
                    gridBuilder.AddAttribute(60, "ChildContent", (RenderFragment)(columnsBuilder =>
                    {
                        columnsBuilder.OpenComponent<Syncfusion.Blazor.Grids.GridColumn>(61);
                        columnsBuilder.AddComponentParameter(62, "Type", Syncfusion.Blazor.Grids.ColumnType.CheckBox);
                        columnsBuilder.AddComponentParameter(63, "AllowFiltering", false);
                        columnsBuilder.AddComponentParameter(64, "AllowSorting", false);
                        columnsBuilder.AddComponentParameter(65, "Width", "50");
                        columnsBuilder.CloseComponent();

                        columnsBuilder.OpenComponent<Syncfusion.Blazor.Grids.GridColumn>(67);
                        columnsBuilder.AddComponentParameter(68, "Field", "RagioneSociale");
                        columnsBuilder.AddComponentParameter(69, "HeaderText", "Ragione Sociale");
                        columnsBuilder.AddComponentParameter(70, "TextAlign", Syncfusion.Blazor.Grids.TextAlign.Right);
                        columnsBuilder.AddComponentParameter(71, "Width", "30%");
                        columnsBuilder.CloseComponent();

                        columnsBuilder.OpenComponent<Syncfusion.Blazor.Grids.GridColumn>(73);
                        columnsBuilder.AddComponentParameter(74, "Field", "Indirizzo");
                        columnsBuilder.AddComponentParameter(75, "HeaderText", "Indirizzo");
                        columnsBuilder.AddComponentParameter(76, "Width", "25%");
                        columnsBuilder.CloseComponent();

                        columnsBuilder.OpenComponent<Syncfusion.Blazor.Grids.GridColumn>(78);
                        columnsBuilder.AddComponentParameter(79, "Field", "CAP");
                        columnsBuilder.AddComponentParameter(80, "HeaderText", "CAP");
                        columnsBuilder.AddComponentParameter(81, "TextAlign", Syncfusion.Blazor.Grids.TextAlign.Right);
                        columnsBuilder.AddComponentParameter(82, "Width", "10%");
                        columnsBuilder.CloseComponent();

                        columnsBuilder.OpenComponent<Syncfusion.Blazor.Grids.GridColumn>(84);
                        columnsBuilder.AddComponentParameter(85, "Field", "Localita");
                        columnsBuilder.AddComponentParameter(86, "HeaderText", "Localita'");
                        columnsBuilder.AddComponentParameter(87, "Width", "25%");
                        columnsBuilder.CloseComponent();

                        columnsBuilder.OpenComponent<Syncfusion.Blazor.Grids.GridColumn>(89);
                        columnsBuilder.AddComponentParameter(90, "Field", "Provincia");
                        columnsBuilder.AddComponentParameter(91, "HeaderText", "Prov.");
                        columnsBuilder.AddComponentParameter(92, "TextAlign", Syncfusion.Blazor.Grids.TextAlign.Right);
                        columnsBuilder.AddComponentParameter(93, "Width", "10%");
                        columnsBuilder.CloseComponent();
                    }));
                    gridBuilder.CloseComponent();
                }));
                // Captures the rendered grid so code-behind methods can query and clear its
                // selection; this only happens in the non-null branch.
                builder.AddComponentReferenceCapture(94, gridReference => Grid = (Syncfusion.Blazor.Grids.SfGrid<Models.Corriere>)gridReference);
                builder.CloseComponent();

                builder.CloseElement();
            }

            builder.OpenComponent<Syncfusion.Blazor.Popups.SfDialog>(95);
            builder.AddComponentParameter(96, "Width", "50%");
            builder.AddComponentParameter(97, "Height", "50%");
            builder.AddComponentParameter(98, "IsModal", true);
            // Visible follows RemoveDialogVisibility, so code opens and closes the dialog by
            // changing the flag and re-rendering.
            builder.AddComponentParameter(99, "Visible", RemoveDialogVisibility);
            builder.AddComponentParameter(100, "VisibleChanged", EventCallback.Factory.Create<bool>(this, (bool value) => { RemoveDialogVisibility = value; }));
            builder.AddAttribute(101, "ChildContent", (RenderFragment)(dialogBuilder =>
            {
                dialogBuilder.OpenComponent<Syncfusion.Blazor.Popups.DialogTemplates>(102);
                dialogBuilder.AddAttribute(103, "Header", (RenderFragment)(headerBuilder => headerBuilder.AddContent(104, " Attenzione ")));
                dialogBuilder.AddAttribute(105, "Content", (RenderFragment)(contentBuilder => contentBuilder.AddMarkupContent(106, "<p>Confermi la rimozione dei Corrieri selezionati?</p>")));
                dialogBuilder.CloseComponent();

                dialogBuilder.OpenComponent<Syncfusion.Blazor.Popups.DialogButtons>(108);
                dialogBuilder.AddAttribute(109, "ChildContent", (RenderFragment)(buttonsBuilder =>
                {
                    buttonsBuilder.OpenComponent<Syncfusion.Blazor.Popups.DialogButton>(110);
                    buttonsBuilder.AddComponentParameter(111, "Content", "No");
                    buttonsBuilder.AddComponentParameter(112, "IsPrimary", true);
                    // "No" cancels and clears the checkboxes; "Si" at 199 runs the deletions.
                    buttonsBuilder.AddComponentParameter(113, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, RemoveDlgNoButtonClick));
                    buttonsBuilder.CloseComponent();

                    buttonsBuilder.OpenComponent<Syncfusion.Blazor.Popups.DialogButton>(115);
                    buttonsBuilder.AddComponentParameter(116, "Content", "Si");
                    buttonsBuilder.AddComponentParameter(117, "IsPrimary", false);
                    buttonsBuilder.AddComponentParameter(118, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, RemoveDlgSiButtonClick));
                    buttonsBuilder.CloseComponent();
                }));
                dialogBuilder.CloseComponent();

                dialogBuilder.OpenComponent<Syncfusion.Blazor.Popups.DialogAnimationSettings>(120);
                dialogBuilder.AddComponentParameter(121, "Effect", Syncfusion.Blazor.Popups.DialogEffect.None);
                dialogBuilder.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<Syncfusion.Blazor.Popups.SfDialog>(123);
            builder.AddComponentParameter(124, "Width", "50%");
            builder.AddComponentParameter(125, "Height", "50%");
            builder.AddComponentParameter(126, "IsModal", true);
            builder.AddComponentParameter(127, "Visible", ErrorDialogVisibility);
            builder.AddComponentParameter(128, "VisibleChanged", EventCallback.Factory.Create<bool>(this, (bool value) => { ErrorDialogVisibility = value; }));
            builder.AddAttribute(129, "ChildContent", (RenderFragment)(dialogBuilder =>
            {
                dialogBuilder.OpenComponent<Syncfusion.Blazor.Popups.DialogTemplates>(130);
                dialogBuilder.AddAttribute(131, "Header", (RenderFragment)(headerBuilder => headerBuilder.AddContent(132, " Attenzione ")));
                dialogBuilder.AddAttribute(133, "Content", (RenderFragment)(contentBuilder =>
                {
                    contentBuilder.OpenElement(134, "div");
                    // MsgError is read at render time, so it must be filled before
                    // ErrorDialogVisibility is set and StateHasChanged runs.
                    contentBuilder.AddContent(135, MsgError);
                    contentBuilder.CloseElement();
                }));
                dialogBuilder.CloseComponent();

                dialogBuilder.OpenComponent<Syncfusion.Blazor.Popups.DialogButtons>(137);
                dialogBuilder.AddAttribute(138, "ChildContent", (RenderFragment)(buttonsBuilder =>
                {
                    buttonsBuilder.OpenComponent<Syncfusion.Blazor.Popups.DialogButton>(139);
                    buttonsBuilder.AddComponentParameter(140, "Content", "OK");
                    buttonsBuilder.AddComponentParameter(141, "IsPrimary", true);
                    // OK only hides the dialog; MsgError is reset at the next confirmed removal.
                    buttonsBuilder.AddComponentParameter(142, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ErrorDlgOKButtonClick));
                    buttonsBuilder.CloseComponent();
                }));
                dialogBuilder.CloseComponent();

                dialogBuilder.OpenComponent<Syncfusion.Blazor.Popups.DialogAnimationSettings>(144);
                dialogBuilder.AddComponentParameter(145, "Effect", Syncfusion.Blazor.Popups.DialogEffect.None);
                dialogBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }
 
        protected override async Task OnInitializedAsync()  //--------------------------------------------
        {
            // The token must be on the client before the GET below, or the request goes out
            // without authorization.
            this.SetHttpTokenAndDb();          

            try
            {    
               // A null JSON body becomes an empty list, so Array_Corrieri is never left null and
               // the spinner goes away.
               Array_Corrieri =  await Http.GetFromJsonAsync<List<Models.Corriere>>("api/Corrieri") ?? new List<Models.Corriere>();
            }
            catch (Exception  myerr)
            {
              string merr = myerr.Message;                            
              // On any failure the page shows an empty grid with no message, which looks the same
              // as having no couriers.
              this.Array_Corrieri = new List<Models.Corriere>();
            };

            // Forces a render with the loaded list through the component's dispatcher.
            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Clears every default header on this HttpClient instance before setting "bearer" plus
        /// MauiProgram.UserToken, so no earlier header survives. It also copies the user code, name
        /// and role from MauiProgram into this page's properties.
        /// </summary>
        protected void SetHttpTokenAndDb()
        {
            Http.DefaultRequestHeaders.Clear();
            Http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("bearer", MauiProgram.UserToken);
            this.CodiceUtente = MauiProgram.Codice;
            this.UserName = MauiProgram.UserName;
            this.UserRole = MauiProgram.UserRole;
        }

        private void onReservedClick(MouseEventArgs args)    
        {             
            NavManager.NavigateTo("reserved", false, false);
        }

        private void onAddClick(MouseEventArgs args)
        {               
            // The route segment carries a mode and a code joined by "|"; adding uses NEW with XXX
            // in the code slot. Both booleans are false, meaning no forced reload and no history
            // replacement.
            NavManager.NavigateTo("addeditcorriere/NEW|XXX", false, false);                              
        }

        public void RecordDoubleClickHandler(Syncfusion.Blazor.Grids.RecordDoubleClickEventArgs<Models.Corriere> args)
        {
            // For a row with Codice "C01" this navigates to "addeditcorriere/EDIT|C01".
            NavManager.NavigateTo("addeditcorriere/EDIT|" + args.RowData.Codice, false, false);
        }

        private async void onRemoveClick(MouseEventArgs args)
        {
            // SelectedRows is overwritten on every click, so a later confirmation acts on the
            // latest selection.
            SelectedRows = await Grid.GetSelectedRecordsAsync();  
            // With nothing checked no dialog opens, and the click only triggers a re-render.
            if (SelectedRows.Count > 0)
            {
              this.RemoveDialogVisibility = true;
            }
            // Needed because the flag changes after an await in an async void handler, outside the
            // normal render that follows the event.
            await InvokeAsync(StateHasChanged);
        }

        private void ErrorDlgOKButtonClick()
        {
            this.ErrorDialogVisibility = false;            
        }

        private async void RemoveDlgNoButtonClick()
        {
            // Without this, PersistSelection would keep the cancelled rows checked for the next
            // Remove click.
            await Grid.ClearSelectionAsync();     
            this.RemoveDialogVisibility = false;
            await InvokeAsync(StateHasChanged);
            
            
        }

        private async void RemoveDlgSiButtonClick(MouseEventArgs args)
        {
            // Hides the confirmation at once; it does not wait for the deletions to finish.
            this.RemoveDialogVisibility = false;
            // Reset so that errors from an earlier confirmation do not show again.
            MsgError = "";

            if (SelectedRows != null && SelectedRows.Count > 0)               
            {
                // Each courier is deleted with its own request, so one failure does not stop the
                // others.
                foreach (Models.Corriere p in SelectedRows) 
                {
                    try
                    {
                        Models.Corriere? quantityAdded = new Models.Corriere();
                        // Sends DELETE api/Corrieri/{Codice} and reads the response body as the
                        // deleted courier.
                        quantityAdded = await Http.DeleteFromJsonAsync<Models.Corriere>("api/Corrieri/" + p.Codice);                  
                        // Success means the returned Codice equals the one sent. A null response
                        // is replaced by a fresh Corriere, so its Codice is compared instead of
                        // dereferencing null.
                        if ((quantityAdded ?? new Models.Corriere()).Codice != p.Codice)
                        {
                            MsgError = MsgError + "Errore rimozione Corriere: " + p.RagioneSociale; 
                        }
                    }
                    catch (Exception)
                    {
                        // The first failure opens the message with the prefix. If A and B both
                        // throw, MsgError becomes "Errore rimozione Corriere: A - B"; later names
                        // are appended at 336 with " - ".
                        if (MsgError == "")
                        {
                            MsgError = MsgError + "Errore rimozione Corriere: " + p.RagioneSociale; 
                            continue;
                        }                        
                        MsgError = MsgError + " - " + p.RagioneSociale; 
                    }
                }

                // Any failure shows the error dialog and skips the reload, so rows that were
                // deleted stay visible until the list is loaded again.
                if (MsgError != "")
                {
                   this.ErrorDialogVisibility = true;
                }
                else
                {
                 
                 try
                 {
                     // Reload only after every deletion succeeded, so the removed rows disappear
                     // from the grid.
                     this.Array_Corrieri = await Http.GetFromJsonAsync<List<Models.Corriere>>("api/Corrieri") ?? new List<Models.Corriere>();
                 }
                 catch (Exception)
                 {
                     // If the reload fails, the current list stays on screen.
                 }
                }
                
            }
            // Re-renders once at the end so the dialog flags, MsgError and any new list appear
            // together.
            await InvokeAsync(StateHasChanged);
        }
    }
}
