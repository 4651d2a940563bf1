/*
 * Drives a Blazor page that creates or edits a sales transport document (DDTVendita) and its
 * lines. OnInitializedAsync sets the bearer token and loads articles, agents and carriers. It then
 * parses the pipe-separated route parameter to either load an existing document into SelectedRK or
 * start a new one. The agent and client dropdowns reload dependent lists: the agent also sets the
 * next number for a new document, and the client's price list supplies line prices. A line dialog
 * edits CurrentRigaDDT, which OK adds to or copies into SelectedRK.Righe before CalcolaTotali
 * recomputes the totals; submit then POSTs or PUTs the document and navigates back using
 * IntervalloDateFilter.
 */
using SolmeRo.Components.Layout;
using SolmeRo.Helpers;
using Models;
using FluentValidation;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Newtonsoft.Json.Linq;
using Syncfusion.Blazor.Grids;
using Syncfusion.Blazor.Inputs;
using System.Net.Http.Json;


namespace SolmeRo.Components.Pages.Reserved.DDTVendita
{
    [Layout(typeof(DDTLayout))]
    [Route("/AddEditDDTVendita/{*ParameterID}")]
    public partial class AddEditDDTVendita
    {
        /// <summary>
        /// Properties
        /// </summary>
        public string UserRole { get; set; } = string.Empty;

        public string CodiceUtente { get; set; } = string.Empty;
        public string UserName { get; set; } = string.Empty;
        /// <summary>
        /// Holds three pipe-separated segments taken from the route parameter (positions 1, 4 and
        /// 5) and is appended to the ddtvendita route on going back and after a save; choosing an
        /// agent replaces its first segment with the agent code.
        /// </summary>
        public string IntervalloDateFilter { get; set; } = string.Empty;

        /// <summary>
        /// Raised by onRemoveClick when at least one row is selected and lowered by either
        /// confirmation button.
        /// </summary>
        public bool RemoveDialogVisibility = false;
        /// <summary>
        /// Raised together with a non-empty MsgError, either by onAddClick's precondition check or
        /// by a failed save; ErrorDlgOKButtonClick lowers it.
        /// </summary>
        public bool ErrorDialogVisibility = false;

        public int ActiveTab;

        /// <summary>
        /// The document being edited, read and written by every handler; for an existing document
        /// it is a fresh object filled by property copy from the one the API returned, not that
        /// instance itself.
        /// </summary>
        protected Models.DDTVendita? SelectedRK { get; set; }

        private string MsgError = "";

        [Inject] 
        private IJSRuntime JS { get; set; } = default!;
        [Inject]
        NavigationManager NavManager { get; set; }
        public string DataBaseId { get; set; } = string.Empty;
        [Inject]
        private HttpClient Http { get; set; }

        [Parameter]
        public string ParameterID { get; set; } = string.Empty;

        private Syncfusion.Blazor.Popups.DialogEffect animationEffect = Syncfusion.Blazor.Popups.DialogEffect.None;


        private DDTValidator DDTVenditaValidation = new DDTValidator();

        private SfGrid<DettaglioDDTVendita> GridRigheDDT = new SfGrid<DettaglioDDTVendita>();
        /// <summary>
        /// Target of FocusAsync after an article is picked, so entry moves straight to the
        /// quantity.
        /// </summary>
        private SfNumericTextBox<double> txtQta = new SfNumericTextBox<double>();

        /// <summary>
        /// Shows the line dialog; onAddClick and the double-click handler raise it and Cancel
        /// lowers it, while OK lowers it only in edit mode, so in add mode the dialog stays open
        /// for the next line.
        /// </summary>
        private bool AddEditRigaDDTVisible = false;

        /// <summary>
        /// SetHttpTokenAndDb runs first because every request below needs the bearer header it
        /// installs. The route parameter is split on '|' and at least six segments are expected:
        /// segment 0 is NEW or an existing key, and segments 2 and 3 are the year and number of the
        /// document to load.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            SetHttpTokenAndDb();

            ArrayArticoli = await Http.GetFromJsonAsync<List<Articolo>>("api/Articoli/GetAll/**") ?? new List<Articolo>();

