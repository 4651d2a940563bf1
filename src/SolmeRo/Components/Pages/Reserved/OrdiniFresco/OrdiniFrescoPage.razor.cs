/*
 * Lists fresh-product orders from today to 30 days ahead, and lets the user filter them by
 * supplier, add, edit, delete and print them. On start it copies the login data from MauiProgram
 * into its properties and the auth header, then reads the blocked time window and the supplier
 * list, and finally calls ApplyFilter to fill Array_OrdiniFresco. The add, edit and remove
 * handlers check that window for role "A". The remove and print handlers share SelectedRows, read
 * from the grid. BuildRenderTree draws everything from these fields, so each handler calls
 * StateHasChanged after changing a flag.
 */
using System.Linq.Expressions;
using System.Net.Http.Json;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Models;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.DropDowns;
using Syncfusion.Blazor.Grids;
using Syncfusion.Blazor.Popups;
using Syncfusion.Blazor.Spinner;

namespace SolmeRo.Components.Pages.Reserved.OrdiniFresco
{
    /// <summary>
    /// The page answers the /ordinifresco route and is rendered inside OrdiniLayout.
    /// </summary>
    [Microsoft.AspNetCore.Components.Layout(typeof(Layout.OrdiniLayout))]
    [Microsoft.AspNetCore.Components.Route("/ordinifresco")]
    public class OrdiniFrescoPage : ComponentBase
    {
        [Inject]
        private IJSRuntime JS { get; set; }

        [Microsoft.AspNetCore.Components.Inject]
        private NavigationManager NavManager { get; set; }

        [Microsoft.AspNetCore.Components.Inject]
        private HttpClient Http { get; set; }

        /// <summary>
        /// This starts as an instance that is not attached to anything. BuildRenderTree swaps it
        /// for the rendered grid through the reference capture, so calls such as
        /// GetSelectedRecordsAsync only reach the visible grid after the first render.
        /// </summary>
        private SfGrid<OrdineFresco> Grid = new SfGrid<OrdineFresco>();
         
        /// <summary>
        /// The default "*ALL*" matches the Codice of the extra supplier entry added in
        /// OnInitializedAsync. That entry is what the dropdown shows as selected on first load, and
        /// this value is the first segment of the key built in ApplyFilter.
        /// </summary>
        public string CodiceFornitoreFilter { get; set; } = "*ALL*";

        public List<Fornitore> Array_Fornitori { get; set; } = new List<Fornitore>();
        /// <summary>
        /// This stays null until OnInitializedAsync assigns an empty list. BuildRenderTree uses
        /// that null to show the loading spinner instead of the page.
        /// </summary>
        public List<OrdineFresco> Array_OrdiniFresco { get; set; }
        /// <summary>
        /// Shows the "Stampa in Corso..." spinner while a print request is running.
        /// </summary>
        public bool PrintWaitVisible = false;
        /// <summary>
        /// Shows the "Ricerca Dati in Corso..." spinner while ApplyFilter is running, but only for
        /// reloads that are not the first load.
        /// </summary>
        public bool RicercaDatiWaitVisible = false;

        public string UserRole { get; set; } = string.Empty;
        public string CodiceUtente { get; set; } = string.Empty;
        public string UserName { get; set; } = string.Empty;

        /// <summary>
        /// This is the start of the daily window in which role "A" may not add, edit or remove
        /// orders. It keeps the value 06:30 unless the FasceOrarie record overrides it.
        /// </summary>
        public TimeOnly StartNonUtilizzo { get; set; } = new TimeOnly(6, 30);
        /// <summary>
        /// This is the inclusive end of that window, 09:30 unless overridden. For example, with the
        /// defaults, 09:30:00 is still blocked but 09:30:01 is allowed, because the current time
        /// carries seconds.
        /// </summary>
        public TimeOnly EndNonUtilizzo { get; set; } = new TimeOnly(9, 30);

        public bool RemoveDialogVisibility = false;
        public bool ErrorDialogVisibility = false;
        
        /// <summary>
        /// Holds the text shown by the error dialog. The time-window checks set it, and
        /// RemoveDlgSiButtonClick builds it up across several deletions.
        /// </summary>
        private string MsgError = "";

        /// <summary>
        /// onRemoveClick fills this, and RemoveDlgSiButtonClick later reads it, so the confirm
        /// dialog deletes exactly the rows that were selected when it opened. The print handlers
        /// overwrite it with the current selection.
        /// </summary>
        public List<OrdineFresco> SelectedRows { get; set; }
        
