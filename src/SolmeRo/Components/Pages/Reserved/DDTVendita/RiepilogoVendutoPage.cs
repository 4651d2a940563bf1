/*
 * Shows a sales summary page. It loads the agent list when it starts, lets the user filter by
 * agent, article code, date range and a quantity-total flag, and then either fills a grid from the
 * sales API or downloads the same selection as a PDF report. The grid search and the print path
 * build an identical slash-separated filter string from the shared filter properties.
 * BuildRenderTree reads the flags and lists that the handlers change, and the handlers call
 * StateHasChanged to show or hide the spinners around each request. The bearer token and user
 * fields come from static MauiProgram values before the first request.
 */
using System;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using System.Net.Http;
using System.Threading.Tasks;
using System.Collections.Generic;
using Syncfusion.Blazor.Grids;
using Syncfusion.Blazor.DropDowns;
using Syncfusion.Blazor.DataForm;
using Syncfusion.Blazor.Buttons;
using FluentValidation;
using Models;
using Microsoft.AspNetCore.Components.Web;
using global::SolmeRo.Components.Layout;
using Blazored.FluentValidation;
using Syncfusion.Blazor.Inputs;
using Syncfusion.Blazor.Spinner;
using System.Net.Http.Json;
using Syncfusion.Blazor.Calendars;
using Syncfusion.Blazor.Popups;

namespace SolmeRo.Components.Pages.Reserved.DDTVendita
{
    /// <summary>
    /// The page answers at this route inside DDTLayout, and all of its markup and components are
    /// emitted in code by BuildRenderTree.
    /// </summary>
    [Route("/riepilogovenduto")]
    [Layout(typeof(DDTLayout))]
    public class RiepilogoVendutoPage : ComponentBase
    {
        /// <summary>
        /// Used only to call the browser-side saveAsFile function after the PDF report arrives.
        /// </summary>
        [Inject]
        private IJSRuntime JS { get; set; } = default!;

        [Inject]
        private NavigationManager NavManager { get; set; } = default!;

        /// <summary>
        /// Shared client for every API call on the page; its default headers are reset and the
        /// bearer token is set by SetHttpTokenAndDb before the agent list is requested.
        /// </summary>
        [Inject]
        private HttpClient Http { get; set; } = default!;

        /// <summary>
        /// Starts as a standalone instance and is replaced by the rendered grid through the
        /// reference capture in BuildRenderTree.
        /// </summary>
        private SfGrid<VenditeGiornaliereVELVIMEX> Grid = new SfGrid<VenditeGiornaliereVELVIMEX>();
        public string CodiceArticoloFilter { get; set; } = "";
        public List<Agente> Array_Agenti { get; set; } = new List<Agente>();
        /// <summary>
        /// The default "*ALL*" matches the extra entry appended to Array_Agenti on startup, so the
        /// dropdown opens on "TUTTI GLI Agenti", and the value is sent verbatim as the first URL
        /// segment of both requests.
        /// </summary>
        public string CodiceAgenteFilter { get; set; } = "*ALL*";
        /// <summary>
        /// Both dates default to today, so an unchanged range asks for a single day; neither
        /// request checks that the start date is not after the end date.
        /// </summary>
        private DateTime DataInizialeFilter { get; set; } = DateTime.Today;
        private DateTime DataFinaleFilter { get; set; } = DateTime.Today;

        /// <summary>
        /// Becomes "S" when checked and "N" otherwise in the last segment of the filter path.
        /// </summary>
        public bool TotaleGeneraleFilter { get; set; } = false;



        public string UserRole { get; set; } = string.Empty;
        public string CodiceUtente { get; set; } = string.Empty;
        public string UserName { get; set; } = string.Empty;
        /// <summary>
        /// Stays null until OnInitializedAsync assigns a list; BuildRenderTree uses null to mean
        /// the page is still loading and shows only the spinner.
        /// </summary>
        public List<VenditeGiornaliereVELVIMEX> Array_RiepilogoVenduto { get; set; } = null!;
        /// <summary>
        /// Each flag drives the Visible parameter of one spinner or of the error dialog, and each
        /// takes effect only on the next render.
        /// </summary>
        public bool PrintWaitVisible = false;
        public bool RicercaDatiWaitVisible = false;
        public bool ErrorDialogVisibility = false;
        private string MsgError = "";
        double TotaleQta { get; set; }

