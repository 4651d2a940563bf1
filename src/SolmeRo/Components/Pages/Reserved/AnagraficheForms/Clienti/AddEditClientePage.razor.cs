/*
 * Loads, edits and saves a customer record and manages the deletion of its addresses.
 * OnInitializedAsync first puts the bearer token on the shared HttpClient. It then fills the
 * lookup lists and reads ParameterID to choose add or edit mode, which it stores in fAddRecord and
 * SelectedRK. onValidSubmitHandler posts or puts SelectedRK and then either shows the error dialog
 * or goes back to the customer list for CodiceAgente. Address create and edit happen on a separate
 * route, while removal goes through a confirmation dialog, per-row deletes and a reload of
 * SelectedRK.Indirizzi.
 */
using SolmeRo.Helpers;
using FluentValidation;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Models;
using Newtonsoft.Json;
using Syncfusion.Blazor.DataForm;
using Syncfusion.Blazor.DropDowns;
using Syncfusion.Blazor.Grids;
using Syncfusion.Blazor.Inputs;
using Syncfusion.Blazor.Navigations;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using Environment = System.Environment;

namespace SolmeRo.Components.Pages.Reserved.AnagraficheForms.Clienti
{
    public partial class AddEditClientePage
    {
        /// <summary>
        /// Either starts with "NEW", or has a second '|'-separated segment holding the customer
        /// code, possibly wrapped in single quotes. Outside "NEW", a value with no '|' leaves
        /// array_param with one element, and reading array_param[1] then throws.
        /// </summary>
        [Parameter]
        public string ParameterID { get; set; } = string.Empty;

        [Inject]
        private IJSRuntime JS { get; set; }

        [Inject]
        private NavigationManager NavManager { get; set; }

        [Inject]
        private HttpClient Http { get; set; }

        /// <summary>
        /// These four fields are filled from the MauiProgram static values by SetHttpTokenAndDb.
        /// </summary>
        public string UserRole { get; set; } = string.Empty;
        public string CodiceUtente { get; set; } = string.Empty;
        public string UserName { get; set; } = string.Empty;
        public string CodiceAgente { get; set; } = string.Empty;

        /// <summary>
        /// Text for the error dialog; an empty string after a save or delete means the operation
        /// succeeded.
        /// </summary>
        private string strMsgError = "";

        public List<CondizionePagamento> ArrayPagamenti { get; set; } = new List<CondizionePagamento>();
        public List<CategoriaClienti> ArrayCategorie { get; set; } = new List<CategoriaClienti>();
        public List<TestataListino> ArrayTestateListini { get; set; } = new List<TestataListino>();
        public List<Agente> ArrayAgenti { get; set; } = new List<Agente>();
        public List<Banca> ArrayBanche { get; set; } = new List<Banca>();
        public List<Corriere> ArrayCorrieri { get; set; } = new List<Corriere>();

        private FluentValidator ClienteValidation { get; set; }

        /// <summary>
        /// Component reference used to read and clear the selected address rows.
        /// </summary>
        private SfGrid<ClienteIndirizzo> GridIndirizzi;
        /// <summary>
        /// The record being edited; in edit mode it is a separate copy of the fetched customer, so
        /// the fetched instance is not modified.
        /// </summary>
        public Cliente SelectedRK { get; set; } 
        /// <summary>
        /// Captured when remove is clicked and consumed when the removal is confirmed.
        /// </summary>
        public List<ClienteIndirizzo> SelectedRowsIndirizzi { get; set; }
        /// <summary>
        /// Chooses POST (true) or PUT (false) on save.
        /// </summary>
        public bool fAddRecord = true;
        /// <summary>
        /// Accumulates per-row delete failures before they are copied into strMsgError.
        /// </summary>
        private string MsgError = "";
        public bool ErrorDialogVisibility = false;
        public bool RemoveDialogVisibility = false;
        public int ActiveTab;

