/*
 * Blazor page that lists one agent's balance records (SaldoAgente) for a chosen year in a
 * Syncfusion grid and lets the user add, edit or delete them. On start it reads the route value
 * "agentCode|year", loads the agent and then the year's balances through ApplyFilter. Add and
 * double-click move to the addeditsaldo page with a pipe-separated key. Removal takes two steps:
 * onRemoveClick stores the selected rows in SelectedRows and opens the confirm dialog, then
 * RemoveDlgSiButtonClick deletes those rows one by one, gathers any failures into MsgError, and
 * either shows the error dialog or reloads the grid.
 */
using Blazored.FluentValidation;
using Models;
using Syncfusion.Blazor.Grids;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using System.Net.Http.Headers;
using System.Net.Http.Json;

namespace SolmeRo.Components.Pages.Reserved.AnagraficheForms.Agenti
{
    [Layout(typeof(Layout.AnagraficheLayout))]
    [Route("/saldi/{*ParameterID}")]
    public partial class SaldiPage
    {

        [Inject]
        private IJSRuntime JS { get; set; }
        [Inject]
        private NavigationManager? NavManager { get; set; }

        [Inject]
        private HttpClient Http { get; set; }


        [Parameter]
        public string ParameterID { get; set; } = string.Empty;
        private int AnnoFilter { get; set; } = DateTime.Today.Year;
        public bool RemoveDialogVisibility;
        public bool ErrorDialogVisibility;



        private SfGrid<SaldoAgente> Grid = new SfGrid<SaldoAgente>();

        public List<SaldoAgente>? Array_Saldi { get; set; }
        public List<SaldoAgente>? SelectedRows { get; set; }

        public Agente SelectedAgente { get; set; } = new Agente();
        public string UserRole { get; set; } = string.Empty;
        public string CodiceUtente { get; set; } = string.Empty;
        public string UserName { get; set; } = string.Empty;
        private string MsgError = "";


        protected override async Task OnInitializedAsync()
        {

        // Headers and user fields must be set before the first request below, or the calls go out
        // without the bearer token.
        SetHttpTokenAndDb();

            // ParameterID must have at least two '|'-separated parts, and the second must parse as
            // an int. For example "A1|N" loads agent A1 for year N.
            var parms = ParameterID.Split("|");
            AnnoFilter = int.Parse(parms[1]);

            var agente = await Http.GetFromJsonAsync<Agente>("api/Agenti/" + parms[0]);
            SelectedAgente = agente ?? new Agente();

            await ApplyFilter();
        }



        protected void SetHttpTokenAndDb()
        {

            // Clearing first removes every earlier default header from the injected client before
            // only the bearer token is set again.
            Http.DefaultRequestHeaders.Clear();
            Http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("bearer", MauiProgram.UserToken);

            CodiceUtente = MauiProgram.Codice;
            UserName = MauiProgram.UserName;
            UserRole = MauiProgram.UserRole;

        }

        private async void onApplyFilterClick(MouseEventArgs args)
        {
            await ApplyFilter();
        }

        private async Task<bool> ApplyFilter()
        {
            try
            {
                // Calls api/SaldiAgenti/{agent code}/{year}. A null body becomes an empty list.
                var array = await Http.GetFromJsonAsync<List<SaldoAgente>>("api/SaldiAgenti/" + SelectedAgente.Codice + "/" + AnnoFilter.ToString());
                Array_Saldi = array ?? new List<SaldoAgente>();
            }
            catch (Exception ex)
            {
                // Any failure leaves an empty list, so the grid shows nothing rather than rows
                // from an earlier agent or year.
                var errore = ex.Message;
                Array_Saldi = new List<SaldoAgente>();
            }

            // InvokeAsync runs the refresh on the renderer's context, because this method is also
            // reached from async void handlers. The result is always true.
            await InvokeAsync(StateHasChanged);
            return (true);
        }


        private void onAgentiClick(MouseEventArgs args)
        {
            NavManager.NavigateTo("agenti");
        }

        private void onAddClick(MouseEventArgs args)
        {
            // The key has the form NEW|agent|year|XX. The fourth part is the literal XX, where the
            // edit route passes a month.
            NavManager.NavigateTo("addeditsaldo/NEW|" + SelectedAgente.Codice + "|" + AnnoFilter.ToString() + "|XX");
        }
        public void RecordDoubleClickHandler(RecordDoubleClickEventArgs<SaldoAgente> args)
        {
            // The edit key is built from the clicked row: EDIT|agent|year|month.
            NavManager.NavigateTo("addeditsaldo/EDIT|" + args.RowData.CodiceAgente + "|" + args.RowData.Anno.ToString() + "|" + args.RowData.Mese.ToString());
        }



        private async void onRemoveClick(MouseEventArgs args)
        {
            // The selection is kept in SelectedRows so the confirm handler deletes exactly these
            // rows. The dialog opens only when at least one row is selected.
            SelectedRows = await Grid.GetSelectedRecordsAsync();
            if (SelectedRows.Count() > 0)
            {
                RemoveDialogVisibility = true;
            }
            await InvokeAsync(StateHasChanged);
        }

        private void ErrorDlgOKButtonClick()
        {
            ErrorDialogVisibility = false;
        }


        private async void RemoveDlgNoButtonClick()
        {
            // Cancelling also clears the grid selection, so a later remove starts from a fresh
            // selection.
            await Grid.ClearSelectionAsync();
            RemoveDialogVisibility = false;
            await InvokeAsync(StateHasChanged);
        }



        private async void RemoveDlgSiButtonClick(MouseEventArgs args)
        {

            RemoveDialogVisibility = false;
            // Resetting the message makes each confirm report only its own failures.
            MsgError = "";
            if ((SelectedRows != null) && (SelectedRows.Count > 0))
            {
                foreach (SaldoAgente person in SelectedRows)
                {
                    try
                    {
                        var saldo = await Http.DeleteFromJsonAsync<SaldoAgente>("api/SaldiAgenti/" + person.CodiceAgente + "/" + person.Anno.ToString() + "/" + person.Mese.ToString()) ?? new SaldoAgente();

                        // A delete counts as done only when the returned record has the same
                        // agent, year and month. A null reply becomes an empty SaldoAgente, which
                        // fails this check.
                        if ((saldo.CodiceAgente != person.CodiceAgente) || (saldo.Anno != person.Anno) || (saldo.Mese != person.Mese))
                        {
                            MsgError += "Errore rimozione Saldo " + person.Anno.ToString() + "." + person.Mese.ToString();
                        }

                    }
                    catch (Exception ex)
                    {
                        var errore = ex.Message;

                        // The first exception starts the message, and later ones append " -
                        // anno.mese". Two failures give "Errore rimozione Saldo: a.m - a.m".
                        if (MsgError == "")
                        {
                            MsgError +="Errore rimozione Saldo: " + person.Anno.ToString() + "." + person.Mese.ToString();
                        }
                        else
                        {
                            MsgError += " - " + person.Anno.ToString() + "." + person.Mese.ToString();
                        }
                        continue;
                    }

                }



                // The grid is reloaded only when every delete succeeded. Otherwise the error
                // dialog opens and the old rows stay on screen.
                if (MsgError != "")
                {
                    ErrorDialogVisibility = true;
                }
                else
                {
                    await ApplyFilter();
                }

            }


            await InvokeAsync(StateHasChanged);

        }


    }
}