            CodiceDescrizione ttr1 = new CodiceDescrizione { Codice = "I", Descrizione = "Importo" };
            CodiceDescrizione ttr2 = new CodiceDescrizione { Codice = "O", Descrizione = "Omaggio" };
            CodiceDescrizione ttr3 = new CodiceDescrizione { Codice = "D", Descrizione = "Descrizione" };

            ArrayTipiRiga.Add(ttr1);
            ArrayTipiRiga.Add(ttr2);
            ArrayTipiRiga.Add(ttr3);

            ListaAgenti = await Http.GetFromJsonAsync<List<Agente>>("api/Agenti/GetAll/NO_CHECK") ?? new List<Agente>();
            ListaCorrieri = await Http.GetFromJsonAsync<List<Corriere>>("api/Corrieri")??new List<Corriere>();

            CodiceDescrizione ttc1 = new CodiceDescrizione { Codice = "M", Descrizione = "Mittente" };
            CodiceDescrizione ttc2 = new CodiceDescrizione { Codice = "D", Descrizione = "Destinatario" };
            CodiceDescrizione ttc3 = new CodiceDescrizione { Codice = "V", Descrizione = "Vettore" };

            ListaTrasportoTrasportoACura.Add(ttc1);
            ListaTrasportoTrasportoACura.Add(ttc2);
            ListaTrasportoTrasportoACura.Add(ttc3);

            string[] array_param = ParameterID.Split("|");

            // Built from the raw segments, before single quotes are removed below.
            IntervalloDateFilter = array_param[1] + "|" + array_param[4] + "|" + array_param[5];
            
            if (array_param[0] != "NEW")
            {
                NumeroEnabled = false;

                // Single quotes are stripped from every segment before the segments are used in
                // request paths and in int.Parse.
                array_param[0] = array_param[0].Replace("'", "");
                array_param[1] = array_param[1].Replace("'", "");
                array_param[2] = array_param[2].Replace("'", "");
                array_param[3] = array_param[3].Replace("'", "");
                array_param[4] = array_param[4].Replace("'", "");
                array_param[5] = array_param[5].Replace("'", "");

                // A null response body is replaced by an empty document, so the key check below
                // decides between edit and new.
                Models.DDTVendita ExistingRK = await Http.GetFromJsonAsync<Models.DDTVendita>("api/DDTVendita/" + array_param[2] + "/" + array_param[3]) ?? new Models.DDTVendita();

                // A document counts as found only when the returned Numero equals segment 3 and
                // the returned Anno equals segment 2 parsed as an int.
                if (ExistingRK.Numero == array_param[3] &&
                  ExistingRK.Anno == int.Parse(array_param[2]))
                {

                    // Dependent lists are loaded from the stored agent, the stored client and that
                    // client's price list, so the dropdowns and price lookups match the saved
                    // document.
                    ListaClienti = await Http.GetFromJsonAsync<List<Cliente>>("api/Clienti/GetAll/" + ExistingRK.CodiceAgente) ?? new List<Cliente>();
                    ListaIndirizzi = await Http.GetFromJsonAsync<List<ClienteIndirizzo>>("api/ClientiIndirizzi/GetByCliente/" + ExistingRK.CodiceCliente) ?? new List<ClienteIndirizzo>();

                    ArrayListini = await Http.GetFromJsonAsync<List<Listino>>("api/Listini/" + ExistingRK.Cliente.IDListino) ?? new List<Listino>();

                    // fAddRecord false makes submit use PUT and stops agent changes from
                    // renumbering; the number field is disabled.
                    fAddRecord = false;
                    SelectedRK = new Models.DDTVendita();
                    MapHelper.CopyPropertiesTo(ExistingRK, SelectedRK);

                }
                else
                {
                    // The key was not found: a blank record is edited as new, with the number
                    // field enabled.
                    NumeroEnabled = true;
                    SelectedRK = new Models.DDTVendita();
                    fAddRecord = true;
                }
         
            }
            else
            {
                // A new document starts on today's date and year, with transport by the sender
                // code M and an empty line list.
                NumeroEnabled = true;

                SelectedRK = new Models.DDTVendita();
                fAddRecord = true;
                SelectedRK.Data = DateTime.Today;
                SelectedRK.Anno = DateTime.Today.Year;
                SelectedRK.TrasportoACura = "M";
                SelectedRK.Righe=new List<DettaglioDDTVendita>();

            }

