/*
 * Lets the user add a spend article or view an existing one, loading both the article list and the
 * requested record over HTTP. OnInitializedAsync sets the bearer header, fetches every Articolo,
 * then reads ParameterID to choose between add mode and view mode, and sets SelectedRK and
 * fAddRecord. BuildRenderTree shows a spinner while SelectedRK is null; otherwise it shows a
 * tabbed SfDataForm bound to SelectedRK, with fields enabled only in add mode. Picking a product
 * in the autocomplete fills the record from the matching Articolo. A valid submit POSTs in add
 * mode or PUTs in view mode, then either returns to the list or shows MsgError in a modal dialog.
 */
using System;
using System.Net.Http.Json;
using SolmeRo.Components.Layout;
using Microsoft.AspNetCore.Components;
using Syncfusion.Blazor.DropDowns;
using Syncfusion.Blazor.Popups;
using SolmeRo.Helpers;
using Microsoft.JSInterop;
using FluentValidation;
using System.Net.Http.Headers;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Blazored.FluentValidation;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.DataForm;
using Syncfusion.Blazor.Navigations;
using Syncfusion.Blazor.Spinner;

namespace SolmeRo.Components.Pages.Reserved.AnagraficheForms.Articoli
{
    /// <summary>
    /// The catch-all route parameter lets ParameterID hold any text. OnInitializedAsync splits it
    /// on '|': a first segment of "NEW" means add mode; any other first segment is expected to be
    /// followed by IDArticolo and Variante.
    /// </summary>
    [Layout(typeof(AnagraficheLayout))]
    [Route("/addeditarticolospesa/{*ParameterID}")]
    public class AddEditArticoloSpesaPage : ComponentBase
    {
        [Inject] private IJSRuntime JS { get; set; }
        [Inject] private NavigationManager NavManager { get; set; }
        [Inject] private HttpClient Http { get; set; }
        /// <summary>
        /// When the route gives no value, this stays empty. Split then yields one empty segment,
        /// which is not "NEW", so reading array_param[1] throws and the catch falls back to add
        /// mode.
        /// </summary>
        [Parameter] public string ParameterID { get; set; } = string.Empty;
        /// <summary>
        /// Serves as the autocomplete data source and as the lookup table for descriptions and
        /// units. It is replaced with an empty list when the fetch returns null.
        /// </summary>
        private List<Models.Articolo> ArrayArticoli { get; set; } = new();
        /// <summary>
        /// An empty string means the last submit succeeded. onValidSubmitHandler resets it, fills
        /// it on failure, and compares it with "" to choose between the dialog and navigation.
        /// </summary>
        private string MsgError = "";
        /// <summary>
        /// This and the next two properties are copied from MauiProgram static members by
        /// SetHttpTokenAndDb during initialization.
        /// </summary>
        public string UserRole { get; set; } = string.Empty;
        public string CodiceUtente { get; set; } = string.Empty;
        public string UserName { get; set; } = string.Empty;
        /// <summary>
        /// Two-way bound to the SfDialog's Visible, so it controls whether the error dialog is
        /// shown and also tracks the dialog closing on its own.
        /// </summary>
        public bool ErrorDialogVisibility = false;

        public int ActiveTab = 0;
        /// <summary>
        /// True selects POST and editable fields. False, set only when an existing record whose
        /// keys match was loaded, disables every field and makes submit PUT to that record's keys.
        /// </summary>
        public bool fAddRecord = true;
        /// <summary>
        /// Handed to FluentValidationValidator, cast to IValidator; the rules it applies are in the
        /// nested FluentValidator class.
        /// </summary>
        private FluentValidator ArticoloSpesaValidation { get; set; }

        /// <summary>
        /// Bound as the data form's Model. A null value also acts as the loading flag:
        /// BuildRenderTree shows the spinner until OnInitializedAsync assigns it.
        /// </summary>
        public Models.ArticoloSpesa SelectedRK { get; set; }