        /// <summary>
        /// Sequence numbers are fixed literals and each is used once, so Blazor can diff renders;
        /// changing or reusing them can make the UI lose state between renders.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(b => b.AddContent(2, "Riepilogo del Venduto")));
            builder.CloseComponent();

            // On the first render the agent request in OnInitializedAsync is still pending, so
            // this branch shows the loading spinner; after the list is assigned the page
            // re-renders with the form and grid.
            if (Array_RiepilogoVenduto == null)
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
                builder.AddMarkupContent(17, "<div class=\"row\"><div class=\"col-12 d-flex justify-content-center \"><h1>Riepilogo del Venduto</h1></div></div>\r\n\r\n        ");

                //Filtri
                builder.OpenElement(18, "div");
                builder.AddAttribute(19, "class", "row");

                builder.OpenElement(20, "div");
                builder.AddAttribute(21, "class", "col-2");
                builder.AddMarkupContent(22, "<label class=\"e-form-label\">Agente:</label>\r\n                ");
                // Lists the agents by RagioneSociale and binds Codice to CodiceAgenteFilter; the
                // Contains filter lets the user type any part of a name.
                builder.OpenComponent<SfDropDownList<string, Agente>>(23);
                builder.AddComponentParameter(24, "EnableVirtualization", true);
                builder.AddComponentParameter(25, "AllowFiltering", true);
                builder.AddComponentParameter(26, "FilterType", Syncfusion.Blazor.DropDowns.FilterType.Contains);
                builder.AddComponentParameter(27, "DataSource", (IEnumerable<Agente>)Array_Agenti);
                builder.AddComponentParameter(28, "Value", CodiceAgenteFilter);
                // Created with this component as receiver, so the page re-renders after each
                // selection.
                builder.AddComponentParameter(29, "ValueChanged", EventCallback.Factory.Create<string>(this, value => CodiceAgenteFilter = value));
                builder.AddComponentParameter(30, "ValueExpression", (System.Linq.Expressions.Expression<Func<string>>)(() => CodiceAgenteFilter));
                builder.AddAttribute(31, "ChildContent", (RenderFragment)(b =>
                {
                    b.OpenComponent<DropDownListFieldSettings>(32);
                    b.AddComponentParameter(33, "Value", "Codice");
                    b.AddComponentParameter(34, "Text", "RagioneSociale");
                    b.CloseComponent();
                }));
                builder.CloseComponent();
                builder.CloseElement();
                builder.AddMarkupContent(35, "\r\n\r\n            ");

                builder.OpenElement(36, "div");
                builder.AddAttribute(37, "class", "col-2");
                builder.AddMarkupContent(38, "<label class=\"e-form-label\">Articolo:</label>\r\n                ");
                // The article code must be non-empty, otherwise onApplyFilterClick does nothing
                // and shows no message.
                builder.OpenComponent<SfTextBox>(39);
                builder.AddComponentParameter(40, "Placeholder", "Cod. Articolo");
                builder.AddComponentParameter(41, "Value", CodiceArticoloFilter);
                builder.AddComponentParameter(42, "ValueChanged", EventCallback.Factory.Create<string>(this, value => CodiceArticoloFilter = value));
                builder.AddComponentParameter(43, "ValueExpression", (System.Linq.Expressions.Expression<Func<string>>)(() => CodiceArticoloFilter));
                builder.CloseComponent();
                builder.CloseElement();
                builder.AddMarkupContent(44, "\r\n\r\n            ");

                builder.OpenElement(45, "div");
                builder.AddAttribute(46, "class", "col-2");
                builder.AddMarkupContent(47, "<label class=\"e-form-label\">Dalla Data:</label>\r\n                ");
                // Typed as DateTime rather than DateTime?, so the picker always holds a date to
                // format into the filter path.
                builder.OpenComponent<SfDatePicker<DateTime>>(48);
                builder.AddComponentParameter(49, "Value", DataInizialeFilter);
                builder.AddComponentParameter(50, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, value => DataInizialeFilter = value));
                builder.AddComponentParameter(51, "ValueExpression", (System.Linq.Expressions.Expression<Func<DateTime>>)(() => DataInizialeFilter));
                builder.CloseComponent();
                builder.CloseElement();
                builder.AddMarkupContent(52, "\r\n\r\n            ");

