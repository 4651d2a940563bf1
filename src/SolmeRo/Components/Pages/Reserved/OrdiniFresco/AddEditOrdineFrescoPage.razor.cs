/*
 * Loads, creates or edits an order made of a header (supplier, date, agent) and a list of rows
 * (article code, quantity), and sends it to a REST API through HttpClient. OnInitializedAsync runs
 * first. It sets the bearer token and user data, loads the supplier list and the allowed time
 * window, then splits ParameterID to choose between a new order, a new order built on the load
 * path, or an edit of an existing order. Rows are added, edited and removed only in memory in
 * SelectedRK.Righe, through a modal dialog and the grid. Nothing reaches the server until the data
 * form's valid submit posts or puts the whole order. BuildRenderTree builds the markup in code and
 * shows a spinner until SelectedRK exists; the handlers open and close the four dialogs through
 * boolean flags.
 */
using Blazored.FluentValidation;
using FluentValidation;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Syncfusion.Blazor.DropDowns;
using Syncfusion.Blazor.Grids;
using Syncfusion.Blazor.Inputs;
using Syncfusion.Blazor.Navigations;
using Syncfusion.Blazor.Popups;
using Models;
using SolmeRo.Helpers;
using System.Linq.Expressions;
using System.Net.Http.Json;
using static SolmeRo.Components.Pages.Reserved.OrdiniFresco.AddEditOrdineFrescoPage.OrdineFrescoValidator;

namespace SolmeRo.Components.Pages.Reserved.OrdiniFresco
{
    /// <summary>
    /// The catch-all route segment {*ParameterID} puts the whole rest of the path, including any
    /// '|' separators, into ParameterID, which OnInitializedAsync then splits.
    /// </summary>
    [Layout(typeof(SolmeRo.Components.Layout.OrdiniLayout))]
    [Route("/addeditordinefresco/{*ParameterID}")]
    public class AddEditOrdineFrescoPage : ComponentBase
    {
        [Inject] private IJSRuntime JS { get; set; } = default!;
        [Inject] private NavigationManager NavManager { get; set; } = default!;
        /// <summary>
        /// SetHttpTokenAndDb clears and replaces this client's default headers, so every request
        /// made below depends on that call having run first.
        /// </summary>
        [Inject] private HttpClient Http { get; set; } = default!;

        /// <summary>
        /// Holds either "NEW" or a value with at least two '|' separated segments. Any first
        /// segment other than NEW makes OnInitializedAsync read array_param[1] without checking
        /// that it exists.
        /// </summary>
        [Parameter] public string ParameterID { get; set; } = string.Empty;

        /// <summary>
        /// Only the row dialog reads this field; the error, remove and go-back dialogs set
        /// DialogEffect.Zoom directly.
        /// </summary>
        Syncfusion.Blazor.Popups.DialogEffect animationEffect = Syncfusion.Blazor.Popups.DialogEffect.Zoom;

        /// <summary>
        /// A single validator instance, handed to FluentValidationValidator inside the data form on
        /// every render of BuildDataForm.
        /// </summary>
        private OrdineFrescoValidator OrdineFrescoValidation = new OrdineFrescoValidator();

        //dati Utente
        public string UserRole { get; set; } = string.Empty;
        /// <summary>
        /// Filled from MauiProgram by SetHttpTokenAndDb. For a user whose role is "U", new orders
        /// use agent code "0" instead of this value.
        /// </summary>
        public string CodiceUtente { get; set; } = string.Empty;
        public string UserName { get; set; } = string.Empty;
        /// <summary>
        /// Text shown by the error dialog. onValidSubmitHandler resets it to empty and treats any
        /// non-empty value after the HTTP call as a failed save.
        /// </summary>
        private string MsgError = "";
        public string DataBaseId { get; set; } = string.Empty;

        /// <summary>
        /// Stays null until OnInitializedAsync assigns it in one of its three branches.
        /// BuildRenderTree renders only the spinner while it is null, so the form and grid never
        /// read a null order.
        /// </summary>
        protected Models.OrdineFresco SelectedRK { get; set; }
        /// <summary>
        /// Bound to the Enabled attribute of the supplier dropdown. It becomes false once a
        /// supplier is picked or an existing order is loaded, because the article list is loaded
        /// per supplier.
        /// </summary>
        public bool FornitoreEnabled { get; set; }

        //variabili per SFGrid di Righe
        private SfGrid<DettaglioOrdineFresco> GridRigheOrdineFresco = new SfGrid<DettaglioOrdineFresco>();


        //variabili per AutoComplete with Virtualization
        private SfAutoComplete<string, ArticoloFresco> CodArt =
            new SfAutoComplete<string, ArticoloFresco>();
        /// <summary>
        /// Articles of the current supplier, reloaded whenever the supplier changes. It is the data
        /// source of the article dropdown and the lookup table for codes typed into the code
        /// textbox.
        /// </summary>
        private List<ArticoloFresco>? ArrayArticoli { get; set; } = new List<ArticoloFresco>();

        //variabili per Add/Edit di righe di Ordine Fresco
        protected DettaglioOrdineFresco CurrentRigaOrdineFresco { get; set; } = new DettaglioOrdineFresco();
        /// <summary>
        /// Snapshot of the grid's checked rows, taken by onRemoveClick and consumed by the Si
        /// button of the remove dialog.
        /// </summary>
        protected List<Models.DettaglioOrdineFresco> SelectedRows { get; set; } = new List<DettaglioOrdineFresco>();
        protected string HeaderDialogRigaOrdineFresco = "";
        /// <summary>
        /// Loaded once in OnInitializedAsync. Supplier objects are always looked up here by Codice,
        /// never fetched one by one.
        /// </summary>
        protected List<Models.Fornitore> ListaFornitori = new List<Fornitore>();
        /// <summary>
        /// Agent record fetched by SelectedRK.CodiceAgente and also attached to SelectedRK.Agente.
        /// </summary>
        protected Models.Agente CurrentAgente { get; set; } = new Agente();

        /// <summary>
        /// Each of these four flags drives the Visible attribute of one SfDialog, and
        /// VisibleChanged writes it back when the dialog closes itself.
        /// </summary>
        public bool ErrorDialogVisibility;
        public bool RemoveDialogVisibility;
        public bool GoBackDialogVisibility;
        private bool AddEditRigaOrdineFrescoVisible;
        /// <summary>
        /// Decides the save call: true sends a POST of a new order, false sends a PUT to the
        /// order's id.
        /// </summary>
        public bool fAddRecord = true;
        /// <summary>
        /// Row dialog mode: 1 appends CurrentRigaOrdineFresco to Righe on OK, 2 updates an existing
        /// row in place and closes the dialog.
        /// </summary>
        public int nAddEditRigaOrdineFresco = 1;
        public bool DataOrdineEnabled { get; set; } = true;
        /// <summary>
        /// False makes the page read-only. The row buttons are hidden, the title reads "Dettaglio",
        /// the form button reads "Uscita", and submit only navigates back.
        /// </summary>
        public bool fAddEditOrdineEnabled { get; set; } = true;
        /// <summary>
        /// Default bounds of the time window, replaced by values read from the API. A time counts
        /// as inside the window when Start &lt;= now &lt;= End, both ends included.
        /// </summary>
        public TimeOnly StartNonUtilizzo { get; set; } = new TimeOnly(6, 30, 0);
        public TimeOnly EndNonUtilizzo { get; set; } = new TimeOnly(9, 30, 0);