        /// <summary>
        /// The sequence numbers are fixed literals, one per call site, which Blazor uses to diff
        /// renders; each must stay constant for its site. The PageTitle and the error dialog are
        /// emitted in every state, and only the middle part switches between spinner and form.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title =>
            {
                title.AddContent(2, "Anagrafica Articolo Spesa");
            }));
            builder.CloseComponent();

            // Loading state: only the spinner is shown, because the form and its header both need
            // SelectedRK.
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
                builder.AddComponentParameter(11, "Size", "80");
                builder.AddComponentParameter(12, "Label", "Lettura dati in corso... Attendere");
                builder.AddComponentParameter(13, "Type", SpinnerType.Bootstrap4);
                builder.AddComponentParameter(14, "Visible", true);
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
            else
            {
                // Add mode gets a static title. View mode puts SelectedRK.Descrizione in the
                // header, so the header reflects the loaded record.
                if (fAddRecord)
                {
                    builder.OpenElement(15, "div");
                    builder.AddAttribute(16, "class", "row");
                    builder.OpenElement(17, "div");
                    builder.AddAttribute(18, "class", "col-2");
                    builder.OpenComponent<SfButton>(19);
                    builder.AddComponentParameter(20, "title", "Back");
                    builder.AddComponentParameter(21, "IconCss", "fa fa-arrow-left");
                    builder.AddComponentParameter(22, "CssClass", "e-small e-round mb-2");
                    builder.AddComponentParameter(23, "IsPrimary", true);
                    // The back button returns to the list without saving, through onBackPageClick.
                    builder.AddComponentParameter(24, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onBackPageClick));
                    builder.CloseComponent();
                    builder.CloseElement();
                    builder.AddMarkupContent(26, "<div class=\"col-10 d-flex justify-content-center \"><h2>Aggiungi nuovo Articolo Spesa</h2></div>");
                    builder.CloseElement();
                }
                else
                {
                    builder.OpenElement(27, "div");
                    builder.AddAttribute(28, "class", "row");
                    builder.OpenElement(29, "div");
                    builder.AddAttribute(30, "class", "col-2");
                    builder.OpenComponent<SfButton>(31);
                    builder.AddComponentParameter(32, "title", "Back");
                    builder.AddComponentParameter(33, "IconCss", "fa fa-arrow-left");
                    builder.AddComponentParameter(34, "CssClass", "e-small e-round mb-2");
                    builder.AddComponentParameter(35, "IsPrimary", true);
                    builder.AddComponentParameter(36, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onBackPageClick));
                    builder.CloseComponent();
                    builder.CloseElement();
                    builder.OpenElement(38, "div");
                    builder.AddAttribute(39, "class", "col-10 d-flex justify-content-center ");
                    builder.OpenElement(40, "h2");
                    builder.AddContent(41, " Visualizza dati Articolo Spesa ");
                    builder.AddContent(42, SelectedRK.Descrizione);
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                }

                builder.OpenElement(43, "div");
                builder.AddAttribute(44, "class", "row");
                builder.OpenElement(45, "div");
                builder.AddAttribute(46, "class", "col-md-12");
                // Both tab animations are set to None, so changing tabs takes effect with no
                // transition.
                builder.OpenComponent<SfTab>(47);
                builder.AddAttribute(48, "ChildContent", (RenderFragment)(tab =>
                {
                    tab.OpenComponent<TabAnimationSettings>(49);
                    tab.AddAttribute(50, "ChildContent", (RenderFragment)(animation =>
                    {
                        animation.OpenComponent<TabAnimationPrevious>(51);
                        animation.AddComponentParameter(52, "Effect", Syncfusion.Blazor.AnimationEffect.None);
                        animation.CloseComponent();
                        animation.OpenComponent<TabAnimationNext>(54);
                        animation.AddComponentParameter(55, "Effect", Syncfusion.Blazor.AnimationEffect.None);
                        animation.CloseComponent();
                    }));
                    tab.CloseComponent();

                    tab.OpenComponent<TabItems>(57);
                    tab.AddAttribute(58, "ChildContent", (RenderFragment)(items =>
                    {
                        items.OpenComponent<TabItem>(59);
                        items.AddAttribute(60, "ChildContent", (RenderFragment)(header =>
                        {
                            header.OpenComponent<TabHeader>(61);
                            header.AddComponentParameter(62, "Text", "Dati Anagrafici");
                            header.CloseComponent();
                        }));
                        items.AddAttribute(63, "ContentTemplate", (RenderFragment)(content =>
                        {
                            // The form validates SelectedRK with the validator below.
                            // onValidSubmitHandler runs only when validation passes; otherwise the
                            // empty OnInvalidSubmitHandler runs.
                            content.OpenComponent<SfDataForm>(64);
                            content.AddComponentParameter(65, "Model", SelectedRK);
                            content.AddComponentParameter(66, "ColumnCount", 12);
                            content.AddComponentParameter(67, "ColumnSpacing", "10px");
                            content.AddComponentParameter(68, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, onValidSubmitHandler));
                            content.AddComponentParameter(69, "OnInvalidSubmit", EventCallback.Factory.Create<EditContext>(this, OnInvalidSubmitHandler));
                            content.AddComponentParameter(70, "ButtonsAlignment", FormButtonsAlignment.Left);
                            content.AddAttribute(71, "ChildContent", (RenderFragment)(form =>
                            {
                                form.OpenComponent<FormValidator>(72);
                                form.AddAttribute(73, "ChildContent", (RenderFragment)(validator =>
                                {
                                    validator.OpenComponent<FluentValidationValidator>(74);
                                    validator.AddComponentParameter(75, "Validator", (IValidator)ArticoloSpesaValidation);
                                    validator.CloseComponent();
                                }));
                                form.CloseComponent();

                                form.OpenComponent<FormItems>(77);
                                form.AddAttribute(78, "ChildContent", (RenderFragment)(formItems =>
                                {
                                    formItems.OpenComponent<FormItem>(79);
                                    // Every field passes fAddRecord as IsEnabled, so in view mode
                                    // the whole record is read-only.
                                    formItems.AddComponentParameter(80, "IsEnabled", fAddRecord);
                                    // This field renders a custom template instead of a default
                                    // editor, so the product can be picked from ArrayArticoli.
                                    formItems.AddComponentParameter(81, "Field", "DescrizioneArticolo");
                                    formItems.AddComponentParameter(82, "ColumnSpan", (int?)12);
                                    formItems.AddAttribute(83, "ChildContent", (RenderFragment)(item =>
                                    {
                                        item.OpenComponent<Syncfusion.Blazor.DataForm.Template>(84);
                                        item.AddAttribute(85, "ChildContent", (RenderFragment)(template =>
                                        {
                                            template.AddMarkupContent(86, "<label class=\"e-form-label\">Riferimento Prodotto:</label>\r\n");
                                            template.OpenComponent<SfAutoComplete<string, Models.Articolo>>(87);
                                            template.AddComponentParameter(88, "EnableVirtualization", true);
                                            template.AddComponentParameter(89, "Placeholder", "Riferimento Prodotto");
                                            template.AddComponentParameter(90, "AllowFiltering", true);
                                            template.AddComponentParameter(91, "DataSource", (IEnumerable<Models.Articolo>)ArrayArticoli);
                                            // Value, ValueChanged and ValueExpression together
                                            // give a two-way binding to
                                            // SelectedRK.DescrizioneArticolo. The expression tells
                                            // validation which field this input belongs to.
                                            template.AddComponentParameter(92, "Value", SelectedRK.DescrizioneArticolo);
                                            template.AddComponentParameter(93, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { SelectedRK.DescrizioneArticolo = value; }));
                                            template.AddComponentParameter(94, "ValueExpression", (Expression<Func<string>>)(() => SelectedRK.DescrizioneArticolo));
                                            template.AddAttribute(95, "ChildContent", (RenderFragment)(autoComplete =>
                                            {
                                                autoComplete.OpenComponent<AutoCompleteFieldSettings>(96);
                                                // The field settings make Articolo.Descrizione the
                                                // autocomplete's value, so the bound string is the
                                                // article's description and not its ID.
                                                autoComplete.AddComponentParameter(97, "Value", "Descrizione");
                                                autoComplete.CloseComponent();
                                                autoComplete.OpenComponent<AutoCompleteEvents<string, Models.Articolo>>(99);
                                                // The ValueChange event delivers the selected
                                                // Articolo in ItemData, which
                                                // ArticoloValueChangeHandler uses to fill the other
                                                // fields.
                                                autoComplete.AddComponentParameter(100, "ValueChange", EventCallback.Factory.Create<ChangeEventArgs<string, Models.Articolo>>(this, ArticoloValueChangeHandler));
                                                autoComplete.CloseComponent();
                                            }));
                                            template.CloseComponent();
                                        }));
                                        item.CloseComponent();
                                    }));
                                    formItems.CloseComponent();

                                    formItems.OpenComponent<FormItem>(102);
                                    formItems.AddComponentParameter(103, "IsEnabled", fAddRecord);
                                    formItems.AddComponentParameter(104, "Field", "Descrizione");
                                    formItems.AddComponentParameter(105, "LabelText", "Descrizione:");
                                    formItems.AddComponentParameter(106, "ColumnSpan", (int?)12);
                                    formItems.CloseComponent();

                                    formItems.OpenComponent<FormItem>(108);
                                    formItems.AddComponentParameter(109, "IsEnabled", fAddRecord);
                                    formItems.AddComponentParameter(110, "Field", "Variante");
                                    formItems.AddComponentParameter(111, "LabelText", "Variante:");
                                    formItems.AddComponentParameter(112, "ColumnSpan", (int?)12);
                                    formItems.CloseComponent();
                                }));
                                form.CloseComponent();

                                form.OpenComponent<FormButtons>(114);
                                form.AddAttribute(115, "ChildContent", (RenderFragment)(buttons =>
                                {
                                    buttons.OpenComponent<SfButton>(116);
                                    buttons.AddAttribute(117, "ChildContent", (RenderFragment)(button =>
                                    {
                                        button.AddContent(118, "Registra");
                                    }));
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

            // The dialog is part of every render. It opens only when ErrorDialogVisibility is set
            // after a failed submit, and it is modal, so the page is blocked until OK is pressed.
            builder.OpenComponent<SfDialog>(119);
            builder.AddComponentParameter(120, "Width", "50%");
            builder.AddComponentParameter(121, "Height", "50%");
            builder.AddComponentParameter(122, "IsModal", true);
            builder.AddComponentParameter(123, "Visible", ErrorDialogVisibility);
            builder.AddComponentParameter(124, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => { ErrorDialogVisibility = value; }));
            builder.AddAttribute(125, "ChildContent", (RenderFragment)(dialog =>
            {
                dialog.OpenComponent<DialogTemplates>(126);
                dialog.AddAttribute(127, "Header", (RenderFragment)(header =>
                {
                    header.AddContent(128, " Attenzione ");
                }));
                dialog.AddAttribute(129, "Content", (RenderFragment)(content =>
                {
                    content.OpenElement(130, "div");
                    // Shows the message set by the last failed POST or PUT.
                    content.AddContent(131, MsgError);
                    content.CloseElement();
                }));
                dialog.CloseComponent();

                dialog.OpenComponent<DialogButtons>(133);
                dialog.AddAttribute(134, "ChildContent", (RenderFragment)(buttons =>
                {
                    buttons.OpenComponent<DialogButton>(135);
                    buttons.AddComponentParameter(136, "Content", "OK");
                    buttons.AddComponentParameter(137, "IsPrimary", true);
                    // The OK button clears ErrorDialogVisibility through ErrorDlgOKButtonClick,
                    // and the re-render after the event closes the dialog.
                    buttons.AddComponentParameter(138, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ErrorDlgOKButtonClick));
                    buttons.CloseComponent();
                }));
                dialog.CloseComponent();

                dialog.OpenComponent<DialogAnimationSettings>(140);
                dialog.AddComponentParameter(141, "Effect", DialogEffect.None);
                dialog.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Order matters here: the auth header is set before any request, and the article list is
        /// loaded before the record so that its description can be looked up.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            SetHttpTokenAndDb();

            // A null result becomes an empty list, so the autocomplete and the lookups never get a
            // null source.
            var ArrayArtic = await Http.GetFromJsonAsync<List<Models.Articolo>>("api/Articoli/GetAll/**");
            ArrayArticoli = ArrayArtic ?? new List<Models.Articolo>();

            var array_param = ParameterID.Split('|');
        
            if (array_param[0] != "NEW")
            {
                try
                {
                    // Single quotes are stripped from both keys before they go into the URL. For
                    // example, "'A1'" becomes "A1", and that value is also used in the match check
                    // below.
                    array_param[1] = array_param[1].Replace("'", "");
                    array_param[2] = array_param[2].Replace("'", "");
                    var ExistingRecord = await Http.GetFromJsonAsync<Models.ArticoloSpesa>($"api/ArticoliSpesa/{array_param[1]}/{array_param[2]}");
                    Models.ArticoloSpesa ExistingRK = ExistingRecord ?? new Models.ArticoloSpesa();
                    // A null response becomes a new ArticoloSpesa, which is then compared with the
                    // requested keys. Only an exact match of both IDArticolo and Variante enters
                    // view mode; any mismatch leaves add mode with a blank record.
                    if (ExistingRK.IDArticolo == array_param[1] && ExistingRK.Variante == array_param[2])
                    {
                        // DescrizioneArticolo is filled from the matching Articolo so the
                        // autocomplete shows the product. If no article has that ID, the empty
                        // Articolo gives its default Descrizione.
                        var ast = ArrayArticoli.Where(a => a.ID == ExistingRK.IDArticolo).FirstOrDefault() ?? new Models.Articolo();
                        fAddRecord = false;
                        ExistingRK.DescrizioneArticolo = ast.Descrizione;
                        SelectedRK = new Models.ArticoloSpesa();
                        // The loaded record's values are copied into a fresh instance by
                        // MapHelper.CopyPropertiesTo, and that instance becomes the form model.
                        MapHelper.CopyPropertiesTo(ExistingRK, SelectedRK);
                    }
                    else
                    {
                        SelectedRK = new Models.ArticoloSpesa();
                        fAddRecord = true;
                    }
                }
                catch (Exception exp)
                {
                    // Any failure, whether a missing key segment or a failed request, lands here
                    // and falls back to add mode with a blank record, so the spinner is always
                    // replaced by a form.
                    var msg = exp.Message;
                    SelectedRK = new Models.ArticoloSpesa();
                    fAddRecord = true;
                }
            }
            else
            {
                SelectedRK = new Models.ArticoloSpesa();
                fAddRecord = true;
            }

            // Requests a re-render now that SelectedRK is set, which swaps the spinner for the
            // form.
            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Clears every default header on the injected HttpClient, then sets a bearer token from
        /// MauiProgram.UserToken. Every later request through this client carries that token,
        /// including the submit calls.
        /// </summary>
        protected void SetHttpTokenAndDb()
        {
            Http.DefaultRequestHeaders.Clear();
            Http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("bearer", MauiProgram.UserToken);

            CodiceUtente = MauiProgram.Codice;
            UserName = MauiProgram.UserName;
            UserRole = MauiProgram.UserRole;
        }

        private void onBackPageClick(MouseEventArgs args)
        {
            // Client-side navigation back to the list. The two false arguments mean no full page
            // reload and a new history entry instead of replacing the current one.
            NavManager.NavigateTo("articolispesa", false, false);
        }

        /// <summary>
        /// Does nothing; on invalid input the form stays as it is, and the user can correct it and
        /// submit again.
        /// </summary>
        public void OnInvalidSubmitHandler()
        {

        }

        /// <summary>
        /// Chooses POST or PUT by fAddRecord. A non-success status and an exception are treated the
        /// same way: each sets MsgError, which decides the outcome at the end.
        /// </summary>
        private async void onValidSubmitHandler()
        {
            // Cleared first so that a message from an earlier failed attempt doesn't block
            // navigation after a later success.
            MsgError = "";
            if (fAddRecord)
            {
                try
                {
                    // Sends the whole SelectedRK as JSON, including IDArticolo, Descrizione and UM
                    // filled by the autocomplete handler.
                    var response = await Http.PostAsJsonAsync($"api/ArticoliSpesa", SelectedRK);
                    if (!response.IsSuccessStatusCode)
                    {
                        MsgError = "Errore immissione Articolo Spesa: " + SelectedRK.Descrizione;
                    }
                }
                catch (Exception exp)
                {
                    MsgError = "Errore immissione Articolo Spesa: " + SelectedRK.Descrizione;
                }
            }
            else
            {
                try
                {
                    // The record's keys are placed in the URL, and the body is the full record as
                    // edited.
                    var response = await Http.PutAsJsonAsync($"api/ArticoliSpesa/{SelectedRK.IDArticolo}/{SelectedRK.Variante}", SelectedRK);
                    if (!response.IsSuccessStatusCode)
                    {
                        MsgError = "Errore aggiornamento Articolo Spesa: " + SelectedRK.Descrizione;
                    }

                }
                catch (Exception exp)
                {
                    MsgError = "Errore aggiornamento Articolo Spesa: " + SelectedRK.Descrizione;
                }

            }
            // A non-empty message keeps the user on the page with the dialog open. An empty one
            // means the save succeeded and goes back to the list.
            if (MsgError != "")
            {
                ErrorDialogVisibility = true;
                // This handler is wired as a void-returning callback, so Blazor re-renders after
                // its synchronous part only. The dialog change made after the await needs this
                // explicit re-render to appear.
                await InvokeAsync(StateHasChanged);
            }
            else
            {
                NavManager.NavigateTo("articolispesa", false, false);
            }
        }

        private void ErrorDlgOKButtonClick()
        {
            // The component re-renders after this click callback, which closes the dialog;
            // MsgError is left as it is until the next submit.
            ErrorDialogVisibility = false;
        }

        /// <summary>
        /// Both Descrizione and Variante must be non-empty and at most 50 characters. For example,
        /// a 51-character Variante fails with the length message, and an empty Descrizione fails
        /// with the empty-field message.
        /// </summary>
        public class FluentValidator : AbstractValidator<Models.ArticoloSpesa>
        {
            public FluentValidator()
            {
                RuleFor(Articolo => Articolo.Descrizione)
                    .NotEmpty().WithMessage("La Descrizione non deve essere vuota")
                    .MaximumLength(50).WithMessage("La Descrizione non deve eccedere i 50 caratteri");
                RuleFor(Articolo => Articolo.Variante)
                    .NotEmpty().WithMessage("la Variante non deve essere vuota")
                    .MaximumLength(50).WithMessage("La Variante non deve eccedere i 50 caratteri");
            }
        }

        /// <summary>
        /// ItemData is null when nothing from the list is selected, for example when the field is
        /// cleared; in that case the record is left untouched.
        /// </summary>
        private async void ArticoloValueChangeHandler(ChangeEventArgs<string, Models.Articolo> args)
        {
            if (args.ItemData != null)
            {
                // The selection is looked up again by ID in ArrayArticoli. If no article matches,
                // an empty Articolo is used and its default values overwrite the fields.
                var Art = ArrayArticoli.Where(c => c.ID == args.ItemData.ID).FirstOrDefault() ?? new Models.Articolo();
                // Copies the article's description, ID and first unit of measure into the record.
                // The description fills the Descrizione field, which the user can still change in
                // add mode.
                SelectedRK.Descrizione = Art.Descrizione;
                SelectedRK.IDArticolo = Art.ID;
                SelectedRK.UM = Art.IDUm1;
                // An explicit re-render is needed for the same reason as in the submit handler:
                // the callback is void-returning, so these updates would otherwise not be shown.
                await InvokeAsync(StateHasChanged);
            }
        }
    }
}
