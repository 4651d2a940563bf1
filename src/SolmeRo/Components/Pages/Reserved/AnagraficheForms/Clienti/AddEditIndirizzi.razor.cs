/*
 * Renders a page that creates or edits one address record of a client, building the whole tree by
 * hand with RenderTreeBuilder. During initialisation the catch-all ParameterID is split on '|'.
 * The first segment picks add or edit mode and the second names the client; in edit mode the third
 * names the address, which is fetched from api/ClientiIndirizzi and loaded into SelectedRK when
 * both keys match. SelectedRK is the data form's model, so the same instance is shown, edited and
 * sent back. A valid submit POSTs in add mode or PUTs in edit mode; a failure fills MsgError and
 * opens the modal dialog, and success returns to the client page.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using System.Net.Http.Json;
using System.Text.Json;
using System.Net.Http.Json;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.DataForm;
using Syncfusion.Blazor.Navigations;
using Syncfusion.Blazor.Popups;
using FluentValidation;
using Blazored.FluentValidation;
using FluentValidation;
namespace SolmeRo.Components.Pages.Reserved.AnagraficheForms.Clienti
{
    [Microsoft.AspNetCore.Components.Layout(typeof(SolmeRo.Components.Layout.AnagraficheLayout))]
    [Route("/addeditclienteindirizzo/{*ParameterID}")]

    public class AddEditIndirizzoPage : ComponentBase
    {
        /// <summary>
        /// Handed as the Validator parameter to the FluentValidationValidator inside the data form.
        /// </summary>
        private FluentValidator ClienteIndirizzoValidation { get; set; }

        /// <summary>
        /// Only RagioneSociale is required; every other rule caps length alone, so an empty or null
        /// value passes it. For example, a CAP of "20100" (5 characters) passes and "201000X" (7)
        /// fails.
        /// </summary>
        public class FluentValidator : AbstractValidator<Models.ClienteIndirizzo>
        {
            public FluentValidator()
            {
                RuleFor(c => c.RagioneSociale).NotEmpty().WithMessage("La ragione sociale non deve essere vuota").MaximumLength(50).WithMessage("La ragione sociale non deve eccedere i 50 caratteri");
                RuleFor(c => c.Indirizzo).MaximumLength(50).WithMessage("L'Indirizzo non deve eccedere i 50 caratteri");
                RuleFor(c => c.CAP).MaximumLength(6).WithMessage("Il CAP non deve eccedere i 6 caratteri");
                RuleFor(c => c.Localita).MaximumLength(50).WithMessage("La localita' non deve eccedere i 50 caratteri");
                RuleFor(c => c.Provincia).MaximumLength(4).WithMessage("La provinca non deve eccedere i 4 caratteri");
                RuleFor(c => c.Telefono).MaximumLength(30).WithMessage("Il telefono non deve eccedere i 30 caratteri");
            }
        }

        [Inject]
        private IJSRuntime JS { get; set; } = default!;
        [Inject]
        private NavigationManager NavManager { get; set; } = default!;
        [Inject]
        private HttpClient Http { get; set; } = default!;

        // Gestione del parametro

        [Parameter]
        public string ParameterID { get; set; } = string.Empty;

        /// <summary>
        /// Bound to the error dialog's Visible parameter; the dialog's VisibleChanged callback and
        /// the OK button write it back.
        /// </summary>
        public bool ErrorDialogVisibility = false;
        /// <summary>
        /// An empty string after a submit means the request succeeded; any text both opens the
        /// dialog and becomes its body.
        /// </summary>
        private string MsgError = "";
        public string UserRole { get; set; } = string.Empty;
        public string CodiceUtente { get; set; } = string.Empty;
        public string UserName { get; set; } = string.Empty;

        /// <summary>
        /// Model of the data form: field edits land directly in this instance, which is also the
        /// body of the POST or PUT.
        /// </summary>
        public Models.ClienteIndirizzo SelectedRK { get; set; } = new Models.ClienteIndirizzo();
        /// <summary>
        /// Second segment of ParameterID; used to stamp new records and to build the return URL.
        /// </summary>
        public String CodiceCliente = String.Empty;
        /// <summary>
        /// Starts true and is cleared only when the fetched record matches both requested keys, so
        /// every other path leaves the page in add mode.
        /// </summary>
        public bool fAddRecord = true;
        /// <summary>
        /// Address code as loaded, kept apart from SelectedRK so the PUT URL names the stored
        /// record even if the form field changes.
        /// </summary>
        private string LoadedCodiceIndirizzo = string.Empty;

        /// <summary>
        /// Sequence numbers restart at 0 inside each RenderFragment lambda, which has its own
        /// sequence space; at each level they must stay unique and fixed so Blazor's diff matches
        /// frames across renders.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Anagrafica Indirizzo")));
            builder.CloseComponent();

            // Intestazione
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "row");
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "col-2");
            builder.OpenComponent<SfButton>(7);
            builder.AddComponentParameter(8, "title", "Back");
            builder.AddComponentParameter(9, "IconCss", "fa fa-arrow-left");
            builder.AddComponentParameter(10, "CssClass", "e-small e-round mb-2");
            builder.AddComponentParameter(11, "IsPrimary", true);
            builder.AddComponentParameter(12, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onBackPageClick));
            builder.CloseComponent();
            builder.CloseElement();
            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "class", "col-10 d-flex justify-content-center ");
            builder.OpenElement(15, "h2");
            // The branches use different sequence numbers (16 versus 17 and 18), so switching mode
            // after the load replaces the heading content rather than patching it as the same
            // frame.
            if (fAddRecord)
                builder.AddContent(16, " Aggiungi nuovo Indirizzo");
            else
            {
                builder.AddContent(17, " Modifica dati Indirizzo ");
                builder.AddContent(18, SelectedRK.RagioneSociale);
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // Schede
            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "class", "row");
            builder.OpenElement(22, "div");
            builder.AddAttribute(23, "class", "col-md-12");
            builder.OpenComponent<SfTab>(24);
            builder.AddAttribute(25, "ChildContent", (RenderFragment)(tab =>
            {
                tab.OpenComponent<TabAnimationSettings>(0);
                tab.AddAttribute(1, "ChildContent", (RenderFragment)(animation =>
                {
                    animation.OpenComponent<TabAnimationPrevious>(0);
                    animation.AddComponentParameter(1, "Effect", Syncfusion.Blazor.AnimationEffect.None);
                    animation.CloseComponent();
                    animation.OpenComponent<TabAnimationNext>(2);
                    animation.AddComponentParameter(3, "Effect", Syncfusion.Blazor.AnimationEffect.None);
                    animation.CloseComponent();
                }));
                tab.CloseComponent();
                tab.OpenComponent<TabItems>(2);
                tab.AddAttribute(3, "ChildContent", (RenderFragment)(items =>
                {
                    items.OpenComponent<TabItem>(0);
                    items.AddAttribute(1, "ChildContent", (RenderFragment)(item =>
                    {
                        item.OpenComponent<TabHeader>(0);
                        item.AddComponentParameter(1, "Text", "Dati Anagrafici");
                        item.CloseComponent();
                    }));
                    // Passed as a method group, so BuildDataForm runs whenever the tab renders its
                    // content and reads the current SelectedRK.
                    items.AddAttribute(2, "ContentTemplate", (RenderFragment)BuildDataForm);
                    items.CloseComponent();
                }));
                tab.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            // Dialogo errori
            builder.OpenComponent<SfDialog>(30);
            builder.AddComponentParameter(31, "Width", "50%");
            builder.AddComponentParameter(32, "Height", "50%");
            builder.AddComponentParameter(33, "IsModal", true);
            // Two-way binding by hand: the value goes in through Visible and comes back through
            // VisibleChanged when the dialog closes itself.
            builder.AddComponentParameter(34, "Visible", ErrorDialogVisibility);
            builder.AddComponentParameter(35, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => { ErrorDialogVisibility = value; }));
            builder.AddAttribute(36, "ChildContent", (RenderFragment)(dialog =>
            {
                dialog.OpenComponent<DialogTemplates>(0);
                dialog.AddAttribute(1, "Header", (RenderFragment)(header => header.AddContent(2, " Attenzione ")));
                dialog.AddAttribute(3, "Content", (RenderFragment)(content =>
                {
                    content.OpenElement(4, "div");
                    // MsgError is read when the fragment renders, so the dialog shows the message
                    // set by the latest failed submit.
                    content.AddContent(5, MsgError);
                    content.CloseElement();
                }));
                dialog.CloseComponent();
                dialog.OpenComponent<DialogButtons>(6);
                dialog.AddAttribute(7, "ChildContent", (RenderFragment)(buttons =>
                {
                    buttons.OpenComponent<DialogButton>(0);
                    buttons.AddComponentParameter(1, "Content", "OK");
                    buttons.AddComponentParameter(2, "IsPrimary", true);
                    buttons.AddComponentParameter(3, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ErrorDlgOKButtonClick));
                    buttons.CloseComponent();
                }));
                dialog.CloseComponent();
                dialog.OpenComponent<DialogAnimationSettings>(8);
                dialog.AddComponentParameter(9, "Effect", DialogEffect.None);
                dialog.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private void BuildDataForm(RenderTreeBuilder builder)
        {
            builder.OpenComponent<SfDataForm>(0);
            builder.AddComponentParameter(1, "Model", SelectedRK);
            // Spans given to AddFormItem are read against this 12-column grid: 3+9 and 3+6+3 fill
            // a row, Indirizzo takes a full row and Telefono half of one.
            builder.AddComponentParameter(2, "ColumnCount", 12);
            builder.AddComponentParameter(3, "ColumnSpacing", "10px");
            // Valid submits go to the save logic and invalid ones to an empty handler, so a
            // failing rule only shows its messages.
            builder.AddComponentParameter(4, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, onValidSubmitHandler));
            builder.AddComponentParameter(5, "OnInvalidSubmit", EventCallback.Factory.Create<EditContext>(this, OnInvalidSubmitHandler));
            builder.AddComponentParameter(6, "ButtonsAlignment", FormButtonsAlignment.Left);
            builder.AddAttribute(7, "ChildContent", (RenderFragment)(form =>
            {
                form.OpenComponent<FormValidator>(0);
                form.AddAttribute(1, "ChildContent", (RenderFragment)(validator =>
                {
                    validator.OpenComponent<FluentValidationValidator>(0);
                    validator.AddComponentParameter(1, "Validator", ClienteIndirizzoValidation);
                    validator.CloseComponent();
                }));
                form.CloseComponent();
                form.OpenComponent<FormItems>(2);
                form.AddAttribute(3, "ChildContent", (RenderFragment)(items =>
                {
                    // Field strings must match ClienteIndirizzo property names, because the data
                    // form binds each item by that name.
                    AddFormItem(items, 0, "CodiceIndirizzo", "Cod. Indirizzo:", 3);
                    AddFormItem(items, 1, "RagioneSociale", "Ragione Sociale:", 9);
                    AddFormItem(items, 2, "Indirizzo", "Indirizzo:", 12);
                    AddFormItem(items, 3, "CAP", "CAP:", 3);
                    AddFormItem(items, 4, "Localita", "Località:", 6);
                    AddFormItem(items, 5, "Provincia", "Prov.:", 3);
                    AddFormItem(items, 6, "Telefono", "Telefono:", 6);
                }));
                form.CloseComponent();
                form.OpenComponent<FormButtons>(4);
                form.AddAttribute(5, "ChildContent", (RenderFragment)(buttons =>
                {
                    buttons.OpenComponent<SfButton>(0);
                    buttons.AddAttribute(1, "ChildContent", (RenderFragment)(button => button.AddContent(2, "Registra")));
                    buttons.CloseComponent();
                }));
                form.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private static void AddFormItem(RenderTreeBuilder builder, int sequence, string field, string label, int columnSpan)
        {
            // The region scopes the item's inner sequence numbers 0 to 3 under the caller's
            // sequence, so the seven calls reuse the same numbers without colliding.
            builder.OpenRegion(sequence);
            builder.OpenComponent<FormItem>(0);
            builder.AddComponentParameter(1, "Field", field);
            builder.AddComponentParameter(2, "LabelText", label);
            builder.AddComponentParameter(3, "ColumnSpan", (int?)columnSpan);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        protected override async Task OnInitializedAsync()
        {
            // Runs before any request so the GET below already carries the bearer token.
            SetHttpTokenAndDb();

            // Indirizzo
            string[] array_param = ParameterID.Split('|'); ;
            // ParameterID has the shape mode|client|address, for example "EDIT|C01|A1". This index
            // needs at least one '|', and a third segment is needed whenever the mode is not
            // exactly "NEW", which is the only value treated as add.
            CodiceCliente = array_param[1];

            if (array_param[0] != "NEW")
            {
                // Single quotes are removed only from the client code used for the lookup and key
                // match; CodiceCliente was taken before this step.
                array_param[1] = array_param[1].Replace("'", "");

                // A null body is replaced by an empty record, which then fails the key match
                // below, so the page falls back to add mode.
                // A failed request is treated the same way.
                Models.ClienteIndirizzo record;
                try
                {
                    // For "EDIT|C01|A1" this requests api/ClientiIndirizzi/C01/A1.
                    record = await Http.GetFromJsonAsync<Models.ClienteIndirizzo>("api/ClientiIndirizzi/" + array_param[1] + "/" + array_param[2]) ?? new Models.ClienteIndirizzo();
                }
                catch (System.Net.Http.HttpRequestException)
                {
                    record = new Models.ClienteIndirizzo();
                }

                // Both keys must match exactly, so a record returned for a different key is not
                // loaded.
                if (record != null && record.CodiceCliente == array_param[1] && record.CodiceIndirizzo == array_param[2])
                {
                    fAddRecord = false;
                    LoadedCodiceIndirizzo = record.CodiceIndirizzo;
                    Helpers.MapHelper.CopyPropertiesTo(record, SelectedRK);
                }
                else
                    fAddRecord = true;
            }
            else
                fAddRecord = true;


            // Requests a render so the heading and form reflect the mode and the values set above.
            await InvokeAsync(() => StateHasChanged());
        }

        protected void SetHttpTokenAndDb()
        {
            // Every default header on the injected client is removed before the bearer token from
            // MauiProgram.UserToken is set, so earlier defaults do not carry over.
            Http.DefaultRequestHeaders.Clear();
            Http.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("bearer", MauiProgram.UserToken);

            // User details are copied from static MauiProgram values; this method is their only
            // writer on this page.
            CodiceUtente = MauiProgram.Codice;
            UserName = MauiProgram.UserName;
            UserRole = MauiProgram.UserRole;
        }

        private void onBackPageClick(MouseEventArgs args)
        {
            // Returns to the client page in edit mode, built from the second segment of
            // ParameterID as it was read.
            NavManager.NavigateTo("addeditcliente/EDIT|" + CodiceCliente);
        }
        // Form Indirizzo

        public void OnInvalidSubmitHandler()
        {
        }

        /// <summary>
        /// Called by the data form only after validation passes; being async void, it hands control
        /// back to the form at its first await.
        /// </summary>
        private async void onValidSubmitHandler()
        {
            MsgError = "";

            if (fAddRecord ==true)
            { 
                // Scrittura Record
                try
                {
                    // New records take the client code from the route, overriding whatever the
                    // form model held.
                    SelectedRK.CodiceCliente = CodiceCliente;

                    var response = await Http.PostAsJsonAsync("api/ClientiIndirizzi", SelectedRK);
                    if (response.IsSuccessStatusCode == false)
                        MsgError = "Errore immissione Indirizzo: " + SelectedRK.RagioneSociale;
                }
                catch (Exception ex)
                {
                    // Any exception, including a network failure, is reported with the same
                    // message as a non-success status.
                    MsgError = "Errore immissione Indirizzo: " + SelectedRK.RagioneSociale;
                }
            }
            else
            {
                // Aggiorna Record
                try
                {
                    // An update is addressed by the client code held in the record and the address
                    // code of the record loaded at start-up.
                    var response = await Http.PutAsJsonAsync("api/ClientiIndirizzi/" + SelectedRK.CodiceCliente + "/" + LoadedCodiceIndirizzo, SelectedRK);
                    // The address part of the URL comes from LoadedCodiceIndirizzo, so changing
                    // Cod. Indirizzo from A1 to A2 in the form still targets .../A1 while the body
                    // carries A2. A non-success status, like an exception below, only sets the
                    // message.
                    if (response.IsSuccessStatusCode == false)
                        MsgError = "Errore aggiornamento Indirizzo: " + SelectedRK.RagioneSociale;
                }
                catch (Exception ex)
                {
                    MsgError = "Errore aggiornamento Indirizzo: " + SelectedRK.RagioneSociale;
                }
            }

            if(MsgError != "")
            {
                ErrorDialogVisibility = true;
                // The callback's own re-render happens when this method reaches its first await,
                // before the outcome is known, so this explicit call is what makes the dialog
                // appear.
                StateHasChanged();
            }
            else
                NavManager.NavigateTo("addeditcliente/EDIT|" + CodiceCliente);
        }

        private void ErrorDlgOKButtonClick()
        {
            // Only hides the dialog; MsgError stays set until the next submit clears it, and the
            // page stays on the form so the user can correct and retry.
            ErrorDialogVisibility = false;
        }

        public int ActiveTab = 0;
    }

}