        protected override async Task OnInitializedAsync()
        {
            // Must run before the first request, because every call below relies on the
            // authorization header it sets.
            SetHttpTokenAndDb();

            // Each lookup falls back to an empty list when the response body deserializes to null;
            // an HTTP failure still throws out of initialization.
            ArrayBanche = await Http.GetFromJsonAsync<List<Banca>>("api/Banche") ?? new List<Banca>();
            ArrayCorrieri = await Http.GetFromJsonAsync<List<Corriere>>("api/Corrieri") ?? new List<Corriere>();

            ArrayPagamenti = await Http.GetFromJsonAsync<List<CondizionePagamento>>("api/CondizioniPagamento") ?? new List<CondizionePagamento>();
            ArrayCategorie = await Http.GetFromJsonAsync<List<CategoriaClienti>>("api/CategorieClienti") ?? new List<CategoriaClienti>();

            ArrayTestateListini = await Http.GetFromJsonAsync<List<TestataListino>>("api/TestateListini/GetAll/0|") ?? new List<TestataListino>();
            ArrayAgenti = await Http.GetFromJsonAsync<List<Agente>>("api/Agenti/GetAll/NO_CHECK") ?? new List<Agente>();    

            string[] array_param = ParameterID.Split("|");

            // Any first segment other than "NEW" tries to load an existing customer.
            if (array_param[0] != "NEW")
            {
                // Strips quotes so that, for example, "'C001'" becomes "C001" before it is used in
                // the URL and in the comparison below.
                array_param[1] = array_param[1].Replace("'", "");

                var existingRK = await Http.GetFromJsonAsync<Cliente>("api/Clienti/" + array_param[1]) ?? new Cliente();

                // The price-list description is not taken from the fetched record; it is looked up
                // by IDListino among the headers loaded above, and an unmatched ID yields an empty
                // description.
                var list = ArrayTestateListini.Where(l => l.IDListino == existingRK.IDListino).FirstOrDefault() ?? new TestataListino();
                existingRK.DescrizioneListino = list.Descrizione ?? string.Empty;

                // Edit mode only when the server returns the same code that was requested; a null
                // body becomes an empty Cliente, fails this test and falls to add mode with a
                // blank record.
                if (existingRK.Codice == array_param[1])
                {
                    fAddRecord = false;
                    SelectedRK = new Cliente();
                    existingRK.CopyPropertiesTo(SelectedRK);
                }
                else {

                    SelectedRK = new Cliente();
                    fAddRecord = true; 
                    }
            }
            else
            {
                SelectedRK = new Cliente();
                fAddRecord = true;
            }

            await InvokeAsync(StateHasChanged);
        }

        //--------------------------------------------------------
        //  Gestione pagina
        //--------------------------------------------------------

        protected void SetHttpTokenAndDb()
        {
            // Clear removes every default header on the injected client, not just Authorization,
            // before the bearer token is set.
            Http.DefaultRequestHeaders.Clear();
            Http.DefaultRequestHeaders.Authorization =
            new AuthenticationHeaderValue("bearer", MauiProgram.UserToken);

            CodiceUtente = MauiProgram.Codice;
            UserName = MauiProgram.UserName;
            UserRole = MauiProgram.UserRole;

            // Role "U" maps to agent code "0"; any other role uses the user's own code, which then
            // selects the customer list route on return.
            if (UserRole == "U")
                CodiceAgente = "0";
            else
                CodiceAgente = CodiceUtente;
           
        }

        //--------------------------------------------------------
        //  Gestione Form Cliente 
        //--------------------------------------------------------

        private void onBackPageClick(MouseEventArgs args)
        {
            NavManager.NavigateTo("clienti/" + CodiceAgente);
        }

        public void OnInvalidSubmitHandler()
        {
        }

