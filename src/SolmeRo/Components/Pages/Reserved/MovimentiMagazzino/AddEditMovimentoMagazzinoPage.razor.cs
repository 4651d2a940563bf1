/*
 * Drives a page for adding or editing a MovimentoMagazzino record through the
 * api/MovimentiMagazzino endpoints. OnInitializedAsync sets the bearer token first, loads the
 * causale and article lists, then splits ParameterID to decide between edit mode (fetch the record
 * by id) and add mode (a fresh record on the given warehouse). The dropdown handlers copy the
 * chosen causale or article fields into SelectedRK and rebuild ArrayUM with the article's two
 * units. On valid submit, fAddRecord selects POST or PUT, and the result either navigates back to
 * the list or opens the error dialog with MsgError.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using System.Net.Http.Json;
using SolmeRo.Helpers;
using Blazored.FluentValidation;
using FluentValidation;
using Syncfusion.Blazor.Grids;
using Syncfusion.Blazor.DataForm;
using Syncfusion.Blazor.Inputs;
using Models;

namespace SolmeRo.Components.Pages.Reserved.MovimentiMagazzino
{
    [Layout(typeof(Layout.DDTLayout))]
    [Route("/addeditmovimentomagazzino/{*ParameterID}")]

    public partial class AddEditMovimentoMagazzinoPage
    {
        [Inject] IJSRuntime JS { get; set; }



        [Inject] NavigationManager NavManager { get; set; }

        [Inject] HttpClient Http { get; set; }

        /// <summary>
        /// Catch-all route value that must hold at least three '|'-separated parts: mode, warehouse
        /// id, record id. For example "EDIT|'M1'|'42'" gives mode EDIT, IDMagazzinoCorrente M1 and
        /// record id 42 once the quotes are stripped.
        /// </summary>
        [Parameter]
        public string ParameterID { get; set; } = string.Empty;

        /// <summary>
        /// Holds the rules defined in the nested MovimentoMagazzinoValidator class below.
        /// </summary>
        private MovimentoMagazzinoValidator MovimentoMagazzinoValidation = new MovimentoMagazzinoValidator();

        public string UserRole { get; set; } = string.Empty;

        public string CodiceUtente { get; set; } = string.Empty;

        public string UserName { get; set; } = string.Empty;

        public List<CausaleMagazzino> ArrayCausali { get; set; } = new List<CausaleMagazzino>();

        List<Articolo> ArrayArticoli { get; set; } = new List<Articolo>();
        /// <summary>
        /// Always refilled with exactly two entries, the article's IDUm1 then IDUm2, and each entry
        /// uses the unit code as its own description.
        /// </summary>
        List<CodiceDescrizione> ArrayUM { get; set; } = new List<CodiceDescrizione>();

        private string MsgError = "";
        /// <summary>
        /// Set to true only by onValidSubmitHandler when MsgError is non-empty;
        /// ErrorDlgOKButtonClick sets it back to false.
        /// </summary>
        public bool ErrorDialogVisibility = false;

        public int ActiveTab = 0;

        /// <summary>
        /// Decides whether onValidSubmitHandler sends a POST (true) or a PUT to the record's id
        /// (false).
        /// </summary>
        public bool fAddRecord = true;

        public string IDMagazzinoCorrente { get; set; } = string.Empty;

        /// <summary>
        /// Stays null until OnInitializedAsync assigns it, and the change and submit handlers
        /// dereference it without checking.
        /// </summary>
        public MovimentoMagazzino SelectedRK { get; set; }

        protected override async Task OnInitializedAsync()
        {
            // Must run before the GETs below so that they carry the Authorization header.
            SetHttpTokenAndDb();

            // GetFromJsonAsync throws on a non-success status, while a null body becomes an empty
            // list.
            var ArrayCausaliFromDB = await Http.GetFromJsonAsync<List<CausaleMagazzino>>("api/CausaliMagazzino");
            ArrayCausali = ArrayCausaliFromDB ?? new();

            var ArrayArticoliFromDB = await Http.GetFromJsonAsync<List<Articolo>>("api/Articoli/GetAll/**");
            ArrayArticoli = ArrayArticoliFromDB ?? new();

            string[] array_param = ParameterID.Split('|');
            array_param[1] = array_param[1].Replace("'", ""); // rimuovo eventuali '
            IDMagazzinoCorrente = array_param[1];
            array_param[2] = array_param[2].Replace("'", ""); // rimuovo eventuali '

            // Any mode other than exactly "NEW" is treated as a request to edit an existing
            // record.
            if (array_param[0] != "NEW")
            {
                MovimentoMagazzino? data = new();
                try
                {
                    data = await Http.GetFromJsonAsync<MovimentoMagazzino>("api/movimentimagazzino/" + array_param[2]) ?? new();
                }
                catch (HttpRequestException)
                {
                    // An error status leaves the empty record, so the page falls back to add mode.
                }

                // Edit mode is kept only when the fetched record's ID, as a string, equals the
                // requested id. An error status, or a body whose ID differs, ends in the add-mode
                // branch with an empty record.
                if (data.ID.ToString() == array_param[2])
                {
                    fAddRecord = false;
                    // Needs the fetched record to include its Articolo, because this line reads
                    // its Descrizione.
                    data.DescrizioneArticolo = data.Articolo.Descrizione;
                    SelectedRK = new MovimentoMagazzino();
                    // SelectedRK is filled from the fetched record through
                    // MapHelper.CopyPropertiesTo rather than being assigned the fetched object.
                    MapHelper.CopyPropertiesTo(data, SelectedRK);
                    ArrayUM.Clear();
                    // Rebuilt from the record's stored units so the unit dropdown offers the same
                    // two choices that IDArticoloChanged would produce.
                    CodiceDescrizione cdm1 = new() { Codice = SelectedRK.IDUm1 ?? "", Descrizione = SelectedRK.IDUm1 ?? "" };
                    CodiceDescrizione cdm2 = new() { Codice = SelectedRK.IDUm2 ?? "", Descrizione = SelectedRK.IDUm2 ?? "" };
                    ArrayUM.Add(cdm1);
                    ArrayUM.Add(cdm2);
                }
                else
                {
                    // Unlike the NEW branch, this record gets no IDMagazzino or date.
                    SelectedRK = new MovimentoMagazzino();
                    fAddRecord = true;
                }
            }
            else
            {
                SelectedRK = new MovimentoMagazzino();
                // A new record takes its warehouse from the second route segment and defaults its
                // date to today.
                SelectedRK.IDMagazzino = array_param[1];
                SelectedRK.Data = DateTime.Today;
                SelectedRK.DescrizioneArticolo = "";
                fAddRecord = true;
            }
            await InvokeAsync(StateHasChanged);
        }

        protected void SetHttpTokenAndDb()
        {
            // Clear removes every default header, not only Authorization, before the token is set
            // again.
            Http.DefaultRequestHeaders.Clear();
            Http.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("bearer", MauiProgram.UserToken);

            CodiceUtente = MauiProgram.Codice;
            UserName = MauiProgram.UserName;
            UserRole = MauiProgram.UserRole;


        }

        /// <summary>
        /// Fires on a causale dropdown change. A null ItemData, such as a cleared selection, leaves
        /// the code, description and type unchanged.
        /// </summary>
        private async void onChangedCausale(Syncfusion.Blazor.DropDowns.ChangeEventArgs<string, CausaleMagazzino> args)
        {
            if (args.ItemData != null)
            {
                SelectedRK.CodiceCausale = args.ItemData.Codice;
                SelectedRK.DescrizioneCausale = args.ItemData.Descrizione;
                SelectedRK.TipoCausale = args.ItemData.Tipo;
            }
        }

        /// <summary>
        /// Looks up the typed ID in the loaded ArrayArticoli. An unknown ID yields a blank Articolo
        /// whose ID cannot equal the non-empty value, so SelectedRK is left as it was.
        /// </summary>
        private async void IDArticoloChanged(ChangedEventArgs arg)
        {
            if (arg.Value != string.Empty)
            {
                Articolo? articolo = ArrayArticoli.Where(a => a.ID == arg.Value).FirstOrDefault() ?? new();
                if (articolo.ID == arg.Value)
                {
                    SelectedRK.IDArticolo = articolo.ID;
                    SelectedRK.Articolo = articolo;
                    SelectedRK.DescrizioneArticolo = articolo.Descrizione;
                    SelectedRK.UM = articolo.IDUm1 ?? String.Empty;
                    SelectedRK.IDUm1 = articolo.IDUm1 ?? String.Empty;
                    SelectedRK.IDUm2 = articolo.IDUm2 ?? String.Empty;
                    // A missing OpUM1UM2 on the article falls back to "M". The display unit UM
                    // starts as the article's first unit.
                    SelectedRK.OpUM1UM2 = articolo.OpUM1UM2 ?? "M";
                    SelectedRK.CoeffUM1UM2 = articolo.CoeffUM1UM2;
                    ArrayUM.Clear();
                    CodiceDescrizione cdm1 = new() { Codice = articolo.IDUm1 ?? "", Descrizione = articolo.IDUm1 ?? "" };
                    CodiceDescrizione cdm2 = new() { Codice = articolo.IDUm2 ?? "", Descrizione = articolo.IDUm2 ?? "" };
                    ArrayUM.Add(cdm1);
                    ArrayUM.Add(cdm2);
                    await InvokeAsync(StateHasChanged);
                }
            }
        }

        /// <summary>
        /// Does the same copy as IDArticoloChanged but works from the dropdown's selected item, and
        /// it does not set DescrizioneArticolo.
        /// </summary>
        private async void ArticoloValueChangeHandler(Syncfusion.Blazor.DropDowns.ChangeEventArgs<string, Articolo> args)
        {
            if (args.Value != string.Empty)
            {
                if (args.ItemData != null)
                {
                    Articolo? articolo = args.ItemData;
                    if (articolo.ID == args.ItemData.ID)
                    {
                        SelectedRK.IDArticolo = articolo.ID;
                        SelectedRK.Articolo = articolo;
                        SelectedRK.UM = articolo.IDUm1 ?? String.Empty;
                        SelectedRK.IDUm1 = articolo.IDUm1 ?? String.Empty;
                        SelectedRK.IDUm2 = articolo.IDUm2 ?? String.Empty;
                        SelectedRK.OpUM1UM2 = articolo.OpUM1UM2 ?? "M";
                        SelectedRK.CoeffUM1UM2 = articolo.CoeffUM1UM2;
                        ArrayUM.Clear();
                        CodiceDescrizione cdm1 = new() { Codice = articolo.IDUm1 ?? "", Descrizione = articolo.IDUm1 ?? "" };
                        CodiceDescrizione cdm2 = new() { Codice = articolo.IDUm2 ?? "", Descrizione = articolo.IDUm2 ?? "" };
                        ArrayUM.Add(cdm1);
                        ArrayUM.Add(cdm2);
                        await InvokeAsync(StateHasChanged);
                    }
                }
            }
        }

        /// <summary>
        /// Goes back to the list without saving, so edits held in SelectedRK are discarded.
        /// </summary>
        private void onBackPageClick(Microsoft.AspNetCore.Components.Web.MouseEventArgs args)
        {
            NavManager.NavigateTo("MovimentiMagazzino", forceLoad: false);
        }


        public void OnInvalidSubmitHandler()
        {
        }

        /// <summary>
        /// async void, so the caller does not await it. Any failure is reported only through
        /// MsgError and the dialog.
        /// </summary>
        public async void onValidSubmitHandler()
        {

            // Cleared first so that a message left over from an earlier failed submit does not
            // block navigation.
            MsgError = "";

            if (fAddRecord) // add record
            {
                try
                {
                    var response = await Http.PostAsJsonAsync("api/MovimentiMagazzino", SelectedRK);

                    if (!response.IsSuccessStatusCode)
                    {
                        // A non-success status and a thrown exception produce the same message,
                        // built from the causale description.
                        MsgError = "Errore immissione Movimento Magazzino: " + SelectedRK.DescrizioneCausale;
                    }
                }
                catch (Exception)
                {
                    MsgError = "Errore immissione Movimento Magazzino: " + SelectedRK.DescrizioneCausale;
                }
            }
            else // update record
            {
                try
                {
                    var response = await Http.PutAsJsonAsync("api/MovimentiMagazzino/" + SelectedRK.ID.ToString(), SelectedRK);
                    if (!response.IsSuccessStatusCode)
                    {
                        MsgError = "Errore aggiornamento Movimento Magazzino: " + SelectedRK.DescrizioneCausale;
                    }
                }
                catch (Exception)
                {
                    MsgError = "Errore aggiornamento Movimento Magazzino : " + SelectedRK.DescrizioneCausale;
                }
            }

            // Only an empty MsgError counts as success. On failure the page stays open with the
            // data still entered so the user can retry.
            if (MsgError != "")
            {
                ErrorDialogVisibility = true;
                await InvokeAsync(StateHasChanged);
            }
            else
            {
                NavManager.NavigateTo("MovimentiMagazzino", false);
            }
        }

        private void ErrorDlgOKButtonClick()
        {
            ErrorDialogVisibility = false;
        }

        /// <summary>
        /// FluentValidation rules for the form. Each rule's message is the text shown for that
        /// field.
        /// </summary>
        public class MovimentoMagazzinoValidator : AbstractValidator<MovimentoMagazzino>
        {
            public MovimentoMagazzinoValidator()
            {
                RuleFor(movimento => movimento.IDArticolo).NotEmpty().WithMessage("Il Codice Articolo non deve essere vuoto");
                RuleFor(movimento => movimento.UM).NotEmpty().WithMessage("La U.M non deve essere vuota");
                // NotEmpty on the date rejects an unset value, such as the default date.
                RuleFor(movimento => movimento.Data).NotEmpty().WithMessage("La data non deve essere vuota");
                RuleFor(movimento => movimento.CodiceCausale).NotEmpty().WithMessage("La Causale non deve essere vuota");
                RuleFor(movimento => movimento.DescrizioneCausale).NotEmpty().WithMessage("La Descrizione Causale non deve essere vuota");
                // Strictly positive, so a quantity of 0 fails and 0.001 passes.
                RuleFor(movimento => movimento.Qta).GreaterThan(0m).WithMessage("La Qta deve essere maggiore di 0");
            }
        }
    }
}
