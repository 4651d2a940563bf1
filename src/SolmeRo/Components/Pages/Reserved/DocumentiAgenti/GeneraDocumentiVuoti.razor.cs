/*
 * Lists agents fetched from the server in a selectable grid and, for each agent the user ticks,
 * posts one request to generate empty documents for a chosen date range. Loading runs in
 * OnInitializedAsync: it sets the bearer token on the shared HttpClient, then fetches the agent
 * list, and a non-null Array_Agenti switches the render from the loading spinner to the filter row
 * and grid. The button handler reads the grid's selection through the reference captured during
 * rendering, sends the requests one agent at a time, and reports a single summary through the
 * modal dialog. The dialog's text and visibility live in MsgInfo and InfoDialogVisibility, which
 * the handler sets and the OK button clears.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Syncfusion.Blazor.Grids;
using System.Net.Http.Json;
using Models;
using Syncfusion.Blazor.Navigations;
using Syncfusion.Blazor.DataForm;
using static SolmeRo.MauiProgram;
using Syncfusion.Blazor.Inputs;
using Syncfusion.Blazor.Popups;
using Syncfusion.Blazor.Spinner;
using Syncfusion.Blazor.Calendars;
using Syncfusion.Blazor.Buttons;
using System.IO;
using System.Linq.Expressions;
using System.Text.Json;

namespace SolmeRo.Components.Pages.Reserved.DocumentiAgenti
{
    [Microsoft.AspNetCore.Components.Layout(typeof(SolmeRo.Components.Layout.DocumentiLayout))]
    [Route("/generadocumentivuoti")]
    public class GeneraDocumentiVuotiPage : ComponentBase
    {

        [Inject]
        private IJSRuntime JS { get; set; }

        [Inject]
        private NavigationManager NavManager { get; set; }

        [Inject]
        private HttpClient Http { get; set; }

        /// <summary>
        /// Replaced by the reference capture in BuildRenderTree once the agent grid is rendered;
        /// the selection read in onApplyGenerazione comes from that captured instance.
        /// </summary>
        private SfGrid<Models.Agente> Grid = new SfGrid<Agente>();
        private SfGrid<Models.CodiceDescrizione> GridTipiExport = new SfGrid<CodiceDescrizione>();

        /// <summary>
        /// Both bounds start at today, so the default range covers a single day; they are sent to
        /// the server unchanged as dtStart and dtEnd.
        /// </summary>
        private DateTime DataInizialeFilter { get; set; } = DateTime.Today;
        private DateTime DataFinaleFilter { get; set; } = DateTime.Today;

        /// <summary>
        /// Shared by the empty-selection warning and the end-of-generation summary; MsgInfo holds
        /// whichever text was set last.
        /// </summary>
        public bool InfoDialogVisibility = false;
        private string MsgInfo = "";

        private bool fSpinnerVisible { get; set; }

        public string UserRole { get; set; } = string.Empty;

        public string CodiceUtente { get; set; } = string.Empty;

        public string UserName { get; set; } = string.Empty;

        /// <summary>
        /// Stays null until OnInitializedAsync finishes, and BuildRenderTree uses that null to show
        /// the loading spinner instead of the grid.
        /// </summary>
        public List<Agente> Array_Agenti { get; set; }

        public List<Agente> SelectedRows { get; set; }

        /// <summary>
        /// Sequence numbers are fixed per source position so the renderer can diff frames between
        /// renders; each must stay unique, and reusing one across branches would confuse the diff.
        /// The generation spinner and dialog after the if/else are emitted in both states.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Generazione Documenti Vuoti")));
            builder.CloseComponent();

            // While the agent request is pending only the page title, this spinner, the generation
            // spinner and the dialog are rendered.
            if (Array_Agenti == null)
            {
                //Spinner di caricamento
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
                builder.AddComponentParameter(13, "Type", Syncfusion.Blazor.Spinner.SpinnerType.Bootstrap4);
                builder.AddComponentParameter(14, "Visible", true);
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
            else
            {
                builder.AddMarkupContent(15, "<div class=\"row\"><div class=\"col-12 d-flex justify-content-center \"><h2>Generazione Documenti Vuoti</h2></div></div>");

                builder.OpenElement(16, "div");
                builder.AddAttribute(17, "class", "row mt-4");

                //Data iniziale
                builder.OpenElement(18, "div");
                builder.AddAttribute(19, "class", "col-3");
                builder.AddMarkupContent(20, "<label class=\"e-form-label\">Dalla Data:</label>");
                builder.OpenComponent<SfDatePicker<DateTime>>(21);
                builder.AddComponentParameter(22, "Value", DataInizialeFilter);
                // ValueChanged writes the picked date back to the property and ValueExpression
                // identifies it, which together give the picker two-way binding without Razor's
                // bind syntax.
                builder.AddComponentParameter(23, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, value => DataInizialeFilter = value));
                builder.AddComponentParameter(24, "ValueExpression", (Expression<Func<DateTime>>)(() => DataInizialeFilter));
                builder.CloseComponent();
                builder.CloseElement();

                //Data finale
                builder.OpenElement(25, "div");
                builder.AddAttribute(26, "class", "col-3");
                builder.AddMarkupContent(27, "<label class=\"e-form-label\">Alla Data:</label>");
                builder.OpenComponent<SfDatePicker<DateTime>>(28);
                builder.AddComponentParameter(29, "Value", DataFinaleFilter);
                builder.AddComponentParameter(30, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, value => DataFinaleFilter = value));
                builder.AddComponentParameter(31, "ValueExpression", (Expression<Func<DateTime>>)(() => DataFinaleFilter));
                builder.CloseComponent();
                builder.CloseElement();

                //Pulsante di avvio
                builder.OpenElement(32, "div");
                builder.AddAttribute(33, "class", "col-6 mr-3");
                builder.AddMarkupContent(34, "<label class=\"e-form-label\"></label>");
                builder.OpenComponent<SfButton>(35);
                builder.AddComponentParameter(36, "style", "width:100%");
                builder.AddComponentParameter(37, "IsPrimary", true);
                // Clicking starts onApplyGenerazione, which uses the two date properties as they
                // stand at that moment.
                builder.AddComponentParameter(38, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onApplyGenerazione));
                builder.AddAttribute(39, "ChildContent", (RenderFragment)(content => content.AddContent(40, "Avvia Generazione")));
                builder.CloseComponent();
                builder.CloseElement();

                builder.CloseElement();

                builder.AddMarkupContent(41, "<div class=\"row mt-4\"><div class=\"col-12 d-flex justify-content-center\"><h4>Seleziona gli Agenti per la Generazione Documenti</h4></div></div>");

                //Griglia Agenti
                builder.OpenElement(42, "div");
                builder.AddAttribute(43, "class", "row mt-2");
                builder.OpenElement(44, "div");
                builder.AddAttribute(45, "class", "col-12");
                builder.OpenComponent<SfGrid<Agente>>(46);
                builder.AddComponentParameter(47, "DataSource", Array_Agenti);
                builder.AddComponentParameter(48, "AllowPaging", true);
                builder.AddComponentParameter(49, "AllowSorting", true);
                builder.AddComponentParameter(50, "AllowFiltering", true);
                // Configures menu filtering, 20 rows per page with a page-size selector, and
                // multi-row selection made only through the checkbox column and kept when moving
                // between pages.
                builder.AddAttribute(51, "ChildContent", (RenderFragment)(grid =>
                {
                    grid.OpenComponent<GridFilterSettings>(52);
                    grid.AddComponentParameter(53, "Type", Syncfusion.Blazor.Grids.FilterType.Menu);
                    grid.CloseComponent();

                    grid.OpenComponent<GridPageSettings>(54);
                    grid.AddComponentParameter(55, "PageSize", 20);
                    grid.AddComponentParameter(56, "PageSizes", (object)true);
                    grid.CloseComponent();

                    grid.OpenComponent<GridSelectionSettings>(57);
                    grid.AddComponentParameter(58, "CheckboxOnly", true);
                    grid.AddComponentParameter(59, "PersistSelection", true);
                    grid.AddComponentParameter(60, "Type", Syncfusion.Blazor.Grids.SelectionType.Multiple);
                    grid.CloseComponent();

                    grid.OpenComponent<GridColumns>(61);
                    grid.AddAttribute(62, "ChildContent", (RenderFragment)(columns =>
                    {
                        columns.OpenComponent<GridColumn>(63);
                        // The checkbox column drives selection, so filtering and sorting are
                        // turned off for it.
                        columns.AddComponentParameter(64, "Type", Syncfusion.Blazor.Grids.ColumnType.CheckBox);
                        columns.AddComponentParameter(65, "AllowFiltering", false);
                        columns.AddComponentParameter(66, "AllowSorting", false);
                        columns.AddComponentParameter(67, "Width", "50");
                        columns.CloseComponent();

                        columns.OpenComponent<GridColumn>(68);
                        columns.AddComponentParameter(69, "Field", "RagioneSociale");
                        columns.AddComponentParameter(70, "HeaderText", "Ragione Sociale");
                        columns.AddComponentParameter(71, "TextAlign", Syncfusion.Blazor.Grids.TextAlign.Right);
                        columns.AddComponentParameter(72, "Width", "40%");
                        columns.CloseComponent();

                        columns.OpenComponent<GridColumn>(73);
                        columns.AddComponentParameter(74, "Field", "Indirizzo");
                        columns.AddComponentParameter(75, "HeaderText", "Indirizzo");
                        columns.AddComponentParameter(76, "Width", "20%");
                        columns.CloseComponent();

                        columns.OpenComponent<GridColumn>(77);
                        columns.AddComponentParameter(78, "Field", "CAP");
                        columns.AddComponentParameter(79, "HeaderText", "CAP");
                        columns.AddComponentParameter(80, "TextAlign", Syncfusion.Blazor.Grids.TextAlign.Right);
                        columns.AddComponentParameter(81, "Width", "10%");
                        columns.CloseComponent();

                        columns.OpenComponent<GridColumn>(82);
                        columns.AddComponentParameter(83, "Field", "Localita");
                        columns.AddComponentParameter(84, "HeaderText", "Localita'");
                        columns.AddComponentParameter(85, "Width", "20%");
                        columns.CloseComponent();

                        columns.OpenComponent<GridColumn>(86);
                        columns.AddComponentParameter(87, "Field", "Provincia");
                        columns.AddComponentParameter(88, "HeaderText", "Prov.");
                        columns.AddComponentParameter(89, "TextAlign", Syncfusion.Blazor.Grids.TextAlign.Right);
                        columns.AddComponentParameter(90, "Width", "10%");
                        columns.CloseComponent();
                    }));
                    grid.CloseComponent();
                }));
                // Runs each time the grid component is rendered, keeping Grid pointed at the live
                // instance; in the loading branch no capture happens and Grid keeps its initial
                // value.
                builder.AddComponentReferenceCapture(91, reference => Grid = (SfGrid<Agente>)reference);
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();
            }

            //Spinner di generazione
            builder.OpenElement(92, "div");
            builder.AddAttribute(93, "class", "row mt-4");
            builder.AddAttribute(94, "style", "height:500px");
            builder.OpenElement(95, "div");
            builder.AddAttribute(96, "class", "col-sm");
            builder.OpenElement(97, "div");
            builder.AddAttribute(98, "class", "spin-row");
            builder.OpenComponent<SfSpinner>(99);
            builder.AddComponentParameter(100, "Size", "80");
            builder.AddComponentParameter(101, "Label", "Esportazione verso Zippy in corso... Attendere");
            builder.AddComponentParameter(102, "Type", Syncfusion.Blazor.Spinner.SpinnerType.Bootstrap4);
            // Rendered in both states but shown only while fSpinnerVisible is true, which
            // onApplyGenerazione sets around the request loop.
            builder.AddComponentParameter(103, "Visible", fSpinnerVisible);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            //Finestra informativa
            builder.OpenComponent<SfDialog>(104);
            builder.AddComponentParameter(105, "Width", "50%");
            builder.AddComponentParameter(106, "Height", "50%");
            builder.AddComponentParameter(107, "IsModal", true);
            builder.AddComponentParameter(108, "Visible", InfoDialogVisibility);
            // Keeps InfoDialogVisibility in step when the dialog closes itself, so the next
            // assignment of true shows it again.
            builder.AddComponentParameter(109, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => InfoDialogVisibility = value));
            builder.AddAttribute(110, "ChildContent", (RenderFragment)(dialog =>
            {
                dialog.OpenComponent<DialogTemplates>(111);
                dialog.AddAttribute(112, "Header", (RenderFragment)(header => header.AddContent(113, " Attenzione ")));
                dialog.AddAttribute(114, "Content", (RenderFragment)(content =>
                {
                    content.OpenElement(115, "div");
                    // The message is read at render time, so it must be assigned before the
                    // StateHasChanged call that opens the dialog.
                    content.AddContent(116, MsgInfo);
                    content.CloseElement();
                }));
                dialog.CloseComponent();

                dialog.OpenComponent<DialogButtons>(117);
                dialog.AddAttribute(118, "ChildContent", (RenderFragment)(buttons =>
                {
                    buttons.OpenComponent<DialogButton>(119);
                    buttons.AddComponentParameter(120, "Content", "OK");
                    buttons.AddComponentParameter(121, "IsPrimary", true);
                    buttons.AddComponentParameter(122, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, InfoDlgOKButtonClick));
                    buttons.CloseComponent();
                }));
                dialog.CloseComponent();

                dialog.OpenComponent<DialogAnimationSettings>(123);
                dialog.AddComponentParameter(124, "Effect", DialogEffect.None);
                dialog.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Headers must be set before the GET, because the request needs the Authorization header.
        /// A null body is turned into an empty list so the page still leaves the loading state and
        /// shows an empty grid.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {

            SetHttpTokenAndDb();

            var agenti = await Http.GetFromJsonAsync<List<Models.Agente>>("api/Agenti/GetAll/NO_CHECK");
            Array_Agenti = agenti ?? new List<Models.Agente>();

            // Requests a re-render so the grid replaces the loading spinner now that Array_Agenti
            // is non-null.
            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Clearing removes every default header on the injected HttpClient, including any set by
        /// other pages that share it, before adding the bearer token taken from
        /// MauiProgram.UserToken. The user code, name and role are copied into the page's
        /// properties at the same time.
        /// </summary>
        protected void SetHttpTokenAndDb()
        {

            Http.DefaultRequestHeaders.Clear();
            Http.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("bearer", MauiProgram.UserToken);

            CodiceUtente = MauiProgram.Codice;
            UserName = MauiProgram.UserName;
            UserRole = MauiProgram.UserRole;
        }

        /// <summary>
        /// Reads the checked agents from the captured grid and sends one POST per agent in
        /// sequence, awaiting each before the next, so a long selection takes as many round trips
        /// as there are agents. Any non-success status or exception marks the run as failed without
        /// stopping it, and a single dialog message reports the outcome. With nothing selected, it
        /// only shows a warning and sends no requests.
        /// </summary>
        private async void onApplyGenerazione(MouseEventArgs args)
        {

            // Because selection persists across pages, this returns the agents ticked on every
            // page, not only the visible one.
            SelectedRows = await Grid.GetSelectedRecordsAsync();

            if (SelectedRows.Count > 0)
            {
                //Avvia lo spinner
                fSpinnerVisible = true;

                bool fErrori = false;

                foreach (Agente drAg in SelectedRows)
                {
                    // An exception for one agent is caught so the loop carries on with the
                    // remaining agents. The completion message below reports whether any
                    // request failed.
                    try
                    {
                        // Each agent gets its own parameter object holding its code and the same
                        // date range. For example, with three agents where the second gets a 500
                        // reply, all three are still posted, fErrori ends true, and the errors
                        // message is shown.
                        CreateDocumentiVuotiParameter oParm = new CreateDocumentiVuotiParameter();

                        oParm.CodiceAgente = drAg.Codice;
                        oParm.dtStart = DataInizialeFilter;
                        oParm.dtEnd = DataFinaleFilter;

                        // A non-success reply is recorded as a failure for this agent.
                        var response = await Http.PostAsJsonAsync("api/DocumentiAgenti/CreateDocumentiVuoti", oParm);
                        if (!response.IsSuccessStatusCode)
                            fErrori = true;
                    }
                    catch (Exception)
                    {
                        fErrori = true;
                    }
                }

                //Ferma lo spinner
                this.fSpinnerVisible = false;

                // The message only says whether at least one agent failed; it does not name which
                // ones.
                MsgInfo = fErrori ? "Generazione Documenti terminata con errori per uno o piu' Agenti" : "Generazione Documenti terminata con successo";
                InfoDialogVisibility = true;

                // A single re-render hides the spinner and opens the dialog with the chosen
                // message.
                await InvokeAsync(StateHasChanged);
            }
            else
            {
                // Reached when the grid reports zero selected rows.
                MsgInfo = "Seleziona uno o piu' Agenti prima di avviare la funzione";
                InfoDialogVisibility = true;

                await InvokeAsync(StateHasChanged);
            }
        }

        /// <summary>
        /// Bound to the dialog's OK button; hides the dialog and asks for a re-render, without
        /// awaiting it, so the change shows up.
        /// </summary>
        private void InfoDlgOKButtonClick()
        {
            InfoDialogVisibility = false;

            InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Navigates to the reserved route without forcing a full page reload and without replacing
        /// the current history entry.
        /// </summary>
        private void onReservedClick(MouseEventArgs args)
        {
            NavManager.NavigateTo("reserved", false, false);
        }

    }

}