        //Fine Dichiarazioni
        //
        //
        // Inizializzazioni
        protected override async Task OnInitializedAsync()
        {
            // Must come before every Http call, because it sets the Authorization header, and
            // before the role checks, because it fills UserRole and CodiceUtente.
            SetHttpTokenAndDb();      //--> Setta il Token Http e i dati Utente
            // Loaded before parsing the parameters, because both supplier lookups further down
            // search this list.
            var GenFornitori = await this.Http.GetFromJsonAsync<List<Models.Fornitore>>("api/Fornitori/GetAll/S");
            ListaFornitori = GenFornitori ?? new List<Fornitore>();
            //legge parametri di orari utilizzo Ordini Fresco da tabella
            var fasceorarie = await Http.GetFromJsonAsync<Models.DatoGenerico>("api/DatiGenerici/FasceOrarie/ORDINIFRESCO") ?? new Models.DatoGenerico();
            // The values are applied only when the returned record is the one requested, table
            // FasceOrarie and code ORDINIFRESCO.
            if (fasceorarie.Tabella == "FasceOrarie" && fasceorarie.Codice == "ORDINIFRESCO")
            {
                // A null Testo1 or Testo2 falls back to the default string. TimeOnly.Parse throws
                // on text that is not a valid time, and that would abort initialisation.
                StartNonUtilizzo = TimeOnly.Parse(fasceorarie.Testo1 ?? "6:30");
                EndNonUtilizzo = TimeOnly.Parse(fasceorarie.Testo2 ?? "9:30");
            }
            //
            //
            //---> Elaborazione Parametri

            var array_param = ParameterID.Split('|');
            // Any first segment other than the literal "NEW" takes the load path, whatever that
            // segment contains.
            if (array_param[0] != "NEW")  //aggiorna o visualizza
            {
                // All single quotes are removed from the id: a second segment of 'abc' becomes abc
                // before it is used in the URL and in the comparison below.
                array_param[1] = array_param[1].Replace("'", ""); //strippa apici singoli
                // A null response becomes a blank order. The IDOrdine comparison further down then
                // decides between the update branch and the new-order branch.
                var recordselected = await this.Http.GetFromJsonAsync<Models.OrdineFresco>("api/OrdiniFresco/" + array_param[1]) ?? new Models.OrdineFresco();
                //gestione abilitazione modifica ordine in fasce orarie in caso di Utente
                if (UserRole == "U" && recordselected.CodiceAgente != "0" )
                {
                    var dataCorrente = TimeOnly.FromDateTime(DateTime.Now);
                    if (dataCorrente >= StartNonUtilizzo && dataCorrente <= EndNonUtilizzo) {
                        fAddEditOrdineEnabled = true;
                        FornitoreEnabled = false;
                    }
                    else
                    {
                        fAddEditOrdineEnabled = false;
                        FornitoreEnabled = false;
                    }
                }
                //
                if (recordselected.IDOrdine == array_param[1])  //update
                {
                    // Update mode: a later submit sends a PUT. The supplier stays locked because
                    // the existing rows refer to that supplier's articles.
                    fAddRecord = false;
                    FornitoreEnabled = false;          //disabilita selezione Fornitore in editing
                    // MapHelper.CopyPropertiesTo fills a new OrdineFresco from the fetched record,
                    // and that instance is what the form binds and the PUT sends.
                    SelectedRK = new OrdineFresco();
                    MapHelper.CopyPropertiesTo(recordselected, SelectedRK);//salva il dato per l'update
                }
                else //AddNew Using Copy
                {
                    // Reached when the fetched record's id differs from the requested one. It
                    // builds a new order with a fresh Guid id, today's date and an empty row list,
                    // and always sets fAddEditOrdineEnabled to true, overriding the time-window
                    // result above.
                    SelectedRK = new OrdineFresco();
                    fAddRecord = true;
                    FornitoreEnabled = true;
                    SelectedRK.IDOrdine = Guid.NewGuid().ToString();
                    SelectedRK.DataOrdine = System.DateTime.Today;
                    SelectedRK.CodiceAgente = CodiceUtente;
                    if (UserRole == "U")  //Utente
                    {
                        // Orders entered by role "U" are stored under agent code "0".
                        // RigaOrdineFrescoDoubleClickHandler lets rows of such orders be edited at
                        // any time.
                        SelectedRK.CodiceAgente = "0";
                    }
                    var agente = await this.Http.GetFromJsonAsync<Models.Agente>("api/Agenti/" + SelectedRK.CodiceAgente);
                    CurrentAgente = agente ?? new Models.Agente();
                    SelectedRK.Agente = CurrentAgente;
                    SelectedRK.Righe = new List<Models.DettaglioOrdineFresco>();
                    fAddEditOrdineEnabled = true;
                }
                //Reperimento dati Agente, Fornitore e ListaArticoli in lavorazione
                var Agente = await this.Http.GetFromJsonAsync<Models.Agente>("api/Agenti/" + SelectedRK.CodiceAgente);
                CurrentAgente = Agente ?? new Models.Agente();
                SelectedRK.Agente = CurrentAgente;
                // The supplier object comes from the in-memory list; an unknown code yields a
                // blank Fornitore instead of null.
                SelectedRK.Fornitore = ListaFornitori.Where(f => f.Codice == SelectedRK.CodiceFornitore).FirstOrDefault() ?? new Fornitore();
                // The articles of the order's supplier feed the row dialog. The supplier code is
                // concatenated into the URL as it is.
                var Articoli = await this.Http.GetFromJsonAsync<List<Models.ArticoloFresco>>("api/ArticoliFresco/GetAll/" + SelectedRK.CodiceFornitore);
                ArrayArticoli = Articoli ?? new List<Models.ArticoloFresco>();
            }  //fine !NEW
            else //AddNew
            {
                // Plain new order: same setup as the copy branch, but no existing record is
                // fetched and no article list is loaded until a supplier is chosen.
                SelectedRK = new OrdineFresco();
                fAddRecord = true;
                FornitoreEnabled = true;
                SelectedRK.IDOrdine = Guid.NewGuid().ToString();
                SelectedRK.DataOrdine = System.DateTime.Today;
                SelectedRK.CodiceAgente = CodiceUtente;
                if (UserRole == "U")  //Utente
                {
                    SelectedRK.CodiceAgente = "0";
                }
                var agente = await this.Http.GetFromJsonAsync<Models.Agente>("api/Agenti/" + SelectedRK.CodiceAgente);
                CurrentAgente = agente ?? new Models.Agente();
                SelectedRK.Agente = CurrentAgente;
                SelectedRK.Righe = new List<Models.DettaglioOrdineFresco>();
                fAddEditOrdineEnabled = true;
            }  //fine AddNew
            // Forces one render after all the awaited calls, so the spinner is replaced by the
            // form.
            await InvokeAsync(StateHasChanged);
        }
        //-----------------
        //Gestione Autocomplete Virtualizzata
        private async void IDArticoloChanged(Syncfusion.Blazor.Inputs.ChangedEventArgs arg)
        {
            if (arg.Value != string.Empty)
            {
                var SelArt = ArrayArticoli.Where(a => a.Codice == arg.Value).FirstOrDefault() ?? new ArticoloFresco();
                if (SelArt.Codice == arg.Value)
                {
                    CurrentRigaOrdineFresco.CodiceProdottoFresco = SelArt.Codice;
                    // Here the row points at the ArticoloFresco instance held in ArrayArticoli.
                    // The dropdown handler below builds a new object holding only Codice and
                    // Descrizione.
                    CurrentRigaOrdineFresco.Articolo = SelArt;
                    await InvokeAsync(StateHasChanged);
                }
            }
        }
        //-----------------
        private async void ArticoloValueChangeHandler(Syncfusion.Blazor.DropDowns.ChangeEventArgs<string, ArticoloFresco> args)
        {
            // Fires when an article is chosen in the dropdown. The row gets the code and an
            // ArticoloFresco copy carrying Codice and Descrizione, which the grid's
            // "Articolo.Descrizione" column shows.
            if (args.Value != null)
            {
                CurrentRigaOrdineFresco.CodiceProdottoFresco = args.ItemData.Codice;
                CurrentRigaOrdineFresco.Articolo = new ArticoloFresco();
                CurrentRigaOrdineFresco.Articolo.Codice = args.ItemData.Codice;
                CurrentRigaOrdineFresco.Articolo.Descrizione = args.ItemData.Descrizione;
                await InvokeAsync(StateHasChanged);
            }
        }
        //-----------------
        public async void OnDDLFornitoriValueChange(ChangeEventArgs<string, Fornitore> args)
        {
            if (args.Value != null)
            {
                SelectedRK.CodiceFornitore = args.Value;
                //aggiorna oggetto fornitore
                SelectedRK.Fornitore = ListaFornitori.Where(f => f.Codice == args.Value).FirstOrDefault() ?? new Fornitore();
                // Locked after the first choice, so the supplier cannot change once rows may refer
                // to its articles.
                FornitoreEnabled = false;
                //fa il refresh dell'array degli Articoli se si cambia il codice fornitore
                var Articoli = await this.Http.GetFromJsonAsync<List<Models.ArticoloFresco>>("api/ArticoliFresco/GetAll/" + SelectedRK.CodiceFornitore);
                ArrayArticoli = Articoli ?? new List<Models.ArticoloFresco>();
                await InvokeAsync(StateHasChanged);
            }
        }
        //-----------------
        private async void OnRigaOrdineFrescoBtnOKClick()
        {
            // Esegue il Save della Riga di Ordine Fresco  in Dialog
            if (CurrentRigaOrdineFresco.CodiceProdottoFresco != "" && CurrentRigaOrdineFresco.Quantita > 0)
            {
                if (nAddEditRigaOrdineFresco == 1)   //Add
                {
                    // In add mode the dialog stays open. InitializeCurrentRiga prepares the next
                    // blank row, numbered against a Righe that now includes the row just added;
                    // with no grid selection and a last row of 2000, the added row is 3000 and the
                    // next one gets 4000.
                    SelectedRK.Righe.Add(CurrentRigaOrdineFresco);
                    InitializeCurrentRiga();
                }
                if (nAddEditRigaOrdineFresco == 2)  //Edit
                {
                    // Only edit mode closes the dialog; add mode keeps it open for further rows.
                    AddEditRigaOrdineFrescoVisible = false;
                    // The row is matched by reference, since the dialog edits the instance held
                    // in Righe.
                    DettaglioOrdineFresco? RigaDaAggiornare = SelectedRK.Righe.Where(r => ReferenceEquals(r, CurrentRigaOrdineFresco)).FirstOrDefault();
                    if (RigaDaAggiornare != null)
                    {
                        RigaDaAggiornare.CodiceProdottoFresco = CurrentRigaOrdineFresco.CodiceProdottoFresco;
                        RigaDaAggiornare.Quantita = CurrentRigaOrdineFresco.Quantita;
                    }
                }
                // Righe is changed in place rather than replaced, so the grid is told to refresh
                // explicitly to show the change.
                await GridRigheOrdineFresco.Refresh();
                await InvokeAsync(StateHasChanged);
            }
        }
        //-----------------
        private void OnRigaOrdineFrescoBtnCancelClick()
        {
            // Only hides the dialog. In edit mode the values the inputs have already written stay
            // on the row, because CurrentRigaOrdineFresco is the row object itself.
            AddEditRigaOrdineFrescoVisible = false;
        }
        //-----------------
        // datagrid events
        public void RigaOrdineFrescoDoubleClickHandler(RecordDoubleClickEventArgs<DettaglioOrdineFresco> args)
        {
            // Role "A", or an order under agent code "0", can always open a row for editing.
            // Everyone else can do so only when the current time is inside the window; outside it
            // the double click does nothing.
            if (UserRole == "A" || SelectedRK.CodiceAgente == "0")
            {
                nAddEditRigaOrdineFresco = 2;
                CurrentRigaOrdineFresco = args.RowData;
                HeaderDialogRigaOrdineFresco = "Modifica riga Ordine Fresco";
                AddEditRigaOrdineFrescoVisible = true;
            }
            else {
                var dataCorrente = TimeOnly.FromDateTime(DateTime.Now);
                if (dataCorrente >= StartNonUtilizzo && dataCorrente <= EndNonUtilizzo)
                {
                    nAddEditRigaOrdineFresco = 2;
                    CurrentRigaOrdineFresco = args.RowData;
                    HeaderDialogRigaOrdineFresco = "Modifica riga Ordine Fresco";
                    AddEditRigaOrdineFrescoVisible = true;
                }
            }
        }
        //--------------------------------------
        private void onAddClick(MouseEventArgs args)
        {
            //controlla se è stato selezionato il fornitore
            if (SelectedRK.CodiceFornitore == string.Empty)
            {
                MsgError = "Selezionare un Fornitore";
                ErrorDialogVisibility = true;
                return;
            }
            InitializeCurrentRiga();
            AddEditRigaOrdineFrescoVisible = true;
        }
        /// <summary>
        /// Prepares a blank row in add mode and picks its NumeroRiga. Rows are spaced 1000 apart,
        /// and a row added while a grid row is checked goes between that row and the next higher
        /// number.
        /// </summary>
        private void InitializeCurrentRiga()
        {
            nAddEditRigaOrdineFresco = 1; //add
            CurrentRigaOrdineFresco = new Models.DettaglioOrdineFresco();
            HeaderDialogRigaOrdineFresco = "Nuova riga Ordine Fresco";
            CurrentRigaOrdineFresco.IDOrdine = SelectedRK.IDOrdine;
            //determina il NumeroRiga X una nuova Riga
            if (GridRigheOrdineFresco.SelectedRecords.Count > 0)
            {
                //inserimento riga preceduta da riga selezionata
                int rigselezionata = GridRigheOrdineFresco.SelectedRecords[0].NumeroRiga;
                int rigasuccessiva = rigselezionata;
                // This finds the smallest NumeroRiga greater than the selected one. rigasuccessiva still
                // equal to the selected value means no later row exists.
                foreach (var r in SelectedRK.Righe)
                {
                    if (r.NumeroRiga > rigselezionata)
                    {
                        if (rigasuccessiva == rigselezionata)
                        {
                            rigasuccessiva = r.NumeroRiga;
                        }
                        else
                        {
                            if (rigasuccessiva > r.NumeroRiga)
                            {
                                rigasuccessiva = r.NumeroRiga;
                            }
                        }
                    }
                }
                // No higher number exists, so the checked row is the last one: a checked 3000
                // gives the new row 4000.
                if (rigasuccessiva == rigselezionata)
                {
                    CurrentRigaOrdineFresco.NumeroRiga = rigselezionata + 1000;
                }
                else
                {
                    // Integer halving of the gap: with rows at 2000 and 3000, the new row gets
                    // 2000 + 500 = 2500. A gap of 1 gives an increment of 0, so the new row goes
                    // after the last one.
                    int incremento = (rigasuccessiva - rigselezionata) / 2;
                    if (incremento == 0)
                        CurrentRigaOrdineFresco.NumeroRiga = SelectedRK.Righe.Max(x => x.NumeroRiga) + 1000;
                    else
                        CurrentRigaOrdineFresco.NumeroRiga = rigselezionata + incremento;
                }

            }
            else
            {
                //inserimento riga appena dopo l'utima
                int rigaprecedente = 0;
                try
                {
                    if (SelectedRK.Righe.Count > 0)
                        rigaprecedente = (int)SelectedRK.Righe.Max(x => x.NumeroRiga);
                }
                catch (Exception ex)
                {
                    var Message = ex.InnerException!.Message;
                }
                CurrentRigaOrdineFresco.NumeroRiga = (int)rigaprecedente + 1000;
            }
            // Starts at zero, so OnRigaOrdineFrescoBtnOKClick refuses the row until a positive
            // quantity is entered.
            CurrentRigaOrdineFresco.Quantita = 0;
        }
        //-----------------
        //remove Righe selezionate
        private async void onRemoveClick(MouseEventArgs args)
        {
            //preleva righe selezionate
            SelectedRows = await GridRigheOrdineFresco.GetSelectedRecordsAsync();
            // With nothing checked, the confirmation dialog is not shown and nothing changes.
            if (SelectedRows.Count > 0)
            {
                //Conferma la cancellazione delle righe
                RemoveDialogVisibility = true;
                await InvokeAsync(StateHasChanged);
            }
        }
        //----------Button Si Remove Righe selected---
        private async void RemoveRigheDlgSiButtonClick(MouseEventArgs args)
        {
            // The dialog closes first, whatever the outcome, then each row in the snapshot is
            // removed from Righe through List.Remove, which uses the model's Equals.
            RemoveDialogVisibility = false; //close dialog
            MsgError = "";
            //Remove Record selected
            if (SelectedRows != null && SelectedRows.Count > 0)
            {
                foreach (var selectedrow in SelectedRows)
                {
                    SelectedRK.Righe.Remove(selectedrow);
                }
                // Remaining rows keep their numbers; gaps are not closed. The grid is re-sorted by
                // NumeroRiga ascending and refreshed so it shows the shortened list.
                await GridRigheOrdineFresco.SortColumnAsync("NumeroRiga", SortDirection.Ascending);
                await GridRigheOrdineFresco.Refresh();
                await InvokeAsync(StateHasChanged);
            }
        }
        //----------Button No Remove Righe selected
        private async void RemoveRigheDlgNoButtonClick()
        {
            // Clearing the selection matters, because InitializeCurrentRiga would otherwise keep
            // inserting new rows after a row still checked from the cancelled removal.
            await GridRigheOrdineFresco.ClearSelectionAsync();    //clear selection
            RemoveDialogVisibility = false;         //close dialog
            await InvokeAsync(StateHasChanged);
        }
        //----------Button Si GoBack
        private async void GoBackDlgSiButtonClick()
        {
            GoBackDialogVisibility = false;         //close dialog
            // Leaves for the order list. Rows and header changes exist only in memory, so anything
            // not submitted is lost.
            NavManager.NavigateTo("ordinifresco");
        }
        //----------Button No GoBack
        private async void GoBackDlgNoButtonClick()
        {
            GoBackDialogVisibility = false;         //close dialog
        }

