/*
 * Add-or-edit page for a single User record, built by hand with a RenderTreeBuilder rather than
 * Razor markup. OnInitializedAsync first puts the bearer token on the injected HttpClient. It then
 * parses the route parameter: "NEW" yields a blank User in add mode, and anything else fetches the
 * named account and copies it into SelectedRK in edit mode. While SelectedRK is null the page
 * shows only a spinner; once it is set, a Syncfusion data form edits it and a valid submit POSTs
 * or PUTs it to the Account API. Failures appear in a modal dialog, and a successful save returns
 * to the "utenti" list.
 */
using SolmeRo.Helpers;
using Models;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using FluentValidation;
using Blazored.FluentValidation;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.Calendars;
using Syncfusion.Blazor.DataForm;
using Syncfusion.Blazor.DropDowns;
using Syncfusion.Blazor.Navigations;
using Syncfusion.Blazor.Popups;
using Syncfusion.Blazor.Spinner;
using System.Linq.Expressions;
using System.Net.Http.Json;

namespace SolmeRo.Components.Pages.Reserved.ImpostazioniForms
{
    [Layout(typeof(Components.Layout.ImpostazioniLayout))]
    [Route("/addeditutente/{*ParameterID}")]
    public class AddEditUtentePage : ComponentBase
    {    
        /// <summary>
        /// Catch-all route value, so it may contain slashes. OnInitializedAsync splits it on '|':
        /// the first segment is either "NEW" or any other marker, and the second segment is the
        /// UserName to load. For example, "X|'abc'" loads account abc.
        /// </summary>
        [Parameter]
        public string ParameterID { get; set; } = string.Empty;
        [Inject] private IJSRuntime? JS { get; set; }
        [Inject] private NavigationManager? NavManager { get; set; }

        /// <summary>
        /// An empty string means no error. onValidSubmitHandler compares against "" to choose
        /// between showing the dialog and navigating away, so it must be reset before each save.
        /// </summary>
        private string MsgError = "";
        /// <summary>
        /// Set only in edit mode, from the fetched record. The PUT is addressed with this value, so
        /// a UserName edited in the form does not change which record is updated.
        /// </summary>
        private string LoadedUserName = "";
        /// <summary>
        /// These three values are copied from the MauiProgram statics in SetHttpTokenAndDb and are
        /// not read anywhere else on this page.
        /// </summary>
        public string UserRole { get; set; } = string.Empty;
        public string CodiceUtente { get; set; } = string.Empty;
        public string UserName { get; set; } = string.Empty;

        public bool ErrorDialogVisibility;
        public int ActiveTab;

        [Inject] protected HttpClient? Http { get; set; }

        /// <summary>
        /// Filled in OnInitializedAsync with two fixed roles. The dropdown stores the Codice of the
        /// chosen entry ("U" or "A") in SelectedRK.Role.
        /// </summary>
        private List<DatoGenerico> array_ruoli { get; set; } = new List<DatoGenerico>();


        private FluentValidator UserValidation { get; set; }

        /// <summary>
        /// Stays null until OnInitializedAsync has decided between add and edit. BuildRenderTree
        /// uses that null to show the spinner instead of the form.
        /// </summary>
        public User SelectedRK { get; set; }

        /// <summary>
        /// Sequence numbers must stay constant for each call site so Blazor's diff can match frames
        /// between renders. The spinner branch (3–14) and the form branch (15–115) use separate
        /// ranges, and the dialog (116–136) follows both. New calls need fresh numbers rather than
        /// renumbering existing ones.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Anagrafica User")));
            builder.CloseComponent();

            // Also true after a failed load, so the spinner keeps turning behind the error dialog.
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
                builder.OpenElement(15, "div");
                builder.AddAttribute(16, "class", "row");
                builder.OpenElement(17, "div");
                builder.AddAttribute(18, "class", "col-2");
                builder.OpenComponent<SfButton>(19);
                builder.AddAttribute(20, "title", "Back");
                builder.AddAttribute(21, "IconCss", "fa fa-arrow-left");
                builder.AddAttribute(22, "CssClass", "e-small e-round mb-2");
                builder.AddAttribute(23, "IsPrimary", true);
                builder.AddAttribute(24, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onBackPageClick));
                builder.CloseComponent();
                builder.CloseElement();
                // The add title is static markup. The edit title appends the loaded Denominazione
                // as text content.
                if (fAddRecord)
                {
                    builder.AddMarkupContent(25, "<div class=\"col-10 d-flex justify-content-center \"><h2> Aggiungi nuovo Utente</h2></div>");
                }
                else
                {
                    builder.OpenElement(26, "div");
                    builder.AddAttribute(27, "class", "col-10 d-flex justify-content-center ");
                    builder.OpenElement(28, "h2");
                    builder.AddContent(29, " Modifica dati Utente ");
                    builder.AddContent(30, SelectedRK.Denominazione);
                    builder.CloseElement();
                    builder.CloseElement();
                }
                builder.CloseElement();