        protected override async Task OnInitializedAsync()
        {
            // This must run before any request, because it sets the bearer token. It also loads
            // UserRole and CodiceUtente, which ApplyFilter and the time checks read.
            SetHttpTokenAndDb();

            // If the endpoint returns null, an empty DatoGenerico is used instead. The check below
            // then only applies times from a record whose Tabella and Codice match the requested
            // FasceOrarie/ORDINIFRESCO.
            var manOrariFresco = await Http.GetFromJsonAsync<DatoGenerico>("api/DatiGenerici/FasceOrarie/ORDINIFRESCO") ?? new();
            if(manOrariFresco.Tabella == "FasceOrarie" && manOrariFresco.Codice == "ORDINIFRESCO")
            {
                // A missing Testo1 or Testo2 falls back to the same 6:30 and 9:30 used as the
                // property defaults. A present text is parsed with TimeOnly.Parse, so "7:00"
                // becomes 07:00.
                StartNonUtilizzo = TimeOnly.Parse(manOrariFresco.Testo1 ?? "6:30");
                EndNonUtilizzo = TimeOnly.Parse(manOrariFresco.Testo2 ?? "9:30");
            }

            try
            {
                var tmpFornitori = await Http.GetFromJsonAsync<List<Fornitore>>("api/Fornitori/GetAll/N");
                Array_Fornitori = tmpFornitori ?? new List<Fornitore>();
                // This adds an entry whose Codice equals the "*ALL*" filter value and whose
                // RagioneSociale is the text the dropdown shows for it. It is appended after the
                // fetched suppliers.
                var AllFor = new Fornitore { Codice = "*ALL*", RagioneSociale = "TUTTI I FORNITORI" };
                Array_Fornitori.Add(AllFor); 
            }
            catch(Exception e)
            {
                // If fetching the suppliers throws, the list keeps its initial empty value and no
                // "*ALL*" entry is added, so the dropdown has no items.
                string strErr = e.Message;
            }

            // Assigning an empty list here switches BuildRenderTree from the loading spinner to
            // the page layout before the first order query runs.
            Array_OrdiniFresco = new List<OrdineFresco>();
            await InvokeAsync(StateHasChanged);
            // Passing true skips the search spinner on this first load. The empty grid is shown
            // until the data arrives.
            await ApplyFilter(true);
        }

        /// <summary>
        /// Passing false makes ApplyFilter show the search spinner. The dropdown only changes
        /// CodiceFornitoreFilter, so orders reload only when this button is clicked.
        /// </summary>
        private async void onApplyFilterClick(MouseEventArgs args)
        {
            await ApplyFilter(false);
        }