        //setta Token Http e dati Utente
        protected void SetHttpTokenAndDb()
        {
            //Sets the Http Token 
            Http.DefaultRequestHeaders.Clear();
            Http.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("bearer", MauiProgram.UserToken);
            CodiceUtente = MauiProgram.Codice;
            UserName = MauiProgram.UserName;
            UserRole = MauiProgram.UserRole;
        }
        //Back to caller page ---------------------
        private async void onBackPageClick(MouseEventArgs args)
        {
            // The Back button never navigates by itself; it only opens the confirmation dialog,
            // and GoBackDlgSiButtonClick does the navigation.
            GoBackDialogVisibility = true;
            InvokeAsync(StateHasChanged);
        }

        //--------------
        public void OnInvalidSubmitHandler()
        {
        }
        //----------
        public async void onValidSubmitHandler()
        {
            MsgError = "";
            // Read-only orders use the same submit button, labelled "Uscita", only to go back,
            // without sending anything.
            if (fAddEditOrdineEnabled == false)
            {
                NavManager.NavigateTo("ordinifresco");
                return;
            }
            //Create new Ordine Fresco
            if (fAddRecord == true)
            {
                try
                {
                    // The whole SelectedRK, rows and attached objects included, goes in a single
                    // POST. A non-success status and an exception both end with the same message.
                    var myHttpResponse = await Http.PostAsJsonAsync<Models.OrdineFresco>("api/OrdiniFresco", SelectedRK);
                    if (!(myHttpResponse.IsSuccessStatusCode))
                        MsgError = "Errore immissione Ordine Fresco";
                }
                catch (Exception ex)
                {
                    MsgError = "Errore immissione Ordine Fresco";
                }
            }
            else  //Edit Ordine Fresco
            {
                try
                {
                    // Updates go to api/OrdiniFresco/{IDOrdine} with the full order in the body,
                    // so the server receives the complete current row list.
                    var myHttpResponse = await Http.PutAsJsonAsync<Models.OrdineFresco>("api/OrdiniFresco/" + SelectedRK.IDOrdine, SelectedRK);
                    if (!(myHttpResponse.IsSuccessStatusCode))
                        MsgError = "Errore aggiornamento Ordine Fresco";
                }
                catch (Exception ex)
                {
                    MsgError = "Errore aggiornamento Ordine Fresco";
                }
            }
            // On failure the page stays open with the error dialog, so the user keeps the edits;
            // on success it returns to the order list.
            if (MsgError != "")
            {
                ErrorDialogVisibility = true;
                await InvokeAsync(StateHasChanged);
            }
            else
                NavManager.NavigateTo("ordinifresco");

        }
        //-----------------
        //Error Close Button
        private void ErrorDlgOKButtonClick()
        {
            ErrorDialogVisibility = false;
        }