            // Runs after either branch so the header totals reflect any loaded lines.
            CalcolaTotali();

            await InvokeAsync(StateHasChanged);
        }


        /// <summary>
        /// Recomputes the line count and the three totals from SelectedRK.Righe on every call, so
        /// each change to the lines must be followed by it. Each discount is taken on the gross
        /// amount, not in cascade: quantity 10, price 5 and discounts 10 and 5 give gross 50 minus
        /// 5 minus 2.5, a net of 42.5; with IVA 22 the tax is 9.35 and the line adds 51.85 to
        /// TotaleDDT.
        /// </summary>
        private void CalcolaTotali()
        {
            
            SelectedRK.NumeroRighe = SelectedRK.Righe.Count;

            double ImportoMerce = 0;
            double ImportoIVA = 0;

            foreach (DettaglioDDTVendita rr in SelectedRK.Righe)
            {
                double ImportoNetto = (rr.Quantita * rr.Prezzo)-(rr.Quantita* rr.Prezzo* rr.ScL1/100)-(rr.Quantita * rr.Prezzo * rr.ScL2 / 100)-(rr.Quantita * rr.Prezzo * rr.ScL3 / 100);
                double Iva = ImportoNetto * rr.IVA / 100;


                ImportoMerce += ImportoNetto;
                ImportoIVA += Iva;
            }
            SelectedRK.TotaleMerce = ImportoMerce;
            SelectedRK.TotaleIVA = ImportoIVA;
            SelectedRK.TotaleDDT = ImportoMerce + ImportoIVA;

        }

        /// <summary>
        /// Handles a typed article code and acts only when the text exactly matches an ID in
        /// ArrayArticoli. It fills the line as the dropdown handler does, except that with no
        /// price-list entry the price falls back to the article's CostoBase.
        /// </summary>
        private async void IDArticoloChanged(ChangedEventArgs arg)
        {
            if (arg.Value != string.Empty)
            {
                Articolo art = ArrayArticoli.Where(a => a.ID == (string)arg.Value).FirstOrDefault() ?? new Articolo();

                if (art.ID == (string)arg.Value)
                {

                    CurrentRigaDDT.IDArticolo = art.ID;
                    CurrentRigaDDT.Descrizione = art.Descrizione;
                    CurrentRigaDDT.IDUm = art.IDUm1 ?? string.Empty;
                    CurrentRigaDDT.Aggiuntiva = art.Aggiuntiva ?? "";

                    // The unit dropdown is rebuilt with the article's two units; a missing unit
                    // becomes an empty entry.
                    ArrayUM.Clear();

                    CodiceDescrizione Um1 = new CodiceDescrizione { Codice = art.IDUm1 ?? "", Descrizione = art.IDUm1 ?? "" };
                    CodiceDescrizione Um2 = new CodiceDescrizione { Codice = art.IDUm2 ?? "", Descrizione = art.IDUm2 ?? "" };

                    ArrayUM.Add(Um1);
                    ArrayUM.Add(Um2);
                    CurrentRigaDDT.TipoRiga = "I";

                    // A price-list row for the article, from the client's list loaded in
                    // OnDDLClientiValueChange, takes precedence over the article's base price and
                    // discounts.
                    Listino ln = ArrayListini.Where(l => l.IDArticolo == CurrentRigaDDT.IDArticolo).FirstOrDefault() ?? new Listino();

                    if (ln.IDArticolo == CurrentRigaDDT.IDArticolo)
                    {
                        CurrentRigaDDT.Prezzo = (double)ln.Prezzo;
                        CurrentRigaDDT.ScL1 = (double)ln.ScL1;
                        CurrentRigaDDT.ScL2 = (double)ln.ScL2;
                        CurrentRigaDDT.ScL3 = (double)ln.ScL3;
                    }
                    else
                    {
                        CurrentRigaDDT.Prezzo = (double)art.CostoBase;
                        CurrentRigaDDT.ScL1 = (double)art.ScontoBase1;
                        CurrentRigaDDT.ScL2 = (double)art.ScontoBase2;
                        CurrentRigaDDT.ScL3 = (double)art.ScontoBase3;
                    }
                    // IDTipoIVA is parsed as the rate itself, so "22" gives 22 percent; a null
                    // code gives 0.
                    CurrentRigaDDT.IVA = Double.Parse(art.IDTipoIVA ?? "0");

                    await txtQta.FocusAsync();

                    await InvokeAsync(StateHasChanged);
                }
            }
        }

