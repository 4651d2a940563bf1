/*
 * Shows the supplier list in a Syncfusion grid and lets the user open a supplier for adding or
 * editing, delete the checked suppliers, or flip their fresh-state flag, all through a REST API.
 * OnInitializedAsync sets the bearer token on the injected HttpClient and loads the list; a
 * spinner is rendered until that list is set. The toolbar handlers read the grid's checked rows
 * into SelectedRows and open a confirmation dialog, and the dialog's Si handler then walks
 * SelectedRows, calling the API once per supplier. Failures are collected into MsgError and shown
 * in an error dialog; otherwise the list is fetched again.
 */
using SolmeRo.Components.Layout;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Models;
using System.Net.Http.Json;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.Grids;
using Syncfusion.Blazor.Popups;
using Syncfusion.Blazor.Spinner;

namespace SolmeRo.Components.Pages.Reserved.AnagraficheForms.Fornitori;

/// <summary>
/// Built as a code-only component: the markup is produced by BuildRenderTree, so there is no Razor
/// template to edit.
/// </summary>
[Layout(typeof(AnagraficheLayout))]
[Route("/fornitori")]
public class FornitoriPage : ComponentBase
{
    [Inject] private IJSRuntime JS { get; set; }

    [Inject] private NavigationManager NavManager { get; set; } = default!;

    [Inject] private HttpClient Http { get; set; }

    /// <summary>
    /// Stays null until OnInitializedAsync finishes, and BuildRenderTree uses that null to choose
    /// the spinner over the grid. After loading it is never null, because failures fall back to an
    /// empty list.
    /// </summary>
    public List<Fornitore> Array_Fornitori { get; set; } = default!;
    /// <summary>
    /// This starting instance is replaced by the reference capture when the grid renders. The
    /// toolbar buttons exist only in that same render branch, so their handlers always see the
    /// rendered grid.
    /// </summary>
    private SfGrid<Fornitore> Grid = new SfGrid<Fornitore>();

    /// <summary>
    /// Filled by onRemoveClick or onInvertiStatoClick and read later by the matching Si dialog
    /// handler, so it must be set before either dialog opens.
    /// </summary>
    public List<Fornitore> SelectedRows  { get; set; }

    /// <summary>
    /// These three flags drive the Visible parameter of the three dialogs. Each dialog's
    /// VisibleChanged callback writes back into its flag, so a dialog that closes itself stays in
    /// sync.
    /// </summary>
    public bool RemoveDialogVisibility = false;
    public bool InvertiStatoDialogVisibility = false;
    public bool ErrorDialogVisibility = false;
    
    public string UserRole { get; set; } = string.Empty;
    public string CodiceUtente { get; set; } = string.Empty;
    public string UserName { get; set; } = string.Empty;

    /// <summary>
    /// Text shown by the error dialog. Each Si handler resets it before its loop and then tests it
    /// afterward to decide between showing an error and reloading.
    /// </summary>
    string MsgError = "";

#region Layout
    /// <summary>
    /// The sequence numbers are Blazor's diffing keys. They must stay constant for a given call
    /// site, so new frames need fresh numbers rather than renumbering; gaps in the numbering are
    /// harmless.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Lista Fornitori")));
        builder.CloseComponent();

        // While the initial load is pending, only the title, a spinner and the hidden dialogs
        // render. The grid and toolbar render once the list is set, even if it is empty.
        if (Array_Fornitori == null)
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
            builder.AddMarkupContent(17, "<div class=\"row\"><div class=\"col-12 d-flex justify-content-center \"><h1> Lista Fornitori</h1></div></div>");

