/*
 * Blazor page where a user picks a date range and one or more agents, then asks the server to
 * generate DDT documents for each chosen agent over that range. On initialization it puts the
 * bearer token on the injected HttpClient and loads the agent list that feeds the grid. The render
 * tree binds the two date pickers to dtStart and dtEnd, takes the agents from the grid's checkbox
 * selection, and runs onApplyGenerazione from the start button. That handler shows the spinner
 * while the requests run. It then reports the outcome, or a missing selection, through MsgInfo in
 * a modal dialog that the OK button closes.
 */
using System.Linq.Expressions;
using System.Net.Http.Json;
using SolmeRo.Components.Layout;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Models;
using Newtonsoft.Json;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.Calendars;
using Syncfusion.Blazor.Grids;
using Syncfusion.Blazor.Inputs;
using Syncfusion.Blazor.Popups;
using Syncfusion.Blazor.Spinner;

namespace SolmeRo.Components.Pages.Reserved.DDTVendita;

[Layout(typeof(DDTLayout))]
[Route("/generaddt")]
public class GeneraDDTPage : ComponentBase
{
    /// <summary>
    /// Two-way bound to the dialog's Visible parameter through VisibleChanged, so when the dialog
    /// closes itself it writes false back here; the handlers set it to true to show MsgInfo.
    /// </summary>
    public bool InfoDialogVisibility = false;