        /// <summary>
        /// Handles a selection from the article dropdown with the same fill as IDArticoloChanged.
        /// The description comes from the dropdown item, and with no price-list row the price is
        /// set to 0 while the discounts come from the article.
        /// </summary>
        private async void ArticoloValueChangeHandler(Syncfusion.Blazor.DropDowns.ChangeEventArgs<string, Articolo> args)
        {
                if (args.Value != null && args.ItemData != null)
                {
                CurrentRigaDDT.IDArticolo = args.ItemData.ID;
                CurrentRigaDDT.Descrizione = args.ItemData.Descrizione ?? "";
                Articolo art = ArrayArticoli.Where(a => a.ID == args.ItemData.ID).FirstOrDefault() ?? new Articolo();
                CurrentRigaDDT.IDUm = art.IDUm1 ?? string.Empty;
                CurrentRigaDDT.Aggiuntiva = art.Aggiuntiva ?? "";

                ArrayUM.Clear();

                CodiceDescrizione Um1 = new CodiceDescrizione { Codice = art.IDUm1 ?? "", Descrizione = art.IDUm1 ?? "" };
                CodiceDescrizione Um2 = new CodiceDescrizione { Codice = art.IDUm2 ?? "", Descrizione = art.IDUm2 ?? "" };

                ArrayUM.Add(Um1);
                ArrayUM.Add(Um2);
                CurrentRigaDDT.TipoRiga = "I";

                Listino ln = ArrayListini.Where(l => l.IDArticolo == CurrentRigaDDT.IDArticolo).FirstOrDefault() ?? new Listino();

                if (ln.IDArticolo == CurrentRigaDDT.IDArticolo)
                {
                    CurrentRigaDDT.Prezzo = (double)ln.Prezzo;
                    CurrentRigaDDT.ScL1 = (double)ln.ScL1;
                    CurrentRigaDDT.ScL2 = (double)ln.ScL2;
                    CurrentRigaDDT.ScL3 = (double)ln.ScL3;
                }
                else
                {
                    // A price of 0 fails the OK check for non-description lines, so the user has
                    // to type a price.
                    CurrentRigaDDT.Prezzo =0.00;
                    CurrentRigaDDT.ScL1 = (double)art.ScontoBase1;
                    CurrentRigaDDT.ScL2 = (double)art.ScontoBase2;
                    CurrentRigaDDT.ScL3 = (double)art.ScontoBase3;
                }
                CurrentRigaDDT.IVA = Double.Parse(art.IDTipoIVA ?? "0");

                await txtQta.FocusAsync();

                await InvokeAsync(StateHasChanged);

            }

        }

        private List<Articolo> ArrayArticoli { get; set; } = new List<Articolo>();
        private List<Listino> ArrayListini { get; set; } = new List<Listino>();
        private Articolo SelectedArticolo { get; set; } = new Articolo();

        /// <summary>
        /// The line shown in the dialog: in add mode it is the very object later put into Righe, in
        /// edit mode it is a copy.
        /// </summary>
        protected DettaglioDDTVendita CurrentRigaDDT { get; set; } = new DettaglioDDTVendita();
        /// <summary>
        /// Snapshot of the grid selection taken when Remove is pressed; the Yes button deletes
        /// exactly these rows.
        /// </summary>
        protected List<DettaglioDDTVendita> SelectedRows { get; set; } = new List<DettaglioDDTVendita>();
        protected string HeaderDialogRigaDDT = "";