        /// <summary>
        /// Declared async void, so callers cannot await it. Request exceptions are caught inside,
        /// and both HTTP failure and exception produce the same message.
        /// </summary>
        private async void onValidSubmitHandler()
        {
            strMsgError = "";

            if (fAddRecord)
            {
                try
                {
                    var response = await Http.PostAsJsonAsync("api/Clienti", SelectedRK);
                    if (!response.IsSuccessStatusCode)
                        strMsgError = "Errore immissione Cliente: " + SelectedRK.RagioneSociale;
                }
                catch (Exception)
                {
                    strMsgError = "Errore immissione Cliente: " + SelectedRK.RagioneSociale;
                }
            }
            else
            {
                try
                {
                    // Updates are addressed by SelectedRK.Codice, so the code in the record
                    // identifies which customer is replaced.
                    var response = await Http.PutAsJsonAsync("api/Clienti/" + SelectedRK.Codice, SelectedRK);
                    if (!response.IsSuccessStatusCode)
                        strMsgError = "Errore aggiornamento Cliente: " + SelectedRK.RagioneSociale;
                }
                catch (Exception)
                {
                    strMsgError = "Errore aggiornamento Cliente: " + SelectedRK.RagioneSociale;
                }
            }

            if (strMsgError != "")
            {
                ErrorDialogVisibility = true;
                // Re-render is requested explicitly because the dialog flag changes after an await
                // inside an async void handler.
                StateHasChanged();
            }
            else
            {
                // On success the page leaves without re-rendering.
                NavManager.NavigateTo("clienti/" + CodiceAgente);
            }
        }
        private void ErrorDlgOKButtonClick()
        {
            ErrorDialogVisibility = false;
        }

        //--------------------------------------------------------
        //  Gestione Tabella Indirizzi
        //--------------------------------------------------------

        private void onAddIndirizzoClick(MouseEventArgs args)
        {
            // The address page receives "NEW", this customer's code and a fixed "XXXX" third
            // segment.
            NavManager.NavigateTo("addEditclienteindirizzo/NEW|" + SelectedRK.Codice + "|XXXX");
        }

        
        private async void onRemoveIndirizzoClick(MouseEventArgs args)
        {
            SelectedRowsIndirizzi = await GridIndirizzi.GetSelectedRecordsAsync();

            // With no rows selected no dialog opens, but a re-render still happens.
            if (SelectedRowsIndirizzi.Count > 0)
            {
                RemoveDialogVisibility = true;
            }
            await InvokeAsync(StateHasChanged);
        }

        public void IndirizzoDoubleClickHandler(RecordDoubleClickEventArgs<ClienteIndirizzo> args)
        {
            // Both keys of the clicked row are passed so the address page can load that exact
            // address.
            NavManager.NavigateTo("addEditclienteindirizzo/EDIT|" + args.RowData.CodiceCliente+"|" + args.RowData.CodiceIndirizzo);
        }

