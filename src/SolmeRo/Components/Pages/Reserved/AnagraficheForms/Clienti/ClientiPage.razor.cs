/*
 * Shows the customers of one agent, or of all agents, in a paged, sortable, filterable grid, and
 * lets the user open, add or delete them. OnParametersSetAsync turns the route value into an agent
 * filter, copies the login token and identity from MauiProgram onto the HttpClient, and calls
 * LoadClienti, whose result in Array_Clienti switches the page from spinner to grid. Removal runs
 * in two steps that share SelectedRows: onRemoveClick takes a snapshot of the checked rows and
 * opens the confirm dialog, then RemoveDlgSiButtonClick deletes them and either shows the
 * collected errors in MsgError or reloads the list.
 */
using SolmeRo.Components.Layout;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Models;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.Grids;
using Syncfusion.Blazor.Popups;
using Syncfusion.Blazor.Spinner;

namespace SolmeRo.Components.Pages.Reserved.AnagraficheForms.Clienti;

/// <summary>
/// Customer list. ParameterID is the agent whose customers are shown, as AddEditClientePage sends
/// it back ("clienti/" + agent code): "0" (what an office user "U" is sent back with), "**",
/// "*ALL*" or nothing list every customer. An agent user "A" always sees its own customers.
/// </summary>
[Layout(typeof(AnagraficheLayout))]
[Route("/clienti/{*ParameterID}")]
public class ClientiPage : ComponentBase
{
    [Inject] private IJSRuntime JS { get; set; }

    [Inject] private NavigationManager NavManager { get; set; } = default!;

    [Inject] private HttpClient Http { get; set; }

    /// <summary>
    /// The route uses a catch-all segment, so this can hold slashes, be empty or be null;
    /// OnParametersSetAsync trims it before use and treats empty as every agent.
    /// </summary>
    [Parameter] public string ParameterID { get; set; } = string.Empty;

    /// <summary>
    /// Null until the first load finishes; LoadClienti always leaves a list, empty on failure, so
    /// the spinner gives way to the grid even when the request fails.
    /// </summary>
    public List<Cliente> Array_Clienti { get; set; } = default!;
    private SfGrid<Cliente> Grid = new SfGrid<Cliente>();

    /// <summary>
    /// Snapshot of the checked rows taken by onRemoveClick; the confirm handler deletes from this
    /// list, not from the grid's live selection.
    /// </summary>
    public List<Cliente> SelectedRows { get; set; }

    /// <summary>Agent filter sent to api/Clienti/GetAll: "**" for every agent.</summary>
    public string CodiceAgenteFilter { get; set; } = "**";
    /// <summary>
    /// The last ParameterID loaded; with a non-null list it lets OnParametersSetAsync skip a reload
    /// when the parent re-renders with the same value.
    /// </summary>
    private string LoadedParameterID;

    /// <summary>
    /// Each flag drives one modal dialog's Visible parameter and is written back by its
    /// VisibleChanged callback.
    /// </summary>
    public bool RemoveDialogVisibility = false;
    public bool ErrorDialogVisibility = false;

    /// <summary>
    /// Copied from MauiProgram by SetHttpTokenAndDb before each load; UserRole "A" forces the agent
    /// filter to CodiceUtente.
    /// </summary>
    public string UserRole { get; set; } = string.Empty;
    public string CodiceUtente { get; set; } = string.Empty;
    public string UserName { get; set; } = string.Empty;

    /// <summary>
    /// One text shared by a whole removal run; it is reset at the start and shown by the error
    /// dialog when non-empty.
    /// </summary>
    string MsgError = "";

#region Layout
    /// <summary>
    /// Sequence numbers are fixed per call site so the renderer can diff between renders.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Lista Clienti")));
        builder.CloseComponent();

        // A null list means the load has not finished yet.
        if (Array_Clienti == null)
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
            builder.AddMarkupContent(17, "<div class=\"row\"><div class=\"col-12 d-flex justify-content-center \"><h1> Lista Clienti</h1></div></div>");