        /// <summary>
        /// Checks the line before saving it. A description line (D) needs only a description; every
        /// other type needs an article, a unit, a description, quantity and price above 0, and an
        /// IVA that is not negative. Failing any check does nothing and leaves the dialog open.
        /// </summary>
        private async void OnRigaDDTBtnOKClick()
        {
            bool ValueValid = true;

            if (CurrentRigaDDT.TipoRiga=="D")
            {
                if (CurrentRigaDDT.Descrizione == string.Empty)
                {
                    ValueValid = false;
                }
            }
            else
            {
                if (CurrentRigaDDT.IDArticolo == string.Empty)
                {
                    ValueValid = false;
                }

                if (CurrentRigaDDT.IDUm == string.Empty)
                {
                    ValueValid = false;
                }
                if (CurrentRigaDDT.Descrizione == string.Empty)
                {
                    ValueValid = false;
                }

                if (CurrentRigaDDT.Quantita <= 0)
                {
                    ValueValid = false;
                }
                if (CurrentRigaDDT.Prezzo <= 0)
                {
                    ValueValid = false;
                }

                if (CurrentRigaDDT.IVA < 0)
                {
                    ValueValid = false;
                }

            }
      
            if (ValueValid)
            {
                // Mode 1 adds the dialog object itself, then InitializeCurrentRiga swaps in a new
                // one so further typing does not alter the added row.
                if (nAddEditRigaDDT == 1)
                {

                    SelectedRK.Righe.Add(CurrentRigaDDT);
                    InitializeCurrentRiga();
                }
                else
                {
                    AddEditRigaDDTVisible = false;
                    // Edit mode finds the target row by NumeroRiga and copies the dialog fields
                    // into it; if no row has that number, nothing changes.
                    DettaglioDDTVendita dd = SelectedRK.Righe.FirstOrDefault(r=>r.NumeroRiga== CurrentRigaDDT.NumeroRiga);

                    if (dd != null)
                    {
                        dd.TipoRiga = CurrentRigaDDT.TipoRiga;
                        dd.IDArticolo= CurrentRigaDDT.IDArticolo;
                        dd.Descrizione= CurrentRigaDDT.Descrizione;
                        dd.Aggiuntiva= CurrentRigaDDT.Aggiuntiva;
                        dd.IDUm= CurrentRigaDDT.IDUm;
                        dd.Quantita= CurrentRigaDDT.Quantita;
                        dd.Prezzo= CurrentRigaDDT.Prezzo;
                        dd.IVA= CurrentRigaDDT.IVA;
                        dd.ScL1= CurrentRigaDDT.ScL1;
                        dd.ScL2= CurrentRigaDDT.ScL2;
                        dd.ScL3= CurrentRigaDDT.ScL3;
                    }
                    
                }

                // Sorting by NumeroRiga puts a line inserted between rows in its place before the
                // grid refresh; totals are recalculated afterwards.
                await GridRigheDDT.SortColumnAsync("NumeroRiga", Syncfusion.Blazor.Grids.SortDirection.Ascending);


                await GridRigheDDT.Refresh(false);

                CalcolaTotali();

                await InvokeAsync(StateHasChanged);

            }
        }

        private void OnRigaDDTBtnCancelClick()
        {
            AddEditRigaDDTVisible = false;
        }



        public void RigaDDTDoubleClickHandler(Syncfusion.Blazor.Grids.RecordDoubleClickEventArgs<DettaglioDDTVendita> args)
        {
            nAddEditRigaDDT = 2;
            // The dialog edits a copy of the grid row, so changes reach the grid only through OK.
            CurrentRigaDDT = new DettaglioDDTVendita();
            MapHelper.CopyPropertiesTo(args.RowData, CurrentRigaDDT);

            SelectedArticolo=ArrayArticoli.Where(a=>a.ID== CurrentRigaDDT.IDArticolo).FirstOrDefault()??new Articolo();

            // The unit list is rebuilt for the row's article; if that article is not in
            // ArrayArticoli, both entries are empty.
            ArrayUM.Clear();

            CodiceDescrizione Um1 = new CodiceDescrizione { Codice = SelectedArticolo.IDUm1 ?? "", Descrizione = SelectedArticolo.IDUm1 ?? "" };
            CodiceDescrizione Um2 = new CodiceDescrizione { Codice = SelectedArticolo.IDUm2 ?? "", Descrizione = SelectedArticolo.IDUm2 ?? "" };

            ArrayUM.Add(Um1);
            ArrayUM.Add(Um2);

            HeaderDialogRigaDDT = "Modifica riga DDT";
            AddEditRigaDDTVisible = true;
        }
        /// <summary>
        /// True means the document is new: submit POSTs it, and choosing an agent fetches the next
        /// number.
        /// </summary>
        public bool fAddRecord = true;