        private async void RemoveDlgNoButtonClick()
        {
            // Cancelling clears the grid selection as well as hiding the dialog.
            await GridIndirizzi.ClearSelectionAsync();
            RemoveDialogVisibility = false;
            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Deletes the captured rows one at a time and keeps going after a failure, so a partial
        /// removal is possible.
        /// </summary>
        private async void RemoveDlgSiButtonClick(MouseEventArgs args)
        {
            RemoveDialogVisibility = false;
            MsgError = "";

            if (SelectedRowsIndirizzi != null && SelectedRowsIndirizzi.Count > 0)
            {
                foreach (ClienteIndirizzo rk in SelectedRowsIndirizzi)
                {
                    try
                    {
                        // A delete counts as successful only when the returned record carries the
                        // same customer and address codes; a null body becomes an empty record and
                        // is treated as a failure.
                        var ritorno = await Http.DeleteFromJsonAsync<ClienteIndirizzo>("api/ClientiIndirizzi/" + rk.CodiceCliente + "/" + rk.CodiceIndirizzo) ?? new ClienteIndirizzo();
  
                        if (ritorno.CodiceCliente != rk.CodiceCliente || ritorno.CodiceIndirizzo != rk.CodiceIndirizzo)
                        {
                            // Key mismatches append the full prefix with no separator, so two such
                            // failures run together in one string.
                            MsgError += "Errore rimozione Indirizzo: " + rk.RagioneSociale;
                        }
                    }
                    catch (Exception)
                    {
                        // Exceptions instead build one prefix followed by names, e.g. failures on
                        // A then B give "Errore rimozione Indirizzo: A - B".
                        if (MsgError == "")
                            MsgError += "Errore rimozione Indirizzo: " + rk.RagioneSociale;
                        else
                            MsgError += " - " + rk.RagioneSociale;
                    }
                }

                // Any failure shows the dialog and skips the reload, so the grid keeps its rows,
                // including any that were deleted.
                if (MsgError != "")     // almeno un'errore in cancellazione
                {
                    strMsgError = MsgError;
                    ErrorDialogVisibility = true;
                }
                else
                {
                    try
                    {
                        // Reloading the address list from the server makes the grid reflect the
                        // completed deletions.
                        SelectedRK.Indirizzi = await Http.GetFromJsonAsync<List<ClienteIndirizzo>>("api/ClientiIndirizzi/GetByCliente/" + SelectedRK.Codice) ?? new List<ClienteIndirizzo>();
                    }
                    catch (Exception)
                    {
                        // If the reload fails, the grid keeps its current rows.
                    }
                }
            }

            await InvokeAsync(StateHasChanged);
        }

        //================================= 
        //  F.Validation
        //================================= 
        public class FluentValidator : AbstractValidator<Cliente>
        {
            public FluentValidator()
            {
                // Codice is required and limited to 50 characters; NotEmpty fails on null, empty
                // or whitespace-only strings.
                RuleFor(Cliente => Cliente.Codice).
                    NotEmpty().
                        WithMessage("Il codice non deve essere vuoto").
                    MaximumLength(50).
                        WithMessage("Il codice non deve eccedere i 50 caratteri");

                RuleFor(Cliente => Cliente.RagioneSociale).
                    NotEmpty().
                        WithMessage("La ragione sociale non deve essere vuota").
                    MaximumLength(50).
                        WithMessage("La ragione sociale non deve eccedere i 50 caratteri");

                RuleFor(Cliente => Cliente.Indirizzo).
                     MaximumLength(50).
                         WithMessage("L'Indirizzo non deve eccedere i 50 caratteri");

                RuleFor(Cliente => Cliente.CAP).
                     MaximumLength(6).
                         WithMessage("Il CAP non deve eccedere i 6 caratteri");

                RuleFor(Cliente => Cliente.Localita).
                     MaximumLength(50).
                         WithMessage("La localita' non deve eccedere i 50 caratteri");

                RuleFor(Cliente => Cliente.Provincia).
                     MaximumLength(4).
                         WithMessage("La provinca non deve eccedere i 4 caratteri");

                RuleFor(Cliente => Cliente.PartitaIVA).
                     MaximumLength(11).
                         WithMessage("La partita IVA non deve eccedere gli 11 caratteri");

                RuleFor(Cliente => Cliente.CodiceFiscale).
                     MaximumLength(16).
                         WithMessage("Il codice fiscale non deve eccedere i 16 caratteri");

                RuleFor(Cliente => Cliente.Telefono).
                     MaximumLength(30).
                         WithMessage("Il telefono non deve eccedere i 30 caratteri");

                RuleFor(Cliente => Cliente.EMail).
                     MaximumLength(50).
                         WithMessage("La E-Mail non deve eccedere i 50 caratteri");

                // For the selection fields NotEmpty also fails on the type's default value, so a
                // numeric ID left at zero counts as not selected.
                RuleFor(Cliente => Cliente.Banca).
                    NotEmpty().
                        WithMessage("Deve essere selezionata una Banca");

                RuleFor(Cliente => Cliente.Corriere).
                    NotEmpty().
                        WithMessage("Deve essere selezionata un Corriere");

                RuleFor(Cliente => Cliente.Pagamento).
                    NotEmpty().
                        WithMessage("Deve essere selezionato un Pagamento");

                RuleFor(Cliente => Cliente.CategoriaCliente).
                    NotEmpty().
                        WithMessage("Deve essere selezionata una Categoria Clienti");

                RuleFor(Cliente => Cliente.IDListino).
                    NotEmpty().
                        WithMessage("Deve essere selezionato un Listino");

                RuleFor(Cliente => Cliente.Agente).
                    NotEmpty().
                        WithMessage("Deve essere selezionato un Agente");
            }
        }

        
    }
}
