/*
 * Lists the fresh articles (ArticoloFresco) of one supplier, chosen from a dropdown, in a
 * Syncfusion grid, building its markup by hand in BuildRenderTree. On start it sets the bearer
 * token and user identity from MauiProgram, loads the supplier list, then loads the articles for
 * the supplier code taken from the route. While Array_ArticoliFresco is null only a spinner is
 * shown. Users whose role is "U" also get add and remove buttons, and can double-click a row to
 * edit it. Removal goes from onRemoveClick, which saves the checked rows and opens a confirm
 * dialog, to RemoveDlgSiButtonClick, which deletes each saved row through the API and then either
 * shows the collected errors or reloads the list.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.DropDowns;
using Syncfusion.Blazor.Grids;
using Syncfusion.Blazor.Popups;
using Syncfusion.Blazor.Spinner;
using System.Linq.Expressions;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using Models;

namespace SolmeRo.Components.Pages.Reserved.AnagraficheForms.Articoli;

[Layout(typeof(SolmeRo.Components.Layout.AnagraficheLayout))]
[Route("/articolifresco/{*ParameterID}")] // Cattura tutto dopo la route base

public class ArticoliFrescoPage : ComponentBase
{
    [Inject]
    private IJSRuntime JS { get; set; }

    [Inject]
    private NavigationManager NavManager { get; set; }

    /// <summary>
    /// The reference capture in BuildRenderTree replaces this instance with the grid that is
    /// actually rendered. onRemoveClick and RemoveDlgNoButtonClick call the grid through this
    /// field.
    /// </summary>
    private SfGrid<ArticoloFresco> Grid = new SfGrid<ArticoloFresco>();

    [Inject]
    private HttpClient Http { get; set; }

    /// <summary>
    /// Bound both ways to the confirm dialog's Visible and VisibleChanged. Setting it to true and
    /// re-rendering opens the dialog, and the dialog writes false back when it closes itself.
    /// </summary>
    public bool RemoveDialogVisibility = false;
    public bool ErrorDialogVisibility = false;
    
    /// <summary>
    /// Null means the data is not loaded yet, and the render tree then shows only the spinner.
    /// ApplyFilter and the "**" route case replace it with a list, which is empty on failure.
    /// </summary>
    public List<ArticoloFresco> Array_ArticoliFresco { get; set; }

    /// <summary>
    /// Starts as an empty list so the dropdown still has a data source if the supplier request
    /// fails.
    /// </summary>
    public List<Fornitore> Array_Fornitori { get; set; } = new List<Fornitore>();

    /// <summary>
    /// Holds a supplier Codice, because the dropdown maps Codice as its value. It is used as the
    /// last segment of the article API path and inside the add and edit navigation routes. While it
    /// is empty, ApplyFilter makes no request.
    /// </summary>
    public string CodiceFornitoreFilter { get; set; } = string.Empty;

    // Parametro opzionale: il catch-all può restituire null
    [Parameter]
    public string ParameterID { get; set; } = string.Empty;

    /// <summary>
    /// Snapshot of the grid's checked rows taken by onRemoveClick. It is read later by the confirm
    /// handler, so the rows to delete are the ones checked when the remove button was pressed.
    /// </summary>
    public List<ArticoloFresco> SelectedRows { get; set; }
    /// <summary>
    /// Filled by SetHttpTokenAndDb. Only the value "U" turns on the add and remove buttons and the
    /// double-click edit.
    /// </summary>
    public string UserRole { get; set; } = string.Empty;
    public string CodiceUtente { get; set; } = string.Empty;
    public string UserName { get; set; } = string.Empty;

    /// <summary>
    /// Collects one text for every failed deletion. It is shown inside the error dialog.
    /// </summary>
    private string MsgError = "";

    /// <summary>
    /// The sequence numbers are fixed per source position, and Blazor's diffing matches frames by
    /// them between renders. Reusing a number, or giving one position a different number between
    /// renders, can mix up elements or lose component state.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Lista Articoli Fresco")));
        builder.CloseComponent();

        // Array_ArticoliFresco stays null until the first load finishes. If the route gives an
        // empty supplier code, ApplyFilter makes no request, so the spinner stays up.
        if (Array_ArticoliFresco == null)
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
            builder.AddMarkupContent(17, "<div class=\"row\"><div class=\"col-12 d-flex justify-content-center \"><h1> Lista Articoli Fresco</h1></div></div>");

            builder.OpenElement(18, "div");
            builder.AddAttribute(19, "class", "row");
            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "class", "col-8");
            builder.AddMarkupContent(22, "<label class=\"e-form-label\">Fornitore:</label>");
            // The selection only updates CodiceFornitoreFilter through ValueChanged. The grid
            // reloads only when the "Applica Filtro" button runs ApplyFilter. Virtualization and
            // contains-filtering let the user search a long supplier list by part of its name.
            builder.OpenComponent<SfDropDownList<string, Fornitore>>(23);
            builder.AddComponentParameter(24, "EnableVirtualization", true);
            builder.AddComponentParameter(25, "AllowFiltering", true);
            builder.AddComponentParameter(26, "FilterType", Syncfusion.Blazor.DropDowns.FilterType.Contains);
            builder.AddComponentParameter(27, "DataSource", (IEnumerable<Fornitore>)Array_Fornitori);
            builder.AddComponentParameter(28, "Value", CodiceFornitoreFilter);
            builder.AddComponentParameter(29, "ValueChanged", EventCallback.Factory.Create<string>(this, (Action<string>)(value => CodiceFornitoreFilter = value)));
            builder.AddComponentParameter(30, "ValueExpression", (Expression<Func<string>>)(() => CodiceFornitoreFilter));
            // Maps each Fornitore's Codice as the bound value and its RagioneSociale as the text
            // the user sees.
            builder.AddAttribute(31, "ChildContent", (RenderFragment)(fields =>
            {
                fields.OpenComponent<DropDownListFieldSettings>(32);
                fields.AddComponentParameter(33, "Value", "Codice");
                fields.AddComponentParameter(34, "Text", "RagioneSociale");
                fields.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(36, "div");
            builder.AddAttribute(37, "class", "col-4");
            builder.AddMarkupContent(38, "<label class=\"e-form-label\"></label>");
            builder.OpenComponent<SfButton>(39);
            builder.AddAttribute(40, "style", "width:100%");
            builder.AddComponentParameter(41, "IsPrimary", true);
            // Runs ApplyFilter for the supplier code currently selected in the dropdown.
            builder.AddAttribute(42, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onApplyFilterClick));
            builder.AddAttribute(43, "ChildContent", (RenderFragment)(text => text.AddContent(44, "Applica Filtro")));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            // Only this role gets the add and remove toolbar. RecordDoubleClickHandler makes the
            // same check for editing.
            if (UserRole == "U")
            {
                builder.OpenElement(45, "div");
                builder.AddAttribute(46, "class", "row mt-3");
                builder.OpenElement(47, "div");
                builder.AddAttribute(48, "class", "col-xs-1 col-sm-1 col-lg-1 col-md-1");
                builder.OpenComponent<SfButton>(49);
                builder.AddAttribute(50, "title", "Aggiungi");
                builder.AddComponentParameter(51, "IconCss", "fa fa-add");
                builder.AddComponentParameter(52, "CssClass", "e-small e-round mb-1");
                builder.AddComponentParameter(53, "IsPrimary", true);
                builder.AddAttribute(54, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onAddClick));
                builder.CloseComponent();
                builder.CloseElement();

                builder.OpenElement(56, "div");
                builder.AddAttribute(57, "class", "col-xs-1 col-sm-1 col-lg-1 col-md-1");
                builder.OpenComponent<SfButton>(58);
                builder.AddAttribute(59, "title", "Rimuovi");
                builder.AddComponentParameter(60, "IconCss", "fa fa-trash");
                builder.AddComponentParameter(61, "CssClass", "e-small e-round mb-1");
                builder.AddComponentParameter(62, "IsPrimary", true);
                builder.AddAttribute(63, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onRemoveClick));
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();
            }

            // Pages of 20 rows with a page-size selector, menu filters and sorting. Selection is
            // multiple, made only through the checkbox column, and persists across pages.
            // onRemoveClick reads it through Grid.GetSelectedRecordsAsync.
            builder.OpenComponent<SfGrid<ArticoloFresco>>(64);
            builder.AddComponentParameter(65, "DataSource", Array_ArticoliFresco);
            builder.AddComponentParameter(66, "AllowPaging", true);
            builder.AddComponentParameter(67, "AllowFiltering", true);
            builder.AddComponentParameter(68, "AllowSorting", true);
            builder.AddAttribute(69, "ChildContent", (RenderFragment)(grid =>
            {
                grid.OpenComponent<GridFilterSettings>(70);
                grid.AddComponentParameter(71, "Type", Syncfusion.Blazor.Grids.FilterType.Menu);
                grid.CloseComponent();

                grid.OpenComponent<GridPageSettings>(73);
                grid.AddComponentParameter(74, "PageSize", 20);
                grid.AddComponentParameter(75, "PageSizes", true);
                grid.CloseComponent();

                grid.OpenComponent<GridSelectionSettings>(77);
                grid.AddComponentParameter(78, "CheckboxOnly", true);
                grid.AddComponentParameter(79, "PersistSelection", true);
                grid.AddComponentParameter(80, "Type", SelectionType.Multiple);
                grid.CloseComponent();

                grid.OpenComponent<GridEvents<ArticoloFresco>>(82);
                // A double-click opens the edit page, but only for role "U".
                grid.AddComponentParameter(83, "OnRecordDoubleClick", EventCallback.Factory.Create<RecordDoubleClickEventArgs<ArticoloFresco>>(this, RecordDoubleClickHandler));
                grid.CloseComponent();

                grid.OpenComponent<GridColumns>(85);
                grid.AddAttribute(86, "ChildContent", (RenderFragment)(columns =>
                {
                    // An unbound checkbox column. It drives the CheckboxOnly multiple selection
                    // and cannot be filtered or sorted.
                    columns.OpenComponent<GridColumn>(87);
                    columns.AddComponentParameter(88, "Type", ColumnType.CheckBox);
                    columns.AddComponentParameter(89, "AllowFiltering", false);
                    columns.AddComponentParameter(90, "AllowSorting", false);
                    columns.AddComponentParameter(91, "Width", "50");
                    columns.CloseComponent();

                    columns.OpenComponent<GridColumn>(93);
                    columns.AddComponentParameter(94, "Field", "Codice");
                    columns.AddComponentParameter(95, "HeaderText", "Codice");
                    columns.AddComponentParameter(96, "TextAlign", Syncfusion.Blazor.Grids.TextAlign.Right);
                    columns.AddComponentParameter(97, "Width", "20%");
                    columns.CloseComponent();

                    columns.OpenComponent<GridColumn>(99);
                    columns.AddComponentParameter(100, "Field", "Descrizione");
                    columns.AddComponentParameter(101, "HeaderText", "Descrizione");
                    columns.AddComponentParameter(102, "TextAlign", Syncfusion.Blazor.Grids.TextAlign.Right);
                    columns.AddComponentParameter(103, "Width", "80%");
                    columns.CloseComponent();
                }));
                grid.CloseComponent();
            }));
            // Stores the rendered grid in the Grid field after each render, so the handlers act on
            // the live component.
            builder.AddComponentReferenceCapture(104, reference => Grid = (SfGrid<ArticoloFresco>)reference);
            builder.CloseComponent();
            builder.CloseElement();
        }

        // The confirm dialog for removal. "No" clears the grid selection and closes the dialog,
        // while "Si" deletes the rows saved in SelectedRows.
        builder.OpenComponent<SfDialog>(105);
        builder.AddComponentParameter(106, "Width", "50%");
        builder.AddComponentParameter(107, "Height", "50%");
        builder.AddComponentParameter(108, "IsModal", true);
        builder.AddComponentParameter(109, "Visible", RemoveDialogVisibility);
        builder.AddComponentParameter(110, "VisibleChanged", EventCallback.Factory.Create<bool>(this, (Action<bool>)(value => RemoveDialogVisibility = value)));
        builder.AddAttribute(111, "ChildContent", (RenderFragment)(dialog =>
        {
            dialog.OpenComponent<DialogTemplates>(112);
            dialog.AddAttribute(113, "Header", (RenderFragment)(header => header.AddContent(114, " Attenzione ")));
            dialog.AddAttribute(115, "Content", (RenderFragment)(content => content.AddMarkupContent(116, "<p>Confermi la rimozione degli Articoli Fresco selezionati?</p>")));
            dialog.CloseComponent();

            dialog.OpenComponent<DialogButtons>(118);
            dialog.AddAttribute(119, "ChildContent", (RenderFragment)(buttons =>
            {
                buttons.OpenComponent<DialogButton>(120);
                buttons.AddComponentParameter(121, "Content", "No");
                buttons.AddComponentParameter(122, "IsPrimary", true);
                buttons.AddComponentParameter(123, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, RemoveDlgNoButtonClick));
                buttons.CloseComponent();

                buttons.OpenComponent<DialogButton>(125);
                buttons.AddComponentParameter(126, "Content", "Si");
                buttons.AddComponentParameter(127, "IsPrimary", false);
                buttons.AddComponentParameter(128, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, RemoveDlgSiButtonClick));
                buttons.CloseComponent();
            }));
            dialog.CloseComponent();

            dialog.OpenComponent<DialogAnimationSettings>(130);
            dialog.AddComponentParameter(131, "Effect", DialogEffect.None);
            dialog.CloseComponent();
        }));
        builder.CloseComponent();

        // Shows MsgError as plain text. AddContent encodes it rather than treating it as markup.
        builder.OpenComponent<SfDialog>(133);
        builder.AddComponentParameter(134, "Width", "50%");
        builder.AddComponentParameter(135, "Height", "50%");
        builder.AddComponentParameter(136, "IsModal", true);
        builder.AddComponentParameter(137, "Visible", ErrorDialogVisibility);
        builder.AddComponentParameter(138, "VisibleChanged", EventCallback.Factory.Create<bool>(this, (Action<bool>)(value => ErrorDialogVisibility = value)));
        builder.AddAttribute(139, "ChildContent", (RenderFragment)(dialog =>
        {
            dialog.OpenComponent<DialogTemplates>(140);
            dialog.AddAttribute(141, "Header", (RenderFragment)(header => header.AddContent(142, " Attenzione ")));
            dialog.AddAttribute(143, "Content", (RenderFragment)(content =>
            {
                content.OpenElement(144, "div");
                content.AddContent(145, MsgError);
                content.CloseElement();
            }));
            dialog.CloseComponent();

            dialog.OpenComponent<DialogButtons>(147);
            dialog.AddAttribute(148, "ChildContent", (RenderFragment)(buttons =>
            {
                buttons.OpenComponent<DialogButton>(149);
                buttons.AddComponentParameter(150, "Content", "OK");
                buttons.AddComponentParameter(151, "IsPrimary", true);
                buttons.AddComponentParameter(152, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ErrorDlgOKButtonClick));
                buttons.CloseComponent();
            }));
            dialog.CloseComponent();

            dialog.OpenComponent<DialogAnimationSettings>(154);
            dialog.AddComponentParameter(155, "Effect", DialogEffect.None);
            dialog.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// CodiceFornitoreFilter is set from the route before anything else, and the auth header is set
    /// before the first request, so both API calls carry the token. A failed supplier request is
    /// swallowed, and the dropdown stays empty. The route value "**" gives an empty grid with no
    /// article request. Any other value goes through ApplyFilter.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        CodiceFornitoreFilter = ParameterID;

        SetHttpTokenAndDb();

        try
        {   var fo = await Http.GetFromJsonAsync<List<Fornitore>>("api/Fornitori/GetAll/N");
            Array_Fornitori = fo ?? new List<Fornitore>();
        }
        catch (Exception ex)
        {
            // The exception is discarded, and Array_Fornitori keeps its initial empty list.
            _ = ex.Message;
        }

        if (CodiceFornitoreFilter == "**")
        {
            Array_ArticoliFresco = new List<ArticoloFresco>();
            await InvokeAsync(StateHasChanged);
        }
        else
        {
            await ApplyFilter();
        }
    }

    /// <summary>
    /// async void, because it is an event handler. Exceptions from ApplyFilter are already caught
    /// inside it.
    /// </summary>
    private async void onApplyFilterClick(MouseEventArgs args)
    {
        await ApplyFilter();
    }

    /// <summary>
    /// Requests "api/ArticoliFresco/GetAll/{code}". A null response and any exception both become
    /// an empty list, so the spinner gives way to an empty grid rather than staying up. The
    /// re-render is then requested explicitly.
    /// </summary>
    private async Task ApplyFilter()
    {
        if (CodiceFornitoreFilter != string.Empty)
        {
            try
            {
                var res = await Http.GetFromJsonAsync<List<ArticoloFresco>>("api/ArticoliFresco/GetAll/" + CodiceFornitoreFilter);
                Array_ArticoliFresco = res ?? new List<ArticoloFresco>();
            }
            catch (Exception ex)
            {
                _ = ex.Message;
                Array_ArticoliFresco = new List<ArticoloFresco>();
            }
            await InvokeAsync(StateHasChanged);
        }
    }

    /// <summary>
    /// Clears every default header before adding the bearer token, so only the authorization header
    /// set here remains. It must run before the first request. The role, code and name it copies
    /// from MauiProgram drive the role checks in this page.
    /// </summary>
    protected void SetHttpTokenAndDb()
    {
        Http.DefaultRequestHeaders.Clear();
        Http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("bearer", MauiProgram.UserToken);
        CodiceUtente = MauiProgram.Codice!;
        UserName = MauiProgram.UserName!;
        UserRole = MauiProgram.UserRole!;
    }

    private void onReservedClick(MouseEventArgs args)
    {
        NavManager.NavigateTo("reserved", false);
    }

    /// <summary>
    /// Builds a pipe-separated route segment: mode "NEW", the current supplier code, and the fixed
    /// text "XXX" in the article position. With the supplier code "F01", for example, the route is
    /// "addeditarticolofresco/NEW|F01|XXX".
    /// </summary>
    private void onAddClick(MouseEventArgs args)
    {
        NavManager.NavigateTo("addeditarticolofresco/NEW|" + CodiceFornitoreFilter + "|XXX", false);
    }

    /// <summary>
    /// Same route format as onAddClick, but with "EDIT" and the double-clicked row's Codice. For
    /// supplier "F01" and article "A7" the route is "addeditarticolofresco/EDIT|F01|A7".
    /// </summary>
    public void RecordDoubleClickHandler(RecordDoubleClickEventArgs<ArticoloFresco> args)
    {
        if (UserRole == "U")
        {
            NavManager.NavigateTo("addeditarticolofresco/EDIT|" + CodiceFornitoreFilter + "|" + args.RowData.Codice, false);
        }
    }


    /// <summary>
    /// Opens the confirm dialog only when at least one row is checked. With no rows checked it only
    /// re-renders.
    /// </summary>
    private async void onRemoveClick(MouseEventArgs args)
    {
        SelectedRows = await Grid.GetSelectedRecordsAsync();
        if (SelectedRows.Count > 0)
        {
            RemoveDialogVisibility = true;
        }
        await InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// The callback was created with this component as receiver, so Blazor re-renders after it runs
    /// and the dialog closes.
    /// </summary>
    private void ErrorDlgOKButtonClick()
    {
        ErrorDialogVisibility = false;
    }

    /// <summary>
    /// Clears the checked rows so that a later remove starts from an empty selection.
    /// </summary>
    private async void RemoveDlgNoButtonClick()
    {
        await Grid.ClearSelectionAsync();
        RemoveDialogVisibility = false;
        await InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// Closes the dialog and resets MsgError first, so errors from an earlier attempt are not shown
    /// again. The saved rows are deleted one at a time, in order. A failure on one row does not
    /// stop the rest.
    /// </summary>
    private async void RemoveDlgSiButtonClick(MouseEventArgs args)
    {
        RemoveDialogVisibility = false;
        MsgError = "";

        if (SelectedRows != null && SelectedRows.Count > 0)
        {
            foreach (var afresco in SelectedRows)
            {
                try
                {
                    var res = await Http.DeleteFromJsonAsync<ArticoloFresco>("api/ArticoliFresco/" + afresco.Codice);
                    // A null response is replaced by an empty ArticoloFresco. Its Codice then
                    // differs from the requested one, so a null response counts as a failure just
                    // like a mismatched Codice.
                    if ((res ?? new ArticoloFresco()).Codice != afresco.Codice)
                    {
                        MsgError = MsgError + "Errore rimozione Articolo Fresco: " + afresco.Descrizione;
                    }
                }
                catch (Exception )
                {
                    // Failures after the first that throw are appended with only " - " and the
                    // description. So if articles A and B both throw, the message reads "Errore
                    // rimozione Articolo Fresco: A - B". A Codice mismatch always appends the full
                    // prefix, with no separator.
                    if (MsgError=="")
                    {
                        MsgError = MsgError + "Errore rimozione Articolo Fresco: " + afresco.Descrizione;
                    }
                    else
                    {
                        MsgError = MsgError + " - " + afresco.Descrizione;
                    }
                    
                }
            }
           
            // If any deletion failed, the error dialog opens and the grid is not reloaded, so rows
            // that were deleted stay visible until the next filter. If none failed, ApplyFilter
            // reloads the list from the server.
            if (MsgError != "")
            {
                ErrorDialogVisibility = true;
            }
            else
            {
                await ApplyFilter();
            }
        }
        await InvokeAsync(StateHasChanged);
    }
}