            builder.OpenElement(18, "div");
            builder.AddAttribute(19, "class", "row");

            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "class", "col-xs-1 col-sm-1 col-lg-1 col-md-1");
            builder.OpenComponent<SfButton>(22);
            builder.AddComponentParameter(23, "title", "Aggiungi");
            builder.AddComponentParameter(24, "IconCss", "fa fa-add");
            builder.AddComponentParameter(25, "CssClass", "e-small e-round mb-1");
            builder.AddComponentParameter(26, "IsPrimary", true);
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
            builder.AddComponentParameter(41, "title", "Aggiorna");
            builder.AddComponentParameter(42, "IconCss", "fa fa-refresh");
            builder.AddComponentParameter(43, "CssClass", "e-small e-round mb-1");
            builder.AddComponentParameter(44, "IsPrimary", true);
            builder.AddComponentParameter(45, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onRefreshClick));
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();

            // DataSource is the list object itself, so LoadClienti assigning a new list and the
            // following re-render is what refreshes the rows.
            builder.OpenComponent<SfGrid<Cliente>>(47);
            builder.AddComponentParameter(48, "DataSource", Array_Clienti);
            builder.AddComponentParameter(49, "AllowPaging", true);
            builder.AddComponentParameter(50, "AllowSorting", true);
            builder.AddComponentParameter(51, "AllowFiltering", true);
            // The grid's settings, events and columns are built by BuildGridContent, whose
            // sequence numbers only have to be unique inside that fragment.
            builder.AddComponentParameter(52, "ChildContent", (RenderFragment)BuildGridContent);
            // The capture replaces the placeholder grid; GetSelectedRecordsAsync and
            // ClearSelectionAsync only work on the rendered one.
            builder.AddComponentReferenceCapture(53, grid => Grid = (SfGrid<Cliente>)grid);
            builder.CloseComponent();

            builder.CloseElement();
        }

        // The dialogs are outside the spinner/grid split; only their flags decide if they show.
        builder.OpenComponent<SfDialog>(112);
        builder.AddComponentParameter(113, "Width", "50%");
        builder.AddComponentParameter(114, "Height", "50%");
        builder.AddComponentParameter(115, "IsModal", true);
        // Visible is passed one way from the flag; VisibleChanged writes back any change the
        // dialog makes by itself.
        builder.AddComponentParameter(116, "Visible", RemoveDialogVisibility);
        builder.AddComponentParameter(117, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => RemoveDialogVisibility = value));
        builder.AddComponentParameter(118, "ChildContent", (RenderFragment)(dialog =>
        {
            dialog.OpenComponent<DialogTemplates>(119);
            dialog.AddComponentParameter(120, "Header", (RenderFragment)(header => header.AddContent(121, " Attenzione ")));
            dialog.AddComponentParameter(122, "Content", (RenderFragment)(content => content.AddMarkupContent(123, "<p>Confermi la rimozione dei Clienti selezionati?</p>")));
            dialog.CloseComponent();

            dialog.OpenComponent<DialogButtons>(125);
            dialog.AddComponentParameter(126, "ChildContent", (RenderFragment)(buttons =>
            {
                buttons.OpenComponent<DialogButton>(127);
                buttons.AddComponentParameter(128, "Content", "No");
                buttons.AddComponentParameter(129, "IsPrimary", true);
                // No clears the checked rows as well as closing the dialog.
                buttons.AddComponentParameter(130, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, RemoveDlgNoButtonClick));
                buttons.CloseComponent();

                buttons.OpenComponent<DialogButton>(132);
                buttons.AddComponentParameter(133, "Content", "Si");
                buttons.AddComponentParameter(134, "IsPrimary", false);
                // No is the primary button and Si is not, so the highlighted choice is the one
                // that keeps the customers.
                buttons.AddComponentParameter(135, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, RemoveDlgSiButtonClick));
                buttons.CloseComponent();
            }));
            dialog.CloseComponent();

            dialog.OpenComponent<DialogAnimationSettings>(137);
            dialog.AddComponentParameter(138, "Effect", DialogEffect.None);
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
                // AddContent renders MsgError as text, so a customer name in it is shown
                // literally, never as markup.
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

    private void BuildGridContent(RenderTreeBuilder grid)
    {
        grid.OpenComponent<GridFilterSettings>(53);
        grid.AddComponentParameter(54, "Type", Syncfusion.Blazor.Grids.FilterType.Menu);
        grid.CloseComponent();

        grid.OpenComponent<GridPageSettings>(56);
        grid.AddComponentParameter(57, "PageSize", 20);
        // Passing true for PageSizes adds a page-size selector to the pager, while PageSize 20
        // sets the starting number of rows per page.
        grid.AddComponentParameter(58, "PageSizes", (object)true);
        grid.CloseComponent();

        grid.OpenComponent<GridSelectionSettings>(60);
        // Rows are selected only through their checkbox, so a double click opens the customer
        // without changing what is queued for removal.
        grid.AddComponentParameter(61, "CheckboxOnly", true);
        // Checked rows stay checked across paging, so one removal can cover customers from several
        // pages.
        grid.AddComponentParameter(62, "PersistSelection", true);
        grid.AddComponentParameter(63, "Type", SelectionType.Multiple);
        grid.CloseComponent();

        grid.OpenComponent<GridEvents<Cliente>>(65);
        // A double click opens the customer in the edit page; see RecordDoubleClickHandler.
        grid.AddComponentParameter(66, "OnRecordDoubleClick", EventCallback.Factory.Create<RecordDoubleClickEventArgs<Cliente>>(this, RecordDoubleClickHandler));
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
            // Field strings must match Cliente property names exactly, because the grid binds by
            // name; renaming a property means changing its column here too.
            columns.AddComponentParameter(77, "Field", "Codice");
            columns.AddComponentParameter(78, "HeaderText", "Codice");
            columns.AddComponentParameter(79, "TextAlign", TextAlign.Right);
            // The percentage widths add up to 10+25+20+8+17+7+13 = 100, next to the fixed 50-pixel
            // checkbox column.
            columns.AddComponentParameter(80, "Width", "10%");
            columns.CloseComponent();

            columns.OpenComponent<GridColumn>(82);
            columns.AddComponentParameter(83, "Field", "RagioneSociale");
            columns.AddComponentParameter(84, "HeaderText", "Ragione Sociale");
            columns.AddComponentParameter(85, "Width", "25%");
            columns.CloseComponent();

            columns.OpenComponent<GridColumn>(87);
            columns.AddComponentParameter(88, "Field", "Indirizzo");
            columns.AddComponentParameter(89, "HeaderText", "Indirizzo");
            columns.AddComponentParameter(90, "Width", "20%");
            columns.CloseComponent();

            columns.OpenComponent<GridColumn>(92);
            columns.AddComponentParameter(93, "Field", "CAP");
            columns.AddComponentParameter(94, "HeaderText", "CAP");
            columns.AddComponentParameter(95, "TextAlign", TextAlign.Right);
            columns.AddComponentParameter(96, "Width", "8%");
            columns.CloseComponent();

            columns.OpenComponent<GridColumn>(98);
            columns.AddComponentParameter(99, "Field", "Localita");
            columns.AddComponentParameter(100, "HeaderText", "Localita'");
            columns.AddComponentParameter(101, "Width", "17%");
            columns.CloseComponent();

            columns.OpenComponent<GridColumn>(103);
            columns.AddComponentParameter(104, "Field", "Provincia");
            columns.AddComponentParameter(105, "HeaderText", "Prov.");
            columns.AddComponentParameter(106, "TextAlign", TextAlign.Right);
            columns.AddComponentParameter(107, "Width", "7%");
            columns.CloseComponent();

            columns.OpenComponent<GridColumn>(108);
            columns.AddComponentParameter(109, "Field", "PartitaIVA");
            columns.AddComponentParameter(110, "HeaderText", "Partita IVA");
            columns.AddComponentParameter(111, "Width", "13%");
            columns.CloseComponent();
        }));
        grid.CloseComponent();
    }