            builder.OpenElement(18, "div");
            builder.AddAttribute(19, "class", "row");

            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "class", "col-xs-1 col-sm-1 col-lg-1 col-md-1");
            builder.OpenComponent<SfButton>(22);
            builder.AddComponentParameter(23, "title", "Aggiungi");
            builder.AddComponentParameter(24, "IconCss", "fa fa-add");
            builder.AddComponentParameter(25, "CssClass", "e-small e-round mb-1");
            builder.AddComponentParameter(26, "IsPrimary", true);
            // Each toolbar button is wired through EventCallback.Factory with this component as
            // receiver, so Blazor re-renders the page after the handler's synchronous part
            // returns.
            builder.AddComponentParameter(27, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onAddClick));
            builder.CloseComponent();
            builder.CloseElement();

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

            builder.OpenElement(38, "div");
            builder.AddAttribute(39, "class", "col-xs-1 col-sm-1 col-lg-1 col-md-1");
            builder.OpenComponent<SfButton>(40);
            builder.AddComponentParameter(41, "title", "Inverti Stato Fresco");
            builder.AddComponentParameter(42, "IconCss", "fa fa-refresh");
            builder.AddComponentParameter(43, "CssClass", "e-small e-round mb-1");
            builder.AddComponentParameter(44, "IsPrimary", true);
            builder.AddComponentParameter(45, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onInvertiStatoClick));
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();

            builder.OpenComponent<SfGrid<Fornitore>>(47);
            // The grid binds directly to Array_Fornitori. Assigning a new list to that property
            // and re-rendering is how the handlers refresh the rows.
            builder.AddComponentParameter(48, "DataSource", Array_Fornitori);
            builder.AddComponentParameter(49, "AllowPaging", true);
            builder.AddComponentParameter(50, "AllowSorting", true);
            builder.AddComponentParameter(51, "AllowFiltering", true);
            builder.AddComponentParameter(52, "ChildContent", (RenderFragment)BuildGridContent);
            // Component reference captures must be added after the component's parameters and
            // before CloseComponent; this one stores the live grid in Grid for the selection
            // calls.
            builder.AddComponentReferenceCapture(111, grid => Grid = (SfGrid<Fornitore>)grid);
            builder.CloseComponent();

            builder.CloseElement();
        }

        // The three dialogs are rendered on every pass, outside the loading branch, and are shown
        // or hidden only through their visibility flags.
        builder.OpenComponent<SfDialog>(112);
        builder.AddComponentParameter(113, "Width", "50%");
        builder.AddComponentParameter(114, "Height", "50%");
        builder.AddComponentParameter(115, "IsModal", true);
        builder.AddComponentParameter(116, "Visible", RemoveDialogVisibility);
        builder.AddComponentParameter(117, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => RemoveDialogVisibility = value));
        builder.AddComponentParameter(118, "ChildContent", (RenderFragment)(dialog =>
        {
            dialog.OpenComponent<DialogTemplates>(119);
            dialog.AddComponentParameter(120, "Header", (RenderFragment)(header => header.AddContent(121, " Attenzione ")));
            dialog.AddComponentParameter(122, "Content", (RenderFragment)(content => content.AddMarkupContent(123, "<p>Confermi la rimozione dei Fornitori selezionati?</p>")));
            dialog.CloseComponent();

            dialog.OpenComponent<DialogButtons>(125);
            dialog.AddComponentParameter(126, "ChildContent", (RenderFragment)(buttons =>
            {
                buttons.OpenComponent<DialogButton>(127);
                buttons.AddComponentParameter(128, "Content", "No");
                buttons.AddComponentParameter(129, "IsPrimary", true);
                // No is primary and Si is not, so No is the highlighted choice.
                buttons.AddComponentParameter(130, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, RemoveDlgNoButtonClick));
                buttons.CloseComponent();

                buttons.OpenComponent<DialogButton>(132);
                buttons.AddComponentParameter(133, "Content", "Si");
                buttons.AddComponentParameter(134, "IsPrimary", false);
                buttons.AddComponentParameter(135, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, RemoveDlgSiButtonClick));
                buttons.CloseComponent();
            }));
            dialog.CloseComponent();

            dialog.OpenComponent<DialogAnimationSettings>(137);
            dialog.AddComponentParameter(138, "Effect", DialogEffect.None);
            dialog.CloseComponent();
        }));
        builder.CloseComponent();

        // Same layout as the removal dialog, but its buttons route to the fresh-state toggle
        // handlers.
        builder.OpenComponent<SfDialog>(140);
        builder.AddComponentParameter(141, "Width", "50%");
        builder.AddComponentParameter(142, "Height", "50%");
        builder.AddComponentParameter(143, "IsModal", true);
        builder.AddComponentParameter(144, "Visible", InvertiStatoDialogVisibility);
        builder.AddComponentParameter(145, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => InvertiStatoDialogVisibility = value));
        builder.AddComponentParameter(146, "ChildContent", (RenderFragment)(dialog =>
        {
            dialog.OpenComponent<DialogTemplates>(147);
            dialog.AddComponentParameter(148, "Header", (RenderFragment)(header => header.AddContent(149, " Attenzione ")));
            dialog.AddComponentParameter(150, "Content", (RenderFragment)(content => content.AddMarkupContent(151, "<p>Confermi Il cambio di Stato Fresco sui Fornitori selezionati?</p>")));
            dialog.CloseComponent();

            dialog.OpenComponent<DialogButtons>(153);
            dialog.AddComponentParameter(154, "ChildContent", (RenderFragment)(buttons =>
            {
                buttons.OpenComponent<DialogButton>(155);
                buttons.AddComponentParameter(156, "Content", "No");
                buttons.AddComponentParameter(157, "IsPrimary", true);
                buttons.AddComponentParameter(158, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, InvertiStatoDlgNoButtonClick));
                buttons.CloseComponent();

                buttons.OpenComponent<DialogButton>(160);
                buttons.AddComponentParameter(161, "Content", "Si");
                buttons.AddComponentParameter(162, "IsPrimary", false);
                buttons.AddComponentParameter(163, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, InvertiStatoDlgSiButtonClick));
                buttons.CloseComponent();
            }));
            dialog.CloseComponent();

            dialog.OpenComponent<DialogAnimationSettings>(165);
            dialog.AddComponentParameter(166, "Effect", DialogEffect.None);
            dialog.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenComponent<SfDialog>(168);
        builder.AddComponentParameter(169, "Width", "50%");
        builder.AddComponentParameter(170, "Height", "50%");
        builder.AddComponentParameter(171, "IsModal", true);
        builder.AddComponentParameter(172, "Visible", ErrorDialogVisibility);
        builder.AddComponentParameter(173, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => ErrorDialogVisibility = value));
        builder.AddComponentParameter(174, "ChildContent", (RenderFragment)(dialog =>
        {
            dialog.OpenComponent<DialogTemplates>(175);
            dialog.AddComponentParameter(176, "Header", (RenderFragment)(header => header.AddContent(177, " Attenzione ")));
            dialog.AddComponentParameter(178, "Content", (RenderFragment)(content =>
            {
                content.OpenElement(179, "div");
                // AddContent writes MsgError as text, not markup, so supplier names are shown
                // literally.
                content.AddContent(180, MsgError);
                content.CloseElement();
            }));
            dialog.CloseComponent();

            dialog.OpenComponent<DialogButtons>(182);
            dialog.AddComponentParameter(183, "ChildContent", (RenderFragment)(buttons =>
            {
                buttons.OpenComponent<DialogButton>(184);
                buttons.AddComponentParameter(185, "Content", "OK");
                buttons.AddComponentParameter(186, "IsPrimary", true);
                buttons.AddComponentParameter(187, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ErrorDlgOKButtonClick));
                buttons.CloseComponent();
            }));
            dialog.CloseComponent();

            dialog.OpenComponent<DialogAnimationSettings>(189);
            dialog.AddComponentParameter(190, "Effect", DialogEffect.None);
            dialog.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Supplies the grid's settings, events and columns as its ChildContent. These child components
    /// configure the parent grid rather than rendering visible output of their own.
    /// </summary>
    private void BuildGridContent(RenderTreeBuilder grid)
    {
        grid.OpenComponent<GridFilterSettings>(53);
        grid.AddComponentParameter(54, "Type", Syncfusion.Blazor.Grids.FilterType.Menu);
        grid.CloseComponent();

        grid.OpenComponent<GridPageSettings>(56);
        // Twenty rows per page; passing true for PageSizes turns on the grid's page-size selector.
        grid.AddComponentParameter(57, "PageSize", 20);
        grid.AddComponentParameter(58, "PageSizes", (object)true);
        grid.CloseComponent();

        grid.OpenComponent<GridSelectionSettings>(60);
        // Rows are selected only through the checkbox column, and PersistSelection keeps checked
        // rows selected across paging, sorting and filtering. GetSelectedRecordsAsync in the
        // toolbar handlers relies on this selection.
        grid.AddComponentParameter(61, "CheckboxOnly", true);
        grid.AddComponentParameter(62, "PersistSelection", true);
        grid.AddComponentParameter(63, "Type", SelectionType.Multiple);
        grid.CloseComponent();

        grid.OpenComponent<GridEvents<Fornitore>>(65);
        // A double-click opens the supplier in the edit page, independently of the checkbox
        // selection.
        grid.AddComponentParameter(66, "OnRecordDoubleClick", EventCallback.Factory.Create<RecordDoubleClickEventArgs<Fornitore>>(this, RecordDoubleClickHandler));
        grid.CloseComponent();

        grid.OpenComponent<GridColumns>(68);
        grid.AddComponentParameter(69, "ChildContent", (RenderFragment)(columns =>
        {
            columns.OpenComponent<GridColumn>(70);
            columns.AddComponentParameter(71, "Type", ColumnType.CheckBox);
            columns.AddComponentParameter(72, "AllowFiltering", false);
            columns.AddComponentParameter(73, "AllowSorting", false);
            columns.AddComponentParameter(74, "Width", "50");
            columns.CloseComponent();

            columns.OpenComponent<GridColumn>(76);
            columns.AddComponentParameter(77, "Field", "RagioneSociale");
            columns.AddComponentParameter(78, "HeaderText", "Ragione Sociale");
            columns.AddComponentParameter(79, "TextAlign", TextAlign.Right);
            columns.AddComponentParameter(80, "Width", "30%");
            columns.CloseComponent();

            columns.OpenComponent<GridColumn>(82);
            columns.AddComponentParameter(83, "Field", "Indirizzo");
            columns.AddComponentParameter(84, "HeaderText", "Indirizzo");
            columns.AddComponentParameter(85, "Width", "20%");
            columns.CloseComponent();

            columns.OpenComponent<GridColumn>(87);
            columns.AddComponentParameter(88, "Field", "CAP");
            columns.AddComponentParameter(89, "HeaderText", "CAP");
            columns.AddComponentParameter(90, "TextAlign", TextAlign.Right);
            columns.AddComponentParameter(91, "Width", "10%");
            columns.CloseComponent();

            columns.OpenComponent<GridColumn>(93);
            columns.AddComponentParameter(94, "Field", "Localita");
            columns.AddComponentParameter(95, "HeaderText", "Localita'");
            columns.AddComponentParameter(96, "Width", "20%");
            columns.CloseComponent();

            columns.OpenComponent<GridColumn>(98);
            columns.AddComponentParameter(99, "Field", "Provincia");
            columns.AddComponentParameter(100, "HeaderText", "Prov.");
            columns.AddComponentParameter(101, "TextAlign", TextAlign.Right);
            columns.AddComponentParameter(102, "Width", "10%");
            columns.CloseComponent();

            columns.OpenComponent<GridColumn>(104);
            columns.AddComponentParameter(105, "Field", "Testo1");
            columns.AddComponentParameter(106, "HeaderText", "Fresco");
            columns.AddComponentParameter(107, "TextAlign", TextAlign.Justify);
            columns.AddComponentParameter(108, "Width", "10%");
            // The cell shows a red bold S only when Testo1 is exactly "S"; any other value,
            // including null or "N", leaves the cell empty. A context that is not a Fornitore is
            // replaced by a new Fornitore, so the cell is left blank.
            columns.AddComponentParameter(109, "Template", (RenderFragment<object>)(context => cell =>
            {
                var fornitore = context as Fornitore ?? new Fornitore();
                if (fornitore.Testo1 == "S")
                    cell.AddMarkupContent(110, "<span style=\"color:red\"><b>S</b></span>");
            }));
            columns.CloseComponent();
        }));
        grid.CloseComponent();
    }
#endregion

#region DataServices
    /// <summary>
    /// Framework lifecycle entry point that runs once when the page initializes. The token has to
    /// be set before the GET so the request carries the Authorization header.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        SetHttpTokenAndDb();

        try
        {
            
            var _Temp = await Http.GetFromJsonAsync<List<Fornitore>>("api/Fornitori/GetAll/N");

            // A null JSON body yields an empty list. That still ends the spinner, and the grid
            // shows no rows.
            if (_Temp != null)
                Array_Fornitori = _Temp;
            else
                Array_Fornitori = new List<Fornitore>();
            
        }
        catch (Exception ex)
        {
            string error = ex.Message;
            Array_Fornitori = new List<Fornitore>();
        }

        await InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// Clears every default header on the HttpClient, not just Authorization, and then sets a
    /// bearer token taken from MauiProgram.UserToken. It also copies the user's code, name and role
    /// from MauiProgram into this page's properties.
    /// </summary>
    protected void SetHttpTokenAndDb()
    {
        Http.DefaultRequestHeaders.Clear();
        Http.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("bearer", MauiProgram.UserToken);

        CodiceUtente = MauiProgram.Codice;
        UserName = MauiProgram.UserName;
        UserRole = MauiProgram.UserRole;
    }

#endregion
    /// <summary>
    /// Goes to the reserved area. forceLoad is false, so navigation stays inside the app, and
    /// replace is false, so a history entry is added.
    /// </summary>
    private void onReservedClick(MouseEventArgs args)
    {
        NavManager.NavigateTo("reserved", false, false);
    }
    private void onAddClick(MouseEventArgs args)
    {
        // The edit page receives a mode and a key joined by a pipe. For a new supplier the key is
        // the literal XXX.
        NavManager.NavigateTo($"addeditfornitore/NEW|XXX", false, false);
    }
    public void RecordDoubleClickHandler(RecordDoubleClickEventArgs<Models.Fornitore> args)
    {
        // Edit mode passes the clicked row's Codice as the key, for example EDIT|123 for a
        // supplier whose Codice is 123.
        NavManager.NavigateTo($"addeditfornitore/EDIT|{((Syncfusion.Blazor.Grids.RecordClickEventArgs<Models.Fornitore>)args).RowData.Codice}", false, false);
    }
  
    /// <summary>
    /// Snapshots the grid's checked rows into SelectedRows for RemoveDlgSiButtonClick. With nothing
    /// checked it returns without opening the dialog.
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

    /// <summary>
    /// Same pattern as onRemoveClick, but opens the fresh-state confirmation dialog and feeds
    /// InvertiStatoDlgSiButtonClick.
    /// </summary>
    private async void onInvertiStatoClick(MouseEventArgs args)
    {
        SelectedRows = await Grid.GetSelectedRecordsAsync();

        if (SelectedRows.Count > 0)
        {
            InvertiStatoDialogVisibility = true;
            await InvokeAsync(StateHasChanged);
        }
    }
    private void ErrorDlgOKButtonClick()
    {
        ErrorDialogVisibility = false;
    }

    /// <summary>
    /// Flips Testo1 on each selected supplier and sends it with one PUT per supplier. Failed PUTs
    /// do not stop the loop, so later suppliers are still sent.
    /// </summary>
    private async void InvertiStatoDlgSiButtonClick(MouseEventArgs args)
    {
        InvertiStatoDialogVisibility = false;

        // The fixed prefix marks that nothing has failed yet; the check after the loop compares
        // MsgError against this same string.
        MsgError = "Errore Aggiornamento Stato Fornitore ";

        if (SelectedRows != null && SelectedRows.Count > 0)
        {
            foreach (Fornitore rk in (IEnumerable<Fornitore>)this.SelectedRows)
            {
                try
                {
                    // Only "S" becomes "N"; any other value, including null, becomes "S". The
                    // object is changed before the PUT, so it keeps the new value even if the
                    // request fails.
                    if (rk.Testo1 == "S")
                        rk.Testo1 = "N";
                    else
                        rk.Testo1 = "S";

                    var result = await Http.PutAsJsonAsync($"api/Fornitori/{rk.Codice}", rk);

                    // A non-success status and a thrown exception both append the supplier name
                    // followed by " - ". For example, failures for A and B give "Errore
                    // Aggiornamento Stato Fornitore A - B - ".
                    if (!result.IsSuccessStatusCode)
                        MsgError += $"{rk.RagioneSociale} - ";

                }
                catch (Exception ex)
                {
                    MsgError = MsgError + rk.RagioneSociale + " - ";
                }
            }

            // Any appended name makes MsgError differ from the prefix, so the error dialog opens.
            // Only a fully successful pass reaches the reload branch.
            if (MsgError != "Errore Aggiornamento Stato Fornitore ")
            {
                ErrorDialogVisibility = true;
            }
            else
            {
                // _Temp starts as the current list, so if the GET throws, the grid keeps its
                // existing rows. If the GET returns null, the grid gets an empty list.
                List<Fornitore> _Temp = Array_Fornitori;
                try
                {
                    _Temp = await Http.GetFromJsonAsync<List<Fornitore>>("api/Fornitori/GetAll/N");
                }
                catch (Exception ex)
                {
                    string error = ex.Message;
                }

                if (_Temp is not null)
                    Array_Fornitori = _Temp;
                else
                    Array_Fornitori = new List<Fornitore>(); 

            }
            
        }

        await InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// Cancelling clears the grid's checked rows as well as hiding the dialog. PersistSelection
    /// would otherwise keep them checked.
    /// </summary>
    private async void InvertiStatoDlgNoButtonClick()
    {
        await Grid.ClearSelectionAsync();
        InvertiStatoDialogVisibility = false;
        await InvokeAsync(StateHasChanged);
    }
    private async void RemoveDlgNoButtonClick()
    {
        await Grid.ClearSelectionAsync();

        RemoveDialogVisibility = false;
        await InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// Deletes each selected supplier with one DELETE per supplier and checks each response. The
    /// loop keeps going after a failure.
    /// </summary>
    private async void RemoveDlgSiButtonClick(MouseEventArgs args)
    {
        RemoveDialogVisibility = false;

        MsgError = "";

        if (SelectedRows != null && SelectedRows.Count > 0)
        {
            foreach (Fornitore rk in (IEnumerable<Fornitore>)this.SelectedRows)
            {
                try
                {
                    // A delete counts as successful only if the returned supplier has the same
                    // Codice as the one requested. A null body becomes a new Fornitore and goes
                    // through the same comparison.
                    var Risultato = await Http.DeleteFromJsonAsync<Fornitore>($"api/Fornitori/{rk.Codice}") ?? new Fornitore();

                    // A mismatch appends a full "Errore rimozione Fornitore: " entry with no
                    // separator before it, so several mismatches run together in one string.
                    if (Risultato.Codice != rk.Codice)
                        MsgError = MsgError + "Errore rimozione Fornitore: " + rk.RagioneSociale;

                }
                catch (Exception ex)
                {
                    // An exception starts the message with the full prefix if MsgError is still
                    // empty; otherwise it appends " - " and the name. For example, exceptions for
                    // A and then B give "Errore rimozione Fornitore: A - B".
                    if (MsgError == "")
                        MsgError = MsgError + "Errore rimozione Fornitore: " + rk.RagioneSociale;
                    else
                        MsgError += " - " + rk.RagioneSociale;
                }
            }

            // Here the empty string marks that every delete succeeded, unlike the fixed prefix
            // used by the toggle handler.
            if (MsgError != "")
            {
                ErrorDialogVisibility = true;
            }
            else
            {

                // Same reload fallback as the toggle handler: a thrown GET keeps the current rows,
                // and a null result empties the grid.
                List<Fornitore> _Temp = Array_Fornitori;
                try
                {
                    _Temp = await Http.GetFromJsonAsync<List<Fornitore>>("api/Fornitori/GetAll/N");
                }
                catch (Exception ex)
                {
                    string error = ex.Message;
                }

                if (_Temp is not null)
                    Array_Fornitori = _Temp;
                else
                    Array_Fornitori = new List<Fornitore>();

            }
        }

        // Re-renders in every case, including when SelectedRows was empty and nothing was sent, so
        // the dialog closed by the first statement disappears.
        await InvokeAsync(StateHasChanged);
    }
}