        /// <summary>
        /// Builds a key of four '|'-separated parts and requests the matching orders. The parts are
        /// the supplier code, the start date, the end date and a user part. The result replaces
        /// Array_OrdiniFresco, and the grid shows it on the next render.
        /// </summary>
        private async Task ApplyFilter(bool fFirstApply)
        {
            if (!fFirstApply)
                RicercaDatiWaitVisible = true;
            await InvokeAsync(StateHasChanged);
            try
            {
                // The range always covers today plus the next 30 days, 31 calendar days in all,
                // and is formatted as yyyy-MM-dd.
                var dtStart = DateTime.Today;
                var dtEnd = DateTime.Today.AddDays(30);
                var strDate = "";
                // Role "U" sends "*ALL*" as the last segment, for example
                // "*ALL*|<today>|<today+30>|*ALL*". Any other role sends its own CodiceUtente
                // there instead.
                if(UserRole == "U")
                {
                    strDate = CodiceFornitoreFilter + "|" + dtStart.ToString("yyyy-MM-dd") + "|" + dtEnd.ToString("yyyy-MM-dd") + "|*ALL*";
                }
                else
                {
                    strDate = CodiceFornitoreFilter + "|" + dtStart.ToString("yyyy-MM-dd") + "|" + dtEnd.ToString("yyyy-MM-dd") + "|" + CodiceUtente;
                }
                // The key is appended to the URL as it is, so its '|' separators travel inside the
                // last path segment.
                var TMP = await Http.GetFromJsonAsync<List<OrdineFresco>>("api/OrdiniFresco/GetAll/" + strDate);
                Array_OrdiniFresco = TMP ?? new List<OrdineFresco>();
            }
            catch( Exception e)
            {
                string strErr = e.Message;
                // A failed request leaves an empty list, so the grid shows no rows rather than the
                // previous results.
                Array_OrdiniFresco = new List<OrdineFresco>();
            }
            // The spinner is hidden on both the success and the failure path.
            RicercaDatiWaitVisible = false;
            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Copies the login state held in MauiProgram into this page and into the injected
        /// HttpClient.
        /// </summary>
        protected void SetHttpTokenAndDb()
        {
            // Clearing removes every default header on the injected client, not only
            // Authorization, before the bearer token is set again.
            Http.DefaultRequestHeaders.Clear();
            Http.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("bearer", MauiProgram.UserToken);

            // CodiceUtente feeds the user segment of the ApplyFilter key. UserName is used in the
            // agent report URL. UserRole decides the key format, the time checks and which print
            // buttons are drawn.
            CodiceUtente = MauiProgram.Codice;
            UserName = MauiProgram.UserName;
            UserRole = MauiProgram.UserRole;
        }

        /// <summary>
        /// Only role "A" is held back by the time window. Every other role navigates to the
        /// new-order page at any time.
        /// </summary>
        private async void onAddClick(MouseEventArgs args)
        {
            if(UserRole == "A")
            {
                var TimeNow = TimeOnly.FromDateTime(DateTime.Now);
                // Both ends of the window are inclusive. With the defaults, 08:00 and 06:30 are
                // blocked, while 06:29 and 09:31 are allowed. The test can only match when
                // StartNonUtilizzo is not after EndNonUtilizzo.
                if (TimeNow >= StartNonUtilizzo && TimeNow <= EndNonUtilizzo)
                {
                    MsgError = "Impossibile aggiungere Ordini nelle fascie temporali non abilitate";
                    ErrorDialogVisibility = true;
                    await InvokeAsync(StateHasChanged);
                    return;
                }
            }
            // This calls NavigateTo(uri, forceLoad: false, replace: false), which navigates inside
            // the app and adds a history entry. The relative path is resolved against the base
            // URI.
            NavManager.NavigateTo("addeditordinefresco/NEW", false, false);
        }

        /// <summary>
        /// Opens the clicked order for editing, applying the same time-window rule for role "A" as
        /// onAddClick.
        /// </summary>
        public async void RecordDoubleClickHandler(RecordDoubleClickEventArgs<OrdineFresco> args)
        {
            if (UserRole == "A")
            {
                var TimeNow = TimeOnly.FromDateTime(DateTime.Now);
                if (TimeNow >= StartNonUtilizzo && TimeNow <= EndNonUtilizzo)
                {
                    MsgError = "Impossibile Modificare Ordini nelle fascie temporali non abilitate";
                    ErrorDialogVisibility = true;
                    await InvokeAsync(StateHasChanged);
                    return;
                }
            }
            // The edit route carries "EDIT|" followed by the order's IDOrdine in one path segment.
            NavManager.NavigateTo("addeditordinefresco/EDIT|" + args.RowData.IDOrdine, false, false);
        }

        /// <summary>
        /// Does nothing when no row is selected. Otherwise it saves the selection into
        /// SelectedRows, applies the time-window rule for role "A", and only then opens the confirm
        /// dialog. Deletion itself happens in RemoveDlgSiButtonClick.
        /// </summary>
        private async void onRemoveClick(MouseEventArgs args)
        {
            SelectedRows = await Grid.GetSelectedRecordsAsync();
            if (SelectedRows.Count > 0)
            {
                if (UserRole == "A")
                {
                    var TimeNow = TimeOnly.FromDateTime(DateTime.Now);
                    if(TimeNow >= StartNonUtilizzo && TimeNow <= EndNonUtilizzo)
                    {
                        MsgError = "Impossibile Rimuovere Ordini nelle fascie temporali non abilitate";
                        ErrorDialogVisibility = true;
                        await InvokeAsync(StateHasChanged);
                        return;
                    }
                }
                RemoveDialogVisibility = true;
                await InvokeAsync(StateHasChanged);
            }
        }

        /// <summary>
        /// Hiding the dialog is enough here. Blazor re-renders after a handler bound through
        /// EventCallback finishes.
        /// </summary>
        private void ErrorDlgOKButtonClick()
        {
            ErrorDialogVisibility = false;
        }

        /// <summary>
        /// Clears the grid selection as well as hiding the dialog, so the rows the user declined to
        /// delete are no longer checked.
        /// </summary>
        private async void RemoveDlgNoButtonClick()
        {
            await Grid.ClearSelectionAsync();
            RemoveDialogVisibility = false;
            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Deletes the saved rows one request at a time, in selection order. If any deletion fails
        /// it shows the error dialog; only if all succeed does it reload the list.
        /// </summary>
        private async void RemoveDlgSiButtonClick(MouseEventArgs args)
        {
            RemoveDialogVisibility = false;

            // Resetting the message means errors from an earlier attempt do not make this run
            // count as failed.
            MsgError = "";
            if (SelectedRows != null && SelectedRows.Count > 0)
            {
                foreach (var item in SelectedRows)
                {
                    try
                    {
                        // A null response is replaced by a new OrdineFresco, so the check below
                        // compares against that object's default CodiceAgente.
                        var TMP2 = await Http.DeleteFromJsonAsync<OrdineFresco>("api/OrdiniFresco/" + item.IDOrdine) ?? new OrdineFresco();
                        // A returned CodiceAgente that differs from the selected row's counts as a
                        // failed deletion. Each mismatch appends the text again, so two mismatches
                        // repeat the message twice.
                        if (TMP2.CodiceAgente != item.CodiceAgente)
                        {
                            MsgError += "Errore rimozione Ordine Fresco";
                        }
                    }
                    catch (Exception e)
                    {
                        // An exception adds the message only when no error has been recorded yet,
                        // so exceptions alone never repeat it.
                        if (MsgError == "")
                        {
                            MsgError += "Errore rimozione Ordine Fresco";
                        }
                    }

                }
                // On any error, the list is not reloaded and the grid keeps the rows it showed
                // before.
                if (MsgError != "")
                {
                    ErrorDialogVisibility = true;
                }
                else
                {
                    await ApplyFilter(false);
                }
            }
            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Downloads the agent report for the first selected row only, even if several rows are
        /// checked. If nothing is selected, nothing happens.
        /// </summary>
        public async void onPrintOrdineFrescoClick(MouseEventArgs args)
        {
            SelectedRows = await Grid.GetSelectedRecordsAsync();
            if (SelectedRows.Count > 0)
            {
                // The print spinner is shown before the request and hidden before the file is
                // saved, on both the success and the failure path.
                PrintWaitVisible = true;
                await InvokeAsync(StateHasChanged);
                string strPDF = string.Empty;
                try
                {
                    // The URL is built from the logged-in UserName and the row's IDOrdine.
                    strPDF = await Http.GetStringAsync("/api/OrdiniFresco/GetReportAgente/" + UserName + "/" + SelectedRows[0].IDOrdine);
                }
                catch (Exception e) { }

                PrintWaitVisible = false;
                await InvokeAsync(StateHasChanged);

                try
                {
                    // The JavaScript function saveAsFile receives the file name and the string
                    // returned by the endpoint. If the request failed, it receives an empty
                    // string.
                    await JS.InvokeAsync<object>("saveAsFile", "OrdineFrescoAgente_" + SelectedRows[0].CodiceAgente + ".pdf", strPDF);
                }
                catch (Exception e) { }

            }
        }

        /// <summary>
        /// Works like onPrintOrdineFrescoClick, but the report is selected by the first row's
        /// supplier code and order date, formatted as yyyy-MM-dd. Its button is drawn only for role
        /// "U".
        /// </summary>
        public async void onPrintOrdineFrescoFornitoreClick(MouseEventArgs args)
        {
            SelectedRows = await Grid.GetSelectedRecordsAsync();
            if (SelectedRows.Count > 0)
            {
                PrintWaitVisible = true;
                await InvokeAsync(StateHasChanged);
                string strPDF = string.Empty;
                try
                {
                    // Other selected rows with a different supplier or date are not part of this
                    // request.
                    strPDF = await Http.GetStringAsync("/api/OrdiniFresco/GetReportFornitore/" + SelectedRows[0].CodiceFornitore + "/" + SelectedRows[0].DataOrdine.ToString("yyyy-MM-dd"));
                }
                catch (Exception e) { }

                PrintWaitVisible = false;
                await InvokeAsync(StateHasChanged);

                try
                {
                    await JS.InvokeAsync<object>("saveAsFile", "OrdineFrescoFornitore_" + SelectedRows[0].CodiceFornitore + ".pdf", strPDF);
                }
                catch (Exception e) { }

            }
        }


        /// <summary>
        /// Same flow as the supplier report, but it calls the GetPivotFornitore endpoint and saves
        /// the file with a "PivotFornitore_" prefix. Its button is also drawn only for role "U".
        /// </summary>
        public async void onPrintPivotFornitoreClick(MouseEventArgs args)
        {
            SelectedRows = await Grid.GetSelectedRecordsAsync();
            if (SelectedRows.Count > 0)
            {
                PrintWaitVisible = true;
                await InvokeAsync(StateHasChanged);
                string strPDF = string.Empty;
                try
                {
                    strPDF = await Http.GetStringAsync("/api/OrdiniFresco/GetPivotFornitore/" + SelectedRows[0].CodiceFornitore + "/" + SelectedRows[0].DataOrdine.ToString("yyyy-MM-dd"));
                }
                catch (Exception e) { }

                PrintWaitVisible = false;
                await InvokeAsync(StateHasChanged);

                try
                {
                    await JS.InvokeAsync<object>("saveAsFile", "PivotFornitore_" + SelectedRows[0].CodiceFornitore + ".pdf", strPDF);
                }
                catch (Exception e) { }

            }
        }

        /// <summary>
        /// Draws the page from the current field values. The integer passed to each builder call is
        /// a sequence number Blazor uses to match frames between renders, so each one must stay
        /// unique and fixed for its position in this method.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(b => b.AddContent(2, "Ordini Fresco")));
            builder.CloseComponent();

            // Null means OnInitializedAsync has not yet assigned the list, so only the full-height
            // loading spinner is drawn.
            if (Array_OrdiniFresco == null)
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
                builder.AddMarkupContent(17, "<div class=\"row\"><div class=\"col-10 d-flex justify-content-center \"><h1>Lista Ordini Fresco</h1></div></div>\r\n\r\n            ");

                builder.OpenElement(18, "div");
                builder.AddAttribute(19, "class", "row");
                builder.OpenElement(20, "div");
                builder.AddAttribute(21, "class", "col-8");
                builder.AddMarkupContent(22, "<label class=\"e-form-label\">Fornitore:</label>\r\n                    ");
                builder.OpenComponent<SfDropDownList<string, Fornitore>>(23);
                builder.AddComponentParameter(24, "EnableVirtualization", true);
                builder.AddComponentParameter(25, "AllowFiltering", true);
                builder.AddComponentParameter(26, "FilterType", Syncfusion.Blazor.DropDowns.FilterType.Contains);
                builder.AddComponentParameter(27, "DataSource", (IEnumerable<Fornitore>)Array_Fornitori);
                // Value, ValueChanged and ValueExpression together form a two-way binding.
                // Choosing a supplier writes its Codice into CodiceFornitoreFilter without
                // reloading the orders.
                builder.AddComponentParameter(28, "Value", CodiceFornitoreFilter);
                builder.AddComponentParameter(29, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => CodiceFornitoreFilter = value));
                builder.AddComponentParameter(30, "ValueExpression", (Expression<Func<string>>)(() => CodiceFornitoreFilter));
                builder.AddAttribute(31, "ChildContent", (RenderFragment)(b =>
                {
                    b.OpenComponent<DropDownListFieldSettings>(32);
                    // The dropdown's value is the supplier's Codice and its displayed text is
                    // RagioneSociale, so the "*ALL*" entry appears as "TUTTI I FORNITORI".
                    b.AddComponentParameter(33, "Value", "Codice");
                    b.AddComponentParameter(34, "Text", "RagioneSociale");
                    b.CloseComponent();
                }));
                builder.CloseComponent();
                builder.CloseElement();
                builder.AddMarkupContent(35, "\r\n\r\n                ");
                builder.OpenElement(36, "div");
                builder.AddAttribute(37, "class", "col-4");
                builder.AddMarkupContent(38, "<label class=\"e-form-label\"></label>\r\n                    ");
                builder.OpenComponent<SfButton>(39);
                builder.AddComponentParameter(40, "style", "width:100%");
                builder.AddComponentParameter(41, "IsPrimary", true);
                builder.AddComponentParameter(42, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onApplyFilterClick));
                builder.AddAttribute(43, "ChildContent", (RenderFragment)(b => b.AddContent(44, "Applica Filtro")));
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(45, "\r\n\r\n            ");

                builder.OpenElement(46, "div");
                builder.AddAttribute(47, "class", "row mt-3");
                builder.OpenElement(48, "div");
                builder.AddAttribute(49, "class", "col-xs-1 col-sm-1 col-lg-1 col-md-1");
                builder.OpenComponent<SfButton>(50);
                builder.AddComponentParameter(51, "title", "Aggiungi");
                builder.AddComponentParameter(52, "IconCss", "fa fa-add");
                builder.AddComponentParameter(53, "CssClass", "e-small e-round mb-1");
                builder.AddComponentParameter(54, "IsPrimary", true);
                builder.AddComponentParameter(55, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onAddClick));
                builder.CloseComponent();
                builder.CloseElement();
                builder.AddMarkupContent(56, "\r\n\r\n                ");
                builder.OpenElement(57, "div");
                builder.AddAttribute(58, "class", "col-xs-1 col-sm-1 col-lg-1 col-md-1");
                builder.OpenComponent<SfButton>(59);
                builder.AddComponentParameter(60, "title", "Rimuovi");
                builder.AddComponentParameter(61, "IconCss", "fa fa-trash");
                builder.AddComponentParameter(62, "CssClass", "e-small e-round mb-1");
                builder.AddComponentParameter(63, "IsPrimary", true);
                builder.AddComponentParameter(64, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onRemoveClick));
                builder.CloseComponent();
                builder.CloseElement();
                builder.AddMarkupContent(65, "\r\n\r\n                ");
                builder.OpenElement(66, "div");
                builder.AddAttribute(67, "class", "col-xs-1 col-sm-1 col-lg-1 col-md-1");
                builder.OpenComponent<SfButton>(68);
                builder.AddComponentParameter(69, "title", "Stampa Ordine Fresco");
                builder.AddComponentParameter(70, "IconCss", "fa fa-print");
                builder.AddComponentParameter(71, "CssClass", "e-small e-round mb-2");
                builder.AddComponentParameter(72, "IsPrimary", true);
                builder.AddComponentParameter(73, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onPrintOrdineFrescoClick));
                builder.CloseComponent();
                builder.CloseElement();
                // The two supplier print buttons are added only for role "U". For other roles, the
                // row holds only the add, remove and agent-print buttons.
                if (UserRole == "U")
                {
                    builder.OpenElement(74, "div");
                    builder.AddAttribute(75, "class", "col-xs-1 col-sm-1 col-lg-1 col-md-1");
                    builder.OpenComponent<SfButton>(76);
                    builder.AddComponentParameter(77, "title", "Stampa Ordine Fresco Fornitore");
                    builder.AddComponentParameter(78, "IconCss", "fa fa-cubes");
                    builder.AddComponentParameter(79, "CssClass", "e-small e-round mb-2");
                    builder.AddComponentParameter(80, "IsPrimary", true);
                    builder.AddComponentParameter(81, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onPrintOrdineFrescoFornitoreClick));
                    builder.CloseComponent();
                    builder.CloseElement();
                }
                if (UserRole == "U")
                {
                    builder.OpenElement(82, "div");
                    builder.AddAttribute(83, "class", "col-xs-1 col-sm-1 col-lg-1 col-md-1");
                    builder.OpenComponent<SfButton>(84);
                    builder.AddComponentParameter(85, "title", "Stampa Pivot Fornitore");
                    builder.AddComponentParameter(86, "IconCss", "fa fa-table");
                    builder.AddComponentParameter(87, "CssClass", "e-small e-round mb-2");
                    builder.AddComponentParameter(88, "IsPrimary", true);
                    builder.AddComponentParameter(89, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onPrintPivotFornitoreClick));
                    builder.CloseComponent();
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.AddMarkupContent(90, "\r\n\r\n            ");

                builder.OpenComponent<SfGrid<OrdineFresco>>(91);
                // The grid binds directly to Array_OrdiniFresco, so it shows the list ApplyFilter
                // last stored.
                builder.AddComponentParameter(92, "DataSource", (IEnumerable<OrdineFresco>)Array_OrdiniFresco);
                builder.AddComponentParameter(93, "AllowPaging", true);
                builder.AddComponentParameter(94, "AllowSorting", true);
                builder.AddComponentParameter(95, "AllowFiltering", true);
                builder.AddAttribute(96, "ChildContent", (RenderFragment)(b =>
                {
                    b.OpenComponent<GridFilterSettings>(97);
                    b.AddComponentParameter(98, "Type", Syncfusion.Blazor.Grids.FilterType.Menu);
                    b.CloseComponent();
                    b.AddMarkupContent(99, "\r\n                ");
                    b.OpenComponent<GridPageSettings>(100);
                    b.AddComponentParameter(101, "PageSize", 20);
                    b.AddComponentParameter(102, "PageSizes", (object)true);
                    b.CloseComponent();
                    b.AddMarkupContent(103, "\r\n                ");
                    b.OpenComponent<GridSelectionSettings>(104);
                    // Rows are selected only through the checkbox column, and several can be
                    // checked. PersistSelection keeps the selection when the user changes page,
                    // which the remove and print handlers rely on.
                    b.AddComponentParameter(105, "CheckboxOnly", true);
                    b.AddComponentParameter(106, "PersistSelection", true);
                    b.AddComponentParameter(107, "Type", SelectionType.Multiple);
                    b.CloseComponent();
                    b.AddMarkupContent(108, "\r\n                ");
                    b.OpenComponent<GridEvents<OrdineFresco>>(109);
                    // A double-click on a row opens it for editing through
                    // RecordDoubleClickHandler.
                    b.AddComponentParameter(110, "OnRecordDoubleClick", EventCallback.Factory.Create<RecordDoubleClickEventArgs<OrdineFresco>>(this, RecordDoubleClickHandler));
                    b.CloseComponent();
                    b.AddMarkupContent(111, "\r\n                ");
                    b.OpenComponent<GridColumns>(112);
                    b.AddAttribute(113, "ChildContent", (RenderFragment)(c =>
                    {
                        c.OpenComponent<GridColumn>(114);
                        c.AddComponentParameter(115, "Type", ColumnType.CheckBox);
                        c.AddComponentParameter(116, "AllowFiltering", false);
                        c.AddComponentParameter(117, "AllowSorting", false);
                        c.AddComponentParameter(118, "Width", "50");
                        c.CloseComponent();
                        c.AddMarkupContent(119, "\r\n                    ");
                        c.OpenComponent<GridColumn>(120);
                        // Dotted field paths read nested properties: the supplier's code and name,
                        // and the agent's name, for each order.
                        c.AddComponentParameter(121, "Field", "Fornitore.Codice");
                        c.AddComponentParameter(122, "HeaderText", "Cod.Forn.");
                        c.AddComponentParameter(123, "TextAlign", Syncfusion.Blazor.Grids.TextAlign.Right);
                        c.AddComponentParameter(124, "Width", "10%");
                        c.CloseComponent();
                        c.AddMarkupContent(125, "\r\n                    ");
                        c.OpenComponent<GridColumn>(126);
                        c.AddComponentParameter(127, "Field", "Fornitore.RagioneSociale");
                        c.AddComponentParameter(128, "HeaderText", "Fornitore");
                        c.AddComponentParameter(129, "TextAlign", Syncfusion.Blazor.Grids.TextAlign.Right);
                        c.AddComponentParameter(130, "Width", "35%");
                        c.CloseComponent();
                        c.AddMarkupContent(131, "\r\n                    ");
                        c.OpenComponent<GridColumn>(132);
                        c.AddComponentParameter(133, "Field", "Agente.RagioneSociale");
                        c.AddComponentParameter(134, "HeaderText", "Agente");
                        c.AddComponentParameter(135, "TextAlign", Syncfusion.Blazor.Grids.TextAlign.Right);
                        c.AddComponentParameter(136, "Width", "35%");
                        c.CloseComponent();
                        c.AddMarkupContent(137, "\r\n                    ");
                        c.OpenComponent<GridColumn>(138);
                        c.AddComponentParameter(139, "Field", "DataOrdine");
                        c.AddComponentParameter(140, "HeaderText", "Data Ord.");
                        c.AddComponentParameter(141, "Format", "dd/MM/yyyy");
                        c.AddComponentParameter(142, "TextAlign", Syncfusion.Blazor.Grids.TextAlign.Justify);
                        c.AddComponentParameter(143, "Width", "20%");
                        c.CloseComponent();
                    }));
                    b.CloseComponent();
                }));
                // Stores the rendered grid in the Grid field so the handlers can read its
                // selection.
                builder.AddComponentReferenceCapture(144, value => Grid = (SfGrid<OrdineFresco>)value);
                builder.CloseComponent();
                builder.CloseElement();
            }

            // Both spinners below are always present in the tree. Their Visible parameter follows
            // PrintWaitVisible and RicercaDatiWaitVisible, so the handlers only flip those flags.
            builder.OpenElement(145, "div");
            builder.AddAttribute(146, "class", "spin-row");
            builder.OpenComponent<SfSpinner>(147);
            builder.AddComponentParameter(148, "Size", "80");
            builder.AddComponentParameter(149, "Label", "Stampa in Corso...");
            builder.AddComponentParameter(150, "Type", SpinnerType.Bootstrap4);
            builder.AddComponentParameter(151, "Visible", PrintWaitVisible);
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(152, "\r\n\r\n");

            builder.OpenElement(153, "div");
            builder.AddAttribute(154, "class", "spin-row");
            builder.OpenComponent<SfSpinner>(155);
            builder.AddComponentParameter(156, "Size", "80");
            builder.AddComponentParameter(157, "Label", "Ricerca Dati in Corso...");
            builder.AddComponentParameter(158, "Type", SpinnerType.Bootstrap4);
            builder.AddComponentParameter(159, "Visible", RicercaDatiWaitVisible);
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(160, "\r\n\r\n\r\n");

            builder.OpenComponent<SfDialog>(161);
            builder.AddComponentParameter(162, "Width", "50%");
            builder.AddComponentParameter(163, "Height", "50%");
            builder.AddComponentParameter(164, "IsModal", true);
            builder.AddComponentParameter(165, "Visible", RemoveDialogVisibility);
            // VisibleChanged writes back to RemoveDialogVisibility when the dialog closes by its
            // own means, keeping the flag in step with what is shown.
            builder.AddComponentParameter(166, "VisibleChanged", EventCallback.Factory.Create<bool>(this, (bool value) => RemoveDialogVisibility = value));
            builder.AddAttribute(167, "ChildContent", (RenderFragment)(b =>
            {
                b.OpenComponent<DialogTemplates>(168);
                b.AddAttribute(169, "Header", (RenderFragment)(c => c.AddContent(170, " Attenzione ")));
                b.AddAttribute(171, "Content", (RenderFragment)(c => c.AddMarkupContent(172, "<p>Confermi la rimozione degli Ordini selezionati?</p>")));
                b.CloseComponent();
                b.AddMarkupContent(173, "\r\n    ");
                b.OpenComponent<DialogButtons>(174);
                b.AddAttribute(175, "ChildContent", (RenderFragment)(c =>
                {
                    c.OpenComponent<DialogButton>(176);
                    c.AddComponentParameter(177, "Content", "No");
                    c.AddComponentParameter(178, "IsPrimary", true);
                    // "No" is the primary button, so declining is the default choice. "Si"
                    // triggers RemoveDlgSiButtonClick.
                    c.AddComponentParameter(179, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, RemoveDlgNoButtonClick));
                    c.CloseComponent();
                    c.AddMarkupContent(180, "\r\n        ");
                    c.OpenComponent<DialogButton>(181);
                    c.AddComponentParameter(182, "Content", "Si");
                    c.AddComponentParameter(183, "IsPrimary", false);
                    c.AddComponentParameter(184, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, RemoveDlgSiButtonClick));
                    c.CloseComponent();
                }));
                b.CloseComponent();
                b.AddMarkupContent(185, "\r\n    ");
                b.OpenComponent<DialogAnimationSettings>(186);
                b.AddComponentParameter(187, "Effect", DialogEffect.None);
                b.CloseComponent();
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(188, "\r\n\r\n");

            builder.OpenComponent<SfDialog>(189);
            builder.AddComponentParameter(190, "Width", "50%");
            builder.AddComponentParameter(191, "Height", "50%");
            builder.AddComponentParameter(192, "IsModal", true);
            builder.AddComponentParameter(193, "Visible", ErrorDialogVisibility);
            // The error dialog follows ErrorDialogVisibility the same way the remove dialog
            // follows its flag.
            builder.AddComponentParameter(194, "VisibleChanged", EventCallback.Factory.Create<bool>(this, (bool value) => ErrorDialogVisibility = value));
            builder.AddAttribute(195, "ChildContent", (RenderFragment)(b =>
            {
                b.OpenComponent<DialogTemplates>(196);
                b.AddAttribute(197, "Header", (RenderFragment)(c => c.AddContent(198, " Attenzione ")));
                b.AddAttribute(199, "Content", (RenderFragment)(c =>
                {
                    c.OpenElement(200, "div");
                    // AddContent renders MsgError as plain text, not as markup. Whatever message
                    // was built last is shown.
                    c.AddContent(201, MsgError);
                    c.CloseElement();
                }));
                b.CloseComponent();
                b.AddMarkupContent(202, "\r\n    ");
                b.OpenComponent<DialogButtons>(203);
                b.AddAttribute(204, "ChildContent", (RenderFragment)(c =>
                {
                    c.OpenComponent<DialogButton>(205);
                    c.AddComponentParameter(206, "Content", "OK");
                    c.AddComponentParameter(207, "IsPrimary", true);
                    c.AddComponentParameter(208, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ErrorDlgOKButtonClick));
                    c.CloseComponent();
                }));
                b.CloseComponent();
                b.AddMarkupContent(209, "\r\n    ");
                b.OpenComponent<DialogAnimationSettings>(210);
                b.AddComponentParameter(211, "Effect", DialogEffect.None);
                b.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }
}
