/*
 * Adds or edits one Corriere record through an API. On init it sets the bearer token, loads the
 * payment conditions and reads ParameterID to choose add or edit mode; in edit mode it fetches the
 * record by code. Until SelectedRK is set, BuildRenderTree shows a spinner; after that it shows a
 * tabbed SfDataForm bound to SelectedRK. A valid submit sends a POST (add) or a PUT to
 * LoadedCodice (edit). Success goes back to the list, and failure puts text in MsgError and opens
 * the modal error dialog. SelectedRK, fAddRecord, LoadedCodice, MsgError and ErrorDialogVisibility
 * are the state shared between init, rendering and the submit handler.
 */
using SolmeRo.Components.Layout;
using FluentValidation;
using SolmeRo.Helpers;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Models;
using Syncfusion.Blazor;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.DataForm;
using Syncfusion.Blazor.DropDowns;
using Syncfusion.Blazor.Navigations;
using Syncfusion.Blazor.Popups;
using Syncfusion.Blazor.Spinner;
using System.Linq.Expressions;
using System.Net.Http.Headers;
using System.Net.Http.Json;

namespace SolmeRo.Components.Pages.Reserved.AnagraficheForms.Corrieri
{
    /// <summary>
    /// The route uses a catch-all segment, so ParameterID receives the whole rest of the path,
    /// slashes included, and OnInitializedAsync then splits it on "|".
    /// </summary>
    [Layout(typeof(AnagraficheLayout))]
    [Route("/addeditcorriere/{*ParameterID}")]

    public class AddEditCorrierePage : ComponentBase
    {
        [Inject] private IJSRuntime JS { get; set; } = default!;
        [Inject] private NavigationManager NavManager { get; set; } = default!;

        /// <summary>
        /// This is the shared client for every call on the page; SetHttpTokenAndDb rewrites its
        /// default headers before the first request is made.
        /// </summary>
        [Inject] private HttpClient Http { get; set; } = default!;
        [Parameter] public string ParameterID { get; set; } = string.Empty;

        /// <summary>
        /// An empty string means no error. onValidSubmitHandler compares against "" to choose
        /// between opening the dialog and navigating away, and RenderErrorDialog displays this text
        /// as the dialog body.
        /// </summary>
        private string MsgError = "";

        /// <summary>
        /// These user fields are copied from the static MauiProgram values in SetHttpTokenAndDb
        /// during initialization.
        /// </summary>
        public string UserRole { get; set; } = string.Empty;
        public string CodiceUtente { get; set; } = string.Empty;
        public string UserName { get; set; } = string.Empty;

        /// <summary>
        /// Data source for the Pagamento drop-down. It falls back to an empty list when the API
        /// returns null, so the drop-down never receives null.
        /// </summary>
        public List<CondizionePagamento> ArrayPagamenti { get; set; } = new List<CondizionePagamento>();

        // Error Dialog
        public bool ErrorDialogVisibility = false;


        /// <summary>
        /// True selects the "Aggiungi" header and a POST on submit; false selects the "Modifica"
        /// header with the company name and a PUT to LoadedCodice.
        /// </summary>
        public bool fAddRecord = true;

        public int ActiveTab = 0;

        /// <summary>
        /// Passed to the Blazored FluentValidationValidator inside the data form, so its rules
        /// decide whether OnValidSubmit or OnInvalidSubmit fires.
        /// </summary>
        private FluentValidator CorriereValidation { get; set; }


        /// <summary>
        /// Stays null until OnInitializedAsync finishes, which keeps the spinner on screen. After
        /// that it is the form model, and the form writes user edits straight into this instance.
        /// </summary>
        public Corriere? SelectedRK { get; set; }

        /// <summary>
        /// The code as it was loaded from the server. The PUT URL uses it instead of
        /// SelectedRK.Codice, so editing the Codice field still targets the record that was
        /// originally opened.
        /// </summary>
        private string LoadedCodice = string.Empty;


        //============================ PAGE LAYOUT : BuildRenderTree () ====================================
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The page title is rendered in both the loading and the loaded state.
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Anagrafica Corriere")));
            builder.CloseComponent();

