/*
 * Blazor page that lists the article rows of one price list, identified by the route parameter,
 * and loads its header and rows from the REST API using the logged-in user's bearer token.
 * Initialization sets the auth header first, then fetches the header, then calls ApplyFilter for
 * the rows; any failed load falls back to an empty object or list. Handlers navigate to the list
 * and add/edit pages, delete selected rows after a confirmation step, and print the list as a PDF
 * passed to a JavaScript save function. Boolean flags and MsgError carry the dialog and wait
 * states between handlers.
 */
using SolmeRo.Components.Layout;
using Models;
using FluentValidation;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Configuration;
using Microsoft.JSInterop;
using Microsoft.Maui.Storage;
using Syncfusion.Blazor.Grids;
using Syncfusion.Blazor.Inputs;
using Syncfusion.Blazor.Popups;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Reflection.Metadata;

namespace SolmeRo.Components.Pages.Reserved.AnagraficheForms.Listini
{
    [Layout(typeof(AnagraficheLayout))]
    [Route("/dettagliolistino/{*ParameterID}")]
    public partial class DettaglioListinoPage : ComponentBase
    {

        [Inject]
        private IJSRuntime JS { get; set; } = default!;

        [Inject]
        private NavigationManager NavManager { get; set; } = default!;

        [Inject]
        private HttpClient Http { get; set; } = default!;

        [Parameter]
        public string ParameterID { get; set; } = string.Empty;

        /// <summary>
        /// The removal handlers read and clear the row selection through this grid.
        /// </summary>
        private SfGrid<Listino> Grid = new SfGrid<Listino>();

        private string ListinoFilter { get; set; } = string.Empty;
        public TestataListino CurrentListino { get; set; } = new TestataListino();

        public List<Listino> Array_Listini { get; set; }

        /// <summary>
        /// Filled by onRemoveClick and consumed only after confirmation in RemoveDlgSiButtonClick;
        /// it stays null until the first remove click.
        /// </summary>
        public List<Listino> SelectedRows { get; set; }

        public string UserRole { get; set; } = string.Empty;
        public string CodiceUtente { get; set; } = string.Empty;
        public string UserName { get; set; } = string.Empty;

        public bool RemoveDialogVisibility = false;
        public bool ErrorDialogVisibility = false;
        public bool PrintWaitVisible = false;
        /// <summary>
        /// Reset to false on every remove click; when true, deletion goes through the all-lists
        /// endpoint for the first selected article only.
        /// </summary>
        public bool fRimuoviInTuttiIListini { get; set; } 

        private string MsgError = "";

        protected override async Task OnInitializedAsync()
        {

            // Must run before any request so that the authorization header is already set.
            SetHttpTokenAndDb();

            try
            {
                var testata = await Http.GetFromJsonAsync<TestataListino>("api/TestateListini/" + ParameterID);
                // A missing header leaves an empty TestataListino, so later reads such as
                // Descrizione do not hit null.
                CurrentListino = (testata != null) ? testata : new TestataListino();
            }
            catch (Exception)
            {
                CurrentListino = new TestataListino();
            }

            await ApplyFilter();
            await InvokeAsync(StateHasChanged);
        }


        //**********************************************************
        protected void SetHttpTokenAndDb()
        {
            // Clearing wipes every default header of the injected client before the token is set
            // again.
            Http.DefaultRequestHeaders.Clear();

            Http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("bearer", MauiProgram.UserToken);
            CodiceUtente = MauiProgram.Codice;
            UserName = MauiProgram.UserName;

            UserRole = MauiProgram.UserRole;
            // Role "U" always works with user code "0"; this code is later sent to the all-lists
            // deletion.
            if (UserRole == "U")
            {
                CodiceUtente = "0";
            }
        }

        private async Task ApplyFilter()
        {
            try
            {
                var Qresult = await Http.GetFromJsonAsync<List<Listino>>("api/Listini/" + ParameterID);
                Array_Listini = (Qresult != null) ? Qresult : new List<Listino>();

            }
            catch (Exception)
            {
                Array_Listini = new List<Listino>();
            }
            await InvokeAsync(StateHasChanged);

        }

        private void onReservedClick(MouseEventArgs args)
        {
            // Goes back to the price-list page, using the loaded header's Descrizione as the route
            // segment.
            NavManager.NavigateTo("listini/" + CurrentListino.Descrizione);
        }

        private void onAddClick(MouseEventArgs args)
        {
            // The target route takes a pipe-delimited key: mode, list id, article; "XXX" fills the
            // article slot for a new row.
            NavManager.NavigateTo("addeditdettagliolistino/" + "NEW|" + ParameterID + "|XXX");
        }