    /// <summary>
    /// The markup is built by hand. The integer given to each builder call is a sequence number
    /// that Blazor uses to diff one render against the next, so the numbers must stay unique,
    /// constant literals; give new elements fresh numbers rather than renumbering or computing
    /// them.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Generazione DDT")));
        builder.CloseComponent();
        builder.AddMarkupContent(3, "\r\n\r\n\r\n");
        builder.AddMarkupContent(4, "<div class=\"row\"><div class=\"col-12 d-flex justify-content-center \"><h2>Generazione DDT</h2></div></div>\r\n\r\n");

        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "row mt-4");

        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "col-3");
        builder.AddMarkupContent(9, "<label class=\"e-form-label\">Documenti dal:</label>\r\n        ");
        builder.OpenComponent<SfDatePicker<DateTime>>(10);
        builder.AddComponentParameter(11, "Value", dtStart);
        builder.AddComponentParameter(12, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, (DateTime value) => dtStart = value));
        // Value, ValueChanged and ValueExpression together make the two-way binding: the picker
        // shows dtStart, writes each change back through the callback, and uses the expression to
        // identify the bound property.
        builder.AddComponentParameter(13, "ValueExpression", (Expression<Func<DateTime>>)(() => dtStart));
        builder.CloseComponent();
        builder.CloseElement();
        builder.AddMarkupContent(14, "\r\n\r\n    ");

        builder.OpenElement(15, "div");
        builder.AddAttribute(16, "class", "col-3");
        builder.AddMarkupContent(17, "<label class=\"e-form-label\">Documenti al:</label>\r\n        ");
        builder.OpenComponent<SfDatePicker<DateTime>>(18);
        builder.AddComponentParameter(19, "Value", dtEnd);
        builder.AddComponentParameter(20, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, (DateTime value) => dtEnd = value));
        builder.AddComponentParameter(21, "ValueExpression", (Expression<Func<DateTime>>)(() => dtEnd));
        builder.CloseComponent();
        builder.CloseElement();
        builder.AddMarkupContent(22, "\r\n\r\n    ");

        builder.OpenElement(23, "div");
        builder.AddAttribute(24, "class", "col-6 mr-3");
        builder.AddMarkupContent(25, "<label class=\"e-form-label\"></label>\r\n        ");
        builder.OpenComponent<SfButton>(26);
        builder.AddComponentParameter(27, "style", "width:100%");
        builder.AddComponentParameter(28, "IsPrimary", true);
        // The handler is an async void method, so the event callback cannot await its work; the
        // handler therefore calls StateHasChanged itself to refresh the page.
        builder.AddComponentParameter(29, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onApplyGenerazione));
        builder.AddAttribute(30, "ChildContent", (RenderFragment)(button => button.AddContent(31, "Avvia Generazione")));
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();
        builder.AddMarkupContent(32, "\r\n\r\n");
        builder.AddMarkupContent(33, "<div class=\"row mt-4\"><div class=\"col-12 d-flex justify-content-center\"><h4>Seleziona gli Agenti per la generazione dei DDT</h4></div></div>\r\n");

        builder.OpenElement(34, "div");
        builder.AddAttribute(35, "class", "row mt-2");
        builder.OpenElement(36, "div");
        builder.AddAttribute(37, "class", "col-12");
        builder.OpenComponent<SfGrid<Models.Agente>>(38);
        // Array_Agenti is replaced once loading finishes in OnInitializedAsync, and the grid
        // receives the new list on the next render.
        builder.AddComponentParameter(39, "DataSource", Array_Agenti);
        builder.AddComponentParameter(40, "AllowPaging", true);
        builder.AddComponentParameter(41, "AllowFiltering", true);
        builder.AddComponentParameter(42, "AllowSorting", true);
        builder.AddAttribute(43, "ChildContent", (RenderFragment)(grid =>
        {
            grid.OpenComponent<GridFilterSettings>(44);
            grid.AddComponentParameter(45, "Type", Syncfusion.Blazor.Grids.FilterType.Menu);
            grid.CloseComponent();
            grid.AddMarkupContent(46, "\r\n            ");

            grid.OpenComponent<GridPageSettings>(47);
            grid.AddComponentParameter(48, "PageSize", 20);
            // Starts at 20 rows per page, and PageSizes set to true adds a control that lets the
            // user change the page size.
            grid.AddComponentParameter(49, "PageSizes", (object)true);
            grid.CloseComponent();
            grid.AddMarkupContent(50, "\r\n            ");

            grid.OpenComponent<GridSelectionSettings>(51);
            // Rows can be selected only through the checkbox column, and several can be chosen at
            // once. PersistSelection asks the grid to keep selections while the user changes
            // pages, so GetSelectedRecordsAsync can return agents from more than one page.
            grid.AddComponentParameter(52, "CheckboxOnly", true);
            grid.AddComponentParameter(53, "PersistSelection", true);
            grid.AddComponentParameter(54, "Type", Syncfusion.Blazor.Grids.SelectionType.Multiple);
            grid.CloseComponent();
            grid.AddMarkupContent(55, "\r\n\r\n            ");

            grid.OpenComponent<GridColumns>(56);
            grid.AddAttribute(57, "ChildContent", (RenderFragment)(columns =>
            {
                columns.OpenComponent<GridColumn>(58);
                // This column carries the selection and is bound to no field, so filtering and
                // sorting are turned off for it.
                columns.AddComponentParameter(59, "Type", Syncfusion.Blazor.Grids.ColumnType.CheckBox);
                columns.AddComponentParameter(60, "AllowFiltering", false);
                columns.AddComponentParameter(61, "AllowSorting", false);
                columns.AddComponentParameter(62, "Width", "50");
                columns.CloseComponent();
                columns.AddMarkupContent(63, "\r\n\r\n                ");

                columns.OpenComponent<GridColumn>(64);
                columns.AddComponentParameter(65, "Field", "RagioneSociale");
                columns.AddComponentParameter(66, "HeaderText", "Ragione Sociale");
                columns.AddComponentParameter(67, "TextAlign", Syncfusion.Blazor.Grids.TextAlign.Right);
                columns.AddComponentParameter(68, "Width", "40%");
                columns.CloseComponent();
                columns.AddMarkupContent(69, "\r\n                ");

                columns.OpenComponent<GridColumn>(70);
                columns.AddComponentParameter(71, "Field", "Indirizzo");
                columns.AddComponentParameter(72, "HeaderText", "Indirizzo");
                columns.AddComponentParameter(73, "Width", "20%");
                columns.CloseComponent();
                columns.AddMarkupContent(74, "\r\n                ");

                columns.OpenComponent<GridColumn>(75);
                columns.AddComponentParameter(76, "Field", "CAP");
                columns.AddComponentParameter(77, "HeaderText", "CAP");
                columns.AddComponentParameter(78, "TextAlign", Syncfusion.Blazor.Grids.TextAlign.Right);
                columns.AddComponentParameter(79, "Width", "10%");
                columns.CloseComponent();
                columns.AddMarkupContent(80, "\r\n                ");

                columns.OpenComponent<GridColumn>(81);
                columns.AddComponentParameter(82, "Field", "Localita");
                columns.AddComponentParameter(83, "HeaderText", "Localita'");
                columns.AddComponentParameter(84, "Width", "20%");
                columns.CloseComponent();
                columns.AddMarkupContent(85, "\r\n                ");

                columns.OpenComponent<GridColumn>(86);
                columns.AddComponentParameter(87, "Field", "Provincia");
                columns.AddComponentParameter(88, "HeaderText", "Prov.");
                columns.AddComponentParameter(89, "TextAlign", Syncfusion.Blazor.Grids.TextAlign.Right);
                columns.AddComponentParameter(90, "Width", "10%");
                columns.CloseComponent();
            }));
            grid.CloseComponent();
        }));
        // Replaces the placeholder instance from the field initializer with the grid actually
        // rendered, so GetSelectedRecordsAsync and ClearSelectionAsync act on the grid the user
        // sees.
        builder.AddComponentReferenceCapture(91, reference => Grid = (SfGrid<Models.Agente>)reference);
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(92, "\r\n\r\n\r\n\r\n");

        builder.OpenElement(93, "div");
        builder.AddAttribute(94, "class", "row mt-4");
        builder.AddAttribute(95, "style", "height:500px");
        builder.OpenElement(96, "div");
        builder.AddAttribute(97, "class", "col-sm");
        builder.OpenElement(98, "div");
        builder.AddAttribute(99, "class", "spin-row");
        builder.OpenComponent<SfSpinner>(100);
        builder.AddComponentParameter(101, "Size", "80");
        builder.AddComponentParameter(102, "Label", "Generazione DDT in corso... Attendere");
        builder.AddComponentParameter(103, "Type", SpinnerType.Bootstrap4);
        // fSpinnerVisible is a plain property, so the spinner only appears or disappears after a
        // re-render; onApplyGenerazione calls StateHasChanged right after changing it.
        builder.AddComponentParameter(104, "Visible", fSpinnerVisible);
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(105, "\r\n\r\n\r\n");

        builder.OpenComponent<SfDialog>(106);
        builder.AddComponentParameter(107, "Width", "50%");
        builder.AddComponentParameter(108, "Height", "50%");
        builder.AddComponentParameter(109, "IsModal", true);
        builder.AddComponentParameter(110, "Visible", InfoDialogVisibility);
        builder.AddComponentParameter(111, "VisibleChanged", EventCallback.Factory.Create<bool>(this, (bool value) => InfoDialogVisibility = value));
        builder.AddAttribute(112, "ChildContent", (RenderFragment)(dialog =>
        {
            dialog.OpenComponent<DialogTemplates>(113);
            dialog.AddAttribute(114, "Header", (RenderFragment)(header => header.AddContent(115, " Attenzione ")));
            dialog.AddAttribute(116, "Content", (RenderFragment)(content =>
            {
                content.OpenElement(117, "div");
                // MsgInfo is added as text content, so it is shown literally and not parsed as
                // markup.
                content.AddContent(118, MsgInfo);
                content.CloseElement();
            }));
            dialog.CloseComponent();
            dialog.AddMarkupContent(119, "\r\n    ");

            dialog.OpenComponent<DialogButtons>(120);
            dialog.AddAttribute(121, "ChildContent", (RenderFragment)(buttons =>
            {
                buttons.OpenComponent<DialogButton>(122);
                buttons.AddComponentParameter(123, "Content", "OK");
                buttons.AddComponentParameter(124, "IsPrimary", true);
                // InfoDlgOKButtonClick takes no parameters, so the factory wraps it and the
                // MouseEventArgs are ignored.
                buttons.AddComponentParameter(125, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, InfoDlgOKButtonClick));
                buttons.CloseComponent();
            }));
            dialog.CloseComponent();
            dialog.AddMarkupContent(126, "\r\n    ");

            dialog.OpenComponent<DialogAnimationSettings>(127);
            dialog.AddComponentParameter(128, "Effect", DialogEffect.None);
            dialog.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private bool fSpinnerVisible { get; set; } = false;
    /// <summary>
    /// Stays null until the first click of the start button fills it from the grid.
    /// </summary>
    public List<Agente> SelectedRows { get; set; } = null!;
    protected override async Task OnInitializedAsync()
    {
        // The headers must be set before the first request, because the agent list call depends on
        // the bearer token.
        SetHttpTokenAndDb();

        var list = await Http.GetFromJsonAsync<List<Models.Agente>>("api/Agenti/GetAll/NO_CHECK");
        // A JSON null body gives null, which is turned into an empty list so the grid never
        // receives null. If the call throws, the exception leaves this method and Array_Agenti
        // keeps its initial empty list.
        Array_Agenti = list ?? new List<Models.Agente>();

        // Re-renders so that the grid shows the loaded list.
        await InvokeAsync(StateHasChanged);
    }

    protected void SetHttpTokenAndDb()
    {
        // Clear removes every default header, not only Authorization, so any other default header
        // on this client is dropped before the token from MauiProgram.UserToken is applied to all
        // later requests.
        Http.DefaultRequestHeaders.Clear();
        Http.DefaultRequestHeaders
            .Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("bearer", MauiProgram.UserToken);


        // Copies the user's code, name and role from MauiProgram into the page; on this page they
        // are only stored.
        CodiceUtente = MauiProgram.Codice;
        UserName = MauiProgram.UserName;
        UserRole = MauiProgram.UserRole;

    }

   
    private async void onApplyGenerazione(MouseEventArgs args)
    {
        // Returns the checked agents; because selection persists across pages, this can include
        // rows that are not on the current page.
        SelectedRows = await Grid.GetSelectedRecordsAsync();

        // An empty selection sends no request and goes straight to the prompt in the else branch.
        if (SelectedRows.Count > 0)
        {
            // The spinner is shown and rendered before the first request, so it stays visible
            // while the loop waits on each call.
            fSpinnerVisible = true;
            await InvokeAsync(StateHasChanged);
            // Starts true and can only turn false; one false reply or one exception is enough to
            // report an error for the whole batch.
            bool fOk = true;
            try
            {
                foreach (var item in SelectedRows)
                {
                   // Called once per selected agent, one after another, never in parallel; each
                   // request completes before the next starts. A false result from the server
                   // marks the generation as failed; an exception ends the loop.
                   if (!await Http.GetFromJsonAsync<bool>($"api/DocumentiAgenti/GeneraDDTDaDocumenti/{item.Codice}/{dtStart.ToString("yyyy-MM-dd")}/{dtEnd.ToString("yyyy-MM-dd")}"))
                       fOk = false;
                }
            }
            catch (Exception)
            {
                // Agents after the one that failed get no request, and the message reports an
                // error for the batch.
                fOk = false;
            }
            fSpinnerVisible = false;

            // Clearing the selection lets the user start a fresh batch; this runs whether or not
            // the generation succeeded.
            await Grid.ClearSelectionAsync();

            await InvokeAsync(StateHasChanged);

            // The message reflects whether every request succeeded and returned true.
            MsgInfo = fOk ? "Generazione DDT Terminata correttamente" : "Errore durante la Generazione DDT";
            // The dialog appears only on the StateHasChanged call at the end of the method, which
            // renders both the message and the visibility change.
            InfoDialogVisibility = true;
            
        }
        else
        {
            // For example, a click with no rows checked sets this prompt and opens the dialog, and
            // the spinner never appears.
            MsgInfo = "Seleziona uno o piu' Agenti prima di avviare la Generazione";
            InfoDialogVisibility = true;
        }

        // Needed because the event callback does not await this async void handler, so the
        // framework's own re-render can happen before these field changes are made.
        await InvokeAsync(StateHasChanged);
    }


    void InfoDlgOKButtonClick()
    {
        InfoDialogVisibility = false;
        // Not awaited: the re-render is queued and the handler returns at once.
        InvokeAsync(StateHasChanged);
    }
    private void onReservedClick(MouseEventArgs args)
    {
        // forceLoad is false, so navigation stays inside the running app instead of reloading the
        // page.
        NavManager.NavigateTo("reserved", false);
    }

    [Inject]
    IJSRuntime JS { get; set; } = null!;
    [Inject]
    private NavigationManager NavManager { get; set; } = null!;

    [Inject] private HttpClient Http { get; set; } = null!;

    /// <summary>
    /// A placeholder so Grid is never null before the reference capture runs; it is not the grid
    /// shown on screen.
    /// </summary>
    private SfGrid<Models.Agente> Grid = new SfGrid<Models.Agente>();

    /// <summary>
    /// Both dates start at today, so the default range covers a single day. Each date is formatted
    /// as yyyy-MM-dd in the request path, which drops the time part.
    /// </summary>
    public DateTime dtStart { get; set; } = DateTime.Today;
    public DateTime dtEnd { get; set; } = DateTime.Today;
   
    private string MsgInfo = "";
    public List<Models.Agente> Array_Agenti { get; set; } = new List<Models.Agente>();
    public string UserRole { get; set; } = string.Empty;
    public string CodiceUtente { get; set; } = string.Empty;
    public string UserName { get; set; } = string.Empty;


}
