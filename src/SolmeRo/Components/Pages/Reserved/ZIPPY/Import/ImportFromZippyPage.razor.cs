/*
 * A Blazor page, built with a hand-written render tree, where the user picks import types and
 * agents and then starts a server-side import for each pair. On init it puts a bearer token from
 * static `MauiProgram` values on the shared `HttpClient`, seeds a single "DOCUMENTO" import type
 * and loads the agents. While `Array_Agenti` is null only a loading spinner is drawn; after that
 * two Syncfusion grids appear, and their references are captured during rendering. On click, the
 * selections are read from those references, and one POST per agent/type pair is sent in sequence.
 * A second spinner is shown during this loop and a modal dialog reports the outcome.
 */
using Blazored.FluentValidation;
using SolmeRo.Components.Layout;
using Models;
using FluentValidation;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.DropDowns;
using Syncfusion.Blazor.Grids;
using Syncfusion.Blazor.Inputs;
using Syncfusion.Blazor.Navigations;
using Syncfusion.Blazor.Popups;
using Syncfusion.Blazor.Spinner;
using System.ComponentModel.DataAnnotations;
using System.Net.Http.Json;
using System.Net.Mail;

namespace SolmeRo.Components.Pages.Reserved.ZIPPY.Import
{
    /// <summary>
    /// The page answers at "/importfromzippy" and is framed by `ImportExportLayout`.
    /// </summary>
    [Route("/importfromzippy")]
    [Layout(typeof(ImportExportLayout))]
    public class ImportFromZippyPage : ComponentBase
    {
        [Inject] private IJSRuntime JS { get; set; }
        [Inject] NavigationManager? NavManager { get; set; }
        [Inject] HttpClient Http { get; set; }
        /// <summary>
        /// This placeholder instance is replaced by the reference captured in `BuildRenderTree`, so
        /// selections are read from the rendered agents grid only after the first render with data.
        /// </summary>
        SfGrid<Models.Agente> Grid = new SfGrid<Models.Agente>();
        /// <summary>
        /// This is replaced by the captured import-types grid reference; `onApplyImportazione`
        /// reads the checked types from it.
        /// </summary>
        SfGrid<Models.CodiceDescrizione> GridTipiImport = new SfGrid<Models.CodiceDescrizione>();
        /// <summary>
        /// This is the data source of the import-types grid, filled in `OnInitializedAsync` with
        /// exactly one entry.
        /// </summary>
        public List<Models.CodiceDescrizione> TipiImport { get; set; } = new List<Models.CodiceDescrizione>();
        /// <summary>
        /// This is overwritten on every click of "Avvia Importazione" with the rows checked at that
        /// moment.
        /// </summary>
        public List<Models.CodiceDescrizione> SelectedTipiImport { get; set; } = new List<Models.CodiceDescrizione>();
        /// <summary>
        /// This is the text shown as the dialog body; it is set before `InfoDialogVisibility` is
        /// turned on.
        /// </summary>
        string MsgInfo = "";
        /// <summary>
        /// This is bound both ways with the dialog: it is set here to open the dialog and updated
        /// through `VisibleChanged` when the dialog closes itself.
        /// </summary>
        public bool InfoDialogVisibility = false;
        public string UserRole { get; set; } = string.Empty;
        /// <summary>
        /// This drives only the second spinner, which is on from just before the import loop until
        /// the summary is ready.
        /// </summary>
        private bool fSpinnerVisible { get; set; } = false;

        /// <summary>
        /// This is filled from `MauiProgram` in `SetHttpTokenAndDb`, together with `UserName` and
        /// `UserRole`.
        /// </summary>
        public string CodiceUtente { get; set; } = string.Empty;
        public string UserName { get; set; } = string.Empty;
        /// <summary>
        /// Null means the agents are still loading, and the render tree then shows only the
        /// spinner; once the fetch returns, this is at least an empty list.
        /// </summary>
        public List<Models.Agente>? Array_Agenti { get; set; }
        /// <summary>
        /// This holds the agents checked in the grid at the last click on the import button.
        /// </summary>
        public List<Models.Agente>? SelectedRows { get; set; }

