/*
 * Blazor page for creating or editing an Anticipo record that belongs to one agent. On load it
 * sets the bearer token, reads the mode, agent code and record id from the route, loads the agent
 * and, when editing, the record. A valid submit POSTs or PUTs SelectedRK depending on fAddRecord.
 * On failure it shows the error dialog; on success it returns to the agent's list for the last 90
 * days.
 */
using SolmeRo.Helpers;
using Models;
using FluentValidation;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.DataForm;
using System.Net;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text.Json;

using SolmeRo.Components.Layout;

namespace SolmeRo.Components.Pages.Reserved.AnagraficheForms.Agenti
{
    [Layout(typeof(AnagraficheLayout))]
    [Route("/addeditanticipo/{*ParameterID}")]
    public partial class AddEditAnticipoPage : ComponentBase
    {
        [Inject]
        IJSRuntime JS { get; set; }
        [Inject]
        NavigationManager NavManager { get; set; }
        [Inject]
        HttpClient Http { get; set; }

        [Parameter]
        public string ParameterID { get; set; } = string.Empty;
        private AnticipoValidator AnticipoValidation = new AnticipoValidator();

        public string UserRole { get; set; } = string.Empty;
        public string CodiceUtente { get; set; } = string.Empty;
        public string UserName { get; set; } = string.Empty;

        public Agente SelectedAgente { get; set; } = new Agente();
        /// <summary>
        /// True makes submit POST a new record, false makes it PUT the loaded one;
        /// OnInitializedAsync sets it.
        /// </summary>
        public bool fAddRecord = true;

        /// <summary>
        /// An empty string after submit means success; any other text opens the error dialog.
        /// </summary>
        private string MsgError = "";
        public bool ErrorDialogVisibility = false;
        public int ActiveTab;

        protected override async Task OnInitializedAsync()
        {
            // Must run before the GET calls below so they carry the bearer token.
            SetHttpTokenAndDb();

            // I parametri sono: Modalità | CodiceAgente | Codice Anticipo 
            string[] array_param = ParameterID.Split("|");
            // ParameterID needs at least three parts, or indexing throws; quotes are stripped, so
            // "EDIT|'A01'|'15'" yields code A01 and id 15.
            array_param[1] = array_param[1].Replace("'", "");
            array_param[2] = array_param[2].Replace("'", "");

            var result = await Http.GetFromJsonAsync<Agente>("api/Agenti/" + array_param[1]);
            // A null response falls back to an empty Agente, so SelectedAgente is never null
            // afterwards.
            SelectedAgente = result ?? new Agente();

            // Capisco se è chiamato in Edit o Add
            if (array_param[0] != "NEW")
            {
                var recordset = await Http.GetFromJsonAsync<Anticipo>("api/Anticipi/" + array_param[2]) ?? new Anticipo();
                // Edit mode is used only when the returned id, as text, equals the requested id;
                // otherwise the page falls back to adding.
                if (recordset.IDAnticipo.ToString() == array_param[2])
                {
                    fAddRecord = false;
                    SelectedRK = new Anticipo();
                    MapHelper.CopyPropertiesTo<Anticipo, Anticipo>(recordset, SelectedRK);
                }
                else
                {
                    SelectedRK = new Anticipo();
                    fAddRecord = true;
                }
            }
            else
            {
                SelectedRK = new Anticipo();
                fAddRecord = true;
            }

            // Re-renders once both awaited loads have finished.
            await InvokeAsync(StateHasChanged);
        }

        protected void SetHttpTokenAndDb()
        {
            // Clearing first drops every default header before the bearer token from the static
            // MauiProgram state is set.
            Http.DefaultRequestHeaders.Clear();
            Http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("bearer", MauiProgram.UserToken);
            CodiceUtente = MauiProgram.Codice;
            UserName = MauiProgram.UserName;
            UserRole = MauiProgram.UserRole;
        }

        private void onBackPageClick(MouseEventArgs args)
        {
            DateTime dt_to = DateTime.Today;
            // The list range runs from 90 days before today to today, both formatted yyyy-MM-dd
            // and joined with the agent code by "|".
            DateTime dt_from = dt_to.Subtract(new TimeSpan(90, 0, 0, 0));
            NavManager.NavigateTo("anticipi/"+SelectedAgente.Codice+"|"+dt_from.ToString("yyyy-MM-dd")+"|"+dt_to.ToString("yyyy-MM-dd"), false, false);
        }

        public void OnInvalidSubmitHandler()
        {

        }

        public Anticipo? SelectedRK { get; set; }

        /// <summary>
        /// Declared async void, so callers cannot await it; HTTP exceptions are caught inside and
        /// turned into MsgError.
        /// </summary>
        public async void onValidSubmitHandler()
        {
            MsgError = "";
            if (fAddRecord == true)
            {
                try
                {
                    // Only new records get the agent code stamped here; the PUT branch sends
                    // whatever code the loaded record had.
                    SelectedRK.CodiceAgente = SelectedAgente.Codice;
                    var result = await Http.PostAsJsonAsync("api/Anticipi", SelectedRK);
                    if (!result.IsSuccessStatusCode)
                    {
                        MsgError = "Errore immissione Acconto: "+SelectedRK.Note;
                    }
                }
                catch (System.Exception ex)
                {
                    MsgError = "Errore immissione Acconto: " + SelectedRK.Note;
                }
            }
            else
            {
                try
                {
                    var result = await Http.PutAsJsonAsync("api/Anticipi/" + SelectedRK.IDAnticipo.ToString(), SelectedRK);
                    if (!result.IsSuccessStatusCode)
                    {
                        MsgError = "Errore aggiornamento Acconto: " + SelectedRK.Note;
                    }
                }
                catch (System.Exception ex)
                {
                    MsgError = "Errore aggiornamento Acconto : " + SelectedRK.Note;
                }
            }
            // Either the dialog shows and the page stays open, or it navigates back exactly as the
            // back button does.
            if (MsgError != "")
            {
                ErrorDialogVisibility = true;
                await InvokeAsync(StateHasChanged);
            }
            else
            {
                DateTime dt_to = DateTime.Today;
                DateTime dt_from = dt_to.Subtract(new TimeSpan(90, 0, 0, 0));
                NavManager.NavigateTo("anticipi/" + SelectedAgente.Codice + "|" + dt_from.ToString("yyyy-MM-dd") + "|" + dt_to.ToString("yyyy-MM-dd"), false, false);
            }
        }

        private void ErrorDlgOKButtonClick()
        {
            // MsgError is left as is; the next submit clears it.
            ErrorDialogVisibility = false;
        }

        public class AnticipoValidator : AbstractValidator<Anticipo>
        {
            public AnticipoValidator()
            {
                RuleFor(Anticipo => Anticipo.DataAnticipo).NotEmpty().WithMessage("La data acconto non deve essere vuota");
                // WithMessage covers only GreaterThan, so a null amount reports the library's
                // default NotNull message.
                RuleFor(Anticipo => Anticipo.Importo).NotNull().GreaterThan(0).WithMessage("Digita un importo dell'acconto");
                // The first custom message belongs to MinimumLength(3), which accepts exactly
                // three characters; NotEmpty keeps the default message.
                RuleFor(Anticipo => Anticipo.Note).NotEmpty().MinimumLength(3).WithMessage("Le Note deve essere piu lunga di 3 caratteri")
                    .MaximumLength(255).WithMessage("Le note non devono eccedere i 255 caratteri");
            }
        }
    }
}