        //-----------------
        // Layout della pagina
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Every builder method uses its own fixed range of literal sequence numbers (0, 10,
            // 30, 50, 60, 70, 90, 110, 130, 150, 170). Blazor's diffing matches output by these
            // numbers, so they must stay constants, unique within each builder.
            RenderFragment titoloPagina = b => b.AddContent(0, "Ordine Fresco");
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", titoloPagina);
            builder.CloseComponent();
            // The first render happens before the awaited HTTP calls in OnInitializedAsync finish,
            // so this null check is what shows the spinner in the meantime.
            if (SelectedRK == null)
            {
                BuildSpinner(builder);
            }
            else
            {
                BuildTestata(builder);
                BuildCorpo(builder);
            }
            // The four dialogs are always part of the tree; their Visible flags decide whether
            // they show, so the handlers only flip booleans.
            BuildErrorDialog(builder);
            BuildRemoveDialog(builder);
            BuildGoBackDialog(builder);
            BuildRigaDialog(builder);
        }

        //spinner di attesa lettura dati
        private void BuildSpinner(RenderTreeBuilder builder)
        {
            // Full-width 500px row containing a large Bootstrap4-style spinner with a waiting
            // label.
            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "row");
            builder.AddAttribute(12, "style", "height:500px");
            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "class", "col-sm");
            builder.OpenElement(15, "div");
            builder.AddAttribute(16, "class", "spin-row");
            builder.OpenComponent<Syncfusion.Blazor.Spinner.SfSpinner>(17);
            builder.AddAttribute(18, "Size", "80");
            builder.AddAttribute(19, "Label", "Lettura dati in corso... Attendere");
            builder.AddAttribute(20, "Type", Syncfusion.Blazor.Spinner.SpinnerType.Bootstrap4);
            builder.AddAttribute(21, "Visible", true);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        //pulsante Back e titolo
        private void BuildTestata(RenderTreeBuilder builder)
        {
            // Title precedence: a new order always reads "Aggiungi", an editable existing order
            // "Modifica", and a read-only one "Dettaglio".
            string titolo;
            if (fAddRecord)
                titolo = "Aggiungi nuovo Ordine Fresco";
            else if (fAddEditOrdineEnabled)
                titolo = "Modifica Ordine Fresco";
            else
                titolo = "Dettaglio Ordine Fresco";

            builder.OpenElement(30, "div");
            builder.AddAttribute(31, "class", "row");
            builder.OpenElement(32, "div");
            builder.AddAttribute(33, "class", "col-2");
            builder.OpenComponent<Syncfusion.Blazor.Buttons.SfButton>(34);
            builder.AddAttribute(35, "title", "Back");
            builder.AddAttribute(36, "IconCss", "fa fa-arrow-left");
            builder.AddAttribute(37, "CssClass", "e-small e-round mb-2");
            builder.AddAttribute(38, "IsPrimary", true);
            // The round Back button opens the exit confirmation through onBackPageClick.
            builder.AddAttribute(39, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onBackPageClick));
            builder.CloseComponent();
            builder.CloseElement();
            builder.OpenElement(40, "div");
            builder.AddAttribute(41, "class", "col-10 d-flex justify-content-center ");
            builder.OpenElement(42, "h2");
            builder.AddContent(43, titolo);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        //form di testata, pulsanti righe e griglia righe
        private void BuildCorpo(RenderTreeBuilder builder)
        {
            builder.OpenElement(50, "div");
            builder.AddAttribute(51, "class", "row");
            builder.OpenElement(52, "div");
            builder.AddAttribute(53, "class", "col-md-12");
            BuildDataForm(builder);
            // The add and remove buttons appear only when the order is editable; the grid is
            // rendered in every case.
            if (fAddEditOrdineEnabled)
            {
                BuildPulsantiRighe(builder);
            }
            BuildGrigliaRighe(builder);
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Builds an SfDataForm bound to SelectedRK. It contains the FluentValidation bridge, a
        /// supplier dropdown spanning 8 of the 12 columns, a date picker spanning 4, and one
        /// button. The fragments are nested from the innermost content up to the form.
        /// </summary>
        private void BuildDataForm(RenderTreeBuilder builder)
        {
            // FluentValidationValidator attaches OrdineFrescoValidation to the form's EditContext,
            // so submit runs the header rules declared in the nested validator class.
            RenderFragment validatore = b =>
            {
                b.OpenComponent<FluentValidationValidator>(0);
                b.AddAttribute(1, "Validator", OrdineFrescoValidation);
                b.CloseComponent();
            };

            // The dropdown stores Codice as its value and shows RagioneSociale, and its
            // ValueChange event triggers OnDDLFornitoriValueChange.
            RenderFragment impostazioniFornitore = b =>
            {
                b.OpenComponent<DropDownListFieldSettings>(0);
                b.AddAttribute(1, "Value", "Codice");
                b.AddAttribute(2, "Text", "RagioneSociale");
                b.CloseComponent();
                b.OpenComponent<DropDownListEvents<string, Fornitore>>(3);
                b.AddAttribute(4, "ValueChange", EventCallback.Factory.Create<ChangeEventArgs<string, Fornitore>>(this, OnDDLFornitoriValueChange));
                b.CloseComponent();
            };

            RenderFragment contenutoFornitore = b =>
            {
                // ValueExpression tells the form which model property the input edits, so
                // validation messages and field state attach to CodiceFornitore.
                Expression<Func<string>> campoFornitore = () => SelectedRK.CodiceFornitore;
                b.AddMarkupContent(0, "<label class=\"e-form-label\">Fornitore:</label>");
                b.OpenComponent<SfDropDownList<string, Fornitore>>(1);
                b.AddAttribute(2, "EnableVirtualization", true);
                b.AddAttribute(3, "AllowFiltering", true);
                b.AddAttribute(4, "FilterType", Syncfusion.Blazor.DropDowns.FilterType.Contains);
                b.AddAttribute(5, "Enabled", FornitoreEnabled);
                b.AddAttribute(6, "Placeholder", "Seleziona Fornitore");
                b.AddAttribute(7, "DataSource", ListaFornitori);
                b.AddAttribute(8, "Value", SelectedRK.CodiceFornitore);
                // This binding only writes the code. Attaching the Fornitore object and reloading
                // the articles happen in OnDDLFornitoriValueChange.
                b.AddAttribute(9, "ValueChanged", EventCallback.Factory.Create<string>(this, valore => { SelectedRK.CodiceFornitore = valore; }));
                b.AddAttribute(10, "ValueExpression", campoFornitore);
                b.AddAttribute(11, "ChildContent", impostazioniFornitore);
                b.CloseComponent();
            };

            RenderFragment contenutoDataOrdine = b =>
            {
                // Two-way binding of the order date through the same Value, ValueChanged and
                // ValueExpression triple used for the supplier.
                Expression<Func<DateTime>> campoData = () => SelectedRK.DataOrdine;
                b.AddMarkupContent(0, "<label class=\"e-form-label\">Data Ordine:</label>");
                b.OpenComponent<Syncfusion.Blazor.Calendars.SfDatePicker<DateTime>>(1);
                b.AddAttribute(2, "Enabled", DataOrdineEnabled);
                b.AddAttribute(3, "Value", SelectedRK.DataOrdine);
                b.AddAttribute(4, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, valore => { SelectedRK.DataOrdine = valore; }));
                b.AddAttribute(5, "ValueExpression", campoData);
                b.CloseComponent();
            };

            RenderFragment templateFornitore = b =>
            {
                b.OpenComponent<Syncfusion.Blazor.DataForm.Template>(0);
                b.AddAttribute(1, "ChildContent", contenutoFornitore);
                b.CloseComponent();
            };

            RenderFragment templateDataOrdine = b =>
            {
                b.OpenComponent<Syncfusion.Blazor.DataForm.Template>(0);
                b.AddAttribute(1, "ChildContent", contenutoDataOrdine);
                b.CloseComponent();
            };

            RenderFragment campi = b =>
            {
                b.OpenComponent<Syncfusion.Blazor.DataForm.FormItem>(0);
                b.AddAttribute(1, "Field", "CodiceFornitore");
                b.AddAttribute(2, "ColumnSpan", 8);
                b.AddAttribute(3, "ChildContent", templateFornitore);
                b.CloseComponent();
                b.OpenComponent<Syncfusion.Blazor.DataForm.FormItem>(4);
                b.AddAttribute(5, "Field", "DataOrdine");
                b.AddAttribute(6, "LabelText", "Data Ordine:");
                b.AddAttribute(7, "ColumnSpan", 4);
                b.AddAttribute(8, "ChildContent", templateDataOrdine);
                b.CloseComponent();
            };

            // One button serves both modes, and onValidSubmitHandler decides whether the submit
            // saves or just exits.
            string testoPulsante = fAddEditOrdineEnabled ? "Registra" : "Uscita";
            RenderFragment contenutoPulsante = b => b.AddContent(0, testoPulsante);
            RenderFragment pulsanti = b =>
            {
                b.OpenComponent<Syncfusion.Blazor.Buttons.SfButton>(0);
                b.AddAttribute(1, "ChildContent", contenutoPulsante);
                b.CloseComponent();
            };

            RenderFragment contenutoForm = b =>
            {
                b.OpenComponent<Syncfusion.Blazor.DataForm.FormValidator>(0);
                b.AddAttribute(1, "ChildContent", validatore);
                b.CloseComponent();
                b.OpenComponent<Syncfusion.Blazor.DataForm.FormItems>(2);
                b.AddAttribute(3, "ChildContent", campi);
                b.CloseComponent();
                b.OpenComponent<Syncfusion.Blazor.DataForm.FormButtons>(4);
                b.AddAttribute(5, "ChildContent", pulsanti);
                b.CloseComponent();
            };

            builder.OpenComponent<Syncfusion.Blazor.DataForm.SfDataForm>(60);
            builder.AddAttribute(61, "Model", SelectedRK);
            builder.AddAttribute(62, "ColumnCount", 12);
            builder.AddAttribute(63, "ColumnSpacing", "10px");
            // Both callbacks receive an EditContext that the handlers ignore; the valid one starts
            // the save.
            builder.AddAttribute(64, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, onValidSubmitHandler));
            builder.AddAttribute(65, "OnInvalidSubmit", EventCallback.Factory.Create<EditContext>(this, OnInvalidSubmitHandler));
            builder.AddAttribute(66, "ButtonsAlignment", Syncfusion.Blazor.DataForm.FormButtonsAlignment.Center);
            builder.AddAttribute(67, "ChildContent", contenutoForm);
            builder.CloseComponent();
        }

        //pulsanti aggiungi / rimuovi righe
        private void BuildPulsantiRighe(RenderTreeBuilder builder)
        {
            builder.OpenElement(70, "div");
            builder.AddAttribute(71, "class", "row mt-3");
            builder.OpenElement(72, "div");
            builder.AddAttribute(73, "class", "col-xs-1 col-sm-1 col-lg-1 col-md-1");
            builder.OpenComponent<Syncfusion.Blazor.Buttons.SfButton>(74);
            builder.AddAttribute(75, "title", "Aggiungi Riga");
            builder.AddAttribute(76, "IconCss", "fa fa-add");
            builder.AddAttribute(77, "CssClass", "e-small e-round mb-1");
            builder.AddAttribute(78, "IsPrimary", true);
            builder.AddAttribute(79, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onAddClick));
            builder.CloseComponent();
            builder.CloseElement();
            builder.OpenElement(80, "div");
            builder.AddAttribute(81, "class", "col-xs-1 col-sm-1 col-lg-1 col-md-1");
            builder.OpenComponent<Syncfusion.Blazor.Buttons.SfButton>(82);
            builder.AddAttribute(83, "title", "Rimuovi Righe selezionate");
            builder.AddAttribute(84, "IconCss", "fa fa-trash");
            builder.AddAttribute(85, "CssClass", "e-small e-round mb-1");
            builder.AddAttribute(86, "IsPrimary", true);
            builder.AddAttribute(87, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onRemoveClick));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
        }

        //griglia delle righe ordine
        private void BuildGrigliaRighe(RenderTreeBuilder builder)
        {
            // Quantities are shown only when greater than zero, formatted "N2": 2.5 shows as 2.50
            // with the current culture's separators, and 0 shows an empty cell.
            RenderFragment<object> templateQuantita = context => b =>
            {
                var riga = context as DettaglioOrdineFresco ?? new DettaglioOrdineFresco();
                if (riga.Quantita > 0)
                {
                    b.OpenElement(0, "span");
                    b.AddContent(1, riga.Quantita.ToString("N2"));
                    b.CloseElement();
                }
            };

            RenderFragment colonne = b =>
            {
                // The checkbox column drives multiple selection, which both removal and the
                // insertion point of new rows depend on.
                b.OpenComponent<GridColumn>(0);
                b.AddAttribute(1, "Type", ColumnType.CheckBox);
                b.AddAttribute(2, "AllowFiltering", false);
                b.AddAttribute(3, "AllowSorting", false);
                b.AddAttribute(4, "Width", "50");
                b.CloseComponent();

                b.OpenComponent<GridColumn>(5);
                b.AddAttribute(6, "Field", "CodiceProdottoFresco");
                b.AddAttribute(7, "HeaderText", "Codice");
                b.AddAttribute(8, "TextAlign", Syncfusion.Blazor.Grids.TextAlign.Right);
                b.AddAttribute(9, "Width", "20%");
                b.CloseComponent();

                b.OpenComponent<GridColumn>(10);
                // A nested field path, so the description appears only when the row's Articolo
                // object is set.
                b.AddAttribute(11, "Field", "Articolo.Descrizione");
                b.AddAttribute(12, "HeaderText", "Descrizione");
                b.AddAttribute(13, "TextAlign", Syncfusion.Blazor.Grids.TextAlign.Right);
                b.AddAttribute(14, "Width", "60%");
                b.CloseComponent();

                b.OpenComponent<GridColumn>(15);
                b.AddAttribute(16, "Field", "Quantita");
                b.AddAttribute(17, "HeaderText", "Qta");
                b.AddAttribute(18, "Type", ColumnType.Decimal);
                b.AddAttribute(19, "TextAlign", Syncfusion.Blazor.Grids.TextAlign.Center);
                b.AddAttribute(20, "Width", "20%");
                b.AddAttribute(21, "Template", templateQuantita);
                b.CloseComponent();
            };

            RenderFragment impostazioniGriglia = b =>
            {
                b.OpenComponent<GridFilterSettings>(0);
                b.AddAttribute(1, "Type", Syncfusion.Blazor.Grids.FilterType.Menu);
                b.CloseComponent();
                b.OpenComponent<GridPageSettings>(2);
                // Shows 20 rows per page; PageSizes set to true lets the user pick another page
                // size.
                b.AddAttribute(3, "PageSize", 20);
                b.AddAttribute(4, "PageSizes", (object)true);
                b.CloseComponent();
                b.OpenComponent<GridSelectionSettings>(5);
                // With CheckboxOnly, clicking a row does not select it, which leaves double-click
                // free to open the edit dialog.
                b.AddAttribute(6, "CheckboxOnly", true);
                b.AddAttribute(7, "PersistSelection", true);
                b.AddAttribute(8, "Type", SelectionType.Multiple);
                b.CloseComponent();
                b.OpenComponent<GridEvents<DettaglioOrdineFresco>>(9);
                b.AddAttribute(10, "OnRecordDoubleClick", EventCallback.Factory.Create<RecordDoubleClickEventArgs<DettaglioOrdineFresco>>(this, RigaOrdineFrescoDoubleClickHandler));
                b.CloseComponent();
                b.OpenComponent<GridColumns>(11);
                b.AddAttribute(12, "ChildContent", colonne);
                b.CloseComponent();
            };

            builder.OpenElement(90, "div");
            builder.AddAttribute(91, "class", "row mt-3");
            builder.OpenComponent<SfGrid<DettaglioOrdineFresco>>(92);
            // The grid shows the same list object the handlers change in place, which is why they
            // call Refresh after each change.
            builder.AddAttribute(93, "DataSource", SelectedRK.Righe);
            builder.AddAttribute(94, "AllowPaging", true);
            builder.AddAttribute(95, "AllowSorting", true);
            builder.AddAttribute(96, "AllowFiltering", true);
            builder.AddAttribute(97, "ChildContent", impostazioniGriglia);
            // On every render this replaces GridRigheOrdineFresco with the live grid instance, so
            // selection reads only see real data after the first render.
            builder.AddComponentReferenceCapture(98, griglia => GridRigheOrdineFresco = (SfGrid<DettaglioOrdineFresco>)griglia);
            builder.CloseComponent();
            builder.CloseElement();
        }

        //dialog di errore
        private void BuildErrorDialog(RenderTreeBuilder builder)
        {
            RenderFragment intestazione = b => b.AddContent(0, " Attenzione ");
            RenderFragment contenuto = b =>
            {
                b.OpenElement(0, "div");
                // The message is read at render time, so MsgError must be set before the
                // visibility flag triggers a render.
                b.AddContent(1, MsgError);
                b.CloseElement();
            };
            RenderFragment templates = b =>
            {
                b.OpenComponent<DialogTemplates>(0);
                b.AddAttribute(1, "Header", intestazione);
                b.AddAttribute(2, "Content", contenuto);
                b.CloseComponent();
            };
            RenderFragment pulsanti = b =>
            {
                b.OpenComponent<DialogButton>(0);
                b.AddAttribute(1, "Content", "OK");
                b.AddAttribute(2, "IsPrimary", true);
                b.AddAttribute(3, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ErrorDlgOKButtonClick));
                b.CloseComponent();
            };
            RenderFragment contenutoDialog = b =>
            {
                b.AddContent(0, templates);
                b.OpenComponent<DialogButtons>(1);
                b.AddAttribute(2, "ChildContent", pulsanti);
                b.CloseComponent();
                b.OpenComponent<DialogAnimationSettings>(3);
                b.AddAttribute(4, "Effect", DialogEffect.Zoom);
                b.CloseComponent();
            };

            builder.OpenComponent<SfDialog>(110);
            builder.AddAttribute(111, "Width", "50%");
            builder.AddAttribute(112, "Height", "50%");
            builder.AddAttribute(113, "IsModal", true);
            builder.AddAttribute(114, "Visible", ErrorDialogVisibility);
            // Writes the flag back when the dialog closes itself, so the next true value opens it
            // again.
            builder.AddAttribute(115, "VisibleChanged", EventCallback.Factory.Create<bool>(this, valore => { ErrorDialogVisibility = valore; }));
            builder.AddAttribute(116, "ChildContent", contenutoDialog);
            builder.CloseComponent();
        }

        //dialog di conferma rimozione righe
        private void BuildRemoveDialog(RenderTreeBuilder builder)
        {
            RenderFragment intestazione = b => b.AddContent(0, " Attenzione ");
            // Confirms removal of the checked rows. "No" is the primary button and calls
            // RemoveRigheDlgNoButtonClick.
            RenderFragment contenuto = b => b.AddMarkupContent(0, "<p>Confermi la rimozione delle righe selezionate?</p>");
            RenderFragment templates = b =>
            {
                b.OpenComponent<DialogTemplates>(0);
                b.AddAttribute(1, "Header", intestazione);
                b.AddAttribute(2, "Content", contenuto);
                b.CloseComponent();
            };
            RenderFragment pulsanti = b =>
            {
                b.OpenComponent<DialogButton>(0);
                b.AddAttribute(1, "Content", "No");
                b.AddAttribute(2, "IsPrimary", true);
                b.AddAttribute(3, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, RemoveRigheDlgNoButtonClick));
                b.CloseComponent();
                b.OpenComponent<DialogButton>(4);
                b.AddAttribute(5, "Content", "Si");
                b.AddAttribute(6, "IsPrimary", false);
                b.AddAttribute(7, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, RemoveRigheDlgSiButtonClick));
                b.CloseComponent();
            };
            RenderFragment contenutoDialog = b =>
            {
                b.AddContent(0, templates);
                b.OpenComponent<DialogButtons>(1);
                b.AddAttribute(2, "ChildContent", pulsanti);
                b.CloseComponent();
                b.OpenComponent<DialogAnimationSettings>(3);
                b.AddAttribute(4, "Effect", DialogEffect.Zoom);
                b.CloseComponent();
            };

            builder.OpenComponent<SfDialog>(130);
            builder.AddAttribute(131, "Width", "50%");
            builder.AddAttribute(132, "Height", "50%");
            builder.AddAttribute(133, "IsModal", true);
            builder.AddAttribute(134, "Visible", RemoveDialogVisibility);
            builder.AddAttribute(135, "VisibleChanged", EventCallback.Factory.Create<bool>(this, valore => { RemoveDialogVisibility = valore; }));
            builder.AddAttribute(136, "ChildContent", contenutoDialog);
            builder.CloseComponent();
        }

        //dialog di conferma uscita
        private void BuildGoBackDialog(RenderTreeBuilder builder)
        {
            RenderFragment intestazione = b => b.AddContent(0, " Attenzione ");
            RenderFragment contenuto = b =>
            {
                // Warns that leaving the page can lose unsaved changes; "Si" navigates away and
                // "No" only closes the dialog.
                b.AddMarkupContent(0, "<p>Confermi di Uscire dall'Ordine?</p>\r\n            <br>\r\n            ");
                b.AddMarkupContent(1, "<p><b>Eventuali modifiche non salvate potrebbero andare perse.</b></p>");
            };
            RenderFragment templates = b =>
            {
                b.OpenComponent<DialogTemplates>(0);
                b.AddAttribute(1, "Header", intestazione);
                b.AddAttribute(2, "Content", contenuto);
                b.CloseComponent();
            };
            RenderFragment pulsanti = b =>
            {
                b.OpenComponent<DialogButton>(0);
                b.AddAttribute(1, "Content", "No");
                b.AddAttribute(2, "IsPrimary", true);
                b.AddAttribute(3, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, GoBackDlgNoButtonClick));
                b.CloseComponent();
                b.OpenComponent<DialogButton>(4);
                b.AddAttribute(5, "Content", "Si");
                b.AddAttribute(6, "IsPrimary", false);
                b.AddAttribute(7, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, GoBackDlgSiButtonClick));
                b.CloseComponent();
            };
            RenderFragment contenutoDialog = b =>
            {
                b.AddContent(0, templates);
                b.OpenComponent<DialogButtons>(1);
                b.AddAttribute(2, "ChildContent", pulsanti);
                b.CloseComponent();
                b.OpenComponent<DialogAnimationSettings>(3);
                b.AddAttribute(4, "Effect", DialogEffect.Zoom);
                b.CloseComponent();
            };

            builder.OpenComponent<SfDialog>(150);
            builder.AddAttribute(151, "Width", "50%");
            builder.AddAttribute(152, "Height", "50%");
            builder.AddAttribute(153, "IsModal", true);
            builder.AddAttribute(154, "Visible", GoBackDialogVisibility);
            builder.AddAttribute(155, "VisibleChanged", EventCallback.Factory.Create<bool>(this, valore => { GoBackDialogVisibility = valore; }));
            builder.AddAttribute(156, "ChildContent", contenutoDialog);
            builder.CloseComponent();
        }

        //dialog Add/Edit riga Ordine Fresco
        private void BuildRigaDialog(RenderTreeBuilder builder)
        {
            // The article dropdown stores Codice and shows Descrizione; ValueChange calls
            // ArticoloValueChangeHandler.
            RenderFragment impostazioniArticolo = b =>
            {
                b.OpenComponent<DropDownListFieldSettings>(0);
                b.AddAttribute(1, "Value", "Codice");
                b.AddAttribute(2, "Text", "Descrizione");
                b.CloseComponent();
                b.OpenComponent<DropDownListEvents<string, ArticoloFresco>>(3);
                b.AddAttribute(4, "ValueChange", EventCallback.Factory.Create<Syncfusion.Blazor.DropDowns.ChangeEventArgs<string, ArticoloFresco>>(this, ArticoloValueChangeHandler));
                b.CloseComponent();
            };

            // The row form holds three inputs bound to CurrentRigaOrdineFresco: a code textbox, an
            // article dropdown and a quantity box. The code textbox and the dropdown edit the same
            // property, so a choice in one shows up in the other on the next render.
            RenderFragment<EditContext> contenutoForm = contesto => b =>
            {
                Expression<Func<string>> campoCodice = () => CurrentRigaOrdineFresco.CodiceProdottoFresco;
                Expression<Func<double>> campoQuantita = () => CurrentRigaOrdineFresco.Quantita;

                // Validates the row model's data annotations for the message shown under the
                // quantity. The dialog's OK button sits outside this EditForm and uses its own
                // checks.
                b.OpenComponent<DataAnnotationsValidator>(0);
                b.CloseComponent();
                b.OpenElement(1, "div");
                b.AddAttribute(2, "class", "row");

                b.OpenElement(3, "div");
                b.AddAttribute(4, "class", "col-3 ml-3 mb-2");
                b.OpenComponent<SfTextBox>(5);
                // ValueChange fires on commit and looks up the typed code in ArrayArticoli, while
                // ValueChanged below writes each new value to the row.
                b.AddAttribute(6, "ValueChange", EventCallback.Factory.Create<Syncfusion.Blazor.Inputs.ChangedEventArgs>(this, IDArticoloChanged));
                b.AddAttribute(7, "FloatLabelType", FloatLabelType.Auto);
                b.AddAttribute(8, "Placeholder", "Cerca x Codice");
                b.AddAttribute(9, "Value", CurrentRigaOrdineFresco.CodiceProdottoFresco);
                b.AddAttribute(10, "ValueChanged", EventCallback.Factory.Create<string>(this, valore => { CurrentRigaOrdineFresco.CodiceProdottoFresco = valore; }));
                b.AddAttribute(11, "ValueExpression", campoCodice);
                b.CloseComponent();
                b.CloseElement();

                b.OpenElement(12, "div");
                b.AddAttribute(13, "class", "col-6 mt-4 mr-3");
                b.OpenComponent<SfDropDownList<string, ArticoloFresco>>(14);
                b.AddAttribute(15, "EnableVirtualization", true);
                b.AddAttribute(16, "AllowFiltering", true);
                b.AddAttribute(17, "FilterType", Syncfusion.Blazor.DropDowns.FilterType.Contains);
                b.AddAttribute(18, "DataSource", ArrayArticoli);
                b.AddAttribute(19, "Value", CurrentRigaOrdineFresco.CodiceProdottoFresco);
                b.AddAttribute(20, "ValueChanged", EventCallback.Factory.Create<string>(this, valore => { CurrentRigaOrdineFresco.CodiceProdottoFresco = valore; }));
                b.AddAttribute(21, "ValueExpression", campoCodice);
                b.AddAttribute(22, "ChildContent", impostazioniArticolo);
                b.CloseComponent();
                b.CloseElement();

                b.OpenElement(23, "div");
                b.AddAttribute(24, "class", "col-3");
                b.OpenComponent<SfNumericTextBox<double>>(25);
                // The lower bound of 0 allows zero, but OnRigaOrdineFrescoBtnOKClick requires a
                // quantity strictly above zero.
                b.AddAttribute(26, "Min", 0.0);
                b.AddAttribute(27, "Placeholder", "Quantita");
                b.AddAttribute(28, "FloatLabelType", FloatLabelType.Auto);
                b.AddAttribute(29, "Value", CurrentRigaOrdineFresco.Quantita);
                b.AddAttribute(30, "ValueChanged", EventCallback.Factory.Create<double>(this, valore => { CurrentRigaOrdineFresco.Quantita = valore; }));
                b.AddAttribute(31, "ValueExpression", campoQuantita);
                b.CloseComponent();
                b.OpenComponent<ValidationMessage<double>>(32);
                b.AddAttribute(33, "For", campoQuantita);
                b.CloseComponent();
                b.CloseElement();

                b.CloseElement();
            };

            RenderFragment intestazione = b => b.AddContent(0, HeaderDialogRigaOrdineFresco);
            RenderFragment contenuto = b =>
            {
                b.OpenComponent<EditForm>(0);
                // When InitializeCurrentRiga or a double click swaps in another row object,
                // EditForm builds a new EditContext for the new Model.
                b.AddAttribute(1, "Model", CurrentRigaOrdineFresco);
                b.AddAttribute(2, "ChildContent", contenutoForm);
                b.CloseComponent();
            };
            RenderFragment templates = b =>
            {
                b.OpenComponent<DialogTemplates>(0);
                b.AddAttribute(1, "Header", intestazione);
                b.AddAttribute(2, "Content", contenuto);
                b.CloseComponent();
            };
            RenderFragment pulsanti = b =>
            {
                b.OpenComponent<DialogButton>(0);
                b.AddAttribute(1, "Content", "OK");
                b.AddAttribute(2, "IsPrimary", true);
                b.AddAttribute(3, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnRigaOrdineFrescoBtnOKClick));
                b.CloseComponent();
                b.OpenComponent<DialogButton>(4);
                b.AddAttribute(5, "Content", "Annulla");
                b.AddAttribute(6, "IsPrimary", false);
                b.AddAttribute(7, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnRigaOrdineFrescoBtnCancelClick));
                b.CloseComponent();
            };
            RenderFragment contenutoDialog = b =>
            {
                b.AddContent(0, templates);
                b.OpenComponent<DialogAnimationSettings>(1);
                b.AddAttribute(2, "Effect", animationEffect);
                b.CloseComponent();
                b.OpenComponent<DialogEvents>(3);
                b.CloseComponent();
                b.OpenComponent<DialogButtons>(4);
                b.AddAttribute(5, "ChildContent", pulsanti);
                b.CloseComponent();
            };

            builder.OpenComponent<SfDialog>(170);
            builder.AddAttribute(171, "Width", "800px");
            // Target is a CSS selector for the element the dialog is placed in.
            builder.AddAttribute(172, "Target", "#target");
            builder.AddAttribute(173, "IsModal", true);
            // The close icon, like Annulla, only sets the visibility flag false through
            // VisibleChanged.
            builder.AddAttribute(174, "ShowCloseIcon", true);
            builder.AddAttribute(175, "Visible", AddEditRigaOrdineFrescoVisible);
            builder.AddAttribute(176, "VisibleChanged", EventCallback.Factory.Create<bool>(this, valore => { AddEditRigaOrdineFrescoVisible = valore; }));
            builder.AddAttribute(177, "ChildContent", contenutoDialog);
            builder.CloseComponent();
        }

        //validazione testata Ordine Fresco
        public class OrdineFrescoValidator : AbstractValidator<Models.OrdineFresco>
        {
            /// <summary>
            /// Header rules checked on submit of the data form: a supplier object must be set, a
            /// date must be set, and the row list must not be empty.
            /// </summary>
            public OrdineFrescoValidator()
            {
                RuleFor(ordine => ordine.Fornitore).NotEmpty().WithMessage("Deve essere selezionato un Fornitore");
                // NotEmpty rejects default(DateTime), that is DateTime.MinValue; new orders start
                // at DateTime.Today and pass.
                RuleFor(ordine => ordine.DataOrdine).NotEmpty().WithMessage("Deve essere impostata una Data");
                // An order with zero rows fails validation, so neither POST nor PUT is sent until
                // at least one row has been added.
                RuleFor(ordine => ordine.Righe).NotEmpty().WithMessage("Deve esistere almeno una riga in Ordine");
            }
        }
    }
}