#endregion

#region DataServices
    /// <summary>
    /// Loads on every new ParameterID, so going from one agent's list to another's on the same page
    /// instance reloads the rows.
    /// </summary>
    protected override async Task OnParametersSetAsync()
    {
        // A repeat of the same parameter after a finished load returns without a request.
        if (LoadedParameterID == ParameterID && Array_Clienti != null)
            return;
        // Recorded before the load, so a second parameter pass that arrives while the load is
        // still running also passes this check and loads again, because the list is still null.
        LoadedParameterID = ParameterID;

        // The token must be on the client before the first request below.
        SetHttpTokenAndDb();

        // Trim() and then Trim('/') reduce, for example, " /AG01/ " to "AG01"; null becomes "".
        var agente = (ParameterID ?? string.Empty).Trim().Trim('/');
        // "", "0", "**" and "*ALL*" all collapse to "**", the every-agent filter; any other value
        // is used as the agent code.
        CodiceAgenteFilter = agente is "" or "0" or "**" or "*ALL*" ? "**" : agente;
        // An agent user always gets its own code, so opening clienti/AG02 as agent AG01 still
        // lists AG01's customers.
        if (UserRole == "A")
            CodiceAgenteFilter = CodiceUtente;

        await LoadClienti();
    }

    private async Task LoadClienti()
    {
        try
        {
            // EscapeDataString keeps a code containing slashes or spaces as a single path segment.
            var _Temp = await Http.GetFromJsonAsync<List<Cliente>>("api/Clienti/GetAll/" + Uri.EscapeDataString(CodiceAgenteFilter));
            // A null body is replaced by an empty list, so Array_Clienti is never null after a
            // load.
            Array_Clienti = _Temp ?? new List<Cliente>();
        }
        catch (Exception ex)
        {
            string error = ex.Message;
            Array_Clienti = new List<Cliente>();
        }

        // LoadClienti runs from the lifecycle and from async void handlers; InvokeAsync routes the
        // re-render through the component's dispatcher in every case.
        await InvokeAsync(StateHasChanged);
    }

    protected void SetHttpTokenAndDb()
    {
        // Clear removes every default header on the injected client, not only Authorization,
        // before the bearer token is set again.
        Http.DefaultRequestHeaders.Clear();
        // The token is read from MauiProgram on each load, so a newer login's token is used from
        // then on.
        Http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("bearer", MauiProgram.UserToken);

        CodiceUtente = MauiProgram.Codice;
        UserName = MauiProgram.UserName;
        UserRole = MauiProgram.UserRole;
    }
