/*
 * Drives an add-or-edit form for one bank record in a Blazor page, talking to a REST endpoint
 * under api/Banche. On initialization the page sets the bearer token on the injected HttpClient,
 * reads the route parameter, and either starts a blank record or loads an existing one by code. It
 * sets fAddRecord, which chooses the heading and whether a valid submit POSTs a new record or PUTs
 * to the loaded code. SelectedRK is shared by the render tree, the data form and the submit
 * handler; while it is null only a spinner is drawn. Any load or save failure fills MsgError and
 * opens a modal dialog, and a successful save navigates back to the bank list.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using System.Net.Http.Json;
using FluentValidation;
using Blazored.FluentValidation;
using Syncfusion.Blazor;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.DataForm;
using Syncfusion.Blazor.Navigations;
using Syncfusion.Blazor.Popups;
using Syncfusion.Blazor.Spinner;
using SolmeRo.Helpers;
using Models;
using System.Net.Http.Headers;

namespace SolmeRo.Components.Pages.Reserved.TabelleForms.Banche
{
    [Microsoft.AspNetCore.Components.Layout(typeof(SolmeRo.Components.Layout.TabelleLayout))]
    [Route("/addeditbanca/{*ParameterID}")]
    public class AddEditBancaPage : ComponentBase
    {
        [Inject]
        private IJSRuntime JS { get; set; }
        [Inject]
        private NavigationManager NavManager { get; set; }
        [Inject]
        private HttpClient Http { get; set; }
        /// <summary>
        /// Bound two-way to the modal error dialog: set true after a failed load or save, and reset
        /// by the dialog's own close event or its OK button.
        /// </summary>
        public bool ErrorDialogVisibility = false;
        private FluentValidator BancaValidation { get; set; }

        /// <summary>
        /// Record being edited; null until OnInitializedAsync finishes, which is what keeps the
        /// spinner on screen. Once set, the data form edits this instance in place and the submit
        /// handler sends it.
        /// </summary>
        public Models.Banca SelectedRK { get; set; }

        /// <summary>
        /// Catch-all route segment read as pipe-separated parts: a first part of exactly NEW
        /// (case-sensitive) starts a blank record; anything else makes the second part the code to
        /// load.
        /// </summary>
        [Parameter]
        public string ParameterID { get; set; } = string.Empty;
        public string UserRole { get; set; } = string.Empty;
        public string CodiceUtente { get; set; } = string.Empty;
        public string UserName { get; set; } = string.Empty;

        /// <summary>
        /// Empty means no error; the submit handler tests for an empty string to decide between
        /// navigating away and showing the dialog.
        /// </summary>
        private string MsgError = "";

        /// <summary>
        /// Code of the record as returned by the server, kept apart from SelectedRK so the update
        /// URL does not follow edits to the form's Codice field.
        /// </summary>
        private string CodiceCaricato = "";

        public int ActiveTab = 0;

        /// <summary>
        /// True for a new record and false only after a successful load whose code matched the
        /// request; picks the heading and POST versus PUT.
        /// </summary>
        public bool fAddRecord = true;

        /// <summary>
        /// Builds the page by hand with fixed sequence numbers; each number must stay unique and
        /// constant for its position so Blazor's diffing pairs frames correctly across renders. The
        /// error dialog is emitted after both branches, so it can be shown even while the spinner
        /// is displayed.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            // Sets the browser tab title through the PageTitle component.
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Anagrafica Banca")));
            builder.CloseComponent();

            // Spinner branch: stays in place while loading and also for good if loading threw,
            // since SelectedRK then stays null.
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
                // Both header branches draw the same back button; only the heading differs, with
                // edit mode appending the loaded Descrizione.
                if (fAddRecord)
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
                    builder.AddMarkupContent(25, "<div class=\"col-10 d-flex justify-content-center \"><h2> Aggiungi nuovo Banca</h2></div>");
                    builder.CloseElement();
                }
                else
                {
                    builder.OpenElement(26, "div");
                    builder.AddAttribute(27, "class", "row");
                    builder.OpenElement(28, "div");
                    builder.AddAttribute(29, "class", "col-2");
                    builder.OpenComponent<SfButton>(30);
                    builder.AddAttribute(31, "title", "Back");
                    builder.AddAttribute(32, "IconCss", "fa fa-arrow-left");
                    builder.AddAttribute(33, "CssClass", "e-small e-round mb-2");
                    builder.AddAttribute(34, "IsPrimary", true);
                    builder.AddAttribute(35, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onBackPageClick));
                    builder.CloseComponent();
                    builder.CloseElement();
                    builder.OpenElement(36, "div");
                    builder.AddAttribute(37, "class", "col-10 d-flex justify-content-center ");
                    builder.OpenElement(38, "h2");
                    builder.AddContent(39, " Modifica dati Banca ");
                    builder.AddContent(40, SelectedRK.Descrizione);
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                }

                builder.OpenElement(41, "div");
                builder.AddAttribute(42, "class", "row");
                builder.OpenElement(43, "div");
                builder.AddAttribute(44, "class", "col-md-12");
                // One tab with animations turned off in both directions, holding the whole form.
                builder.OpenComponent<SfTab>(45);
                builder.AddAttribute(46, "ChildContent", (RenderFragment)(tab =>
                {
                    tab.OpenComponent<TabAnimationSettings>(47);
                    tab.AddAttribute(48, "ChildContent", (RenderFragment)(animation =>
                    {
                        animation.OpenComponent<TabAnimationPrevious>(49);
                        animation.AddAttribute(50, "Effect", AnimationEffect.None);
                        animation.CloseComponent();
                        animation.OpenComponent<TabAnimationNext>(51);
                        animation.AddAttribute(52, "Effect", AnimationEffect.None);
                        animation.CloseComponent();
                    }));
                    tab.CloseComponent();

                    tab.OpenComponent<TabItems>(53);
                    tab.AddAttribute(54, "ChildContent", (RenderFragment)(items =>
                    {
                        items.OpenComponent<TabItem>(55);
                        items.AddAttribute(56, "ChildContent", (RenderFragment)(header =>
                        {
                            header.OpenComponent<TabHeader>(57);
                            header.AddAttribute(58, "Text", "Dati Anagrafici");
                            header.CloseComponent();
                        }));
                        items.AddAttribute(59, "ContentTemplate", (RenderFragment)(content =>
                        {
                            // The form uses a 12-column grid; the spans below add up to 12 per row
                            // (3+9, 12, 3+6+3, 6+6), giving four rows of fields.
                            content.OpenComponent<SfDataForm>(60);
                            content.AddAttribute(61, "Model", (object)SelectedRK);
                            content.AddAttribute(62, "ColumnCount", 12);
                            content.AddAttribute(63, "ColumnSpacing", "10px");
                            // Submit goes through validation first: only a model that passes the
                            // validator reaches onValidSubmitHandler, otherwise
                            // OnInvalidSubmitHandler runs.
                            content.AddAttribute(64, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, onValidSubmitHandler));
                            content.AddAttribute(65, "OnInvalidSubmit", EventCallback.Factory.Create<EditContext>(this, OnInvalidSubmitHandler));
                            content.AddAttribute(66, "ButtonsAlignment", FormButtonsAlignment.Left);
                            content.AddAttribute(67, "ChildContent", (RenderFragment)(form =>
                            {
                                form.OpenComponent<FormValidator>(68);
                                form.AddAttribute(69, "ChildContent", (RenderFragment)(validator =>
                                {
                                    validator.OpenComponent<FluentValidationValidator>(70);
                                    // The validator component receives whatever BancaValidation
                                    // holds at render time.
                                    validator.AddAttribute(71, "Validator", (IValidator)BancaValidation);
                                    validator.CloseComponent();
                                }));
                                form.CloseComponent();

                                form.OpenComponent<FormItems>(72);
                                form.AddAttribute(73, "ChildContent", (RenderFragment)(fields =>
                                {
                                    fields.OpenComponent<FormItem>(74);
                                    // Field names must match Banca property names exactly, because
                                    // the form resolves each item by name against SelectedRK.
                                    fields.AddAttribute(75, "Field", "Codice");
                                    fields.AddAttribute(76, "LabelText", "Codice:");
                                    fields.AddAttribute(77, "ColumnSpan", (int?)3);
                                    fields.CloseComponent();

                                    fields.OpenComponent<FormItem>(78);
                                    fields.AddAttribute(79, "Field", "Descrizione");
                                    fields.AddAttribute(80, "LabelText", "Ragione Sociale:");
                                    fields.AddAttribute(81, "ColumnSpan", (int?)9);
                                    fields.CloseComponent();

                                    fields.OpenComponent<FormItem>(82);
                                    fields.AddAttribute(83, "Field", "Indirizzo");
                                    fields.AddAttribute(84, "LabelText", "Indirizzo:");
                                    fields.AddAttribute(85, "ColumnSpan", (int?)12);
                                    fields.CloseComponent();

                                    fields.OpenComponent<FormItem>(86);
                                    fields.AddAttribute(87, "Field", "CAP");
                                    fields.AddAttribute(88, "LabelText", "CAP:");
                                    fields.AddAttribute(89, "ColumnSpan", (int?)3);
                                    fields.CloseComponent();

                                    fields.OpenComponent<FormItem>(90);
                                    fields.AddAttribute(91, "Field", "Localita");
                                    fields.AddAttribute(92, "LabelText", "Località:");
                                    fields.AddAttribute(93, "ColumnSpan", (int?)6);
                                    fields.CloseComponent();

                                    fields.OpenComponent<FormItem>(94);
                                    fields.AddAttribute(95, "Field", "Provincia");
                                    fields.AddAttribute(96, "LabelText", "Prov.:");
                                    fields.AddAttribute(97, "ColumnSpan", (int?)3);
                                    fields.CloseComponent();

                                    fields.OpenComponent<FormItem>(98);
                                    fields.AddAttribute(99, "Field", "ABI");
                                    fields.AddAttribute(100, "LabelText", "ABI:");
                                    fields.AddAttribute(101, "ColumnSpan", (int?)6);
                                    fields.CloseComponent();

                                    fields.OpenComponent<FormItem>(102);
                                    fields.AddAttribute(103, "Field", "CAB");
                                    fields.AddAttribute(104, "LabelText", "CAB:");
                                    fields.AddAttribute(105, "ColumnSpan", (int?)6);
                                    fields.CloseComponent();
                                }));
                                form.CloseComponent();

                                form.OpenComponent<FormButtons>(106);
                                form.AddAttribute(107, "ChildContent", (RenderFragment)(buttons =>
                                {
                                    // The Registra button is the form's submit button; it has no
                                    // click handler of its own.
                                    buttons.OpenComponent<SfButton>(108);
                                    buttons.AddAttribute(109, "ChildContent", (RenderFragment)(label => label.AddContent(110, "Registra")));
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

            builder.OpenComponent<SfDialog>(111);
            builder.AddAttribute(112, "Width", "50%");
            builder.AddAttribute(113, "Height", "50%");
            builder.AddAttribute(114, "IsModal", true);
            // Visibility is read from the field at each render, so handlers must trigger a
            // re-render after changing it.
            builder.AddAttribute(115, "Visible", ErrorDialogVisibility);
            // Writes the dialog's own close back to the field, so a later render does not reopen a
            // dialog the user already dismissed.
            builder.AddAttribute(116, "VisibleChanged", EventCallback.Factory.Create<bool>(this, (bool value) => { ErrorDialogVisibility = value; }));
            builder.AddAttribute(117, "ChildContent", (RenderFragment)(dialog =>
            {
                dialog.OpenComponent<DialogTemplates>(118);
                dialog.AddAttribute(119, "Header", (RenderFragment)(header => header.AddContent(120, " Attenzione ")));
                dialog.AddAttribute(121, "Content", (RenderFragment)(content =>
                {
                    content.OpenElement(122, "div");
                    content.AddContent(123, MsgError);
                    content.CloseElement();
                }));
                dialog.CloseComponent();

                dialog.OpenComponent<DialogButtons>(124);
                dialog.AddAttribute(125, "ChildContent", (RenderFragment)(buttons =>
                {
                    buttons.OpenComponent<DialogButton>(126);
                    buttons.AddAttribute(127, "Content", "OK");
                    buttons.AddAttribute(128, "IsPrimary", true);
                    // The OK button only hides the dialog; the user stays on the page, on the form
                    // after a save error or on the spinner after a load error.
                    buttons.AddAttribute(129, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ErrorDlgOKButtonClick));
                    buttons.CloseComponent();
                }));
                dialog.CloseComponent();

                dialog.OpenComponent<DialogAnimationSettings>(130);
                dialog.AddAttribute(131, "Effect", DialogEffect.None);
                dialog.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Must set the token before any request, so SetHttpTokenAndDb runs first. Example:
        /// ParameterID "EDIT|'B01'" splits into ["EDIT", "'B01'"]; the quotes are stripped to "B01"
        /// and GET api/Banche/B01 is issued.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {

            SetHttpTokenAndDb();

            string[] array_param = ParameterID.Split('|');

            // Any first part other than NEW, including an empty ParameterID, takes the load path.
            if (array_param[0] != "NEW")
            {
                try
                {
                    array_param[1] = array_param[1].Replace("'", "");
                    // A null JSON body is replaced by an empty Banca, whose Codice cannot equal
                    // the requested code, so it falls into the add-mode branch below.
                    var retbanca = await Http.GetFromJsonAsync<Models.Banca>("api/Banche/" + array_param[1]) ?? new Models.Banca();
                    {
                        // Only an exact, case-sensitive match counts as found; in that case the
                        // server's values are copied into a fresh instance that becomes the form
                        // model.
                        if (retbanca.Codice == array_param[1])
                        {
                            fAddRecord = false;
                            CodiceCaricato = retbanca.Codice;
                            SelectedRK = new Models.Banca();
                            MapHelper.CopyPropertiesTo(retbanca, SelectedRK);
                        }
                        else
                        {
                            // Code not found: the page switches to add mode with an empty form,
                            // and the requested code is not prefilled.
                            SelectedRK = new Models.Banca();
                            fAddRecord = true;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A failed load or a missing second segment ends here with SelectedRK still
                    // null, so the spinner branch keeps rendering and the error dialog opens.
                    var errore = ex.Message;
                    MsgError = "Errore lettura Banca: " + errore;
                    ErrorDialogVisibility = true;
                }
            }
            else
            {
                SelectedRK = new Models.Banca();
                fAddRecord = true;
            }

            // Requests a render on the component's dispatcher so the form or the error dialog
            // replaces the spinner.
            await InvokeAsync(() => StateHasChanged());

        }


        /// <summary>
        /// Clears every default header on the injected HttpClient before setting Authorization, so
        /// a header added elsewhere on the same instance is dropped. It then copies the token and
        /// user fields from MauiProgram's static properties.
        /// </summary>
        protected void SetHttpTokenAndDb()
        {
            Http.DefaultRequestHeaders.Clear();
            // Sends MauiProgram.UserToken with the bearer scheme on every later request made
            // through this client.
            Http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("bearer", MauiProgram.UserToken);
            CodiceUtente = MauiProgram.Codice;
            UserName = MauiProgram.UserName;
            UserRole = MauiProgram.UserRole;

        }

        /// <summary>
        /// Goes back to the bank list route without a full reload and without replacing the history
        /// entry; unsaved edits are discarded.
        /// </summary>
        private void onBackPageClick(MouseEventArgs args)
        {
            NavManager.NavigateTo("banche", false, false);
        }

        /// <summary>
        /// Does nothing, so an invalid submit neither calls the server nor opens the error dialog.
        /// </summary>
        public void OnInvalidSubmitHandler()
        {

        }


        /// <summary>
        /// Called only after validation passes. As an async void handler, it gets no re-render from
        /// the framework when it finishes, so it calls StateHasChanged itself on the error path.
        /// Exceptions thrown before the first try block would not be caught.
        /// </summary>
        private async void onValidSubmitHandler()

        {
            // Cleared first so a message left from an earlier failed attempt does not block
            // navigation after a successful retry.
            MsgError = "";
            if (fAddRecord)
            {
                try
                {
                    // Add mode POSTs the whole SelectedRK to the collection URL; a non-success
                    // status and a thrown exception both produce the same message, naming the
                    // record by its Descrizione.
                    var ret = await Http.PostAsJsonAsync("api/Banche", SelectedRK);
                    if (!ret.IsSuccessStatusCode)
                    {
                        MsgError = "Errore immissione Banca: " + SelectedRK.Descrizione;
                    }

                }
                catch (Exception ex)
                {
                    MsgError = "Errore immissione Banca: " + SelectedRK.Descrizione;
                }
            }
            else
            {
                try
                {
                    // The URL is built from the Codice loaded with the record, so the PUT targets
                    // the loaded bank even if the form's Codice was edited.
                    var ret = await Http.PutAsJsonAsync("api/Banche/" + CodiceCaricato, SelectedRK);
                    if (!ret.IsSuccessStatusCode)
                    {
                        MsgError = "Errore aggiornamento Banca: " + SelectedRK.Descrizione;
                    }

                }
                catch (Exception ex)
                {
                    MsgError = "Errore aggiornamento Banca: " + SelectedRK.Descrizione;
                }
            }

            // An empty MsgError means the request succeeded: the page leaves for the bank list.
            // Otherwise the dialog opens and the form keeps its current values for another try.
            if (MsgError != "")
            {
                ErrorDialogVisibility = true;
                StateHasChanged();
            }
            else
            {
                NavManager.NavigateTo("banche", false, false);
            }

        }


        // Metodo richiamato in fase di validazione

        public class FluentValidator : AbstractValidator<Models.Banca>
        {
            /// <summary>
            /// Rules checked before submit: Codice is required with at most 20 characters,
            /// Descrizione required with at most 50, Indirizzo and Localita at most 50, CAP at most
            /// 6, Provincia at most 4, and ABI and CAB required with at most 20 each. Fields with
            /// only a length rule may be empty. For example, a Provincia of "ROMA" passes, but
            /// "ROMAX" fails with five characters.
            /// </summary>
            public FluentValidator()
            {

                RuleFor(Banca => Banca.Codice).NotEmpty().WithMessage("Il codice non deve essere vuoto")
                                                .MaximumLength(20).WithMessage("Il codice non deve eccedere i 20 caratteri");


                RuleFor(Banca => Banca.Descrizione).NotEmpty().WithMessage("La Descrizione non deve essere vuota")
                                                .MaximumLength(50).WithMessage("La Descrizione non deve eccedere i 50 caratteri");


                RuleFor(Banca => Banca.Indirizzo)
                                                .MaximumLength(50).WithMessage("L'Indirizzo non deve eccedere i 50 caratteri");


                RuleFor(Banca => Banca.CAP)
                                                .MaximumLength(6).WithMessage("Il CAP non deve eccedere i 6 caratteri");


                RuleFor(Banca => Banca.Localita)
                                                .MaximumLength(50).WithMessage("La localita' non deve eccedere i 50 caratteri");

                RuleFor(Banca => Banca.Provincia)
                                               .MaximumLength(4).WithMessage("La provinca non deve eccedere i 4 caratteri");


                RuleFor(Banca => Banca.ABI).NotEmpty().WithMessage("L'ABI non deve essere vuoto")
                                       .MaximumLength(20).WithMessage("l'ABI non deve eccedere i 20 caratteri");

                RuleFor(Banca => Banca.CAB).NotEmpty().WithMessage("Il CAB non deve essere vuoto")
                                               .MaximumLength(20).WithMessage("Il CAB non deve eccedere i 20 caratteri");


            }
        }

        /// <summary>
        /// Hides the dialog without clearing MsgError; the next submit resets it before trying
        /// again.
        /// </summary>
        private void ErrorDlgOKButtonClick()
        {
            ErrorDialogVisibility = false;
        }

    }


}