                builder.OpenElement(53, "div");
                builder.AddAttribute(54, "class", "col-2");
                builder.AddMarkupContent(55, "<label class=\"e-form-label\">Alla Data:</label>\r\n                ");
                builder.OpenComponent<SfDatePicker<DateTime>>(56);
                builder.AddComponentParameter(57, "Value", DataFinaleFilter);
                builder.AddComponentParameter(58, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, value => DataFinaleFilter = value));
                builder.AddComponentParameter(59, "ValueExpression", (System.Linq.Expressions.Expression<Func<DateTime>>)(() => DataFinaleFilter));
                builder.CloseComponent();
                builder.CloseElement();
                builder.AddMarkupContent(60, "\r\n\r\n            ");

                builder.OpenElement(61, "div");
                builder.AddAttribute(62, "class", "col-2 mt-3");
                // Binds the quantity-total flag that becomes the final "S"/"N" URL segment.
                builder.OpenComponent<SfCheckBox<bool>>(63);
                builder.AddComponentParameter(64, "Label", "Totalizza Qta");
                builder.AddComponentParameter(65, "Checked", TotaleGeneraleFilter);
                builder.AddComponentParameter(66, "CheckedChanged", EventCallback.Factory.Create<bool>(this, value => TotaleGeneraleFilter = value));
                builder.AddComponentParameter(67, "CheckedExpression", (System.Linq.Expressions.Expression<Func<bool>>)(() => TotaleGeneraleFilter));
                builder.CloseComponent();
                builder.CloseElement();
                builder.AddMarkupContent(68, "\r\n\r\n\r\n            ");

                builder.OpenElement(69, "div");
                builder.AddAttribute(70, "class", "col-2");
                builder.AddMarkupContent(71, "<label class=\"e-form-label\"></label>\r\n                ");
                builder.OpenComponent<SfButton>(72);
                builder.AddComponentParameter(73, "style", "width:100%");
                builder.AddComponentParameter(74, "IsPrimary", true);
                // The click goes to onApplyFilterClick, which runs the search only when an article
                // code is set.
                builder.AddComponentParameter(75, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onApplyFilterClick));
                builder.AddAttribute(76, "ChildContent", (RenderFragment)(b => b.AddContent(77, "Applica Filtro")));
                builder.CloseComponent();
                builder.CloseElement();

                builder.CloseElement();
                builder.AddMarkupContent(78, "\r\n\r\n        ");

                //Pulsante di stampa
                builder.OpenElement(79, "div");
                builder.AddAttribute(80, "class", "row mt-3");
                builder.OpenElement(81, "div");
                builder.AddAttribute(82, "class", "col-xs-1 col-sm-1 col-lg-1 col-md-1");
                // Printing reads the current filter fields directly, so it can print a selection
                // other than the one shown in the grid.
                builder.OpenComponent<SfButton>(83);
                builder.AddComponentParameter(84, "title", "Stampa Riepilogo");
                builder.AddComponentParameter(85, "IconCss", "fa fa-print");
                builder.AddComponentParameter(86, "CssClass", "e-small e-round mb-2");
                builder.AddComponentParameter(87, "IsPrimary", true);
                builder.AddComponentParameter(88, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onPrintStampaRiepilogoClick));
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(89, "\r\n\r\n        ");

                //Griglia
                builder.OpenComponent<SfGrid<VenditeGiornaliereVELVIMEX>>(90);
                builder.AddComponentParameter(91, "DataSource", (IEnumerable<VenditeGiornaliereVELVIMEX>)Array_RiepilogoVenduto);
                builder.AddComponentParameter(92, "AllowFiltering", true);
                builder.AddComponentParameter(93, "AllowPaging", true);
                builder.AddComponentParameter(94, "AllowSorting", true);
                builder.AddComponentParameter(95, "ChildContent", (RenderFragment)(b =>
                {
                    b.OpenComponent<GridFilterSettings>(96);
                    b.AddComponentParameter(97, "Type", Syncfusion.Blazor.Grids.FilterType.Menu);
                    b.CloseComponent();
                    b.AddMarkupContent(98, "\r\n            ");
                    b.OpenComponent<GridPageSettings>(99);
                    // Shows 20 rows per page; passing true to PageSizes also shows the page-size
                    // picker.
                    b.AddComponentParameter(100, "PageSize", 20);
                    b.AddComponentParameter(101, "PageSizes", (object)true);
                    b.CloseComponent();
                    b.AddMarkupContent(102, "\r\n            ");
                    // Rows are selected only through their checkbox, and the selection is kept
                    // across pages.
                    b.OpenComponent<GridSelectionSettings>(103);
                    b.AddComponentParameter(104, "CheckboxOnly", true);
                    b.AddComponentParameter(105, "PersistSelection", true);
                    b.AddComponentParameter(106, "Type", SelectionType.Multiple);
                    b.CloseComponent();
                    b.AddMarkupContent(107, "\r\n\r\n            ");
                    b.OpenComponent<GridColumns>(108);
                    b.AddAttribute(109, "ChildContent", (RenderFragment)(columns =>
                    {
                        // Customer names take 90% of the width, and the quantity column takes the
                        // remaining 10%.
                        columns.OpenComponent<GridColumn>(110);
                        columns.AddComponentParameter(111, "Field", "Cliente");
                        columns.AddComponentParameter(112, "HeaderText", "Cliente");
                        columns.AddComponentParameter(113, "TextAlign", TextAlign.Right);
                        columns.AddComponentParameter(114, "Width", "90%");
                        columns.CloseComponent();
                        columns.AddMarkupContent(115, "\r\n\r\n                ");
                        columns.OpenComponent<GridColumn>(116);
                        columns.AddComponentParameter(117, "Field", "Quantita");
                        columns.AddComponentParameter(118, "HeaderText", "Quantita");
                        columns.AddComponentParameter(119, "Type", ColumnType.Decimal);
                        columns.AddComponentParameter(120, "TextAlign", TextAlign.Center);
                        columns.AddComponentParameter(121, "Width", "10%");
                        // Custom cell template, so the quantity text is formatted here and not by
                        // the column Type.
                        columns.AddAttribute(122, "Template", (RenderFragment<object>)(context => cell =>
                        {
                            // A row that is not a VenditeGiornaliereVELVIMEX is replaced by an
                            // empty instance, so the template never dereferences null.
                            var riga = context as VenditeGiornaliereVELVIMEX ?? new VenditeGiornaliereVELVIMEX();
                            // Only positive quantities are shown, so zero or negative values leave
                            // the cell empty. For example, 1234.5 is written with N2 as 1,234.50
                            // in an English culture; separators follow the current culture.
                            if (riga.Quantita > 0d)
                            {
                                cell.OpenElement(123, "span");
                                cell.AddContent(124, riga.Quantita.ToString("N2"));
                                cell.CloseElement();
                            }
                        }));
                        columns.CloseComponent();
                    }));
                    b.CloseComponent();
                }));
                // Replaces the Grid field with the rendered grid instance each time it is
                // rendered.
                builder.AddComponentReferenceCapture(125, value => Grid = (SfGrid<VenditeGiornaliereVELVIMEX>)value);
                builder.CloseComponent();

                builder.CloseElement();
            }

            // Rendered outside the if/else, so the print spinner can appear in both the loading
            // state and the loaded state.
            builder.OpenElement(126, "div");
            builder.AddAttribute(127, "class", "spin-row");
            builder.OpenComponent<SfSpinner>(128);
            builder.AddComponentParameter(129, "Size", "80");
            builder.AddComponentParameter(130, "Label", "Stampa in Corso...");
            builder.AddComponentParameter(131, "Type", SpinnerType.Bootstrap4);
            builder.AddComponentParameter(132, "Visible", PrintWaitVisible);
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(133, "\r\n\r\n");

            // Shown by ApplyFilter for the length of the grid request.
            builder.OpenElement(134, "div");
            builder.AddAttribute(135, "class", "spin-row");
            builder.OpenComponent<SfSpinner>(136);
            builder.AddComponentParameter(137, "Size", "80");
            builder.AddComponentParameter(138, "Label", "Ricerca Dati in Corso...");
            builder.AddComponentParameter(139, "Type", SpinnerType.Bootstrap4);
            builder.AddComponentParameter(140, "Visible", RicercaDatiWaitVisible);
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(141, "\r\n\r\n");

            //Dialog di errore
            builder.OpenComponent<SfDialog>(142);
            builder.AddComponentParameter(143, "Width", "50%");
            builder.AddComponentParameter(144, "Height", "50%");
            builder.AddComponentParameter(145, "IsModal", true);
            builder.AddComponentParameter(146, "Visible", ErrorDialogVisibility);
            // Keeps the flag in step when the dialog closes itself, so a later true value shows it
            // again.
            builder.AddComponentParameter(147, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => ErrorDialogVisibility = value));
            builder.AddAttribute(148, "ChildContent", (RenderFragment)(b =>
            {
                b.OpenComponent<DialogTemplates>(149);
                b.AddAttribute(150, "Header", (RenderFragment)(h => h.AddContent(151, " Attenzione ")));
                b.AddAttribute(152, "Content", (RenderFragment)(c =>
                {
                    c.OpenElement(153, "div");
                    c.AddContent(154, MsgError);
                    c.CloseElement();
                }));
                b.CloseComponent();
                b.AddMarkupContent(155, "\r\n    ");
                b.OpenComponent<DialogButtons>(156);
                b.AddAttribute(157, "ChildContent", (RenderFragment)(buttons =>
                {
                    buttons.OpenComponent<DialogButton>(158);
                    buttons.AddComponentParameter(159, "Content", "OK");
                    buttons.AddComponentParameter(160, "IsPrimary", true);
                    // The OK button clears the flag, and the resulting re-render hides the dialog.
                    buttons.AddComponentParameter(161, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ErrorDlgOKButtonClick));
                    buttons.CloseComponent();
                }));
                b.CloseComponent();
                b.AddMarkupContent(162, "\r\n    ");
                b.OpenComponent<DialogAnimationSettings>(163);
                b.AddComponentParameter(164, "Effect", DialogEffect.None);
                b.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Sets the headers first, then awaits the agent list; the first render happens during this
        /// await, which is why the spinner branch exists.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            SetHttpTokenAndDb();
            //Popolo la combo agente
            List<Agente>? listaAgenti = null;
            try
            {
                // The "NO_CHECK" segment is sent as it stands; any failure of this call is
                // swallowed below, so the page still opens.
                listaAgenti = await Http.GetFromJsonAsync<List<Agente>>("api/Agenti/GetAll/NO_CHECK");
            }
            catch (Exception)
            {
            }
            // If the request fails or returns null, the list is empty and the dropdown offers only
            // the "*ALL*" entry.
            Array_Agenti = listaAgenti ?? new List<Agente>();
            //Aggiungo la voce "*ALL*" per ricercare tutti gli Agenti
            var Agente = new Agente();
            Agente.Codice = "*ALL*";
            Agente.RagioneSociale = "TUTTI GLI Agenti";
            // Appended after loading, so "*ALL*" is the last entry in the dropdown.
            Array_Agenti.Add(Agente);

            // A non-null empty list ends the loading state, and the grid appears empty until the
            // first search.
            Array_RiepilogoVenduto = new List<VenditeGiornaliereVELVIMEX>();


        }
        /// <summary>
        /// Runs as an async void event handler; with an empty article code it returns at once,
        /// without a request or a message.
        /// </summary>
        private async void onApplyFilterClick(MouseEventArgs args)
        {
            if (CodiceArticoloFilter != "")
            {
                await ApplyFilter();
            }
        }
        private async Task ApplyFilter()
        {
            // Clears the grid before the request, so old results do not stay visible during the
            // search.
            Array_RiepilogoVenduto = new List<VenditeGiornaliereVELVIMEX>();
            RicercaDatiWaitVisible = true;
            // Forces a render before the awaited request so the search spinner is shown while
            // waiting.
            await InvokeAsync(StateHasChanged);
            try
            {
                string totg = "N";
                if (TotaleGeneraleFilter) totg = "S";
                string filter = CodiceAgenteFilter + "/" +
                                DataInizialeFilter.ToString("yyyy-MM-dd") + "/" +
                                DataFinaleFilter.ToString("yyyy-MM-dd") + "/" +
                                 CodiceArticoloFilter + "/" +
                                 totg;
                // The values are concatenated without URL escaping, so a slash inside an agent or
                // article code adds an extra path segment.
                var list = await Http.GetFromJsonAsync<List<VenditeGiornaliereVELVIMEX>>("api/DDTVendita/GetVenditeGiornaliere/" + filter);
                Array_RiepilogoVenduto = list ?? new List<VenditeGiornaliereVELVIMEX>();
            }
            catch (Exception ex)
            {
                var MsgErr = ex.Message;
                // On any failure the grid is left empty, and the error dialog is not opened.
                Array_RiepilogoVenduto = new List<VenditeGiornaliereVELVIMEX>();
            }

            // Runs after both the success path and the failure path, so the spinner is always
            // hidden again.
            RicercaDatiWaitVisible = false;
            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Called from OnInitializedAsync before any request, so the shared client carries this
        /// user's bearer token.
        /// </summary>
        protected void SetHttpTokenAndDb()
        {
            // Clear removes every default header on the shared client, not only Authorization.
            Http.DefaultRequestHeaders.Clear(); //Attenzione se non c'è il clear si accumulano i Token....
            // The token is read from a static MauiProgram value at call time, so a later token
            // change needs another call.
            Http.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("bearer", MauiProgram.UserToken);
            // Copies the user identity fields for use in the page.
            CodiceUtente = MauiProgram.Codice;
            UserName = MauiProgram.UserName;
            UserRole = MauiProgram.UserRole;
        }
        private void onReservedClick(MouseEventArgs args)
        {
            // Goes to the "reserved" page as in-app navigation, with no forced reload and no
            // history replacement.
            NavManager.NavigateTo("reserved", false, false);
        }

        private void ErrorDlgOKButtonClick()
        {
            // Setting the flag to false hides the error dialog on the next render.
            ErrorDialogVisibility = false;
        }

        //*****************************************************
        //STAMPA DEL RIEPILOGO
        //*****************************************************
        public async void onPrintStampaRiepilogoClick(MouseEventArgs args)
        {
            // The print spinner is rendered before the report request starts.
            PrintWaitVisible = true;
            await InvokeAsync(StateHasChanged);

            string totg = "N";
            if (TotaleGeneraleFilter) totg = "S";
            // Same path format as ApplyFilter, but printing does not require an article code, so
            // an empty code gives an empty segment ("...//N").
            string filter = CodiceAgenteFilter + "/" +
                                DataInizialeFilter.ToString("yyyy-MM-dd") + "/" +
                                DataFinaleFilter.ToString("yyyy-MM-dd") + "/" +
                                 CodiceArticoloFilter + "/" +
                                 totg;
            string strPDF;
            try
            {
                // The response body is read as a string and handed to JavaScript unchanged, so its
                // encoding is whatever the report endpoint returns.
                strPDF = await Http.GetStringAsync("/api/DDTVendita/GetReportVenditeGiornaliereVELVIMEX/" + filter);
            }
            catch (Exception)
            {
                // On failure the spinner is hidden and the method returns with no download and no
                // message.
                PrintWaitVisible = false;
                await InvokeAsync(StateHasChanged);
                return;
            }

            // The spinner is hidden before the download starts, so it does not wait for the
            // browser save.
            PrintWaitVisible = false;
            await InvokeAsync(StateHasChanged);

            try
            {
                // Calls the page's saveAsFile script with the fixed file name and the report
                // string; errors from the script are ignored.
                await JS.InvokeAsync<object>("saveAsFile", "RiepilogoVenduto.pdf", strPDF);
            }
            catch (Exception)
            {

            }
        }
    }
}