            // A null SelectedRK means initialization is still running, so only the spinner is
            // shown.
            if (SelectedRK == null)
            {
                builder.OpenElement(3, "div");
                builder.AddAttribute(4, "class", "row");
                builder.AddAttribute(5, "style", "height:500px");
                builder.OpenElement(6, "div");
                builder.AddAttribute(7, "class", "col-sm");
                builder.OpenElement(8, "div");
                builder.AddAttribute(9, "class", "spin-row");
                builder.OpenComponent<SfSpinner>(10);
                builder.AddAttribute(11, "Size", "80");
                builder.AddAttribute(12, "Label", "Lettura dati in corso... Attendere");
                builder.AddAttribute(13, "Type", SpinnerType.Bootstrap4);
                builder.AddAttribute(14, "Visible", true);
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
            else
            {
                // Intestazione con pulsante di ritorno
                builder.OpenElement(15, "div");
                builder.AddAttribute(16, "class", "row");
                // The helper writes into this same builder with sequence numbers 17 to 24, between
                // this element's 16 and the header's 25, so the sequence stays ordered inside the
                // row.
                RenderBackButton(builder);
                // Add mode gets a fixed title; edit mode builds the title from elements so the
                // company name is inserted as text content.
                if (fAddRecord)
                {
                    builder.AddMarkupContent(25, "<div class=\"col-10 d-flex justify-content-center \"><h2> Aggiungi nuovo Corriere</h2></div>");
                }
                else
                {
                    builder.OpenElement(26, "div");
                    builder.AddAttribute(27, "class", "col-10 d-flex justify-content-center ");
                    builder.OpenElement(28, "h2");
                    builder.AddContent(29, " Modifica dati Corriere ");
                    builder.AddContent(30, SelectedRK.RagioneSociale);
                    builder.CloseElement();
                    builder.CloseElement();
                }
                builder.CloseElement();

                builder.OpenElement(31, "div");
                builder.AddAttribute(32, "class", "row");
                builder.OpenElement(33, "div");
                builder.AddAttribute(34, "class", "col-md-12");
                builder.OpenComponent<SfTab>(35);
                // The method group is cast to RenderFragment so that SfTab renders
                // RenderTabContent as its child content.
                builder.AddAttribute(36, "ChildContent", (RenderFragment)RenderTabContent);
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();
            }

            // The dialog is rendered outside the if/else so it exists in both the loading and the
            // loaded state, and a load error set during init can be shown.
            RenderErrorDialog(builder);
        }

        /// <summary>
        /// Renders the round primary button in the col-2 cell that sits next to the col-10 title.
        /// </summary>
        private void RenderBackButton(RenderTreeBuilder builder)
        {
            builder.OpenElement(17, "div");
            builder.AddAttribute(18, "class", "col-2");
            builder.OpenComponent<SfButton>(19);
            builder.AddAttribute(20, "title", "Back");
            builder.AddAttribute(21, "IconCss", "fa fa-arrow-left");
            builder.AddAttribute(22, "CssClass", "e-small e-round mb-2");
            builder.AddAttribute(23, "IsPrimary", true);
            // Clicking goes back to the list without saving; any unsaved edits in SelectedRK are
            // dropped.
            builder.AddAttribute(24, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onBackPageClick));
            builder.CloseComponent();
            builder.CloseElement();
        }

        /// <summary>
        /// Builds a single tab, "Dati Anagrafici", with both the previous and next animations set
        /// to None, and hosts the data form as its content.
        /// </summary>
        private void RenderTabContent(RenderTreeBuilder tab)
        {
            tab.OpenComponent<TabAnimationSettings>(0);
            tab.AddAttribute(1, "ChildContent", (RenderFragment)(animation =>
            {
                animation.OpenComponent<TabAnimationPrevious>(2);
                animation.AddAttribute(3, "Effect", AnimationEffect.None);
                animation.CloseComponent();
                animation.OpenComponent<TabAnimationNext>(4);
                animation.AddAttribute(5, "Effect", AnimationEffect.None);
                animation.CloseComponent();
            }));
            tab.CloseComponent();

            tab.OpenComponent<TabItems>(6);
            tab.AddAttribute(7, "ChildContent", (RenderFragment)(items =>
            {
                items.OpenComponent<TabItem>(8);
                items.AddAttribute(9, "ChildContent", (RenderFragment)(header =>
                {
                    header.OpenComponent<TabHeader>(10);
                    header.AddAttribute(11, "Text", "Dati Anagrafici");
                    header.CloseComponent();
                }));
                items.AddAttribute(12, "ContentTemplate", (RenderFragment)RenderDataForm);
                items.CloseComponent();
            }));
            tab.CloseComponent();
        }

