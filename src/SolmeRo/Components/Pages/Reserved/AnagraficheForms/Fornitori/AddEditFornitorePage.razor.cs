/*
 * Provides the page for adding or editing one supplier record, reached through a catch-all route
 * whose parameter holds either "NEW|…" or a mode marker and a key separated by "|".
 * OnInitializedAsync first sets the bearer token on the shared HttpClient, then decides between
 * add and edit mode and fills SelectedRK, either with a fresh model or with the record fetched
 * from api/Fornitori. BuildRenderTree shows a spinner while SelectedRK is null, and once it is set
 * shows a header, a single tab holding an SfDataForm bound to SelectedRK, and a modal error
 * dialog. On a valid submit the handler POSTs or PUTs according to fAddRecord. It then either
 * navigates back to the supplier list or puts MsgError into the dialog and makes it visible.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Blazored.FluentValidation;
using FluentValidation;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.DataForm;
using Syncfusion.Blazor.Navigations;
using Syncfusion.Blazor.Popups;
using Syncfusion.Blazor.Spinner;
using Microsoft.AspNetCore.Components.Routing;

namespace SolmeRo.Components.Pages.Reserved.AnagraficheForms.Fornitori
{
    [Microsoft.AspNetCore.Components.Layout(typeof(SolmeRo.Components.Layout.AnagraficheLayout))]
    [Route("/addeditfornitore/{*ParameterID}")]
    public class AddEditFornitorePage: ComponentBase
    {

        [Inject]
        private IJSRuntime JS { get; set; }

        [Inject]
        private NavigationManager NavManager { get; set; }

        [Inject]
        private HttpClient Http { get; set; }


        /// <summary>
        /// Expected as "NEW|…" for a new record, or as any other first part followed by "|" and the
        /// supplier code for an existing one.
        /// </summary>
        [Parameter]
        public string ParameterID { get; set; } = string.Empty;

        /// <summary>
        /// Text shown in the error dialog; an empty string means the last save succeeded, and
        /// onValidSubmitHandler resets it before each attempt.
        /// </summary>
        private string MsgError = "";

        public string UserRole { get; set; } = string.Empty;
        public string CodiceUtente { get; set; } = string.Empty;
        public string UserName { get; set; } = string.Empty;

        /// <summary>
        /// Chosen in OnInitializedAsync and read both by the header, which picks the title, and by
        /// onValidSubmitHandler, which picks POST or PUT.
        /// </summary>
        public bool fAddRecord = true;


        private FluentValidator FornitoreValidation { get; set; }
        /// <summary>
        /// Null until OnInitializedAsync finishes; BuildRenderTree uses null as its signal to show
        /// the loading spinner instead of the form.
        /// </summary>
        public Models.Fornitore SelectedRK { get; set; }



        /// <summary>
        /// Only Codice and RagioneSociale must be non-empty; every other field is checked for
        /// maximum length alone, so leaving it empty passes validation.
        /// </summary>
        public class FluentValidator : AbstractValidator<Models.Fornitore>
        {
            public FluentValidator()
            {
                                RuleFor(Fornitore => Fornitore.Codice).NotEmpty().WithMessage("Il codice non deve essere vuoto").MaximumLength(50).WithMessage("Il codice non deve eccedere i 50 caratteri");
                                RuleFor(Fornitore => Fornitore.RagioneSociale).NotEmpty().WithMessage("La ragione sociale non deve essere vuota").MaximumLength(50).WithMessage("La ragione sociale non deve eccedere i 50 caratteri");
                                RuleFor(Fornitore => Fornitore.Indirizzo).MaximumLength(50).WithMessage("L'Indirizzo non deve eccedere i 50 caratteri");
                                RuleFor(Fornitore => Fornitore.CAP).MaximumLength(6).WithMessage("Il CAP non deve eccedere i 6 caratteri");
                                RuleFor(Fornitore => Fornitore.Localita).MaximumLength(50).WithMessage("La localita' non deve eccedere i 50 caratteri");
                                RuleFor(Fornitore => Fornitore.Provincia).MaximumLength(4).WithMessage("La provinca non deve eccedere i 4 caratteri");
                                RuleFor(Fornitore => Fornitore.PartitaIVA).MaximumLength(11).WithMessage("La partita IVA non deve eccedere gli 11 caratteri");
                                RuleFor(Fornitore => Fornitore.CodiceFiscale).MaximumLength(16).WithMessage("Il codice fiscale non deve eccedere i 16 caratteri");
                                RuleFor(Fornitore => Fornitore.Telefono).MaximumLength(30).WithMessage("Il telefono non deve eccedere i 30 caratteri");
                                RuleFor(Fornitore => Fornitore.EMail).MaximumLength(50).WithMessage("La E-Mail non deve eccedere i 50 caratteri");



            }
        }


        /// <summary>
        /// Sequence numbers are fixed literals per source position, because Blazor diffs successive
        /// render trees by sequence; the helper methods take base numbers chosen to fit between the
        /// ranges used here.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Anagrafica Fornitore")));
            builder.CloseComponent();

            // OnInitializedAsync assigns SelectedRK on each of its branches, so after loading the
            // spinner is replaced by the form.
            if (SelectedRK == null)
            {
                // attesa caricamento dati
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
                // intestazione con pulsante di ritorno
                builder.OpenElement(15, "div");
                builder.AddAttribute(16, "class", "row");
                // Takes sequence numbers 17 through 24, so the next literal after it is 25.
                AddBackButton(builder, 17);
                builder.AddMarkupContent(25, "\r\n            ");
                // In edit mode the title also shows the loaded RagioneSociale, which is why that
                // branch builds its elements one by one instead of using fixed markup.
                if (fAddRecord)
                {
                    builder.AddMarkupContent(26, "<div class=\"col-10 d-flex justify-content-center \"><h2> Aggiungi nuovo Fornitore</h2></div>");
                }
                else
                {
                    builder.OpenElement(38, "div");
                    builder.AddAttribute(39, "class", "col-10 d-flex justify-content-center ");
                    builder.OpenElement(40, "h2");
                    builder.AddContent(41, " Modifica dati Fornitore ");
                    builder.AddContent(42, SelectedRK.RagioneSociale);
                    builder.CloseElement();
                    builder.CloseElement();
                }
                builder.CloseElement();

                // schede con il modulo dati
                builder.OpenElement(43, "div");
                builder.AddAttribute(44, "class", "row");
                builder.OpenElement(45, "div");
                builder.AddAttribute(46, "class", "col-md-12");
                builder.OpenComponent<SfTab>(47);
                builder.AddAttribute(48, "ChildContent", (RenderFragment)RenderTabContent);
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();
            }

            // Rendered outside the if/else, so the dialog exists in both the loading and the
            // loaded state and its visibility depends only on ErrorDialogVisibility.
            RenderErrorDialog(builder);
        }


        /// <summary>
        /// Uses eight consecutive sequence numbers starting at the given base; a caller must leave
        /// that range free.
        /// </summary>
        private void AddBackButton(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenElement(sequence, "div");
            builder.AddAttribute(sequence + 1, "class", "col-2");
            builder.OpenComponent<SfButton>(sequence + 2);
            builder.AddAttribute(sequence + 3, "title", "Back");
            builder.AddAttribute(sequence + 4, "IconCss", "fa fa-arrow-left");
            builder.AddAttribute(sequence + 5, "CssClass", "e-small e-round mb-2");
            builder.AddAttribute(sequence + 6, "IsPrimary", true);
            builder.AddAttribute(sequence + 7, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onBackPageClick));
            builder.CloseComponent();
            builder.CloseElement();
        }


        private void RenderTabContent(RenderTreeBuilder tab)
        {
            // Sets both the previous and next tab animations to None, so switching tabs is
            // instant.
            tab.OpenComponent<TabAnimationSettings>(49);
            tab.AddAttribute(50, "ChildContent", (RenderFragment)(animation =>
            {
                animation.OpenComponent<TabAnimationPrevious>(51);
                animation.AddAttribute(52, "Effect", Syncfusion.Blazor.AnimationEffect.None);
                animation.CloseComponent();
                animation.AddMarkupContent(53, "\r\n                    ");
                animation.OpenComponent<TabAnimationNext>(54);
                animation.AddAttribute(55, "Effect", Syncfusion.Blazor.AnimationEffect.None);
                animation.CloseComponent();
            }));
            tab.CloseComponent();
            tab.AddMarkupContent(56, "\r\n                ");
            tab.OpenComponent<TabItems>(57);
            tab.AddAttribute(58, "ChildContent", (RenderFragment)(items =>
            {
                // Only one tab item is built; its header and its ContentTemplate are separate
                // fragments, and the form lives in the template.
                items.OpenComponent<TabItem>(59);
                items.AddAttribute(60, "ChildContent", (RenderFragment)(header =>
                {
                    header.OpenComponent<TabHeader>(61);
                    header.AddAttribute(62, "Text", "Dati Anagrafici");
                    header.CloseComponent();
                }));
                items.AddAttribute(63, "ContentTemplate", (RenderFragment)RenderDataForm);
                items.CloseComponent();
            }));
            tab.CloseComponent();
        }


        /// <summary>
        /// Binds SfDataForm directly to SelectedRK, so edits change that instance in place and the
        /// submit handler sends the same object to the API.
        /// </summary>
        private void RenderDataForm(RenderTreeBuilder form)
        {
            form.OpenComponent<SfDataForm>(64);
            form.AddAttribute(65, "Model", (object)SelectedRK);
            form.AddAttribute(66, "ColumnCount", 12);
            form.AddAttribute(67, "ColumnSpacing", "10px");
            // Both submit outcomes are routed through EventCallback so the component is
            // re-rendered after each handler returns its synchronous part.
            form.AddAttribute(68, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, onValidSubmitHandler));
            form.AddAttribute(69, "OnInvalidSubmit", EventCallback.Factory.Create<EditContext>(this, OnInvalidSubmitHandler));
            form.AddAttribute(70, "ButtonsAlignment", FormButtonsAlignment.Left);
            form.AddAttribute(71, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent<FormValidator>(72);
                content.AddAttribute(73, "ChildContent", (RenderFragment)(validator =>
                {
                    validator.OpenComponent<FluentValidationValidator>(74);
                    // Hands the FornitoreValidation property to the FluentValidation bridge as the
                    // validator that drives the form's validation messages.
                    validator.AddAttribute(75, "Validator", (IValidator)FornitoreValidation);
                    validator.CloseComponent();
                }));
                content.CloseComponent();
                content.AddMarkupContent(76, "\r\n                                ");
                content.OpenComponent<FormItems>(77);
                content.AddAttribute(78, "ChildContent", (RenderFragment)(fields =>
                {
                    // Spans add up per row against ColumnCount 12: Codice 3 + RagioneSociale 9 =
                    // 12, Indirizzo 12, CAP 3 + Localita 6 + Provincia 3 = 12, PartitaIVA 6 +
                    // CodiceFiscale 6, Telefono 6 + EMail 6. Each call reserves five sequence
                    // numbers, hence the steps of 5 from 79 to 124. The field strings must match
                    // the model's property names.
                    AddFormItem(fields, 79, "Codice", "Codice:", 3);
                    AddFormItem(fields, 84, "RagioneSociale", "Ragione Sociale:", 9);
                    AddFormItem(fields, 89, "Indirizzo", "Indirizzo:", 12);
                    AddFormItem(fields, 94, "CAP", "CAP:", 3);
                    AddFormItem(fields, 99, "Localita", "Località:", 6);
                    AddFormItem(fields, 104, "Provincia", "Prov.:", 3);
                    AddFormItem(fields, 109, "PartitaIVA", "Partita IVA:", 6);
                    AddFormItem(fields, 114, "CodiceFiscale", "Codice Fiscale:", 6);
                    AddFormItem(fields, 119, "Telefono", "Telefono:", 6);
                    AddFormItem(fields, 124, "EMail", "E-Mail:", 6);
                }));
                content.CloseComponent();
                content.AddMarkupContent(128, "\r\n                                ");
                content.OpenComponent<FormButtons>(129);
                content.AddAttribute(130, "ChildContent", (RenderFragment)(buttons =>
                {
                    buttons.OpenComponent<SfButton>(131);
                    buttons.AddAttribute(132, "ChildContent", (RenderFragment)(text => text.AddContent(133, "Registra")));
                    buttons.CloseComponent();
                }));
                content.CloseComponent();
            }));
            form.CloseComponent();
        }


        /// <summary>
        /// Emits one FormItem plus a trailing whitespace markup node, using sequence through
        /// sequence + 4; the span is passed as int? to match the type the FormItem attribute is
        /// given here.
        /// </summary>
        private static void AddFormItem(RenderTreeBuilder builder, int sequence, string field, string label, int columnSpan)
        {
            builder.OpenComponent<FormItem>(sequence);
            builder.AddAttribute(sequence + 1, "Field", field);
            builder.AddAttribute(sequence + 2, "LabelText", label);
            builder.AddAttribute(sequence + 3, "ColumnSpan", (int?)columnSpan);
            builder.CloseComponent();
            builder.AddMarkupContent(sequence + 4, "\r\n                                    ");
        }


        private void RenderErrorDialog(RenderTreeBuilder builder)
        {
            builder.OpenComponent<SfDialog>(134);
            builder.AddAttribute(135, "Width", "50%");
            builder.AddAttribute(136, "Height", "50%");
            builder.AddAttribute(137, "IsModal", true);
            builder.AddAttribute(138, "Visible", ErrorDialogVisibility);
            // Writes back the dialog's own visibility changes, so closing it by its built-in means
            // also clears ErrorDialogVisibility and a later re-render does not reopen it.
            builder.AddAttribute(139, "VisibleChanged", EventCallback.Factory.Create<bool>(this, (bool value) => ErrorDialogVisibility = value));
            builder.AddAttribute(140, "ChildContent", (RenderFragment)(dialog =>
            {
                dialog.OpenComponent<DialogTemplates>(141);
                dialog.AddAttribute(142, "Header", (RenderFragment)(header => header.AddContent(143, " Attenzione ")));
                dialog.AddAttribute(144, "Content", (RenderFragment)(body =>
                {
                    body.OpenElement(145, "div");
                    // MsgError is read when the fragment renders, so the dialog shows whatever the
                    // last submit stored.
                    body.AddContent(146, MsgError);
                    body.CloseElement();
                }));
                dialog.CloseComponent();
                dialog.AddMarkupContent(147, "\r\n    ");
                dialog.OpenComponent<DialogButtons>(148);
                dialog.AddAttribute(149, "ChildContent", (RenderFragment)(buttons =>
                {
                    buttons.OpenComponent<DialogButton>(150);
                    buttons.AddAttribute(151, "Content", "OK");
                    buttons.AddAttribute(152, "IsPrimary", true);
                    buttons.AddAttribute(153, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ErrorDlgOKButtonClick));
                    buttons.CloseComponent();
                }));
                dialog.CloseComponent();
                dialog.AddMarkupContent(154, "\r\n    ");
                dialog.OpenComponent<DialogAnimationSettings>(155);
                dialog.AddAttribute(156, "Effect", DialogEffect.None);
                dialog.CloseComponent();
            }));
            builder.CloseComponent();
        }


        protected override async Task OnInitializedAsync()
        {
            // Must run before the GET below so that request carries the current bearer token.
            SetHttpTokenAndDb();

            // Parametro per la chiave: NEW|Codice
            string[] array_param = ParameterID.Split("|");

            // Any first part other than "NEW" tries a lookup. With ParameterID "X|'ABC'" the parts
            // are "X" and "'ABC'", the apostrophes are stripped, and the request goes to
            // api/Fornitori/ABC. With no "|" at all, indexing array_param[1] throws inside the try
            // and the page falls back to add mode.
            if (array_param[0] != "NEW")
            {
                try
                {
                    // apice dentro PK 
                    array_param[1] = array_param[1].Replace("'","");
                    // A null response body is replaced by an empty model, which then goes through
                    // the same key comparison below.
                    var record = await Http.GetFromJsonAsync<Models.Fornitore>("api/Fornitori/" + array_param[1]) ?? new Models.Fornitore();

                    // Edit mode is chosen only when the returned Codice equals the requested key.
                    // Otherwise the page starts an empty new record, as it does when the request
                    // throws.
                    if (record.Codice == array_param[1])
                    {
                        fAddRecord = false;
                        SelectedRK = new Models.Fornitore();
                        // The fetched record is passed to the helper together with a new instance,
                        // and that new instance is what the form binds to.
                        Helpers.MapHelper.CopyPropertiesTo(record, SelectedRK);
                    }
                    else
                    {
                        SelectedRK = new Models.Fornitore();
                        fAddRecord = true;
                    }

                }
                catch (Exception e)
                {
                    string ErrMessage = e.Message;
                    SelectedRK = new Models.Fornitore();
                    fAddRecord = true;
                }

            }
            else
            {
                SelectedRK = new Models.Fornitore();
                fAddRecord = true;
            }//if (array_param[0] != "NEW")...else

            // Requests a re-render so the spinner gives way to the form now that SelectedRK is
            // set.
            await InvokeAsync(StateHasChanged);

        }


        protected void SetHttpTokenAndDb()
        {
            // Clear removes every default header on the injected client, not only Authorization,
            // before the bearer token from MauiProgram is set.
            Http.DefaultRequestHeaders.Clear();
            Http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("bearer", MauiProgram.UserToken);
            CodiceUtente = MauiProgram.Codice;
            UserName = MauiProgram.UserName;
            UserRole = MauiProgram.UserRole;
        }


        /// <summary>
        /// Uses the relative "fornitori" route without forcing a reload or replacing the history
        /// entry; the successful save path uses the same navigation.
        /// </summary>
        private void onBackPageClick(MouseEventArgs args)
        {

            NavManager.NavigateTo("fornitori", false, false);

        }

        /// <summary>
        /// Hides the dialog; MsgError keeps its text until the next submit resets it.
        /// </summary>
        private void ErrorDlgOKButtonClick() { ErrorDialogVisibility = false; }


        /// <summary>
        /// Returns without action, so an invalid submit sends nothing to the API.
        /// </summary>
        public void OnInvalidSubmitHandler()
        {
            return;
        }





        /// <summary>
        /// Runs as async void, so the form's EventCallback re-renders after the first await, before
        /// the request completes. The explicit StateHasChanged further down is what shows the
        /// dialog once the result is known.
        /// </summary>
        private async void onValidSubmitHandler()
        {

            MsgError = "";

            if (fAddRecord)
            {
                try
                {
                    // In add mode the whole bound model is POSTed; both a non-success status and
                    // an exception produce the same message, built from RagioneSociale.
                    var response = await Http.PostAsJsonAsync("api/Fornitori", SelectedRK);

                    if (!response.IsSuccessStatusCode)
                    {
                        MsgError = "Errore immissione Fornitore: " + SelectedRK.RagioneSociale;
                    }
                }
                catch (Exception)
                {
                    MsgError = "Errore immissione Fornitore: " + SelectedRK.RagioneSociale;
                }
            }
            else
            {
                try
                {
                    // The PUT URL uses the Codice currently in the form, and Codice is an editable
                    // field, so a changed code changes the target URL.
                    var response = await Http.PutAsJsonAsync("api/Fornitori/" + SelectedRK.Codice, SelectedRK);

                    if (!response.IsSuccessStatusCode)
                    {
                        MsgError = "Errore aggiornamento Fornitore: " + SelectedRK.RagioneSociale;
                    }
                }
                catch (Exception)
                {
                    MsgError = "Errore aggiornamento Fornitore: " + SelectedRK.RagioneSociale;
                }
            }


            // visualizzazione errori
            if (MsgError != "")
            {
                ErrorDialogVisibility = true;
                StateHasChanged();
            }
            else
            {
                NavManager.NavigateTo("fornitori", false, false);
            }





        }



        /// <summary>
        /// Bound to the dialog's Visible attribute and kept in step by its VisibleChanged callback,
        /// by the OK button and by the submit handler.
        /// </summary>
        public bool ErrorDialogVisibility = false;



        public int ActiveTab = 0;


    }
}