        public void RecordDoubleClickHandler(RecordDoubleClickEventArgs<Listino> args)
        {

            // Same key format as onAddClick, with mode EDIT and the article id of the
            // double-clicked row.
            NavManager.NavigateTo("addeditdettagliolistino/" + "EDIT|" + ParameterID + "|" + args.RowData.IDArticolo);

        }

        private async void onRemoveClick(MouseEventArgs args)
        {
            SelectedRows = await Grid.GetSelectedRecordsAsync();
            // With nothing selected the confirmation dialog is not opened.
            if (SelectedRows.Count > 0)
            {
                fRimuoviInTuttiIListini = false;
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
            await Grid.ClearSelectionAsync();
            RemoveDialogVisibility = false;
            await InvokeAsync(StateHasChanged);
        }
        private async void RemoveDlgSiButtonClick(MouseEventArgs args)
        {
            RemoveDialogVisibility = false;
            MsgError = "";

            if (SelectedRows != null && SelectedRows.Count > 0)
            {

                if (fRimuoviInTuttiIListini == false)
                {
                    foreach (Listino ss in SelectedRows)
                    {
                        try
                        {
                            // The route carries list id, article id and a fixed trailing segment;
                            // a null response becomes an empty Listino and then goes through the
                            // id check below.
                            Listino? RetValue = (await Http.DeleteFromJsonAsync<Listino>("api/Listini/" + ss.IDListino + "/" + ss.IDArticolo + "/999999")) ?? new Listino();


                            // A deletion counts as successful only when the returned row echoes
                            // both the list id and the article id.
                            if (RetValue.IDListino != ss.IDListino || RetValue.IDArticolo != ss.IDArticolo)
                            {
                                MsgError = MsgError + "Errore rimozione Listino : " + ss.IDArticolo;
                            }
                        }
                        catch (Exception)
                        {
                            // The first failure writes the prefix, later ones only append the id,
                            // e.g. failures on 10 and 12 give "Errore rimozione Listino: 10 - 12".
                            if (MsgError == "")
                            {
                                MsgError = MsgError + "Errore rimozione Listino: " + ss.IDArticolo;
                            }
                            else
                            {
                                MsgError = MsgError + " - " + ss.IDArticolo;
                            }
                        }
                    }


                    // The rows are reloaded only when every deletion succeeded; otherwise the
                    // error dialog opens and the grid keeps its old rows.
                    if (MsgError != "")
                    {
                        ErrorDialogVisibility = true;
                    }
                    else
                    {
                        await ApplyFilter();
                    }
                }
                else
                {
                    try
                    {
                        string ss = "0";
                        // The user code is sent only for role "A"; every other role sends "0".
                        if (UserRole == "A") ss = CodiceUtente;
                        // Only the first selected article is used, whatever the size of the
                        // selection.
                        Listino? RetValue = (await Http.DeleteFromJsonAsync<Listino>("api/Listini/RemoveInAllListini/" + SelectedRows[0].IDArticolo + "/" + ss));

                        await ApplyFilter();
                    }
                    catch (Exception)
                    {
                        MsgError = "Errore in Rimozione multipla Listini";
                        ErrorDialogVisibility = true;
                    }

                }
            }
            await InvokeAsync(StateHasChanged);
        }

        private async void onPrintClick(MouseEventArgs args)
        {
            // Array_Listini is set during initialization, so this counts the rows last loaded.
            if (Array_Listini.Count > 0)
            {
                PrintWaitVisible = true;
                await InvokeAsync(StateHasChanged);

                var strPDF = "";
                try
                {
                    // The report is requested as PDF for the current user and list, and the
                    // returned string is passed unchanged to the save function.
                    strPDF = await Http.GetStringAsync("/api/Listini/GetListiniReport/" + UserName + "/" + ParameterID + "/PDF");
                }
                catch (Exception)
                {
                    PrintWaitVisible = false;
                    MsgError = "Errore nella stampa del listino";
                    ErrorDialogVisibility = true;
                    await InvokeAsync(StateHasChanged);
                    return;
                }

                PrintWaitVisible = false;
                await InvokeAsync(StateHasChanged);

                try
                {
                    // The JavaScript function gets the file name and content; any exception here
                    // is ignored, so a failed save shows no error.
                    await JS.InvokeAsync<object>("saveAsFile", "Listino.pdf", strPDF);
                }
                catch (Exception)
                {
                }
            }
            else
            {
                MsgError = "Non esistono articoli nel listino corrente";
                ErrorDialogVisibility = true;
            }
        }
    }
}
