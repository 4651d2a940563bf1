/*
 * Drives a page that creates or edits a return transport document (header plus detail lines)
 * through an HTTP API. On initialization it sets the bearer token and loads articles, suppliers
 * and carriers along with fixed lookup lists. It then reads ParameterID to either load an existing
 * document by year and number or prepare a new one numbered after the last one of the current
 * year. A line dialog works on CurrentRigaDDT. New lines get spaced-out NumeroRiga values so they
 * can be slotted between existing rows, and edits are copied back into the matching row. Every
 * add, edit or removal re-sorts the grid and recomputes totals through CalcolaTotali, and a valid
 * submit posts or puts the whole document.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Syncfusion.Blazor.Grids;
using Microsoft.JSInterop;
using Syncfusion.Blazor.Calendars;
using Models;
using Syncfusion.Blazor.DropDowns;
using Syncfusion.Blazor.Popups;
using SolmeRo.Components.Layout;
using System.Text.Json;
using System.Net.Http.Json;
using System.Net.Http;
using Microsoft.AspNetCore.Components.Forms;
using FluentValidation;
using SolmeRo.Helpers;
using System.Linq;
using Syncfusion.Blazor.Inputs;
using Syncfusion.Blazor.Spinner;
using Blazored.FluentValidation;
using Microsoft.AspNetCore.Components.Forms.Mapping;

namespace SolmeRo.Components.Pages.Reserved.DDTReso
{
    public partial class AddEditDDTResoPage : ComponentBase
    {
        [Inject]
        private IJSRuntime JS { get; set; }

        [Inject]
        NavigationManager NavManager { get; set; } = null!;

        [Inject]
        HttpClient Http { get; set; }

        /// <summary>
        /// The document being edited. It is null until OnInitializedAsync assigns it, and every
        /// handler below dereferences it.
        /// </summary>
        protected Models.DDTReso? SelectedRK { get; set; }

        [Parameter]
        public string ParameterID { get; set; } = string.Empty;

        private DialogEffect animationEffect = DialogEffect.Zoom;
        /// <summary>
        /// The handlers below read this grid's selection and call sort and refresh on it.
        /// </summary>
        private SfGrid<DettaglioDDTReso> GridRigheDDT = new SfGrid<DettaglioDDTReso>();

        private DDTValidator DDTResoValidation = new DDTValidator();

        public string UserRole { get; set; } = string.Empty;
        public string CodiceUtente { get; set; } = string.Empty;
        public string UserName { get; set; } = string.Empty;

        private string MsgError = "";
        public string DataBaseId { get; set; } = string.Empty;

        /// <summary>
        /// Article handlers move focus here once a line has been filled from an article, so
        /// quantity is typed next.
        /// </summary>
        SfNumericTextBox<double> txtQta = new SfNumericTextBox<double>();

        List<Articolo> ArrayArticoli { get; set; } = new List<Articolo>();
        Articolo SelectedArticolo { get; set; } = new Articolo();

        protected DettaglioDDTReso CurrentRigaDDT { get; set; } = new DettaglioDDTReso();
        protected List<DettaglioDDTReso> SelectedRows { get; set; } = new List<DettaglioDDTReso>();
        protected string HeaderDialogRigaDDT = "";
        protected List<Fornitore> ListaFornitori = new List<Fornitore>();
        protected List<Corriere> ListaCorrieri = new List<Corriere>();

        /// <summary>
        /// Selects POST (true) or PUT (false) in onValidSubmitHandler.
        /// </summary>
        public bool fAddRecord = true;

        public bool RemoveDialogVisibility = false;
        public bool ErrorDialogVisibility = false;

        public int ActiveTab;

        /// <summary>
        /// 1 means the line dialog adds a new row; 2 means it edits an existing one.
        /// OnRigaDDTBtnOKClick branches on this value.
        /// </summary>
        public int nAddEditRigaDDT = 1;

        private bool AddEditRigaDDTVisible = false;

        /// <summary>
        /// Rebuilt whenever an article is picked or a row is opened. It holds that article's IDUm1
        /// and IDUm2 codes, using empty strings for missing ones.
        /// </summary>
        public List<CodiceDescrizione> ArrayUM = new List<CodiceDescrizione>();
        public List<CodiceDescrizione> ArrayTipiRiga = new List<CodiceDescrizione>();
        public List<CodiceDescrizione> ListaTrasportoTrasportoACura = new List<CodiceDescrizione>();

        /// <summary>
        /// False only when an existing document was found, which keeps its number from being
        /// changed.
        /// </summary>
        private bool NumeroEnabled = true;

        protected override async Task OnInitializedAsync()
        {
            // Runs first because it puts the Authorization header on the shared client that every
            // request below uses.
            SetHttpTokenAndDb();
            var result = await Http.GetFromJsonAsync<List<Articolo>>($"api/Articoli/GetAll/**");
            // A null response body becomes an empty list, so later lookups by ID simply find
            // nothing.
            ArrayArticoli = result ?? new List<Articolo>();

            // Line types. OnRigaDDTBtnOKClick treats "D" lines as description-only and checks
            // every other code as a priced article line.
            CodiceDescrizione tr1 = new CodiceDescrizione()
            {
                Codice = "I",
                Descrizione = "Importo"
            };
            CodiceDescrizione tr2 = new CodiceDescrizione()
            {
                Codice = "O",
                Descrizione = "Omaggio"
            };
            CodiceDescrizione tr3 = new CodiceDescrizione()
            {
                Codice = "D",
                Descrizione = "Descrizione"
            };
            ArrayTipiRiga.Add(tr1);
            ArrayTipiRiga.Add(tr2);
            ArrayTipiRiga.Add(tr3);

            var fornresult = await Http.GetFromJsonAsync<List<Fornitore>>($"api/Fornitori/GetAll/**");
            ListaFornitori = fornresult ?? new List<Fornitore>();

            var corrresult = await Http.GetFromJsonAsync<List<Corriere>>($"api/Corrieri");
            ListaCorrieri = corrresult ?? new List<Corriere>();

            CodiceDescrizione cd1 = new CodiceDescrizione()
            {
                Codice = "M",
                Descrizione = "Mittente"
            };
            CodiceDescrizione cd2 = new CodiceDescrizione()
            {
                Codice = "D",
                Descrizione = "Destinatario"
            };

            CodiceDescrizione cd3 = new CodiceDescrizione()
            {
                Codice = "V",
                Descrizione = "Vettore"
            };

            ListaTrasportoTrasportoACura.Add(cd1);
            ListaTrasportoTrasportoACura.Add(cd2);
            ListaTrasportoTrasportoACura.Add(cd3);

            // With "NEW" only index 0 is read. Any other value needs at least three parts, or
            // indexing below throws.
            string[] array_param = ParameterID.Split("|");
            if (array_param[0] != "NEW")
            {
                NumeroEnabled = false;
                // Quotes are stripped before the values are used both in the URL and in the match
                // check.
                array_param[1] = array_param[1].Replace("'", "");
                array_param[2] = array_param[2].Replace("'", "");
                Models.DDTReso ddtResult;
                // Requests api/DDTReso/{year}/{number}. A null body becomes an empty document,
                // which then fails the match below.
                ddtResult = await Http.GetFromJsonAsync<Models.DDTReso>($"api/DDTReso/" + array_param[1] + "/" + array_param[2]) ?? new Models.DDTReso();
                // The loaded document is accepted only when its number and year equal the
                // requested ones; otherwise the page falls back to new-document mode. Int32.Parse
                // throws on a non-numeric year.
                if (ddtResult.Numero == array_param[2] && ddtResult.Anno == Int32.Parse(array_param[1]))
                {
                    fAddRecord = false;
                    SelectedRK = new Models.DDTReso();
                    // Properties are copied into a fresh instance instead of keeping ddtResult
                    // itself.
                    MapHelper.CopyPropertiesTo(ddtResult, SelectedRK);
                }
                else
                {
                    SelectedRK = new Models.DDTReso();
                    fAddRecord = true;
                    NumeroEnabled = true;
                    SelectedRK.Data = DateTime.Today;
                    SelectedRK.Anno = DateTime.Today.Year;

                    // The new number is the last number for the year plus one; for example, 41
                    // returned gives Numero "42".
                    var LastDdtReso = await Http.GetFromJsonAsync<int>($"api/DDTReso/GetLastDDTReso/" + SelectedRK.Anno.ToString());
                    SelectedRK.Numero = (LastDdtReso + 1).ToString();

                    SelectedRK.Righe = new List<DettaglioDDTReso>();

                }
            }

            else
            {
                NumeroEnabled = true;
                SelectedRK = new Models.DDTReso();
                fAddRecord = true;
                SelectedRK.Data = DateTime.Today;
                SelectedRK.Anno = DateTime.Today.Year;
                var LastDdtReso = await Http.GetFromJsonAsync<int>($"api/DDTReso/GetLastDDTReso/" + SelectedRK.Anno.ToString());
                SelectedRK.Numero = (LastDdtReso + 1).ToString();
                SelectedRK.Righe = new List<DettaglioDDTReso>();
            }

            // Called on both paths so the header totals match the loaded or empty line list.
            CalcolaTotali();

            await InvokeAsync(StateHasChanged);

        }


        /// <summary>
        /// Recomputes line count and header totals from every row regardless of TipoRiga. For each
        /// row, merce is Quantita × Prezzo and VAT is merce × IVA / 100. For example, 3 × 10.0 at
        /// IVA 22 adds 30 to TotaleMerce and 6.6 to TotaleIVA, giving TotaleDDT 36.6. SelectedRK
        /// and its Righe must be non-null.
        /// </summary>
        private void CalcolaTotali()
        {
            SelectedRK.NumeroRighe = SelectedRK.Righe.Count;
            double dTotaleMerce = 0;
            double dTotaleIVA = 0;
            foreach(var r in SelectedRK.Righe)
            {
                double dTotaleRiga = (r.Quantita * r.Prezzo);
                double dTotaleIVARiga = dTotaleRiga * r.IVA/100;
                dTotaleMerce = dTotaleMerce + dTotaleRiga;
                dTotaleIVA = dTotaleIVA + dTotaleIVARiga;
            }
            SelectedRK.TotaleMerce = dTotaleMerce;
            SelectedRK.TotaleIVA = dTotaleIVA;
            SelectedRK.TotaleDDT = dTotaleMerce + dTotaleIVA;
        }


        /// <summary>
        /// Fills the dialog line from the article whose ID exactly equals the typed value. Empty
        /// input or an unmatched ID leaves the line unchanged.
        /// </summary>
        private async void  IDArticoloChanged(ChangedEventArgs arg)
        {
            if (arg.Value != string.Empty)
            {
                var article = ArrayArticoli.Where(a => a.ID == arg.Value).FirstOrDefault() ?? new Articolo();
                if (article.ID == arg.Value)
                {
                    CurrentRigaDDT.IDArticolo = article.ID ;
                    CurrentRigaDDT.Descrizione = article.Descrizione;

                    CurrentRigaDDT.IDUm = article.IDUm1 ?? string.Empty;
                    CurrentRigaDDT.Aggiuntiva = article.Aggiuntiva ?? "";

                    // The unit list is replaced so the unit picker offers only this article's two
                    // units.
                    ArrayUM.Clear();
                    CodiceDescrizione cd1 = new CodiceDescrizione()
                    {
                        Codice = article.IDUm1 ?? "",
                        Descrizione = article.IDUm1 ?? ""
                    };
                    CodiceDescrizione cd2 = new CodiceDescrizione()
                    {
                        Codice = article.IDUm2 ?? "",
                        Descrizione = article.IDUm2 ?? ""
                    };
                    ArrayUM.Add(cd1);
                    ArrayUM.Add(cd2);
                    // Picking an article always resets the line type to "I", even if "O" or "D"
                    // was chosen before.
                    CurrentRigaDDT.TipoRiga = "I";
                    // The price round-trips CostoBase through its string form into a double. IVA
                    // is parsed from IDTipoIVA (with "0" when null), so a non-numeric code throws
                    // here.
                    CurrentRigaDDT.Prezzo = double.Parse(article.CostoBase.ToString());
                    CurrentRigaDDT.IVA = double.Parse(article.IDTipoIVA ?? "0");

                    await txtQta.FocusAsync();

                    await InvokeAsync(StateHasChanged);
                }
            }


        }
        /// <summary>
        /// Does the same fill as IDArticoloChanged but is driven by the dropdown selection. ID and
        /// description come from ItemData, while units, extra text, price and VAT come from the
        /// ArrayArticoli entry. If that entry is missing, an empty article is used and those fields
        /// come out blank or zero.
        /// </summary>
        private async void ArticoloValueChangeHandler(ChangeEventArgs<string, Articolo> args)
        {
            if (args.Value != null && args.ItemData != null)
            {
                CurrentRigaDDT.IDArticolo = args.ItemData.ID;
                CurrentRigaDDT.Descrizione = args.ItemData.Descrizione;
                var article = ArrayArticoli.Where(a => a.ID == args.ItemData.ID).FirstOrDefault() ?? new Articolo();
                CurrentRigaDDT.IDUm = article.IDUm1 ?? string.Empty;
                CurrentRigaDDT.Aggiuntiva = article.Aggiuntiva ?? "";

                ArrayUM.Clear();
                CodiceDescrizione cd1 = new CodiceDescrizione()
                {
                    Codice = article.IDUm1 ?? "",
                    Descrizione = article.IDUm1 ?? ""
                };
                CodiceDescrizione cd2 = new CodiceDescrizione()
                {
                    Codice = article.IDUm2 ?? "",
                    Descrizione = article.IDUm2 ?? ""
                };
                ArrayUM.Add(cd1);
                ArrayUM.Add(cd2);

                CurrentRigaDDT.TipoRiga = "I";
                CurrentRigaDDT.Prezzo = double.Parse(article.CostoBase.ToString());
                CurrentRigaDDT.IVA = double.Parse(article.IDTipoIVA ?? "0");

                await txtQta.FocusAsync();

                await InvokeAsync(StateHasChanged);

            }
        }

        /// <summary>
        /// Commits the dialog line. "D" lines need only a description. Other types need article,
        /// unit, description, a quantity and price above zero, and IVA of zero or more. If any
        /// check fails, nothing happens and the dialog stays open without a message.
        /// </summary>
        private async void OnRigaDDTBtnOKClick()
        {

            bool RigaDDTValid = true;

            if (CurrentRigaDDT.TipoRiga == "D")
            {
                if (CurrentRigaDDT.Descrizione == string.Empty)
                { RigaDDTValid = false; }
            }
            else
            {
                if (CurrentRigaDDT.IDArticolo == string.Empty)
                { RigaDDTValid = false; }
                if (CurrentRigaDDT.IDUm == string.Empty)
                { RigaDDTValid = false; }
                if (CurrentRigaDDT.Descrizione == string.Empty)
                { RigaDDTValid = false; }
                if (CurrentRigaDDT.Quantita <= 0)
                { RigaDDTValid = false; }
                if (CurrentRigaDDT.Prezzo <= 0)
                { RigaDDTValid = false; }
                if (CurrentRigaDDT.IVA < 0)
                { RigaDDTValid = false; }
            }

            if (RigaDDTValid)
            {
                // Add mode appends this very instance and immediately prepares a new line, leaving
                // the dialog open for the next entry. Edit mode closes the dialog and copies
                // fields into the row with the same NumeroRiga.
                if (nAddEditRigaDDT == 1)
                {
                    SelectedRK.Righe.Add(CurrentRigaDDT);
                    InitializeCurrentRiga();
                }
                else
                {
                    AddEditRigaDDTVisible = false;
                    // Matching is by NumeroRiga only, so with duplicate numbers only the first
                    // such row is updated.
                    DettaglioDDTReso? DDTRigaMod = SelectedRK.Righe.Where(r => r.NumeroRiga == CurrentRigaDDT.NumeroRiga).FirstOrDefault();
                    if (DDTRigaMod != null)
                    {
                        DDTRigaMod.TipoRiga = CurrentRigaDDT.TipoRiga;
                        DDTRigaMod.IDArticolo = CurrentRigaDDT.IDArticolo;
                        DDTRigaMod.Descrizione = CurrentRigaDDT.Descrizione;
                        DDTRigaMod.Aggiuntiva = CurrentRigaDDT.Aggiuntiva;
                        DDTRigaMod.IDUm = CurrentRigaDDT.IDUm;
                        DDTRigaMod.Quantita = CurrentRigaDDT.Quantita;
                        DDTRigaMod.Prezzo = CurrentRigaDDT.Prezzo;
                        DDTRigaMod.IVA = CurrentRigaDDT.IVA;
                    }
                }

                // Sorting by NumeroRiga places a line numbered between two neighbours in its
                // position, then totals are refreshed.
                await GridRigheDDT.SortColumnAsync("NumeroRiga", SortDirection.Ascending);
                await GridRigheDDT.Refresh(false);
                CalcolaTotali();
                await InvokeAsync(StateHasChanged);
            }
        }
        private void OnRigaDDTBtnCancelClick()
        {
            AddEditRigaDDTVisible = false;
        }

        public void RigaDDTDoubleClickHandler(RecordDoubleClickEventArgs<DettaglioDDTReso> args)
        {
            // Switches the dialog to edit mode, which OnRigaDDTBtnOKClick uses to update rather
            // than append.
            nAddEditRigaDDT = 2;
            // The dialog edits a copy of the grid's row, and the unit list is rebuilt from that
            // row's article.
            CurrentRigaDDT = new DettaglioDDTReso();
            MapHelper.CopyPropertiesTo(args.RowData, CurrentRigaDDT);
            // If the row's article is no longer in ArrayArticoli, the empty fallback gives two
            // empty unit entries.
            SelectedArticolo = ArrayArticoli.Where(a => a.ID == CurrentRigaDDT.IDArticolo).FirstOrDefault() ?? new Articolo();
            ArrayUM.Clear();
            CodiceDescrizione cd1 = new CodiceDescrizione()
            {
                Codice = SelectedArticolo.IDUm1 ?? "",
                Descrizione = SelectedArticolo.IDUm1 ?? ""
            };
            CodiceDescrizione cd2 = new CodiceDescrizione()
            {
                Codice = SelectedArticolo.IDUm2 ?? "",
                Descrizione = SelectedArticolo.IDUm2 ?? ""
            };
            ArrayUM.Add(cd1);
            ArrayUM.Add(cd2);
            HeaderDialogRigaDDT = "Modifica riga DDT";
            AddEditRigaDDTVisible = true;
        }

        /// <summary>
        /// Lines may be added only after supplier and document number are set; both are compared
        /// with an empty string. Otherwise the error dialog explains why.
        /// </summary>
        private void onAddClick(MouseEventArgs args)
        {
            if (SelectedRK.CodiceFornitore == string.Empty || SelectedRK.Numero == string.Empty)
            {
                MsgError = "Selezionare un  Fornitore / N. DDT. prima di aggiungere righe al DDT";
                ErrorDialogVisibility = true;
                InvokeAsync(StateHasChanged);
            }
            else
            {
                InitializeCurrentRiga();
                AddEditRigaDDTVisible = true;
            }
        }

        /// <summary>
        /// Resets CurrentRigaDDT for a new line and picks its NumeroRiga. When a row is selected,
        /// the new number sits halfway to the next higher number. With rows 1000 and 2000 and 1000
        /// selected, the next is 2000, Dif is 500 and the new line gets 1500. Selecting the last
        /// row, 2000, gives 3000.
        /// </summary>
        private void InitializeCurrentRiga()
        {
            nAddEditRigaDDT = 1;
            CurrentRigaDDT = new DettaglioDDTReso();
            HeaderDialogRigaDDT = "Nuova riga DDT";
            SelectedArticolo = new Articolo();
            ////sulla griglia se ho selezionato posiziono la riga di nuovo vicino alla selezione
            if (GridRigheDDT.SelectedRecords.Count > 0)
            {

                // Scans all rows for the smallest NumeroRiga above the selected one. If it stays
                // equal to the selection, no row follows it.
                int NrRigaSelezionata = GridRigheDDT.SelectedRecords[0].NumeroRiga;
                int NrRigaSucc = NrRigaSelezionata;
                foreach (var RigaDDT in SelectedRK.Righe)
                {
                    if (RigaDDT.NumeroRiga > NrRigaSelezionata)
                    {
                        if (NrRigaSucc == NrRigaSelezionata)
                        {
                            NrRigaSucc = RigaDDT.NumeroRiga;
                        }
                        else
                        {
                            if (NrRigaSucc > RigaDDT.NumeroRiga)
                            {
                                NrRigaSucc = RigaDDT.NumeroRiga;
                            }
                        }
                    }
                }

                if (NrRigaSucc == NrRigaSelezionata)
                {
                    CurrentRigaDDT.NumeroRiga = NrRigaSelezionata + 1000;
                }
                else
                {
                    // Integer halving. For example, neighbours 1000 and 1001 give Dif 0, so the
                    // max-plus-1000 branch is used instead.
                    int Dif = (NrRigaSucc - NrRigaSelezionata) / 2;
                    // With no free number in between, the new line goes after the last row.
                    if (Dif == 0)
                        CurrentRigaDDT.NumeroRiga = SelectedRK.Righe.Max(x => x.NumeroRiga) + 1000;
                    else
                        CurrentRigaDDT.NumeroRiga = NrRigaSelezionata + Dif;
                }

            }
            else
            {
                // Without a selection, the new line goes 1000 after the highest number, which is
                // 1000 for an empty list.
                int NrRigaMax = 0;
                try
                {
                    if (SelectedRK.Righe.Count > 0)
                    {
                        NrRigaMax = SelectedRK.Righe.Max(x => x.NumeroRiga);
                    }
                }
                catch (Exception ex)
                {
                    var msg = ex.InnerException.Message;
                }
                CurrentRigaDDT.NumeroRiga = NrRigaMax + 1000;
            }
            // The default type is "I", and year and number are copied from the header so the line
            // carries its document's key.
            CurrentRigaDDT.TipoRiga = "I";
            CurrentRigaDDT.IDArticolo = "";
            CurrentRigaDDT.Descrizione = "";
            CurrentRigaDDT.Aggiuntiva = "";
            CurrentRigaDDT.IDMagazzino = "0";
            CurrentRigaDDT.Anno = SelectedRK.Anno;
            CurrentRigaDDT.Numero = SelectedRK.Numero;
        }

        private async void onRemoveClick(MouseEventArgs args)
        {
            // Captures the current selection for the confirmation dialog. With nothing selected,
            // the dialog is not shown.
            SelectedRows = await GridRigheDDT.GetSelectedRecordsAsync();
            if (SelectedRows.Count > 0)
            {
                RemoveDialogVisibility = true;
            }


            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Removes every captured row from Righe via List.Remove, which matches with the element
        /// type's Equals. It then re-sorts, refreshes and recomputes the totals.
        /// </summary>
        private async void RemoveRigheDlgSiButtonClick(MouseEventArgs args)
        {
            RemoveDialogVisibility = false;
            MsgError = "";
            if (SelectedRows != null)
            {
                if (SelectedRows.Count > 0)
                {
                    foreach (var RigaDDT in SelectedRows)
                    {
                        SelectedRK.Righe.Remove(RigaDDT);
                    }
                    await GridRigheDDT.SortColumnAsync("NumeroRiga", SortDirection.Ascending);
                    await GridRigheDDT.Refresh(false);
                    CalcolaTotali();
                    await InvokeAsync(StateHasChanged);
                }
            }
        
}

        private async void RemoveRigheDlgNoButtonClick()
        {
            // Cancelling the removal also clears the grid selection.
            await GridRigheDDT.ClearSelectionAsync();
            RemoveDialogVisibility = false;
            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Clears every default header on the injected client before setting the bearer token from
        /// MauiProgram.UserToken. This way the client carries exactly this Authorization value. It
        /// also copies the user code, name and role from MauiProgram.
        /// </summary>
        protected void SetHttpTokenAndDb()
        {
            Http.DefaultRequestHeaders.Clear();
            Http.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("bearer", MauiProgram.UserToken);
            CodiceUtente = MauiProgram.Codice;
            UserName = MauiProgram.UserName;
            UserRole = MauiProgram.UserRole;
        }

        private void onBackPageClick(MouseEventArgs args)
        {

            // Returns to the list page without saving anything.
            NavManager.NavigateTo("DDTReso");

        }
        public void OnInvalidSubmitHandler()
        {
        }
        /// <summary>
        /// Sends the whole document, including its lines. New documents are POSTed to api/DDTReso;
        /// existing ones are PUT to api/DDTReso/{Anno}/{Numero}. A non-success status or an
        /// exception sets MsgError and opens the error dialog. Success navigates back to the list.
        /// </summary>
        public async void onValidSubmitHandler()
        {
                MsgError = "";
                if (fAddRecord)
                {
                    HttpResponseMessage AddUpdResult = new HttpResponseMessage();
                    try
                    {
                        AddUpdResult = await Http.PostAsJsonAsync($"api/DDTReso", SelectedRK);

                        if (!AddUpdResult.IsSuccessStatusCode)
                        {
                            MsgError = "Errore immissione DDT Reso";
                        }
                    }
                    catch (Exception)
                    {
                        MsgError = "Errore immissione DDT Reso";
                    }
                }
                else
                {
                    HttpResponseMessage AddUpdResult = new HttpResponseMessage();
                    try
                    {
                        AddUpdResult = await Http.PutAsJsonAsync($"api/DDTReso/" + SelectedRK.Anno.ToString() + "/" + SelectedRK.Numero, SelectedRK);

                        if (!AddUpdResult.IsSuccessStatusCode)
                        {
                            MsgError = "Errore aggiornamento DDT Reso";
                        }
                    }
                    catch (Exception)
                    {
                        MsgError = "Errore aggiornamento DDT Reso";
                    }
                }

                if (MsgError != "")
                {
                    ErrorDialogVisibility = true;
                    await InvokeAsync(StateHasChanged);
                }
                else
                {
                    NavManager.NavigateTo("DDTReso");
                }
        }


        /// <summary>
        /// Stores both the code and the selected supplier object on the document. A null value
        /// leaves the previous supplier in place.
        /// </summary>
        public async void OnDDLFornitoriValueChange(ChangeEventArgs<string, Fornitore> args)
        {

            if (args.Value != null)
            {
                SelectedRK.CodiceFornitore = args.Value;
                SelectedRK.Fornitore = args.ItemData;
                await InvokeAsync(StateHasChanged);
            }
        }

        /// <summary>
        /// Only hides the dialog; MsgError keeps its text until the next submit or removal resets
        /// it.
        /// </summary>
        private void ErrorDlgOKButtonClick()
        {
            ErrorDialogVisibility = false;
        }

        #region DDTValidator

        /// <summary>
        /// FluentValidation rules for the header: supplier, date, number and at least one line are
        /// required. For the date, NotEmpty fails on the type's default value, so an unset date is
        /// rejected. The Righe rule means a document with no lines cannot pass.
        /// </summary>
        public class DDTValidator : AbstractValidator<Models.DDTReso>
        {
            public DDTValidator()
            {
                RuleFor(ddt => ddt.CodiceFornitore)
                    .NotEmpty().WithMessage("Deve essere selezionato un Fornitore");

                RuleFor(ddt => ddt.Data)
                .NotEmpty().WithMessage("Deve essere Impostata una Data DDT");

                RuleFor(ddt => ddt.Numero)
                .NotEmpty().WithMessage("Deve essere Impostato una Numero DDT");

                RuleFor(ddt => ddt.Righe)
                    .NotEmpty().WithMessage("Deve esistere almeno una riga nel DDT");

            }
        }
        #endregion

    }
}