                builder.OpenElement(31, "div");
                builder.AddAttribute(32, "class", "row");
                builder.OpenElement(33, "div");
                builder.AddAttribute(34, "class", "col-md-12");
                builder.OpenComponent<SfTab>(35);
                builder.AddAttribute(36, "ChildContent", (RenderFragment)(tab =>
                {
                    tab.OpenComponent<TabAnimationSettings>(37);
                    tab.AddAttribute(38, "ChildContent", (RenderFragment)(animation =>
                    {
                        animation.OpenComponent<TabAnimationPrevious>(39);
                        animation.AddAttribute(40, "Effect", Syncfusion.Blazor.AnimationEffect.None);
                        animation.CloseComponent();
                        animation.OpenComponent<TabAnimationNext>(41);
                        animation.AddAttribute(42, "Effect", Syncfusion.Blazor.AnimationEffect.None);
                        animation.CloseComponent();
                    }));
                    tab.CloseComponent();

                    tab.OpenComponent<TabItems>(43);
                    tab.AddAttribute(44, "ChildContent", (RenderFragment)(items =>
                    {
                        items.OpenComponent<TabItem>(45);
                        items.AddAttribute(46, "ChildContent", (RenderFragment)(header =>
                        {
                            header.OpenComponent<TabHeader>(47);
                            header.AddAttribute(48, "Text", "Dati Anagrafici");
                            header.CloseComponent();
                        }));
                        items.AddAttribute(49, "ContentTemplate", (RenderFragment)(content =>
                        {
                            // With ColumnCount 12, the ColumnSpan values lay out three rows:
                            // UserName 3 + Denominazione 9 = 12, then Role 4 + Codice 4 + Data
                            // Scadenza 4 = 12, then Password 12.
                            content.OpenComponent<SfDataForm>(50);
                            // The form edits SelectedRK in place, so OnValidSubmit sends that same
                            // object with no copy step.
                            content.AddAttribute(51, "Model", SelectedRK);
                            content.AddAttribute(52, "ColumnCount", 12);
                            content.AddAttribute(53, "ColumnSpacing", "10px");
                            content.AddAttribute(54, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, onValidSubmitHandler));
                            content.AddAttribute(55, "OnInvalidSubmit", EventCallback.Factory.Create<EditContext>(this, OnInvalidSubmitHandler));
                            content.AddAttribute(56, "ButtonsAlignment", FormButtonsAlignment.Left);
                            content.AddAttribute(57, "ChildContent", (RenderFragment)(form =>
                            {
                                // The FluentValidationValidator component is handed the
                                // UserValidation property as its Validator parameter.
                                form.OpenComponent<FormValidator>(58);
                                form.AddAttribute(59, "ChildContent", (RenderFragment)(validator =>
                                {
                                    validator.OpenComponent<FluentValidationValidator>(60);
                                    validator.AddAttribute(61, "Validator", UserValidation);
                                    validator.CloseComponent();
                                }));
                                form.CloseComponent();

                                form.OpenComponent<FormItems>(62);
                                form.AddAttribute(63, "ChildContent", (RenderFragment)(fields =>
                                {
                                    fields.OpenComponent<FormItem>(64);
                                    fields.AddAttribute(65, "Field", "UserName");
                                    fields.AddAttribute(66, "LabelText", "UserName:");
                                    fields.AddAttribute(67, "ColumnSpan", (int?)3);
                                    fields.CloseComponent();

                                    fields.OpenComponent<FormItem>(68);
                                    fields.AddAttribute(69, "Field", "Denominazione");
                                    fields.AddAttribute(70, "LabelText", "Denominazione:");
                                    fields.AddAttribute(71, "ColumnSpan", (int?)9);
                                    fields.CloseComponent();

                                    fields.OpenComponent<FormItem>(72);
                                    fields.AddAttribute(73, "Field", "Role");
                                    fields.AddAttribute(74, "ColumnSpan", (int?)4);
                                    // A template replaces the default editor so Role can be picked
                                    // from array_ruoli. Value, ValueChanged and ValueExpression
                                    // together form a two-way binding, and ValueExpression tells
                                    // the edit context which field any validation message belongs
                                    // to.
                                    fields.AddAttribute(75, "ChildContent", (RenderFragment)(roleItem =>
                                    {
                                        roleItem.OpenComponent<Syncfusion.Blazor.DataForm.Template>(76);
                                        roleItem.AddAttribute(77, "ChildContent", (RenderFragment)(role =>
                                        {
                                            role.AddMarkupContent(78, "<label class=\"e-form-label\">Ruolo:</label>");
                                            role.OpenComponent<SfDropDownList<string, DatoGenerico>>(79);
                                            role.AddAttribute(80, "EnableVirtualization", true);
                                            role.AddAttribute(81, "Placeholder", "Seleziona Ruolo");
                                            role.AddAttribute(82, "DataSource", array_ruoli);
                                            role.AddAttribute(83, "Value", SelectedRK.Role);
                                            role.AddAttribute(84, "ValueChanged", EventCallback.Factory.Create<string>(this, value => SelectedRK.Role = value));
                                            role.AddAttribute(85, "ValueExpression", (Expression<Func<string>>)(() => SelectedRK.Role));
                                            role.AddAttribute(86, "ChildContent", (RenderFragment)(settings =>
                                            {
                                                settings.OpenComponent<DropDownListFieldSettings>(87);
                                                // Maps DatoGenerico.Codice to the stored value and
                                                // Descrizione to the visible text. For example,
                                                // choosing "Agente" sets Role to "A".
                                                settings.AddAttribute(88, "Value", "Codice");
                                                settings.AddAttribute(89, "Text", "Descrizione");
                                                settings.CloseComponent();
                                            }));
                                            role.CloseComponent();
                                        }));
                                        roleItem.CloseComponent();
                                    }));
                                    fields.CloseComponent();

                                    fields.OpenComponent<FormItem>(90);
                                    fields.AddAttribute(91, "Field", "Codice");
                                    fields.AddAttribute(92, "LabelText", "Codice:");
                                    fields.AddAttribute(93, "ColumnSpan", (int?)4);
                                    fields.CloseComponent();

                                    fields.OpenComponent<FormItem>(94);
                                    fields.AddAttribute(95, "Field", "DataScadenzaValidita");
                                    fields.AddAttribute(96, "LabelText", "Data Scadenza:");
                                    fields.AddAttribute(97, "ColumnSpan", (int?)4);
                                    fields.AddAttribute(98, "ChildContent", (RenderFragment)(dateItem =>
                                    {
                                        dateItem.OpenComponent<Syncfusion.Blazor.DataForm.Template>(99);
                                        dateItem.AddAttribute(100, "ChildContent", (RenderFragment)(date =>
                                        {
                                            date.AddMarkupContent(101, "<label class=\"e-form-label\">Data Scadenza:</label>");
                                            // The date picker is bound the same way as the role
                                            // dropdown, directly to the DateTime property of
                                            // SelectedRK.
                                            date.OpenComponent<SfDatePicker<DateTime>>(102);
                                            date.AddAttribute(103, "Value", SelectedRK.DataScadenzaValidita);
                                            date.AddAttribute(104, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, value => SelectedRK.DataScadenzaValidita = value));
                                            date.AddAttribute(105, "ValueExpression", (Expression<Func<DateTime>>)(() => SelectedRK.DataScadenzaValidita));
                                            date.CloseComponent();
                                        }));
                                        dateItem.CloseComponent();
                                    }));
                                    fields.CloseComponent();

                                    fields.OpenComponent<FormItem>(106);
                                    fields.AddAttribute(107, "Field", "Password");
                                    // The Password editor type masks the typed characters.
                                    fields.AddAttribute(108, "EditorType", FormEditorType.Password);
                                    fields.AddAttribute(109, "LabelText", "Password (Inserisci una password complessa e ricordati di cambiarla spesso per sicurezza):");
                                    fields.AddAttribute(110, "ColumnSpan", (int?)12);
                                    fields.CloseComponent();
                                }));
                                form.CloseComponent();

                                form.OpenComponent<FormButtons>(111);
                                form.AddAttribute(112, "ChildContent", (RenderFragment)(buttons =>
                                {
                                    // This button has no click handler of its own. As the form's
                                    // button it triggers submission, which runs validation and
                                    // then OnValidSubmit or OnInvalidSubmit.
                                    buttons.OpenComponent<SfButton>(113);
                                    buttons.AddAttribute(114, "ChildContent", (RenderFragment)(text => text.AddContent(115, "Registra")));
                                    buttons.CloseComponent();
                                }));
                                form.CloseComponent();
                            }));
                            content.CloseComponent();
                        }));
                        items.CloseComponent();
                    }));
                    tab.CloseComponent();
                }));
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();
            }

            // Rendered outside both branches, so the error dialog can appear over the spinner as
            // well as over the form.
            builder.OpenComponent<SfDialog>(116);
            builder.AddAttribute(117, "Width", "50%");
            builder.AddAttribute(118, "Height", "50%");
            builder.AddAttribute(119, "IsModal", true);
            builder.AddAttribute(120, "Visible", ErrorDialogVisibility);
            // Keeps ErrorDialogVisibility in step when the dialog closes itself. Otherwise the
            // next render would push the stale true back in and reopen it.
            builder.AddAttribute(121, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => ErrorDialogVisibility = value));
            builder.AddAttribute(122, "ChildContent", (RenderFragment)(dialog =>
            {
                dialog.OpenComponent<DialogTemplates>(123);
                dialog.AddAttribute(124, "Header", (RenderFragment)(header => header.AddContent(125, " Attenzione ")));
                dialog.AddAttribute(126, "Content", (RenderFragment)(body =>
                {
                    body.OpenElement(127, "div");
                    body.AddContent(128, MsgError);
                    body.CloseElement();
                }));
                dialog.CloseComponent();

                dialog.OpenComponent<DialogButtons>(129);
                dialog.AddAttribute(130, "ChildContent", (RenderFragment)(buttons =>
                {
                    buttons.OpenComponent<DialogButton>(131);
                    buttons.AddAttribute(132, "Content", "OK");
                    buttons.AddAttribute(133, "IsPrimary", true);
                    buttons.AddAttribute(134, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ErrorDlgOKButtonClick));
                    buttons.CloseComponent();
                }));
                dialog.CloseComponent();

                dialog.OpenComponent<DialogAnimationSettings>(135);
                dialog.AddAttribute(136, "Effect", DialogEffect.None);
                dialog.CloseComponent();
            }));
            builder.CloseComponent();
        }

        protected override async Task OnInitializedAsync()
        {
            // Must run before the GET below, because that request needs the bearer header.
            SetHttpTokenAndDb();


            DatoGenerico a = new DatoGenerico { Codice = "U", Descrizione = "Utente" };
            DatoGenerico b = new DatoGenerico { Codice = "A", Descrizione = "Agente" };

            array_ruoli.Add(a);
            array_ruoli.Add(b);
            // An empty or pipe-less parameter produces one segment, so array_param[1] throws
            // inside the try. The catch then shows the error dialog and SelectedRK stays null.
            string[] array_param = ParameterID.Split("|");

            if (array_param[0] != "NEW")
            {
                try
                {

                    // Strips single quotes, so "'abc'" becomes "abc" before it is used in the URL.
                    array_param[1] = array_param[1].Replace("'", "");

                    // GetFromJsonAsync throws on a non-success status, which lands in the catch. A
                    // null body becomes an empty User, whose UserName then fails the comparison
                    // below.
                    User? read_data_check = (await Http.GetFromJsonAsync<Models.User?>($"api/Account/{array_param[1]}")) ?? new User();
                    // Edit mode is chosen only when the server returns the exact requested
                    // UserName. Any other result falls back to add mode with a blank User.
                    if (read_data_check.UserName == array_param[1])
                    {
                        fAddRecord = false;
                        LoadedUserName = read_data_check.UserName;
                        SelectedRK = new User();
                        // MapHelper fills the fresh SelectedRK from the fetched record, and the
                        // form edits that object.
                        MapHelper.CopyPropertiesTo<Models.User, Models.User>(read_data_check, SelectedRK);
                    }
                    else
                    {
                        SelectedRK = new User();
                        fAddRecord = true;
                    }
                }
                catch (Exception exc)
                {
                    var ex = exc.Message;
                    MsgError = $"Errore lettura Utente: {ex}";
                    ErrorDialogVisibility = true;
                }
            }
            else
            {
                SelectedRK = new User();
                fAddRecord = true;
            }

            // Forces a render once SelectedRK or the error state is settled, which replaces the
            // spinner or shows the dialog.
            await InvokeAsync(StateHasChanged);

        }

        protected void SetHttpTokenAndDb()
        {
            // Clearing removes every default header on the injected client before the
            // Authorization header is set again.
            Http.DefaultRequestHeaders.Clear();

            // The token comes from the static MauiProgram.UserToken and is sent with the "bearer"
            // scheme on every later request from this client.
            Http.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("bearer",
                                                        MauiProgram.UserToken);

            CodiceUtente = MauiProgram.Codice;
            UserName = MauiProgram.UserName;
            UserRole = MauiProgram.UserRole;
        }

        private void onBackPageClick(Microsoft.AspNetCore.Components.Web.MouseEventArgs args)
        {

            // Relative navigation back to the user list; false means no forced full reload.
            NavManager.NavigateTo($"utenti", false);
        }

        /// <summary>
        /// Starts true, and only a successful edit-mode load in OnInitializedAsync sets it false.
        /// It picks both the page title and POST versus PUT.
        /// </summary>
        public bool fAddRecord = true;

        public void OnInvalidSubmitHandler()
        {

        }

        /// <summary>
        /// Each branch turns a non-success status or a thrown exception into a non-empty MsgError.
        /// The single check at the end then either opens the dialog or leaves the page.
        /// </summary>
        private async void  onValidSubmitHandler()
        {
            MsgError = "";

            if (fAddRecord)
            {
                //++++++++     POST 
                try
                {
                    // Every new user is posted with this fixed EMail value, overwriting whatever
                    // the model held.
                    SelectedRK.EMail = "info@mailhost.example";
                    // The whole SelectedRK, including the Password typed in the form, is sent as
                    // the JSON body.
                    HttpResponseMessage httpResponse = await Http.PostAsJsonAsync("api/Account/Post", SelectedRK);
                    if (!httpResponse.IsSuccessStatusCode)
                    {
                        MsgError = $"Errore immissione Utente: {SelectedRK.Denominazione}";
                    }
                }
                catch (Exception ex)
                {
                    MsgError = $"Errore immissione Utente: {SelectedRK.Denominazione}";
                }

            }
            else
            {
                //++++++++     PUT 
                try
                {
                    // The PUT target is the UserName loaded during initialisation, not the
                    // editable field bound to the form.
                    HttpResponseMessage httpResponse = await Http.PutAsJsonAsync($"api/Account/{LoadedUserName}", SelectedRK);
                    if (!httpResponse.IsSuccessStatusCode)
                    {
                        MsgError = $"Errore aggiornamento Utente: {SelectedRK.Denominazione}";
                    }
                }
                catch (Exception ex)
                {
                    MsgError = $"Errore aggiornamento User: {SelectedRK.Denominazione}";
                }
            }
            if (MsgError != "")
            {
                ErrorDialogVisibility = true;
                // Goes through InvokeAsync because this runs after awaits inside an event
                // callback, and the dialog needs a fresh render to appear.
                await InvokeAsync(StateHasChanged);
            }
            else
            {
                // On success the page leaves at once, with no confirmation message.
                NavManager.NavigateTo($"utenti", false);
            }
        }


        private void ErrorDlgOKButtonClick()
        {
            // Only hides the dialog. After a load failure SelectedRK is still null, so the spinner
            // remains until the user navigates away.
            ErrorDialogVisibility = false;
        }

        /// <summary>
        /// Validation rules for User. For example, a 51-character UserName fails MaximumLength(50).
        /// Because DataScadenzaValidita is a DateTime, NotEmpty rejects its default value, so a new
        /// User whose date was never picked fails that rule.
        /// </summary>
        public class FluentValidator : AbstractValidator<User>
        {
            public FluentValidator()
            {
                RuleFor(User => User.UserName).NotEmpty().WithMessage("Lo UserName non deve essere vuoto").MaximumLength(50).WithMessage("Lo UserName non deve eccedere i 50 caratteri");
                RuleFor(User => User.Codice).NotEmpty().WithMessage("Il Codice non deve essere vuoto").MaximumLength(50).WithMessage("Il Codice non deve eccedere i 50 caratteri");
                RuleFor(User => User.Denominazione).NotEmpty().WithMessage("La Denominazione non deve essere vuota").MaximumLength(128).WithMessage("La Denominazione non deve eccedere i 128 caratteri");
                RuleFor(User => User.Password).NotEmpty().WithMessage("La Password non deve essere vuota").MaximumLength(128).WithMessage("La Password non deve eccedere i 128 caratteri");
                // Only presence is checked here. The allowed role values come from the dropdown's
                // data source, not from this rule.
                RuleFor(User => User.Role).NotEmpty().WithMessage("Il Ruolo non deve essere vuoto");
                RuleFor(User => User.DataScadenzaValidita).NotEmpty().WithMessage("La data Scadenza validita' non deve essere vuota");
            }
        }
    }
}
