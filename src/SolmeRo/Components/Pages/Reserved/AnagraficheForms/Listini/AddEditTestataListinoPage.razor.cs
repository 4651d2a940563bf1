using SolmeRo.Components.Layout;
using FluentValidation;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Newtonsoft.Json.Linq;
using System.Net.Http.Json;

namespace SolmeRo.Components.Pages.Reserved.AnagraficheForms.Listini
{
    // Set the layout and route parameters
    [Layout(typeof(AnagraficheLayout))]
    [Route("/addedittestatalistino/{*ParameterID}")]
    // Partial class to handle the code behind
    public partial class AddEditTestataListinoPage
    {
        private string MsgError = "";
        #region Inject

        [Inject]
        private IJSRuntime JS { get; set; }
        [Inject]
        private NavigationManager NavManager { get; set; }
        #endregion

        #region Inject

        [Inject]
        private HttpClient Http { get; set; }
        #endregion

        // Validator of the form
        private FluentValidator TestataListinoValidation { get; set; }
        // Record being edited
        public Models.TestataListino SelectedRK { get; set; }

        // Method to initialize the component
        protected override async Task OnInitializedAsync()
        {
            // Set HTTP token and database
            SetHttpTokenAndDb();
            // Split the parameter ID
            string[] array_param = ParameterID.Split('|');
            // Check if the record is new or existing
            if (array_param[0] != "NEW")
            {
                // An id with no "|" leaves array_param with one element, so array_param[1] throws
                // here and the error is reported below.
                try
                {
                    // Remove any single quotes from the parameter
                    array_param[1] = array_param[1].Replace("'", "");
                    // Get the data from the API
                    var testataListino = await Http.GetFromJsonAsync<Models.TestataListino>("api/TestateListini/" + array_param[1]) ?? new Models.TestataListino();
                    // Check if the data is valid
                    if (testataListino.IDListino == array_param[1])
                    {
                        // The record is edited only when the returned IDListino equals the
                        // requested code; a null response becomes an empty model and falls through
                        // to add mode.
                        fAddRecord = false;
                        // A fresh copy is bound to the form so edits are not made on the
                        // deserialized instance.
                        SelectedRK = new Models.TestataListino();
                        Helpers.MapHelper.CopyPropertiesTo(testataListino, SelectedRK);
                    }
                    else
                    {
                        SelectedRK = new Models.TestataListino();
                        fAddRecord = true;
                    }
                }
                catch (Exception err)
                {
                    // On any load failure an empty record is shown in add mode and the error
                    // dialog reports the failure.
                    var errore = err.Message;
                    SelectedRK = new Models.TestataListino();
                    fAddRecord = true;
                    MsgError = "Errore caricamento Listino: " + errore;
                    ErrorDialogVisibility = true;
                }
            }
            else
            {
                // Route values starting with "NEW" create a blank record owned by the current user
                // code.
                SelectedRK = new Models.TestataListino();
                SelectedRK.IDAgente = CodiceUtente;
                fAddRecord = true;
            }
            // Notify the component that the state has changed
            await InvokeAsync(StateHasChanged);
        }

        // Method to back button event
        private void onBackPageClick(MouseEventArgs args)
        {
            NavManager.NavigateTo("listini", false);
        }

        // Method to handle invalid form submission
        public void OnInvalidSubmitHandler()
        {

        }
        // Method to handle valid form submission
        private async void onValidSubmitHandler()
        {
            // Cleared first so a message from an earlier failed submit does not block navigation
            // now.
            MsgError = "";
            if (fAddRecord)
            {
                try
                {
                    // Both insert and update force type "V" and percentage 1 before sending,
                    // whatever the loaded record held.
                    SelectedRK.Tipo = "V";
                    SelectedRK.Percentuale = 1;
                    var response = await Http.PostAsJsonAsync("api/TestateListini", SelectedRK);
                    if (!response.IsSuccessStatusCode)
                    {
                        MsgError = "Errore immissione Listino: " + SelectedRK.Descrizione;
                    }
                }
                catch (Exception)
                {
                    MsgError = "Errore immissione Listino: " + SelectedRK.Descrizione;
                }
            }
            else
            {
                try
                {
                    SelectedRK.Tipo = "V";
                    SelectedRK.Percentuale = 1;
                    // The code field is disabled in edit mode, so the URL key matches the loaded
                    // record.
                    var response = await Http.PutAsJsonAsync("api/TestateListini/" + SelectedRK.IDListino, SelectedRK);
                    if (!response.IsSuccessStatusCode)
                    {
                        MsgError = "Errore aggiornamento Listino: " + SelectedRK.Descrizione;
                    }
                }
                catch (Exception)
                {
                    MsgError = "Errore aggiornamento Listino: " + SelectedRK.Descrizione;
                }
            }
            // Navigation back to the list happens only when neither a non-success status nor an
            // exception set a message.
            if (MsgError != "")
            {
                ErrorDialogVisibility = true;
                // Needed because this async void handler resumes after the awaits, outside the
                // form's own render cycle.
                await InvokeAsync(StateHasChanged);
            }
            else
            {
                NavManager.NavigateTo("listini", false);
            }
        }

        // Method to set HTTP token and database
        protected void SetHttpTokenAndDb()
        {
            //imposto intestazione per l'invio dati all'api del token di accesso
            Http.DefaultRequestHeaders.Clear();
            // Headers are cleared and the bearer token reset on each initialization, so requests
            // carry the token current at page load.
            Http.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("bearer", MauiProgram.UserToken);
            //riprendo eventuali variabili di sessione
            CodiceUtente = MauiProgram.Codice;
            // Session values are copied once at initialization; later changes are not seen by this
            // page.
            UserName = MauiProgram.UserName;
            UserRole = MauiProgram.UserRole;
        }
        // Method to handle error dialog
        private void ErrorDlgOKButtonClick()
        {
            ErrorDialogVisibility = false;
        }

        // Properties
        [Parameter]
        public string ParameterID { get; set; } = string.Empty;
        public string UserRole { get; set; } = string.Empty;
        public string CodiceUtente { get; set; } = string.Empty;
        public string UserName { get; set; } = string.Empty;
        public bool fAddRecord = true;
        public int ActiveTab = 0;
        public bool ErrorDialogVisibility = false;

        // Validation rules of the price list header
        public class FluentValidator : AbstractValidator<Models.TestataListino>
        {
            public FluentValidator()
            {
                // Code is required and limited to 35 characters; description is required and
                // limited to 50.
                RuleFor(TestataListino => TestataListino.IDListino).NotEmpty().WithMessage("Il codice non deve essere vuoto").MaximumLength(35).WithMessage("Il codice non deve eccedere i 35 caratteri");
                RuleFor(TestataListino => TestataListino.Descrizione).NotEmpty().WithMessage("La ragione sociale non deve essere vuota").MaximumLength(50).WithMessage("La ragione sociale non deve eccedere i 50 caratteri");
            }
        }
    }
}