        /// <summary>
        /// 1 means the line dialog adds a line and 2 that it edits an existing one;
        /// InitializeCurrentRiga sets 1 and the double-click handler sets 2.
        /// </summary>
        public int nAddEditRigaDDT = 1;
        /// <summary>
        /// Refuses to open the line dialog until agent, client and number are set, because new
        /// lines copy the agent and number from the document. Otherwise it prepares a blank line
        /// and shows the dialog.
        /// </summary>
        private void onAddClick(MouseEventArgs args)
        {
            if(SelectedRK.CodiceCliente ==string.Empty || SelectedRK.CodiceAgente == string.Empty || SelectedRK.Numero==string.Empty)
            {
               
                MsgError = "Selezionare un Agente / Cliente / N. DDT. prima di aggiungere righe al DDT";
                ErrorDialogVisibility = true;
                InvokeAsync(StateHasChanged);
                
                return;
            }

            InitializeCurrentRiga();

            AddEditRigaDDTVisible = true;
        }

        /// <summary>
        /// Resets the dialog to a blank item line in add mode, numbered from the grid selection or
        /// after the last line.
        /// </summary>
        private void InitializeCurrentRiga()
        {
            nAddEditRigaDDT = 1;
            CurrentRigaDDT = new DettaglioDDTVendita();
            HeaderDialogRigaDDT = "Nuova riga DDT";
            SelectedArticolo = new Articolo();

            if (GridRigheDDT.SelectedRecords.Count > 0)
            {


                // A new line gets a NumeroRiga halfway between the first selected row and the next
                // higher one, so it sorts in between; e.g. selected 2000, next 3000 gives 2500.
                // With no higher row it goes 1000 past the selected one. Gaps shrink on each
                // insert: when no gap is left, the new line goes after the last one.
                int nRiga = GridRigheDDT.SelectedRecords[0].NumeroRiga;
                int nSucc = nRiga;
                // Finds the smallest NumeroRiga above the selected one; nSucc still equal to nRiga
                // means none has been found yet.
                foreach (DettaglioDDTVendita dd in SelectedRK.Righe)
                {
                    if (dd.NumeroRiga > nRiga)
                    {
                        if (nSucc == nRiga)
                        {
                            nSucc = dd.NumeroRiga;
                        }
                        else
                        {
                            if (nSucc > dd.NumeroRiga)
                            {
                                nSucc = dd.NumeroRiga;
                            }
                        }
                    }
                }

                if (nSucc == nRiga)
                {
                    CurrentRigaDDT.NumeroRiga = nRiga + 1000;
                }
                else
                {
                    int diff = (nSucc - nRiga) / 2;
                    if (diff == 0)
                        CurrentRigaDDT.NumeroRiga = SelectedRK.Righe.Max(x => x.NumeroRiga) + 1000;
                    else
                        CurrentRigaDDT.NumeroRiga = nRiga + diff;
                }
            }
            else
            {
                // With no selection, the base is 0 for an empty document, so the first line gets
                // 1000 and later ones 2000, 3000 and so on.
                int nUltimaRiga = 0;
                try
                {
                    if (SelectedRK.Righe.Count > 0)
                        nUltimaRiga = SelectedRK.Righe.Max(x => x.NumeroRiga);
               
                }
                catch (Exception ex)
                {
                    String exMessage = ex.InnerException.Message;
                }
                CurrentRigaDDT.NumeroRiga = nUltimaRiga + 1000;
            }

            CurrentRigaDDT.TipoRiga = "I";
            CurrentRigaDDT.IDArticolo = "";
            CurrentRigaDDT.Descrizione = "";
            CurrentRigaDDT.Aggiuntiva = "";
           
            // The line takes the document's year and number, and its IDMagazzino is set to the
            // agent code.
            CurrentRigaDDT.IDMagazzino = SelectedRK.CodiceAgente;
            CurrentRigaDDT.Anno = SelectedRK.Anno;
            CurrentRigaDDT.Numero = SelectedRK.Numero;
        }