        /// <summary>
        /// Sequence numbers are fixed literals that rise in code order so that Blazor's diffing can
        /// match frames between renders; when editing, add new numbers instead of reusing or
        /// computing them.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // `PageTitle` sets the browser or window title independently of the markup below.
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title =>
            {
                title.AddContent(2, "Importazione da Zippy");
            }));
            builder.CloseComponent();

            // The loading branch and the grid branch are mutually exclusive, switched solely by
            // whether the agent list has arrived.
            if (Array_Agenti == null)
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
                // This spinner is always visible while it is rendered; it goes away only because
                // the branch stops being rendered.
                builder.AddComponentParameter(14, "Visible", true);
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(15, "div");
                builder.AddAttribute(16, "class", "row");
                builder.OpenElement(17, "div");
                builder.AddAttribute(18, "class", "col-2");
                builder.OpenComponent<SfButton>(19);
                builder.AddComponentParameter(20, "title", "Reserved");
                builder.AddComponentParameter(21, "IconCss", "fa fa-arrow-left");
                builder.AddComponentParameter(22, "CssClass", "e-small e-round mb-2");
                builder.AddComponentParameter(23, "IsPrimary", true);
                // The back button leaves the page through `onReservedClick`.
                builder.AddComponentParameter(24, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onReservedClick));
                builder.CloseComponent();
                builder.CloseElement();
                builder.AddMarkupContent(25, "\r\n        ");
                builder.AddMarkupContent(26, "<div class=\"col-10 d-flex justify-content-center \"><h2>Importazione da Zippy</h2></div>");
                builder.CloseElement();

                builder.OpenElement(27, "div");
                builder.AddAttribute(28, "class", "row mt-4");
                builder.OpenElement(29, "div");
                builder.AddAttribute(30, "class", "col-6");
                // This grid lists the import types; the checkbox column is how the user chooses
                // which request types are sent.
                builder.OpenComponent<SfGrid<Models.CodiceDescrizione>>(31);
                builder.AddComponentParameter(32, "DataSource", TipiImport);
                builder.AddComponentParameter(33, "AllowPaging", true);
                builder.AddComponentParameter(34, "ChildContent", (RenderFragment)(grid =>
                {
                    grid.OpenComponent<GridFilterSettings>(35);
                    grid.AddComponentParameter(36, "Type", Syncfusion.Blazor.Grids.FilterType.Menu);
                    grid.CloseComponent();
                    grid.AddMarkupContent(37, "\r\n                ");
                    grid.OpenComponent<GridPageSettings>(38);
                    grid.AddComponentParameter(39, "PageSize", 20);
                    // Passing `true` turns on the page-size picker with the grid's default size
                    // options.
                    grid.AddComponentParameter(40, "PageSizes", (object)true);
                    grid.CloseComponent();
                    grid.AddMarkupContent(41, "\r\n                ");
                    grid.OpenComponent<GridSelectionSettings>(42);
                    // These settings allow selection only through the checkboxes, keep checked
                    // rows across paging and allow multiple rows, so `GetSelectedRecordsAsync` can
                    // return several records.
                    grid.AddComponentParameter(43, "CheckboxOnly", true);
                    grid.AddComponentParameter(44, "PersistSelection", true);
                    grid.AddComponentParameter(45, "Type", SelectionType.Multiple);
                    grid.CloseComponent();
                    grid.AddMarkupContent(46, "\r\n\r\n                ");
                    grid.OpenComponent<GridColumns>(47);
                    grid.AddAttribute(48, "ChildContent", (RenderFragment)(columns =>
                    {
                        columns.OpenComponent<GridColumn>(49);
                        columns.AddComponentParameter(50, "Type", ColumnType.CheckBox);
                        columns.AddComponentParameter(51, "AllowFiltering", false);
                        columns.AddComponentParameter(52, "AllowSorting", false);
                        columns.AddComponentParameter(53, "Width", "50");
                        columns.CloseComponent();
                        columns.AddMarkupContent(54, "\r\n\r\n                    ");
                        columns.OpenComponent<GridColumn>(55);
                        // Columns bind to model properties by string, so renaming `Descrizione` on
                        // the model would leave this column empty without any compile error.
                        columns.AddComponentParameter(56, "Field", "Descrizione");
                        columns.AddComponentParameter(57, "HeaderText", "Tipo Import");
                        columns.AddComponentParameter(58, "TextAlign", TextAlign.Right);
                        columns.AddComponentParameter(59, "Width", "100%");
                        columns.CloseComponent();
                    }));
                    grid.CloseComponent();
                }));
                // The capture runs when the grid component is created, so `GridTipiImport` points
                // to the live grid only after this branch has rendered.
                builder.AddComponentReferenceCapture(60, value => GridTipiImport = (SfGrid<Models.CodiceDescrizione>)value);
                builder.CloseComponent();
                builder.CloseElement();
                builder.AddMarkupContent(61, "\r\n\r\n\r\n\r\n        ");
                builder.OpenElement(62, "div");
                builder.AddAttribute(63, "class", "col-6 mr-3");
                builder.AddMarkupContent(64, "<label class=\"e-form-label\"></label>\r\n            ");
                builder.OpenComponent<SfButton>(65);
                builder.AddComponentParameter(66, "style", "width:100%");
                builder.AddComponentParameter(67, "IsPrimary", true);
                // This button starts the whole selection check and the import loop.
                builder.AddComponentParameter(68, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onApplyImportazione));
                builder.AddAttribute(69, "ChildContent", (RenderFragment)(button =>
                {
                    button.AddContent(70, "Avvia Importazione");
                }));
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();

                builder.AddMarkupContent(71, "<div class=\"row mt-4\"><div class=\"col-12 d-flex justify-content-center\"><h4>Seleziona gli Agenti per l'Import</h4></div></div>\r\n    ");
                builder.OpenElement(72, "div");
                builder.AddAttribute(73, "class", "row mt-2");
                builder.OpenElement(74, "div");
                builder.AddAttribute(75, "class", "col-12");
                // This agents grid uses the same selection settings as the types grid, and its
                // checked rows become the outer loop of the import.
                builder.OpenComponent<SfGrid<Models.Agente>>(76);
                builder.AddComponentParameter(77, "DataSource", Array_Agenti);
                builder.AddComponentParameter(78, "AllowPaging", true);
                builder.AddComponentParameter(79, "AllowFiltering", true);
                builder.AddComponentParameter(80, "AllowSorting", true);
                builder.AddComponentParameter(81, "ChildContent", (RenderFragment)(grid =>
                {
                    grid.OpenComponent<GridFilterSettings>(82);
                    grid.AddComponentParameter(83, "Type", Syncfusion.Blazor.Grids.FilterType.Menu);
                    grid.CloseComponent();
                    grid.AddMarkupContent(84, "\r\n                ");
                    grid.OpenComponent<GridPageSettings>(85);
                    grid.AddComponentParameter(86, "PageSize", 20);
                    grid.AddComponentParameter(87, "PageSizes", (object)true);
                    grid.CloseComponent();
                    grid.AddMarkupContent(88, "\r\n                ");
                    grid.OpenComponent<GridSelectionSettings>(89);
                    grid.AddComponentParameter(90, "CheckboxOnly", true);
                    grid.AddComponentParameter(91, "PersistSelection", true);
                    grid.AddComponentParameter(92, "Type", SelectionType.Multiple);
                    grid.CloseComponent();
                    grid.AddMarkupContent(93, "\r\n\r\n                ");
                    grid.OpenComponent<GridColumns>(94);
                    grid.AddAttribute(95, "ChildContent", (RenderFragment)(columns =>
                    {
                        columns.OpenComponent<GridColumn>(96);
                        columns.AddComponentParameter(97, "Type", ColumnType.CheckBox);
                        columns.AddComponentParameter(98, "AllowFiltering", false);
                        columns.AddComponentParameter(99, "AllowSorting", false);
                        columns.AddComponentParameter(100, "Width", "50");
                        columns.CloseComponent();
                        columns.AddMarkupContent(101, "\r\n\r\n                    ");
                        columns.OpenComponent<GridColumn>(102);
                        // These field names must match `Models.Agente` properties exactly, because
                        // they are resolved by string.
                        columns.AddComponentParameter(103, "Field", "RagioneSociale");
                        columns.AddComponentParameter(104, "HeaderText", "Ragione Sociale");
                        columns.AddComponentParameter(105, "TextAlign", TextAlign.Right);
                        columns.AddComponentParameter(106, "Width", "40%");
                        columns.CloseComponent();
                        columns.AddMarkupContent(107, "\r\n                    ");
                        columns.OpenComponent<GridColumn>(108);
                        columns.AddComponentParameter(109, "Field", "Indirizzo");
                        columns.AddComponentParameter(110, "HeaderText", "Indirizzo");
                        columns.AddComponentParameter(111, "Width", "20%");
                        columns.CloseComponent();
                        columns.AddMarkupContent(112, "\r\n                    ");
                        columns.OpenComponent<GridColumn>(113);
                        columns.AddComponentParameter(114, "Field", "CAP");
                        columns.AddComponentParameter(115, "HeaderText", "CAP");
                        columns.AddComponentParameter(116, "TextAlign", TextAlign.Right);
                        columns.AddComponentParameter(117, "Width", "10%");
                        columns.CloseComponent();
                        columns.AddMarkupContent(118, "\r\n                    ");
                        columns.OpenComponent<GridColumn>(119);
                        columns.AddComponentParameter(120, "Field", "Localita");
                        columns.AddComponentParameter(121, "HeaderText", "Localita'");
                        columns.AddComponentParameter(122, "Width", "20%");
                        columns.CloseComponent();
                        columns.AddMarkupContent(123, "\r\n                    ");
                        columns.OpenComponent<GridColumn>(124);
                        columns.AddComponentParameter(125, "Field", "Provincia");
                        columns.AddComponentParameter(126, "HeaderText", "Prov.");
                        columns.AddComponentParameter(127, "TextAlign", TextAlign.Right);
                        columns.AddComponentParameter(128, "Width", "10%");
                        columns.CloseComponent();
                    }));
                    grid.CloseComponent();
                }));
                // This capture gives `onApplyImportazione` the live agents grid; clicking before
                // it is set would read from the placeholder instance.
                builder.AddComponentReferenceCapture(129, value => Grid = (SfGrid<Models.Agente>)value);
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();
            }

            // This block sits outside the branch, so its 500px row is laid out on every render;
            // only the spinner's `Visible` changes with `fSpinnerVisible`.
            builder.OpenElement(130, "div");
            builder.AddAttribute(131, "class", "row mt-4");
            builder.AddAttribute(132, "style", "height:500px");
            builder.OpenElement(133, "div");
            builder.AddAttribute(134, "class", "col-sm");
            builder.OpenElement(135, "div");
            builder.AddAttribute(136, "class", "spin-row");
            builder.OpenComponent<SfSpinner>(137);
            builder.AddComponentParameter(138, "Size", "80");
            builder.AddComponentParameter(139, "Label", "Importazione da Zippy in corso... Attendere");
            builder.AddComponentParameter(140, "Type", SpinnerType.Bootstrap4);
            builder.AddComponentParameter(141, "Visible", fSpinnerVisible);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(142, "\r\n\r\n\r\n");

            // A single modal dialog serves both the validation warning and the final import
            // result, and only `MsgInfo` differs between them.
            builder.OpenComponent<SfDialog>(143);
            builder.AddComponentParameter(144, "Width", "50%");
            builder.AddComponentParameter(145, "Height", "50%");
            builder.AddComponentParameter(146, "IsModal", true);
            builder.AddComponentParameter(147, "Visible", InfoDialogVisibility);
            // This callback keeps the field in step when the dialog hides itself, so the next
            // render does not reopen it.
            builder.AddComponentParameter(148, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value =>
            {
                InfoDialogVisibility = value;
            }));
            builder.AddAttribute(149, "ChildContent", (RenderFragment)(dialog =>
            {
                dialog.OpenComponent<DialogTemplates>(150);
                dialog.AddAttribute(151, "Header", (RenderFragment)(header =>
                {
                    header.AddContent(152, " Attenzione ");
                }));
                dialog.AddAttribute(153, "Content", (RenderFragment)(content =>
                {
                    content.OpenElement(154, "div");
                    // `AddContent` inserts `MsgInfo` as encoded text, not as markup.
                    content.AddContent(155, MsgInfo);
                    content.CloseElement();
                }));
                dialog.CloseComponent();
                dialog.AddMarkupContent(156, "\r\n    ");
                dialog.OpenComponent<DialogButtons>(157);
                dialog.AddAttribute(158, "ChildContent", (RenderFragment)(buttons =>
                {
                    buttons.OpenComponent<DialogButton>(159);
                    buttons.AddComponentParameter(160, "Content", "OK");
                    buttons.AddComponentParameter(161, "IsPrimary", true);
                    // The OK button closes the dialog through `InfoDlgOKButtonClick`.
                    buttons.AddComponentParameter(162, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, InfoDlgOKButtonClick));
                    buttons.CloseComponent();
                }));
                dialog.CloseComponent();
                dialog.AddMarkupContent(163, "\r\n    ");
                dialog.OpenComponent<DialogAnimationSettings>(164);
                dialog.AddComponentParameter(165, "Effect", DialogEffect.None);
                dialog.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// The header must be set before the GET because the agents endpoint is called with this
        /// client's default headers. If the GET fails, the exception leaves the method and
        /// `Array_Agenti` stays null.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            SetHttpTokenAndDb();

            CodiceDescrizione nuovo = new Models.CodiceDescrizione()
            {
                Codice = "DOCUMENTO",
                Descrizione = "DOCUMENTO"
            };
            // The list holds one type, so each agent produces exactly one request per import run
            // unless more entries are added here.
            TipiImport.Add(nuovo);

            // A null JSON result becomes an empty list, so the page still leaves the loading
            // branch and shows an empty agents grid.
            Array_Agenti = await Http.GetFromJsonAsync<List<Models.Agente>>("api/Agenti/GetAll/NO_CHECK") ?? new List<Models.Agente>();

            // This renders the page with the loaded agents, which switches from the spinner branch
            // to the grids.
            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// This changes the injected `HttpClient` itself, so the token applies to every later
        /// request through it. `Clear` removes every default header first, not only authorization.
        /// </summary>
        protected void SetHttpTokenAndDb()
        {
            Http.DefaultRequestHeaders.Clear();
            Http.DefaultRequestHeaders.Authorization =
            new System.Net.Http.Headers.AuthenticationHeaderValue("bearer", MauiProgram.UserToken);

            // The user fields are copied from static `MauiProgram` values at the moment this runs
            // and are not refreshed later.
            CodiceUtente = MauiProgram.Codice;
            UserName = MauiProgram.UserName;
            UserRole = MauiProgram.UserRole;
        }

        /// <summary>
        /// The handler needs at least one agent and one import type, then sends one POST for each
        /// combination in sequence. For example, 3 agents × 1 type gives 3 requests. A failure in
        /// one request only sets a flag, so the remaining requests are still sent.
        /// </summary>
        private async void onApplyImportazione(MouseEventArgs args)
        {
            // The selections are read from the captured grid references at click time, not from
            // the bound lists.
            SelectedRows = await Grid.GetSelectedRecordsAsync();
            SelectedTipiImport = await GridTipiImport.GetSelectedRecordsAsync();

            // If either selection is empty, no request is sent and a warning dialog is shown
            // instead.
            if ((SelectedRows.Count > 0) && (SelectedTipiImport.Count > 0))
            {
                fSpinnerVisible = true;

                // This render has to happen before the loop so that the spinner is visible while
                // the awaited requests run.
                await InvokeAsync(StateHasChanged);

                bool fErrore = false;
                // Each request is awaited before the next one starts, so the total time grows with
                // agents × types.
                foreach(Agente ag in SelectedRows)
                {
                    foreach (CodiceDescrizione r in SelectedTipiImport)
                    {
                        ZippyRequest x = new ZippyRequest();

                        // The type's `Codice` selects what the server fetches, and the agent's
                        // `Codice` is passed as its parameter.
                        x.RequestType = r.Codice;
                        x.Parameter = ag.Codice;

                        try
                        {
                            // Only the status code is checked; the response body is never read.
                            var response = await Http.PostAsJsonAsync("api/Zippy/GetDati", x);
                            if (!response.IsSuccessStatusCode)
                                fErrore = true;
                        } catch (Exception)
                        {
                            // Network or serialization exceptions are treated like a non-success
                            // status: the flag is set and the loop moves on to the next pair.
                            fErrore = true;

                        }
                    }

                }


                // Only one summary message is produced, so the user is not told which agent/type
                // pairs failed.
                MsgInfo = fErrore ? "Importazione Dati terminata con errori" : "Importazione Dati terminata con successo";

                // Opening the dialog and hiding the spinner happen in the same render, so the
                // result appears in place of the progress indicator.
                InfoDialogVisibility = true;
                fSpinnerVisible = false;

                await InvokeAsync(StateHasChanged);

            } else
            {
                // This message is shown when either grid has no checked rows.
                MsgInfo = "Seleziona uno o piu' Agenti e uno o piu' tipi di Import prima di avviare la funzione";
                InfoDialogVisibility = true;
                await InvokeAsync(StateHasChanged);
            }
        }
         /// <summary>
         /// The OK button hides the dialog; the render it requests is started but not awaited.
         /// </summary>
         private void InfoDlgOKButtonClick()
        {
            InfoDialogVisibility = false;
            InvokeAsync(StateHasChanged);
        }

        private void onReservedClick(MouseEventArgs args)
        {
            // The relative path "reserved" is resolved against the app's base URI.
            NavManager.NavigateTo("reserved");
        }

    }
}
