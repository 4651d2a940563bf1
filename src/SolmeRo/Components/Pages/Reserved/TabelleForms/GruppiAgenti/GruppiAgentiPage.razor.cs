/*
 * A Blazor page that lists agent groups from the API and opens the add or edit page by button or
 * row double-click. It deletes the selected rows after a confirmation dialog. On init it puts the
 * bearer token and user fields from MauiProgram onto the HttpClient and page properties, then
 * loads Array_Gruppi, which becomes an empty list on any exception. Removal takes two steps:
 * onRemoveClick stores the grid selection and opens the dialog, then the confirm handler deletes
 * each stored row, gathers failures in MsgError and reloads only if all deletes succeeded.
 */
using System.Text.Json;
using System.Net.Http.Json;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Blazored.FluentValidation;
using FluentValidation;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.Inputs;
using Syncfusion.Blazor.Navigations;
using Syncfusion.Blazor.DataForm;
using Syncfusion.Blazor.Spinner;
using Syncfusion.Blazor.DropDowns;
using Syncfusion.Blazor.Calendars;
using Syncfusion.Blazor.Grids;
using Syncfusion.Blazor.Popups;
using SolmeRo.Components.Layout;
using Models;
using System.Net.Http.Headers;



namespace SolmeRo.Components.Pages.Reserved.TabelleForms.GruppiAgenti
{
    [Route("/gruppiagenti")]
    [Layout(typeof(TabelleLayout))]
    public partial class GruppiAgentiPage : ComponentBase
    {
        public string UserRole { get; set; } = string.Empty;
        public string CodiceUtente { get; set; } = string.Empty;
        public string UserName { get; set; } = string.Empty;

        public List<DatoGenerico>? Array_Gruppi { get; set; }
        [Inject] private IJSRuntime JS { get; set; }
        [Inject] private NavigationManager NavManager { get; set; }
        [Inject] private HttpClient Http { get; set; } = default!;

        private SfGrid<DatoGenerico> Grid = new SfGrid<DatoGenerico>();
        public List<DatoGenerico>? SelectedRows { get; set; }

        // Dialog
        public Boolean RemoveDialogVisibility = false;
        public Boolean ErrorDialogVisibility = false;
        private String MsgError = "";

        protected override async Task OnInitializedAsync()
        {
            // This must run before the GET, because the request depends on the bearer token set
            // here.
            SetHttpTokenAndDb();

            try
            {
                var listing = await Http.GetFromJsonAsync<List<DatoGenerico>>("api/DatiGenerici/GruppiAgenti");
                Array_Gruppi = listing ?? new List<DatoGenerico>();
            }
            catch (Exception ex)
            {
                var errMsg = ex.Message;
                Array_Gruppi = new List<DatoGenerico>();
            }
            await InvokeAsync(StateHasChanged);
        }

        protected void SetHttpTokenAndDb()
        {
            // Clearing stops a second Authorization value being added on repeat visits, but it
            // drops every default header on the injected client, not just Authorization.
            Http.DefaultRequestHeaders.Clear();
            Http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("bearer", MauiProgram.UserToken);
            CodiceUtente = MauiProgram.Codice; UserName = MauiProgram.UserName; UserRole = MauiProgram.UserRole;
        }

        private void onReservedClick(MouseEventArgs args)
        {
            NavManager.NavigateTo("reserved");
        }
        private void onAddClick(MouseEventArgs args)
        {
            // The route parameter packs mode, table name and code separated by '|', and a new
            // record uses the fixed code XXX.
            NavManager.NavigateTo("addeditgruppoagente/NEW|GruppiAgenti|XXX");
        }

        public void RecordDoubleClickHandler(RecordDoubleClickEventArgs<DatoGenerico> args)
        {
            // For example, a row whose Codice is G1 navigates to
            // addeditgruppoagente/EDIT|GruppiAgenti|G1.
            NavManager.NavigateTo("addeditgruppoagente/EDIT|GruppiAgenti|" + args.RowData.Codice);
        }

        private async void onRemoveClick(MouseEventArgs args)
        {
            // The selection is kept in SelectedRows, so the confirm handler deletes the rows
            // chosen when the dialog opened. With nothing selected, the dialog stays hidden.
            SelectedRows = await Grid.GetSelectedRecordsAsync();
            if (SelectedRows.Count > 0)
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
            // Cancelling also clears the selection, so no rows stay marked after the dialog
            // closes.
            await Grid.ClearSelectionAsync();
            RemoveDialogVisibility = false;
            await InvokeAsync(StateHasChanged);
        }

        private async void RemoveDlgSiButtonClick(MouseEventArgs args)
        {
            // The dialog is hidden and MsgError is reset before the awaits, so each confirmation
            // starts with an empty error list.
            RemoveDialogVisibility = false;
            MsgError = "";

            if (SelectedRows != null)
            {
                if (SelectedRows.Count > 0)
                {
                    foreach (DatoGenerico item in SelectedRows)
                    {
                        try
                        {
                            // The API is expected to return the deleted record. A null response
                            // becomes an empty DatoGenerico, and that goes through the same Codice
                            // check.
                            var resultRow = await Http.DeleteFromJsonAsync<DatoGenerico>("api/DatiGenerici/GruppiAgenti/" + item.Codice) ?? new DatoGenerico();
                            if (resultRow.Codice != item.Codice)
                            {
                                // A code mismatch appends the full prefix each time, while the
                                // exception path adds only " - name" after the first entry.
                                MsgError += "Errore rimozione Gruppo: " + item.Descrizione;
                            }
                        }
                        catch (Exception ex)
                        {
                            var errMsg = ex.Message;
                            if (MsgError == "")
                            {
                                MsgError += "Errore rimozione Gruppo: " + item.Descrizione;
                            }
                            else
                            {
                                MsgError += " - " + item.Descrizione;
                            }
                        }
                    }

                    // On any failure the error dialog shows and the list is not reloaded, so the
                    // grid keeps its previous rows.
                    if (MsgError != "")
                    {
                        ErrorDialogVisibility = true;
                    }
                    else
                    {
                        try
                        {
                            var listing = await Http.GetFromJsonAsync<List<DatoGenerico>>("api/DatiGenerici/GruppiAgenti");
                            Array_Gruppi = listing ?? new List<DatoGenerico>();
                        }
                        catch (Exception ex)
                        {
                            var errMsg = ex.Message;
                        }
                    }
                }


            }

            // The handler is async void and changes state after awaits, so it must ask for a
            // re-render itself.
            await InvokeAsync(StateHasChanged);



        }
    }
}