        /// <summary>
        /// Binds SfDataForm to SelectedRK on a 12-column grid. The fluent validator sits inside
        /// FormValidator, and a single "Registra" button is placed in FormButtons.
        /// </summary>
        private void RenderDataForm(RenderTreeBuilder form)
        {
            form.OpenComponent<SfDataForm>(0);
            form.AddAttribute(1, "Model", SelectedRK);
            form.AddAttribute(2, "ColumnCount", 12);
            form.AddAttribute(3, "ColumnSpacing", "10px");
            // The Action overload drops the EditContext argument; the handler reads SelectedRK
            // directly instead.
            form.AddAttribute(4, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, new Action(onValidSubmitHandler)));
            // Invalid submits go to an empty handler, so the only feedback the user gets is the
            // validator's field messages.
            form.AddAttribute(5, "OnInvalidSubmit", EventCallback.Factory.Create<EditContext>(this, new Action(OnInvalidSubmitHandler)));
            form.AddAttribute(6, "ButtonsAlignment", FormButtonsAlignment.Left);
            form.AddAttribute(7, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent<FormValidator>(8);
                content.AddAttribute(9, "ChildContent", (RenderFragment)(validator =>
                {
                    validator.OpenComponent<Blazored.FluentValidation.FluentValidationValidator>(10);
                    validator.AddAttribute(11, "Validator", (IValidator)CorriereValidation);
                    validator.CloseComponent();
                }));
                content.CloseComponent();

                content.OpenComponent<FormItems>(12);
                content.AddAttribute(13, "ChildContent", (RenderFragment)RenderFormItems);
                content.CloseComponent();

                content.OpenComponent<FormButtons>(14);
                content.AddAttribute(15, "ChildContent", (RenderFragment)(buttons =>
                {
                    buttons.OpenComponent<SfButton>(16);
                    buttons.AddAttribute(17, "ChildContent", (RenderFragment)(text => text.AddContent(18, "Registra")));
                    buttons.CloseComponent();
                }));
                content.CloseComponent();
            }));
            form.CloseComponent();
        }

        /// <summary>
        /// Spans add up to 12 on each visual row: 3+9, 12, 3+6+3, 6+6, 6+6, then Pagamento alone at
        /// 12.
        /// </summary>
        private void RenderFormItems(RenderTreeBuilder items)
        {
            RenderFormItem(items, "Codice", "Codice:", 3);
            RenderFormItem(items, "RagioneSociale", "Ragione Sociale:", 9);
            RenderFormItem(items, "Indirizzo", "Indirizzo:", 12);

            RenderFormItem(items, "CAP", "CAP:", 3);
            RenderFormItem(items, "Localita", "Località:", 6);
            RenderFormItem(items, "Provincia", "Prov.:", 3);

            RenderFormItem(items, "PartitaIVA", "Partita IVA:", 6);
            RenderFormItem(items, "CodiceFiscale", "Codice Fiscale:", 6);

            RenderFormItem(items, "Telefono", "Telefono:", 6);
            RenderFormItem(items, "EMail", "E-Mail:", 6);

            // Pagamento con lista a discesa
            items.OpenComponent<FormItem>(10);
            // Pagamento uses a template instead of RenderFormItem so that it can show a filtered
            // drop-down of payment conditions rather than a generated text editor.
            items.AddAttribute(11, "Field", "Pagamento");
            items.AddAttribute(12, "ColumnSpan", (int?)12);
            items.AddAttribute(13, "ChildContent", (RenderFragment)(item =>
            {
                item.OpenComponent<Syncfusion.Blazor.DataForm.Template>(14);
                item.AddAttribute(15, "ChildContent", (RenderFragment)(template =>
                {
                    template.AddMarkupContent(16, "<label class=\"e-form-label\">Pagamento:</label>");
                    // The value type is string. The field settings map Value to Codice and Text to
                    // Descrizione, so the user sees the description and SelectedRK.Pagamento
                    // stores the selected condition's Codice.
                    template.OpenComponent<SfDropDownList<string, CondizionePagamento>>(17);
                    // Virtualization and Contains filtering let the user type part of a
                    // description to narrow the list; for example, typing "30" keeps every
                    // description that contains "30".
                    template.AddAttribute(18, "EnableVirtualization", true);
                    template.AddAttribute(19, "AllowFiltering", true);
                    template.AddAttribute(20, "FilterType", Syncfusion.Blazor.DropDowns.FilterType.Contains);
                    template.AddAttribute(21, "Placeholder", "Seleziona Pagamento");
                    template.AddAttribute(22, "DataSource", (IEnumerable<CondizionePagamento>)ArrayPagamenti);
                    // Value, ValueChanged and ValueExpression together form a manual two-way
                    // binding. ValueChanged writes the selection back to the model, and
                    // ValueExpression identifies the field to validation, so the NotEmpty rule on
                    // Pagamento can show its message here.
                    template.AddAttribute(23, "Value", SelectedRK.Pagamento);
                    template.AddAttribute(24, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => { SelectedRK.Pagamento = value; }));
                    template.AddAttribute(25, "ValueExpression", (Expression<Func<string>>)(() => SelectedRK.Pagamento));
                    template.AddAttribute(26, "ChildContent", (RenderFragment)(fields =>
                    {
                        fields.OpenComponent<DropDownListFieldSettings>(27);
                        fields.AddAttribute(28, "Value", "Codice");
                        fields.AddAttribute(29, "Text", "Descrizione");
                        fields.CloseComponent();
                    }));
                    template.CloseComponent();
                }));
                item.CloseComponent();
            }));
            items.CloseComponent();
        }

        private static void RenderFormItem(RenderTreeBuilder items, string field, string label, int columnSpan)
        {
            items.OpenComponent<FormItem>(0);
            items.AddAttribute(1, "Field", field);
            items.AddAttribute(2, "LabelText", label);
            items.AddAttribute(3, "ColumnSpan", (int?)columnSpan);
            items.CloseComponent();
        }

        private void RenderErrorDialog(RenderTreeBuilder builder)
        {
            builder.OpenComponent<SfDialog>(40);
            builder.AddAttribute(41, "Width", "50%");
            builder.AddAttribute(42, "Height", "50%");
            builder.AddAttribute(43, "IsModal", true);
            // Visible is paired with VisibleChanged so that the flag stays in step when the dialog
            // closes itself, not only when OK is clicked.
            builder.AddAttribute(44, "Visible", ErrorDialogVisibility);
            builder.AddAttribute(45, "VisibleChanged", EventCallback.Factory.Create<bool>(this, (bool value) => { ErrorDialogVisibility = value; }));
            builder.AddAttribute(46, "ChildContent", (RenderFragment)(dialog =>
            {
                dialog.OpenComponent<DialogTemplates>(47);
                dialog.AddAttribute(48, "Header", (RenderFragment)(header => header.AddContent(49, " Attenzione ")));
                dialog.AddAttribute(50, "Content", (RenderFragment)(body =>
                {
                    body.OpenElement(51, "div");
                    body.AddContent(52, MsgError);
                    body.CloseElement();
                }));
                dialog.CloseComponent();

                dialog.OpenComponent<DialogButtons>(53);
                dialog.AddAttribute(54, "ChildContent", (RenderFragment)(buttons =>
                {
                    buttons.OpenComponent<DialogButton>(55);
                    buttons.AddAttribute(56, "Content", "OK");
                    buttons.AddAttribute(57, "IsPrimary", true);
                    // OK only hides the dialog; the user stays on the form with their edits
                    // intact.
                    buttons.AddAttribute(58, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Action(ErrorDlgOKButtonClick)));
                    buttons.CloseComponent();
                }));
                dialog.CloseComponent();

                dialog.OpenComponent<DialogAnimationSettings>(59);
                dialog.AddAttribute(60, "Effect", DialogEffect.None);
                dialog.CloseComponent();
            }));
            builder.CloseComponent();
        }


        //============================ PAGE EVENTS : OnInitializedAsync () ====================================
        protected override async Task OnInitializedAsync()
        {
            // Must run before the GETs below, since they depend on the bearer header it sets.
            SetHttpTokenAndDb();

            // A null response body becomes an empty list, which leaves the drop-down empty but
            // still rendered.
            ArrayPagamenti = await Http.GetFromJsonAsync<List<CondizionePagamento>>("api/CondizioniPagamento") ?? new List<CondizionePagamento>();

            // Decodifico se si tratta di un NUOVO record oppure di una modifica di un record
            // dove in Parameterid troverò NEW in caso di nuovo record altrimenti
            // conterrà il codice del record da modificare
            string[] array_param = ParameterID.Split("|");
            // ParameterID is split on "|": the first part "NEW" means a new record, anything else
            // means edit with the code in the second part. For example, "EDIT|ABC" loads code
            // "ABC". With no "|", reading array_param[1] throws, the catch below takes it,
            // opens an empty form in add mode and shows the error dialog.
            if (array_param[0] != "NEW")
            {
                // ciclo di elimimazione singolo apice inserito dall'utente
                try
                {
                    // Single quotes are removed from the code before it is used in the URL and in
                    // the comparison below; for example, "AB'C" becomes "ABC".
                    array_param[1] = array_param[1].Replace("'", "");
                    // A null response body is replaced by a new Corriere, so the Codice comparison
                    // below still has an object to read.
                    Corriere corriere = await Http.GetFromJsonAsync<Corriere>($"api/Corrieri/{array_param[1]}") ?? new Corriere();
                    // When the returned Codice differs from the requested one, the page quietly
                    // switches to add mode with an empty record and shows no error dialog.
                    if (corriere.Codice != array_param[1])
                    {
                        SelectedRK = new Corriere();
                        this.fAddRecord = true;
                    }
                    else
                    {
                        this.fAddRecord = false;
                        // The loaded code is saved here so the later PUT is sent to this key even
                        // if the form changes Codice.
                        LoadedCodice = corriere.Codice;
                        SelectedRK = new Corriere();
                        // The fetched values are copied into a new instance that becomes the form
                        // model.
                        MapHelper.CopyPropertiesTo<Corriere, Corriere>(corriere, SelectedRK);
                    }
                }
                catch (Exception ex)
                {
                    // Any failure in this block (a short parameter, an HTTP error or a
                    // deserialization error) leaves an empty form in add mode and opens the dialog
                    // with the exception message.
                    string errorMessage = ex.Message;
                    SelectedRK = new Corriere();
                    this.fAddRecord = true;
                    MsgError = "Errore lettura Corriere: " + errorMessage;
                    ErrorDialogVisibility = true;
                }
            }
            else
            {
                SelectedRK = new Corriere();
                this.fAddRecord = true;
            }

            // Re-renders after the awaits so that the spinner is replaced by the form and, if set,
            // the error dialog.
            await InvokeAsync(StateHasChanged);
        }

        protected void SetHttpTokenAndDb()
        {
            // Clear removes every default header on this client, not only Authorization.
            Http.DefaultRequestHeaders.Clear();
            // The token and the user fields come from static MauiProgram members, which must
            // already be set when the page initializes.
            Http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("bearer", MauiProgram.UserToken);
            CodiceUtente = MauiProgram.Codice;
            UserName = MauiProgram.UserName;
            UserRole = MauiProgram.UserRole;
        }

        //===========================  BUTTON EVENTS : onBackPageClick ==================================
        private void onBackPageClick(MouseEventArgs args)
        {
            // The relative URI resolves against the app base, which returns the user to the
            // courier list.
            NavManager.NavigateTo("corrieri");
        }

        //============================  FORM EVENTS : OnInvalidSubmit ========================
        public void OnInvalidSubmitHandler()
        {
        }

        /// <summary>
        /// Sends SelectedRK with a POST in add mode or a PUT in edit mode. Both a non-success
        /// status and an exception set MsgError, and the value of MsgError at the end decides
        /// between showing the dialog and navigating away.
        /// </summary>
        private async void onValidSubmitHandler()
        {
            MsgError = "";

            if (this.fAddRecord)
            {
                try
                {
                    // The request body is the whole SelectedRK, including the Pagamento code
                    // chosen in the drop-down.
                    var retVal = await Http.PostAsJsonAsync("api/Corrieri", SelectedRK);
                    if (!retVal.IsSuccessStatusCode)
                        MsgError = "Errore immissione Corriere: " + SelectedRK.RagioneSociale;
                }
                catch (Exception ex)
                {
                    MsgError = "Errore immissione Corriere: " + SelectedRK.RagioneSociale;
                }
            }
            else
            {
                try
                {
                    // The PUT URL is built from LoadedCodice, for example "api/Corrieri/ABC",
                    // while the body can carry a changed Codice.
                    var retVal = await Http.PutAsJsonAsync($"api/Corrieri/{LoadedCodice}", SelectedRK);
                    if (!retVal.IsSuccessStatusCode)
                        MsgError = "Errore aggiornamento Corriere: " + SelectedRK.RagioneSociale;
                }
                catch (Exception ex)
                {
                    MsgError = "Errore aggiornamento Corriere: " + SelectedRK.RagioneSociale;
                }

            }

            // Navigation happens only when neither the request nor its status produced an error
            // message.
            if (MsgError != "")
            {
                ErrorDialogVisibility = true;
                // The explicit re-render is needed so that the dialog opens with the new MsgError
                // after the awaited request.
                StateHasChanged();
            }
            else
            {
                // After a successful save the user goes back to the courier list.
                NavManager.NavigateTo("corrieri");
            }

        }

        // Metodo per chiudere l'error dialog
        private void ErrorDlgOKButtonClick()
        {
            // Hiding the flag closes the dialog on the next render; MsgError keeps its text until
            // the next submit clears it.
            ErrorDialogVisibility = false;
        }

        //=========================== CLASS FluentValidator
        public class FluentValidator : AbstractValidator<Corriere>
        {
            // ===================== Costruttore
            public FluentValidator()
            {
                // Codice is required, with at most 50 characters. The code loaded for editing is
                // the key used in the PUT URL.
                RuleFor(Corriere => Corriere.Codice)
                    .NotEmpty()
                    .WithMessage("Il codice non deve essere vuoto")
                    .MaximumLength(50)
                    .WithMessage("Il codice non deve eccedere i 50 caratteri");

                // Like Codice, RagioneSociale is required and may hold at most 50 characters.
                RuleFor(Corriere => Corriere.RagioneSociale)
                    .NotEmpty()
                    .WithMessage("La ragione sociale non deve essere vuota")
                    .MaximumLength(50)
                    .WithMessage("La ragione sociale non deve eccedere i 50 caratteri");

                // The rules from here on only cap length, so an empty field passes; for example, a
                // seven-character CAP such as "1234567" fails the 6-character rule.
                RuleFor(Corriere => Corriere.Indirizzo)
                    .MaximumLength(50)
                    .WithMessage("L'Indirizzo non deve eccedere i 50 caratteri");

                RuleFor(Corriere => Corriere.CAP)
                    .MaximumLength(6)
                    .WithMessage("Il CAP non deve eccedere i 6 caratteri");

                RuleFor(Corriere => Corriere.Localita)
                    .MaximumLength(50)
                    .WithMessage("La localita' non deve eccedere i 50 caratteri");

                // Provincia is limited to 4 characters.
                RuleFor(Corriere => Corriere.Provincia)
                    .MaximumLength(4)
                    .WithMessage("La provinca non deve eccedere i 4 caratteri");

                // Partita IVA is capped at 11 characters and Codice Fiscale at 16; only length is
                // checked, not format.
                RuleFor(Corriere => Corriere.PartitaIVA)
                    .MaximumLength(11)
                    .WithMessage("La partita IVA non deve eccedere gli 11 caratteri");

                RuleFor(Corriere => Corriere.CodiceFiscale)
                    .MaximumLength(16)
                    .WithMessage("Il codice fiscale non deve eccedere i 16 caratteri");

                RuleFor(Corriere => Corriere.Telefono)
                    .MaximumLength(30)
                    .WithMessage("Il telefono non deve eccedere i 30 caratteri");

                RuleFor(Corriere => Corriere.EMail)
                    .MaximumLength(50)
                    .WithMessage("La E-Mail non deve eccedere i 50 caratteri");

                // Pagamento is the last required field. It stays empty until the user picks an
                // entry in the drop-down, which blocks submit with this message.
                RuleFor(Corriere => Corriere.Pagamento)
                    .NotEmpty()
                    .WithMessage("Deve essere selezionato un Pagamento");
            }
        }
    }
}
