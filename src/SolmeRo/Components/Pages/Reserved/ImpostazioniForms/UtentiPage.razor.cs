/*
 * Shows the user list from "api/Account" in a Syncfusion grid, with navigation to an add/edit page
 * and a confirmed bulk removal. OnInitializedAsync first puts the bearer token and session values
 * from MauiProgram on the shared HttpClient, then loads the list. While Array_Utenti is null
 * BuildRenderTree draws only a spinner; after that it draws the toolbar and the grid. Removal
 * takes two steps: onRemoveClick saves the grid selection in SelectedRows and opens the confirm
 * dialog, then RemoveDlgSiButtonClick deletes each saved user and collects failures in MsgError.
 * The handlers share state through Array_Utenti, SelectedRows, MsgError and the dialog visibility
 * flags.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Threading.Tasks;
using SolmeRo.Components.Layout;
using SolmeRo.Components.Pages.Reserved;
using Models;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.Grids;
using Syncfusion.Blazor.Popups;
using Syncfusion.Blazor.Spinner;

namespace SolmeRo.Components.Pages.Reserved.ImpostazioniForms;

[Layout(typeof(ImpostazioniLayout))]
[Route("/utenti")]
public class UtentiPage : ComponentBase
{
    [Inject]
    private IJSRuntime JS { get; set; }

    [Inject]
    private NavigationManager NavManager { get; set; }

    [Inject]
    private HttpClient Http { get; set; }

    /// <summary>
    /// Replaced by the reference capture in BuildRenderTree once the grid is rendered. The
    /// selection calls in the remove handlers go through this field, so they depend on the loaded
    /// branch having rendered.
    /// </summary>
    private SfGrid<User> Grid = new SfGrid<User>();

    /// <summary>
    /// Copied from the static MauiProgram session values by SetHttpTokenAndDb before the first
    /// request.
    /// </summary>
    public string UserRole { get; set; } = string.Empty;
    public string CodiceUtente { get; set; } = string.Empty;
    public string UserName { get; set; } = string.Empty;
    public string DataBaseId { get; set; } = string.Empty;
    /// <summary>
    /// Text for the error dialog. It holds either a load exception message or the list of failed
    /// removals; the empty string means no error, and RemoveDlgSiButtonClick relies on that.
    /// </summary>
    private string MsgError = "";

    /// <summary>
    /// These flags feed the dialogs' Visible parameters and are written back through
    /// VisibleChanged, so a dialog closed by its own means keeps the flag in sync.
    /// </summary>
    public bool RemoveDialogVisibility = false;
    public bool ErrorDialogVisibility = false;
    public bool PrintWaitVisible = false;

    /// <summary>
    /// Null means still loading and shows the spinner. Every load path replaces null with a list,
    /// at worst an empty one, so the spinner cannot stay up after a failed load.
    /// </summary>
    public List<User> Array_Utenti { get; set; }

    /// <summary>
    /// Selection saved when Rimuovi is clicked; the confirmed deletion walks this list, not the
    /// grid's live selection.
    /// </summary>
    public List<User> SelectedRows { get; set; }


    /// <summary>
    /// The tree is built by hand with literal sequence numbers so the diff can match frames across
    /// renders. They must stay fixed and ascending within each builder or lambda.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Lista Utenti")));
        builder.CloseComponent();

        // Loading branch: only a spinner is drawn until OnInitializedAsync assigns the list.
        if (Array_Utenti == null)
        {
            // attesa caricamento dati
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

            // intestazione
            builder.OpenElement(17, "div");
            builder.AddAttribute(18, "class", "row");
            builder.OpenElement(19, "div");
            builder.AddAttribute(20, "class", "col-2");
            // Sequence 21 is used only to open the helper's region, and the page's own numbering
            // carries on at 28.
            AddToolbarButton(builder, 21, "Home", "fa fa-arrow-left", "e-small e-round mb-2", onReservedClick);
            builder.CloseElement();
            builder.AddMarkupContent(28, "<div class=\"col-10 d-flex justify-content-center \"><h1> Lista Utenti</h1></div>");
            builder.CloseElement();

            // pulsanti
            builder.OpenElement(30, "div");
            builder.AddAttribute(31, "class", "row");
            builder.OpenElement(32, "div");
            builder.AddAttribute(33, "class", "col-xs-3 col-sm-3 col-lg-3 col-md-3");
            AddToolbarButton(builder, 34, "Aggiungi", "fa fa-add", "e-small e-round mb-1", onAddClick);
            builder.CloseElement();
            builder.OpenElement(41, "div");
            builder.AddAttribute(42, "class", "col-xs-3 col-sm-3 col-lg-3 col-md-3");
            AddToolbarButton(builder, 43, "Rimuovi", "fa fa-trash", "e-small e-round mb-1", onRemoveClick);
            builder.CloseElement();
            builder.CloseElement();

            // griglia utenti
            builder.OpenComponent<SfGrid<User>>(50);
            // Bound to the current list instance, so assigning a new list and re-rendering
            // refreshes the rows.
            builder.AddComponentParameter(51, "DataSource", Array_Utenti);
            builder.AddComponentParameter(52, "AllowFiltering", true);
            builder.AddComponentParameter(53, "AllowPaging", true);
            builder.AddComponentParameter(54, "AllowSorting", true);
            builder.AddComponentParameter(55, "ChildContent", (RenderFragment)(grid =>
            {
                grid.OpenComponent<GridFilterSettings>(56);
                grid.AddComponentParameter(57, "Type", FilterType.Menu);
                grid.CloseComponent();

                grid.OpenComponent<GridPageSettings>(59);
                grid.AddComponentParameter(60, "PageSize", 20);
                grid.AddComponentParameter(61, "PageSizes", true);
                grid.CloseComponent();

                // The checkbox column defined below is the only way to select rows; Multiple lets
                // several users be removed in one confirmation.
                grid.OpenComponent<GridSelectionSettings>(63);
                grid.AddComponentParameter(64, "CheckboxOnly", true);
                grid.AddComponentParameter(65, "PersistSelection", true);
                grid.AddComponentParameter(66, "Type", SelectionType.Multiple);
                grid.CloseComponent();

                grid.OpenComponent<GridEvents<User>>(68);
                // A double click opens the editor for that row's user name.
                grid.AddComponentParameter(69, "OnRecordDoubleClick", EventCallback.Factory.Create<RecordDoubleClickEventArgs<User>>(this, RecordDoubleClickHandler));
                grid.CloseComponent();

                grid.OpenComponent<GridColumns>(71);
                grid.AddAttribute(72, "ChildContent", (RenderFragment)(columns =>
                {
                    columns.OpenComponent<GridColumn>(73);
                    columns.AddComponentParameter(74, "Type", ColumnType.CheckBox);
                    columns.AddComponentParameter(75, "AllowFiltering", false);
                    columns.AddComponentParameter(76, "AllowSorting", false);
                    columns.AddComponentParameter(77, "Width", "50");
                    columns.CloseComponent();

                    columns.OpenComponent<GridColumn>(79);
                    columns.AddComponentParameter(80, "Field", "UserName");
                    columns.AddComponentParameter(81, "HeaderText", "UserName");
                    columns.AddComponentParameter(82, "TextAlign", TextAlign.Right);
                    columns.AddComponentParameter(83, "Width", "25%");
                    columns.CloseComponent();

                    columns.OpenComponent<GridColumn>(85);
                    columns.AddComponentParameter(86, "Field", "Denominazione");
                    columns.AddComponentParameter(87, "HeaderText", "Denominazione");
                    columns.AddComponentParameter(88, "TextAlign", TextAlign.Right);
                    columns.AddComponentParameter(89, "Width", "40%");
                    columns.CloseComponent();

                    columns.OpenComponent<GridColumn>(91);
                    columns.AddComponentParameter(92, "Field", "Role");
                    columns.AddComponentParameter(93, "HeaderText", "Ruolo");
                    columns.AddComponentParameter(94, "Width", "10%");
                    columns.CloseComponent();

                    columns.OpenComponent<GridColumn>(96);
                    columns.AddComponentParameter(97, "Field", "Codice");
                    columns.AddComponentParameter(98, "HeaderText", "Codice");
                    columns.AddComponentParameter(99, "TextAlign", TextAlign.Right);
                    columns.AddComponentParameter(100, "Width", "10%");
                    columns.CloseComponent();

                    columns.OpenComponent<GridColumn>(102);
                    columns.AddComponentParameter(103, "Field", "DataScadenzaValidita");
                    // Dates are shown day first, for example 05/03/2025.
                    columns.AddComponentParameter(104, "Format", "dd/MM/yyyy");
                    columns.AddComponentParameter(105, "HeaderText", "Data Scadenza");
                    columns.AddComponentParameter(106, "Width", "15%");
                    columns.CloseComponent();
                }));
                grid.CloseComponent();
            }));
            // Assigns the live grid to Grid each time the component is rendered.
            builder.AddComponentReferenceCapture(107, value => Grid = (SfGrid<User>)value);
            builder.CloseComponent();

            builder.CloseElement();

            // attesa stampa
            builder.OpenElement(108, "div");
            builder.AddAttribute(109, "class", "spin-row");
            builder.OpenComponent<SfSpinner>(110);
            builder.AddComponentParameter(111, "Size", "80");
            builder.AddComponentParameter(112, "Label", "Stampa in Corso...");
            builder.AddComponentParameter(113, "Type", SpinnerType.Bootstrap4);
            // Hidden unless PrintWaitVisible is true.
            builder.AddComponentParameter(114, "Visible", PrintWaitVisible);
            builder.CloseComponent();
            builder.CloseElement();
        }

        // dialog conferma rimozione
        builder.OpenComponent<SfDialog>(115);
        builder.AddComponentParameter(116, "Width", "50%");
        builder.AddComponentParameter(117, "Height", "50%");
        builder.AddComponentParameter(118, "IsModal", true);
        builder.AddComponentParameter(119, "Visible", RemoveDialogVisibility);
        builder.AddComponentParameter(120, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => { RemoveDialogVisibility = value; }));
        builder.AddAttribute(121, "ChildContent", (RenderFragment)(dialog =>
        {
            dialog.OpenComponent<DialogTemplates>(122);
            dialog.AddAttribute(123, "Header", (RenderFragment)(header => header.AddContent(124, " Attenzione ")));
            dialog.AddAttribute(125, "Content", (RenderFragment)(content => content.AddMarkupContent(126, "<p>Confermi la rimozione degli Utenti selezionati?</p>")));
            dialog.CloseComponent();

            dialog.OpenComponent<DialogButtons>(128);
            dialog.AddAttribute(129, "ChildContent", (RenderFragment)(buttons =>
            {
                buttons.OpenComponent<DialogButton>(130);
                buttons.AddComponentParameter(131, "Content", "No");
                buttons.AddComponentParameter(132, "IsPrimary", true);
                // "No" is the primary button; only "Si" leads to deletion.
                buttons.AddComponentParameter(133, "OnClick", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, RemoveDlgNoButtonClick));
                buttons.CloseComponent();

                buttons.OpenComponent<DialogButton>(135);
                buttons.AddComponentParameter(136, "Content", "Si");
                buttons.AddComponentParameter(137, "IsPrimary", false);
                buttons.AddComponentParameter(138, "OnClick", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, RemoveDlgSiButtonClick));
                buttons.CloseComponent();
            }));
            dialog.CloseComponent();

            dialog.OpenComponent<DialogAnimationSettings>(140);
            dialog.AddComponentParameter(141, "Effect", DialogEffect.None);
            dialog.CloseComponent();
        }));
        builder.CloseComponent();

        // dialog errore
        builder.OpenComponent<SfDialog>(143);
        builder.AddComponentParameter(144, "Width", "50%");
        builder.AddComponentParameter(145, "Height", "50%");
        builder.AddComponentParameter(146, "IsModal", true);
        builder.AddComponentParameter(147, "Visible", ErrorDialogVisibility);
        builder.AddComponentParameter(148, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => { ErrorDialogVisibility = value; }));
        builder.AddAttribute(149, "ChildContent", (RenderFragment)(dialog =>
        {
            dialog.OpenComponent<DialogTemplates>(150);
            dialog.AddAttribute(151, "Header", (RenderFragment)(header => header.AddContent(152, " Attenzione ")));
            dialog.AddAttribute(153, "Content", (RenderFragment)(content =>
            {
                content.OpenElement(154, "div");
                // MsgError is added as text content, so its content is encoded rather than parsed
                // as markup.
                content.AddContent(155, MsgError);
                content.CloseElement();
            }));
            dialog.CloseComponent();

            dialog.OpenComponent<DialogButtons>(157);
            dialog.AddAttribute(158, "ChildContent", (RenderFragment)(buttons =>
            {
                buttons.OpenComponent<DialogButton>(159);
                buttons.AddComponentParameter(160, "Content", "OK");
                buttons.AddComponentParameter(161, "IsPrimary", true);
                buttons.AddComponentParameter(162, "OnClick", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, ErrorDlgOKButtonClick));
                buttons.CloseComponent();
            }));
            dialog.CloseComponent();

            dialog.OpenComponent<DialogAnimationSettings>(164);
            dialog.AddComponentParameter(165, "Effect", DialogEffect.None);
            dialog.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Opens a region at the caller's sequence so the inner numbers 0 to 5 cannot collide with the
    /// page's numbers. The handler is wrapped in an EventCallback bound to this component, so the
    /// page re-renders after a click.
    /// </summary>
    private void AddToolbarButton(RenderTreeBuilder builder, int sequence, string title, string iconCss, string cssClass, Action<Microsoft.AspNetCore.Components.Web.MouseEventArgs> handler)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<SfButton>(0);
        builder.AddComponentParameter(1, "title", title);
        builder.AddComponentParameter(2, "IconCss", iconCss);
        builder.AddComponentParameter(3, "CssClass", cssClass);
        builder.AddComponentParameter(4, "IsPrimary", true);
        builder.AddComponentParameter(5, "onclick", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, handler));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// Loads the list once when the component is initialized; on any failure the error dialog opens
    /// over an empty grid.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {

        // Must run before the GET, because the bearer header it sets is what authorises the
        // request.
        SetHttpTokenAndDb();

        try
        {
            Array_Utenti = await Http.GetFromJsonAsync<List<User>>("api/Account");
            // A response that deserialises to null becomes an empty list, which ends the loading
            // spinner.
            if (Array_Utenti == null)
                Array_Utenti = new List<User>();
        }
        catch (Exception ex)
        {
            // Both the message and the visibility flag are set before the re-render below, so the
            // dialog appears with its text already filled in.
            MsgError = ex.Message;
            ErrorDialogVisibility = true;
            Array_Utenti = new List<User>();
        }

        // Re-renders through the dispatcher after the awaited request.
        await InvokeAsync(StateHasChanged);
    }



    /// <summary>
    /// Clears every default header before setting Authorization. The change applies to all later
    /// requests made through this injected HttpClient instance, including the delete and reload
    /// calls on this page.
    /// </summary>
    protected void SetHttpTokenAndDb()
    {
        // Configurazione Client Http per Get

        Http.DefaultRequestHeaders.Clear();
        Http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("bearer", MauiProgram.UserToken);

        CodiceUtente = MauiProgram.Codice;
        UserName = MauiProgram.UserName;
        UserRole = MauiProgram.UserRole;
    }


    private void onReservedClick(Microsoft.AspNetCore.Components.Web.MouseEventArgs args)
    {
        NavManager.NavigateTo("reserved");
    }

    private void onAddClick(Microsoft.AspNetCore.Components.Web.MouseEventArgs args)
    {
        // Sends a NEW-prefixed, pipe-separated route value whose part after the pipe is fixed
        // text; the EDIT variant below carries the user name instead.
        NavManager.NavigateTo("addeditutente/" + "NEW|" + "XXX");
    }

    public void RecordDoubleClickHandler(RecordDoubleClickEventArgs<User> args)
    {
        // Example: a double click on user "u1" navigates to "addeditutente/EDIT|u1".
        NavManager.NavigateTo("addeditutente/" + "EDIT|" + args.RowData.UserName);
    }

    /// <summary>
    /// Reads the grid selection; with no rows selected nothing changes and no dialog opens.
    /// </summary>
    private async void onRemoveClick(Microsoft.AspNetCore.Components.Web.MouseEventArgs args)
    {
        SelectedRows = await this.Grid.GetSelectedRecordsAsync();
        if (SelectedRows.Count > 0)
        {
            RemoveDialogVisibility = true;
            await InvokeAsync(StateHasChanged);
        }
    }

    /// <summary>
    /// Only hides the dialog; MsgError keeps its text until a new removal or load sets it.
    /// </summary>
    private void ErrorDlgOKButtonClick()
    {
        ErrorDialogVisibility = false;
    }

    /// <summary>
    /// Clears the grid selection so a later removal starts from nothing selected, then hides the
    /// dialog.
    /// </summary>
    private async void RemoveDlgNoButtonClick()
    {
        await Grid.ClearSelectionAsync();
        RemoveDialogVisibility = false;
        await InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// The dialog is hidden before any request is made. Users are then deleted one request at a
    /// time in the order they were selected. Failures are collected rather than stopping the loop,
    /// so every selected user is tried.
    /// </summary>
    private async void RemoveDlgSiButtonClick(Microsoft.AspNetCore.Components.Web.MouseEventArgs args)
    {

        RemoveDialogVisibility = false;

        // elimina dal database le righe selezionate
        MsgError = "";
        if (SelectedRows != null && SelectedRows.Count > 0)
        {
            foreach (var item in SelectedRows)
            {
                // per ogni elemento selezionato

                try
                {
                    // A removal counts as done only if the returned user's Codice matches the
                    // selected row's. A null response is replaced by a new User before that check.
                    var aUser = await Http.DeleteFromJsonAsync<User>("api/Account/" + item.UserName) ?? new User();

                    // A mismatch and a thrown exception append the same text. Example: users A and
                    // B both fail, which gives "Errore rimozione User: A - B".
                    if (aUser.Codice != item.Codice)
                    {
                        if (MsgError == "")
                        {
                            MsgError = MsgError + "Errore rimozione User: " + item.Denominazione;
                        }
                        else
                            MsgError = MsgError + " - " + item.Denominazione;
                    }
                }
                catch (Exception ex)
                {
                    // Same accumulation as the mismatch path: the first failure writes the prefix,
                    // and later ones add " - " plus the name.
                    if (MsgError == "")
                    {
                        MsgError = MsgError + "Errore rimozione User: " + item.Denominazione;
                    }
                    else
                        MsgError = MsgError + " - " + item.Denominazione;
                }


            }

            // rileggo la lista da database
            if (MsgError != "")
            {
                // With any failure the list is not re-read, so the grid keeps showing the rows as
                // they were before the deletions were tried.
                ErrorDialogVisibility = true;
            }
            else
            {
                try
                {
                    // Re-read only when every deletion succeeded, so the grid matches the server
                    // again.
                    Array_Utenti = await Http.GetFromJsonAsync<List<User>>("api/Account");
                }
                catch (Exception ex)
                {
                    MsgError = ex.Message;
                    ErrorDialogVisibility = true;
                }
                // Covers both a null response and a failed reload that left the list null.
                if (Array_Utenti == null)
                    Array_Utenti = new List<User>();
            }
        }

        // Runs in every case, including an empty SelectedRows, so the hidden dialog and any error
        // dialog are rendered.
        await InvokeAsync(StateHasChanged);  // update del componente
    }
}