#endregion

    private void onReservedClick(MouseEventArgs args)
    {
        NavManager.NavigateTo("reserved", false, false);
    }

    private void onAddClick(MouseEventArgs args)
    {
        // AddEditClientePage reads "NEW|..." as a new customer; "XXX" only fills the code slot.
        NavManager.NavigateTo("addeditcliente/NEW|XXX", false, false);
    }

    public void RecordDoubleClickHandler(RecordDoubleClickEventArgs<Cliente> args)
    {
        // The "EDIT|" prefix pairs with "NEW|" in onAddClick; the customer code goes into the
        // route unescaped.
        NavManager.NavigateTo($"addeditcliente/EDIT|{args.RowData.Codice}", false, false);
    }

    private async void onRefreshClick(MouseEventArgs args)
    {
        // The checked rows are cleared before the reload, so the next removal starts from an empty
        // selection.
        await Grid.ClearSelectionAsync();
        await LoadClienti();
    }

    private async void onRemoveClick(MouseEventArgs args)
    {
        // With CheckboxOnly set, these are exactly the rows whose checkbox is ticked, on any page.
        SelectedRows = await Grid.GetSelectedRecordsAsync();

        // With nothing checked the button does nothing and no dialog opens.
        if (SelectedRows.Count > 0)
        {
            RemoveDialogVisibility = true;
            // Because the handler is async void, the EventCallback re-renders as soon as the first
            // await yields, before the selection arrives; this call renders the opened dialog.
            await InvokeAsync(StateHasChanged);
        }
    }

    private void ErrorDlgOKButtonClick()
    {
        ErrorDialogVisibility = false;
    }

    private async void RemoveDlgNoButtonClick()
    {
        // Cancelling also unticks the rows, so they are not carried into the next removal.
        await Grid.ClearSelectionAsync();
        RemoveDialogVisibility = false;
        await InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// Deletes the selected customers one at a time; a failure does not stop the rest. A delete
    /// counts as done only when the service echoes back the customer with the same Codice.
    /// </summary>
    private async void RemoveDlgSiButtonClick(MouseEventArgs args)
    {
        // Lowered before the first await, so the render after the handler yields already hides the
        // dialog while the deletes run.
        RemoveDialogVisibility = false;
        MsgError = "";

        // SelectedRows is null when Si is reached before any onRemoveClick has run; then nothing
        // is deleted and only the final render happens.
        if (SelectedRows != null && SelectedRows.Count > 0)
        {
            foreach (Cliente rk in SelectedRows)
            {
                try
                {
                    // A null reply becomes an empty Cliente, whose empty Codice differs from any
                    // non-empty rk.Codice, so the check below counts it as a failure.
                    var Risultato = await Http.DeleteFromJsonAsync<Cliente>("api/Clienti/" + Uri.EscapeDataString(rk.Codice)) ?? new Cliente();

                    if (Risultato.Codice != rk.Codice)
                        MsgError = MsgError + "Errore rimozione Cliente: " + rk.RagioneSociale;
                }
                catch (Exception)
                {
                    // The first exception starts the message and later ones append " - " and the
                    // name, so failures on Rossi then Bianchi give "Errore rimozione Cliente:
                    // Rossi - Bianchi".
                    if (MsgError == "")
                        MsgError = MsgError + "Errore rimozione Cliente: " + rk.RagioneSociale;
                    else
                        MsgError += " - " + rk.RagioneSociale;
                }
            }

            // When any delete failed the list is not reloaded, so customers already deleted stay
            // in the grid until Aggiorna is used.
            if (MsgError != "")
            {
                ErrorDialogVisibility = true;
            }
            else
            {
                await LoadClienti();
            }
        }

        // Renders the final state, with either the error dialog or the reloaded list, after all
        // the awaits are done.
        await InvokeAsync(StateHasChanged);
    }
}