        /// <summary>
        /// Reads the selected rows from the grid and asks for confirmation only if there is at
        /// least one.
        /// </summary>
        private async void onRemoveClick(MouseEventArgs args)
        {
            SelectedRows = await GridRigheDDT.GetSelectedRecordsAsync();
            if (SelectedRows.Count > 0)
            {
                RemoveDialogVisibility = true;
            }
            await InvokeAsync(StateHasChanged);
        }
        /// <summary>
        /// After confirmation, removes each snapshotted row from Righe, re-sorts and refreshes the
        /// grid, then recomputes the totals.
        /// </summary>
        private async void RemoveRigheDlgSiButtonClick(MouseEventArgs args)
        {
            RemoveDialogVisibility = false;
            MsgError = "";

            if (SelectedRows != null)
            {
                if (SelectedRows.Count > 0)
                {
                    foreach (DettaglioDDTVendita dd in SelectedRows)
                    {
                        SelectedRK.Righe.Remove(dd);
                    }
                    await GridRigheDDT.SortColumnAsync("NumeroRiga", Syncfusion.Blazor.Grids.SortDirection.Ascending);

                    await GridRigheDDT.Refresh(false);

                    CalcolaTotali();
                    await InvokeAsync(StateHasChanged);
                }
            }


        }
        /// <summary>
        /// Declining clears the grid selection and closes the confirmation dialog without changing
        /// any line.
        /// </summary>
        private async void RemoveRigheDlgNoButtonClick()
        {
            await GridRigheDDT.ClearSelectionAsync();
            RemoveDialogVisibility = false;
            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Clears every default header on the injected HttpClient and sets a bearer token from
        /// MauiProgram, then copies the user's code, name and role into this page.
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
        /// Returns to the list route with IntervalloDateFilter, leaving any unsaved changes behind.
        /// </summary>
        private void onBackPageClick(MouseEventArgs args)
        {
            NavManager.NavigateTo("ddtvendita/" + IntervalloDateFilter);
        }

        public void OnInvalidSubmitHandler()
        {
        }

        /// <summary>
        /// Saves SelectedRK: a new document is POSTed to api/DDTVendita, an existing one is PUT to
        /// api/DDTVendita/{Anno}/{Numero}. A non-success status and an exception give the same
        /// message. Any message shows the error dialog and keeps the page open, while a clean save
        /// navigates back to the list.
        /// </summary>
        public async void onValidSubmitHandler()
        {
            MsgError = "";

            if (fAddRecord == true)
            {
                try
                {
                    var response = await Http.PostAsJsonAsync("api/DDTVendita", SelectedRK);
                    if (!response.IsSuccessStatusCode)
                    {
                        MsgError = "Errore immissione DDT Vendita";
                    }
                }
                catch (Exception ex)
                {
                    MsgError = "Errore immissione DDT Vendita";
                }
            }
            else
            {
                try
                {
                    var response = await Http.PutAsJsonAsync("api/DDTVendita/" + SelectedRK.Anno.ToString() + "/" + SelectedRK.Numero, SelectedRK);
                    if (!response.IsSuccessStatusCode)
                    {
                        MsgError = "Errore aggiornamento DDT Vendita";
                    }
                }
                catch (Exception ex)
                {
                    MsgError = "Errore aggiornamento DDT Vendita";
                }

            }

            if (MsgError != "")
            { 
                ErrorDialogVisibility = true;
                await InvokeAsync(StateHasChanged);
            }
            else
            {
                NavManager.NavigateTo("ddtvendita/" + IntervalloDateFilter);
            }

        }



        /// <summary>
        /// Stores the chosen agent and reloads that agent's clients. For a new document it sets
        /// Numero one past the agent's last number for the year, so a returned 41 gives "42". The
        /// agent code then replaces the first segment of IntervalloDateFilter for the return route.
        /// </summary>
        public async void OnDDLAgentiValueChange(Syncfusion.Blazor.DropDowns.ChangeEventArgs<string, Agente> args)
        {
            if (args.Value != null)
            {
                SelectedRK.CodiceAgente = args.ItemData.Codice;

                SelectedRK.Agente = args.ItemData;

                ListaClienti = await Http.GetFromJsonAsync<List<Cliente>>("api/Clienti/GetAll/" + SelectedRK.CodiceAgente) ?? new List<Cliente>(); 

                if (fAddRecord==true)
                {
                    int nNumeroDDT = await Http.GetFromJsonAsync<int>("api/DDTVendita/GetLastDDTAgente/"+SelectedRK.Anno.ToString()+"/"+SelectedRK.CodiceAgente);
                    SelectedRK.Numero = (nNumeroDDT+1).ToString();
                }
                
                // IntervalloDateFilter must hold at least three segments here, as
                // OnInitializedAsync builds it.
                string[] array_old = IntervalloDateFilter.Split("|");
                IntervalloDateFilter = SelectedRK.CodiceAgente+"|"+array_old[1]+"|"+array_old[2];
                await InvokeAsync(StateHasChanged);

            }
        }

        /// <summary>
        /// Stores the chosen client, loads its addresses and preselects the first one if any, then
        /// loads the price list named by the client's IDListino for the article handlers.
        /// </summary>
        public async void OnDDLClientiValueChange(Syncfusion.Blazor.DropDowns.ChangeEventArgs<string, Cliente> args)
        {
            if (args.Value != null)
            {
                SelectedRK.CodiceCliente = args.ItemData.Codice;

                SelectedRK.Cliente = args.ItemData;

                ListaIndirizzi = await Http.GetFromJsonAsync<List<ClienteIndirizzo>>("api/ClientiIndirizzi/GetByCliente/" + SelectedRK.CodiceCliente) ?? new List<ClienteIndirizzo>(); 

                if (ListaIndirizzi.Count > 0)
                {

                    SelectedRK.CodiceIndirizzo = (ListaIndirizzi.FirstOrDefault() ?? new ClienteIndirizzo()).CodiceIndirizzo;
                }

                ArrayListini = await Http.GetFromJsonAsync<List<Listino>>("api/Listini/" + SelectedRK.Cliente.IDListino) ?? new List<Listino>();

                
                await InvokeAsync(StateHasChanged);
            }
        }

        private void ErrorDlgOKButtonClick()
        {
            ErrorDialogVisibility = false;
        }



        /// <summary>
        /// Sources for the dropdowns; ListaClienti and ListaIndirizzi are reloaded whenever the
        /// agent or client changes.
        /// </summary>
        protected List<Agente> ListaAgenti = new List<Agente>();
        protected List<Cliente> ListaClienti = new List<Cliente>();
        protected List<ClienteIndirizzo> ListaIndirizzi = new List<ClienteIndirizzo>();
        protected List<Corriere> ListaCorrieri = new List<Corriere>();
        /// <summary>
        /// Rebuilt by the article handlers with exactly two entries, the current article's first
        /// and second unit.
        /// </summary>
        public List<CodiceDescrizione> ArrayUM = new List<CodiceDescrizione>();
        /// <summary>
        /// Fixed code lists filled once in OnInitializedAsync: line types I, O and D here, and
        /// transport modes M, D and V in the list below.
        /// </summary>
        public List<CodiceDescrizione> ArrayTipiRiga = new List<CodiceDescrizione>();
        public List<CodiceDescrizione> ListaTrasportoTrasportoACura = new List<CodiceDescrizione>();


        /// <summary>
        /// False only while editing a document found by its key, so its number cannot be changed.
        /// </summary>
        bool NumeroEnabled = true;

        /// <summary>
        /// Header rules for DDTVendita: agent, client, date, number and transport mode must be
        /// non-empty, and Righe must contain at least one line.
        /// </summary>
        public class DDTValidator : AbstractValidator<Models.DDTVendita>
        {
            public DDTValidator()
            {
                RuleFor(ddt => ddt.CodiceAgente).NotEmpty().WithMessage("Deve essere selezionato un Agente");
                RuleFor(ddt => ddt.CodiceCliente).NotEmpty().WithMessage("Deve essere selezionato un Cliente");
                RuleFor(ddt => ddt.Data).NotEmpty().WithMessage("Deve essere Impostata una Data DDT");
                RuleFor(ddt => ddt.Numero).NotEmpty().WithMessage("Deve essere Impostato una Numero DDT");
                RuleFor(ddt => ddt.Righe).NotEmpty().WithMessage("Deve esistere almeno una riga nel DDT");
                RuleFor(ddt => ddt.TrasportoACura).NotEmpty().WithMessage("Deve essere selezionato una modalita di Trasporto");
            }
        }
    }
}
