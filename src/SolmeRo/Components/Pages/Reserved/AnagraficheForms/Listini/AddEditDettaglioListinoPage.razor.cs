/*
 * Renders a page that adds a new article row to a price list, or edits an existing row, and saves
 * it through the web API. The route value carries an action, a price list ID and an article ID
 * separated by "|". OnInitializedAsync reads these, loads the price list header and the full
 * article list, and, unless the action is "NEW", fetches the existing row to decide between add
 * and edit mode. BuildRenderTree shows a spinner until SelectedRK is set, then a data form bound
 * to SelectedRK, with edit-only fields when fAddRecord is false. A valid submit POSTs or PUTs
 * SelectedRK, then navigates back to the list or shows the error dialog driven by MsgError and
 * ErrorDialogVisibility.
 */
using Blazored.FluentValidation;
using SolmeRo.Helpers;
using Models;
using FluentValidation;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Syncfusion.Blazor;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.DataForm;
using Syncfusion.Blazor.DropDowns;
using Syncfusion.Blazor.Inputs;
using Syncfusion.Blazor.Navigations;
using Syncfusion.Blazor.Popups;
using Syncfusion.Blazor.Spinner;
using System.Linq.Expressions;
using System.Net.Http.Json;

namespace SolmeRo.Components.Pages.Reserved.AnagraficheForms.Listini
{
    /// <summary>
    /// The catch-all segment puts the rest of the path into ParameterID, slashes included; for
    /// example "/addeditdettagliolistino/EDIT|L1|A5" gives ParameterID "EDIT|L1|A5".
    /// </summary>
    [Layout(typeof(Layout.AnagraficheLayout))]
    [Route("/addeditdettagliolistino/{*ParameterID}")]
    public class AddEditDettaglioListinoPage : ComponentBase
    {
        [Inject] IJSRuntime JS { get; set; }
        [Inject] NavigationManager NavManager { get; set; }
        /// <summary>
        /// The injected HttpClient instance is shared with other users of the same registration;
        /// SetHttpTokenAndDb clears and rewrites its default headers before this page makes any
        /// request.
        /// </summary>
        [Inject] HttpClient Http { get; set; }
        #region DialogResult Variables
        /// <summary>
        /// Two-way bound to the error dialog's Visible parameter; it is set to true by a failed
        /// load or save and set back to false by the OK button.
        /// </summary>
        public bool ErrorDialogVisibility = false;
        #endregion

        #region Parameter Variables
        /// <summary>
        /// Raw route value in the form "action|listinoID|articoloID"; OnInitializedAsync splits it
        /// on "|" and needs at least three parts.
        /// </summary>
        [Parameter]
        public string ParameterID { get; set; } = String.Empty;
        #endregion

        #region Componet Variables
        /// <summary>
        /// Replaced by the first segment of ParameterID during initialization; only the exact text
        /// "NEW" selects the blank-record path, and any other value tries to load an existing row.
        /// </summary>
        public string Action { get; set; } = "EDIT";
        public string IDListinoParam { get; set; } = String.Empty;
        public string IDArticoloParam { get; set; } = String.Empty;
        /// <summary>
        /// Header of the price list whose ID is in the route; its Descrizione is added to the page
        /// heading, and it stays an empty instance when the API returns null.
        /// </summary>
        public TestataListino CurrentListino { get; set; } = new TestataListino();
        /// <summary>
        /// Filled only while an existing row is loaded, with the article whose ID matches that row;
        /// the save error messages read its Descrizione, so on the "NEW" path they show the
        /// description of an empty Articolo.
        /// </summary>
        public Articolo CurrentArticoloSelezionato { get; set; } = new Articolo();

        /// <summary>
        /// An empty string means no error; onValidSubmitHandler checks it after the HTTP call to
        /// choose between navigating away and opening the dialog.
        /// </summary>
        private string MsgError = "";
        #endregion


        #region Area Utente
        /// <summary>
        /// The role is compared with "A" when saving an edit, to decide whether CodiceUtente goes
        /// into the PUT URL.
        /// </summary>
        public string UserRole { get; set; } = string.Empty; // Variabile di stato per il ruolo
        public string CodiceUtente { get; set; } = string.Empty;
        public string UserName { get; set; } = string.Empty;
        #endregion

        #region Arrays Elements

        /// <summary>
        /// Every article returned by the API; it is the autocomplete data source and the lookup
        /// table both change handlers use to resolve an article by ID.
        /// </summary>
        public List<Articolo> ArrayArticoli { get; set; } = new List<Articolo>();
        #endregion

        #region FORM
        /// <summary>
        /// True when saving POSTs a new row, false when it PUTs an existing one; it also enables
        /// the article pickers, sets the heading text and hides or shows the three edit-only
        /// fields.
        /// </summary>
        public bool fAddRecord = true;
        public int ActiveTab = 0;

        #region Volidations
        private FluentValidator ListinoValidation { get; set; }

        /// <summary>
        /// Rules for a price list row: an article code must be present and the price must be
        /// strictly above zero, so a price of 0 fails.
        /// </summary>
        public class FluentValidator : AbstractValidator<Listino>
        {
            public FluentValidator()
            {
                RuleFor(Listino => Listino.IDArticolo).NotEmpty().WithMessage("Seleziona un Articolo per il Listino");
                RuleFor(Listino => Listino.Prezzo).GreaterThan(0).WithMessage("Il prezzo deve essere maggiore di 0");
            }
        }
        #endregion
        /// <summary>
        /// Row being added or edited; it stays null until OnInitializedAsync assigns it, and the
        /// render tree uses that null as its loading state.
        /// </summary>
        public Listino SelectedRK { get; set; }
        #endregion

        #region Layout
        /// <summary>
        /// Builds the markup by hand instead of from a Razor template; each sequence number is a
        /// fixed literal, which Blazor's diffing needs, so numbers must stay unique and unchanged
        /// when items are moved or added.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            // The ChildContent fragment sets the browser tab title through PageTitle.
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title =>
            {
                title.AddContent(2, "Anagrafica Listino");
            }));
            builder.CloseComponent();

            // The spinner is shown until OnInitializedAsync assigns SelectedRK; if that never
            // happens, the page stays in this loading state.
            if (SelectedRK == null)
            {
                // Attesa caricamento dati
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
                // Intestazione
                builder.OpenElement(15, "div");
                builder.AddAttribute(16, "class", "row");
                builder.OpenElement(17, "div");
                builder.AddAttribute(18, "class", "col-2");
                builder.OpenComponent<SfButton>(19);
                builder.AddComponentParameter(20, "title", "Back");
                builder.AddComponentParameter(21, "IconCss", "fa fa-arrow-left");
                builder.AddComponentParameter(22, "CssClass", "e-small e-round mb-2");
                builder.AddComponentParameter(23, "IsPrimary", true);
                // Back button leaves without saving and returns to the same price list detail page
                // used after a successful save.
                builder.AddComponentParameter(24, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onBackPageClick));
                builder.CloseComponent();
                builder.CloseElement();
                builder.OpenElement(25, "div");
                builder.AddAttribute(26, "class", "col-10 d-flex justify-content-center ");
                builder.OpenElement(27, "h2");
                // The heading reads "Aggiungi nuovo Articolo al Listino" in add mode and "Modifica
                // dati Listino" in edit mode, followed by the price list header's description.
                builder.AddContent(28, fAddRecord ? " Aggiungi nuovo Articolo al Listino " : " Modifica dati Listino ");
                builder.AddContent(29, CurrentListino.Descrizione);
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                // Form
                builder.OpenElement(30, "div");
                builder.AddAttribute(31, "class", "row");
                builder.OpenElement(32, "div");
                builder.AddAttribute(33, "class", "col-md-12");
                // A tab control that holds a single tab; animations are turned off in both
                // directions, so the content shows up at once.
                builder.OpenComponent<SfTab>(34);
                builder.AddAttribute(35, "ChildContent", (RenderFragment)(tab =>
                {
                    tab.OpenComponent<TabAnimationSettings>(36);
                    tab.AddAttribute(37, "ChildContent", (RenderFragment)(animation =>
                    {
                        animation.OpenComponent<TabAnimationPrevious>(38);
                        animation.AddComponentParameter(39, "Effect", AnimationEffect.None);
                        animation.CloseComponent();
                        animation.OpenComponent<TabAnimationNext>(40);
                        animation.AddComponentParameter(41, "Effect", AnimationEffect.None);
                        animation.CloseComponent();
                    }));
                    tab.CloseComponent();
                    tab.OpenComponent<TabItems>(42);
                    tab.AddAttribute(43, "ChildContent", (RenderFragment)(items =>
                    {
                        // The single tab's header text is supplied through ChildContent and
                        // TabHeader, and its body through ContentTemplate.
                        items.OpenComponent<TabItem>(44);
                        items.AddAttribute(45, "ChildContent", (RenderFragment)(header =>
                        {
                            header.OpenComponent<TabHeader>(46);
                            header.AddComponentParameter(47, "Text", "Dati Anagrafici");
                            header.CloseComponent();
                        }));
                        items.AddAttribute(48, "ContentTemplate", (RenderFragment)(content =>
                        {
                            content.OpenComponent<SfDataForm>(49);
                            // The data form edits SelectedRK directly, so each ValueChanged lambda
                            // below writes straight into the row that is later posted or put.
                            content.AddComponentParameter(50, "Model", SelectedRK);
                            content.AddComponentParameter(51, "ColumnCount", 12);
                            content.AddComponentParameter(52, "ColumnSpacing", "10px");
                            // OnValidSubmit runs only when the form's EditContext passes
                            // validation; invalid submits go to OnInvalidSubmitHandler.
                            content.AddComponentParameter(53, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, onValidSubmitHandler));
                            content.AddComponentParameter(54, "OnInvalidSubmit", EventCallback.Factory.Create<EditContext>(this, OnInvalidSubmitHandler));
                            content.AddComponentParameter(55, "ButtonsAlignment", FormButtonsAlignment.Left);
                            content.AddAttribute(56, "ChildContent", (RenderFragment)(form =>
                            {
                                // FormValidator hosts a FluentValidationValidator, which attaches
                                // FluentValidation to the form's EditContext using the validator
                                // instance passed in its Validator parameter.
                                form.OpenComponent<FormValidator>(57);
                                form.AddAttribute(58, "ChildContent", (RenderFragment)(validator =>
                                {
                                    validator.OpenComponent<FluentValidationValidator>(59);
                                    validator.AddComponentParameter(60, "Validator", (IValidator)ListinoValidation);
                                    validator.CloseComponent();
                                }));
                                form.CloseComponent();

                                form.OpenComponent<FormItems>(61);
                                form.AddAttribute(62, "ChildContent", (RenderFragment)(fields =>
                                {
                                    // Codice articolo
                                    fields.OpenComponent<FormItem>(63);
                                    // Each Field name links the item to a SelectedRK property for
                                    // labels and validation messages.
                                    fields.AddComponentParameter(64, "Field", "IDArticolo");
                                    fields.AddComponentParameter(65, "LabelText", "Cod. Articolo:");
                                    // Spans are counted out of the ColumnCount of 12: code (4) and
                                    // description (8) fill the first row, then the 3-wide items
                                    // fit four per row, namely Prezzo, Sc.1, Sc.2 and Sc.3,
                                    // followed by up to three edit-only items.
                                    fields.AddComponentParameter(66, "ColumnSpan", (int?)4);
                                    fields.AddAttribute(67, "ChildContent", (RenderFragment)(item =>
                                    {
                                        item.OpenComponent<Syncfusion.Blazor.DataForm.Template>(68);
                                        item.AddAttribute(69, "ChildContent", (RenderFragment)(template =>
                                        {
                                            template.OpenComponent<SfTextBox>(70);
                                            // Enabled only in add mode; in edit mode the PUT URL
                                            // is built from SelectedRK.IDArticolo, so the article
                                            // of an existing row is locked.
                                            template.AddComponentParameter(71, "Enabled", fAddRecord);
                                            // Besides the two-way binding, ValueChange calls
                                            // IDArticoloChanged, which fills in the description
                                            // when the typed code matches a known article.
                                            template.AddComponentParameter(72, "ValueChange", EventCallback.Factory.Create<ChangedEventArgs>(this, IDArticoloChanged));
                                            template.AddComponentParameter(73, "FloatLabelType", Syncfusion.Blazor.Inputs.FloatLabelType.Auto);
                                            template.AddComponentParameter(74, "Placeholder", "Cerca x Codice");
                                            template.AddComponentParameter(75, "Value", SelectedRK.IDArticolo);
                                            template.AddComponentParameter(76, "ValueChanged", EventCallback.Factory.Create<string>(this, value => SelectedRK.IDArticolo = value));
                                            // Value, ValueChanged and ValueExpression together are
                                            // what @bind-Value expands to; ValueExpression tells
                                            // the EditContext which model property the input
                                            // stands for, which validation messages need.
                                            template.AddComponentParameter(77, "ValueExpression", (Expression<Func<string>>)(() => SelectedRK.IDArticolo));
                                            template.CloseComponent();
                                        }));
                                        item.CloseComponent();
                                    }));
                                    fields.CloseComponent();

                                    // Descrizione articolo
                                    fields.OpenComponent<FormItem>(78);
                                    fields.AddComponentParameter(79, "Field", "DescrizioneArticoloRicerca");
                                    fields.AddComponentParameter(80, "LabelText", "Cod. Articolo:");
                                    fields.AddComponentParameter(81, "ColumnSpan", (int?)8);
                                    fields.AddAttribute(82, "ChildContent", (RenderFragment)(item =>
                                    {
                                        item.OpenComponent<Syncfusion.Blazor.DataForm.Template>(83);
                                        item.AddAttribute(84, "ChildContent", (RenderFragment)(template =>
                                        {
                                            // The autocomplete holds a string value but is fed
                                            // whole Articolo objects, so its change event can
                                            // report the chosen article in ItemData.
                                            template.OpenComponent<SfAutoComplete<string, Models.Articolo>>(85);
                                            template.AddComponentParameter(86, "Enabled", fAddRecord);
                                            template.AddComponentParameter(87, "FloatLabelType", Syncfusion.Blazor.Inputs.FloatLabelType.Auto);
                                            // Virtualization renders only the visible suggestions,
                                            // because the data source is the whole article list
                                            // loaded at startup.
                                            template.AddComponentParameter(88, "EnableVirtualization", true);
                                            template.AddComponentParameter(89, "Placeholder", "Cerca x Descrizione");
                                            template.AddComponentParameter(90, "AllowFiltering", true);
                                            template.AddComponentParameter(91, "DataSource", (IEnumerable<Models.Articolo>)ArrayArticoli);
                                            template.AddComponentParameter(92, "Value", SelectedRK.DescrizioneArticoloRicerca);
                                            template.AddComponentParameter(93, "ValueChanged", EventCallback.Factory.Create<string>(this, value => SelectedRK.DescrizioneArticoloRicerca = value));
                                            template.AddComponentParameter(94, "ValueExpression", (Expression<Func<string>>)(() => SelectedRK.DescrizioneArticoloRicerca));
                                            template.AddAttribute(95, "ChildContent", (RenderFragment)(autocomplete =>
                                            {
                                                autocomplete.OpenComponent<AutoCompleteFieldSettings>(96);
                                                // Suggestions show, filter on and return the
                                                // Descrizione property, so the bound value is a
                                                // description string and never an article ID.
                                                autocomplete.AddComponentParameter(97, "Value", "Descrizione");
                                                autocomplete.CloseComponent();
                                                autocomplete.OpenComponent<AutoCompleteEvents<string, Models.Articolo>>(98);
                                                // The selection event runs
                                                // ArticoloValueChangeHandler, which copies the
                                                // chosen article's ID and base price into the row.
                                                autocomplete.AddComponentParameter(99, "ValueChange", EventCallback.Factory.Create<ChangeEventArgs<string, Models.Articolo>>(this, ArticoloValueChangeHandler));
                                                autocomplete.CloseComponent();
                                            }));
                                            template.CloseComponent();
                                        }));
                                        item.CloseComponent();
                                    }));
                                    fields.CloseComponent();

                                    // Prezzo
                                    fields.OpenComponent<FormItem>(100);
                                    fields.AddComponentParameter(101, "Field", "Prezzo");
                                    fields.AddComponentParameter(102, "LabelText", "Prezzo:");
                                    fields.AddComponentParameter(103, "ColumnSpan", (int?)3);
                                    fields.AddAttribute(104, "ChildContent", (RenderFragment)(item =>
                                    {
                                        item.OpenComponent<Syncfusion.Blazor.DataForm.Template>(105);
                                        item.AddAttribute(106, "ChildContent", (RenderFragment)(template =>
                                        {
                                            // The template replaces the default editor, so the
                                            // label is written as raw markup in front of the
                                            // input.
                                            template.AddMarkupContent(107, "<label class=\"e-form-label\">Prezzo:</label>");
                                            // The price is a non-nullable decimal, so the box
                                            // always holds a number; when an article is picked
                                            // from the autocomplete, the value is overwritten with
                                            // that article's PrezzoBase.
                                            template.OpenComponent<SfNumericTextBox<decimal>>(108);
                                            template.AddComponentParameter(109, "Placeholder", "Prezzo");
                                            template.AddComponentParameter(110, "Value", SelectedRK.Prezzo);
                                            template.AddComponentParameter(111, "ValueChanged", EventCallback.Factory.Create<decimal>(this, value => SelectedRK.Prezzo = value));
                                            template.AddComponentParameter(112, "ValueExpression", (Expression<Func<decimal>>)(() => SelectedRK.Prezzo));
                                            template.CloseComponent();
                                        }));
                                        item.CloseComponent();
                                    }));
                                    fields.CloseComponent();

                                    // Sconto 1
                                    fields.OpenComponent<FormItem>(113);
                                    fields.AddComponentParameter(114, "Field", "ScL1");
                                    fields.AddComponentParameter(115, "LabelText", "Sc.1:");
                                    fields.AddComponentParameter(116, "ColumnSpan", (int?)3);
                                    fields.AddAttribute(117, "ChildContent", (RenderFragment)(item =>
                                    {
                                        item.OpenComponent<Syncfusion.Blazor.DataForm.Template>(118);
                                        item.AddAttribute(119, "ChildContent", (RenderFragment)(template =>
                                        {
                                            template.AddMarkupContent(120, "<label class=\"e-form-label\">Sconto 1:</label>");
                                            // The discounts are double? and may be empty; the
                                            // "NEW" path starts them at 0, while an add-mode
                                            // fallback after a failed load leaves them at the
                                            // Listino defaults.
                                            template.OpenComponent<SfNumericTextBox<double?>>(121);
                                            template.AddComponentParameter(122, "Placeholder", "Sconto 1");
                                            template.AddComponentParameter(123, "Value", SelectedRK.ScL1);
                                            template.AddComponentParameter(124, "ValueChanged", EventCallback.Factory.Create<double?>(this, value => SelectedRK.ScL1 = value));
                                            template.AddComponentParameter(125, "ValueExpression", (Expression<Func<double?>>)(() => SelectedRK.ScL1));
                                            template.CloseComponent();
                                        }));
                                        item.CloseComponent();
                                    }));
                                    fields.CloseComponent();

                                    // Sconto 2
                                    fields.OpenComponent<FormItem>(126);
                                    fields.AddComponentParameter(127, "Field", "ScL2");
                                    fields.AddComponentParameter(128, "LabelText", "Sc.2:");
                                    fields.AddComponentParameter(129, "ColumnSpan", (int?)3);
                                    fields.AddAttribute(130, "ChildContent", (RenderFragment)(item =>
                                    {
                                        item.OpenComponent<Syncfusion.Blazor.DataForm.Template>(131);
                                        item.AddAttribute(132, "ChildContent", (RenderFragment)(template =>
                                        {
                                            template.AddMarkupContent(133, "<label class=\"e-form-label\">Sconto 2:</label>");
                                            template.OpenComponent<SfNumericTextBox<double?>>(134);
                                            template.AddComponentParameter(135, "Placeholder", "Sconto 2");
                                            template.AddComponentParameter(136, "Value", SelectedRK.ScL2);
                                            template.AddComponentParameter(137, "ValueChanged", EventCallback.Factory.Create<double?>(this, value => SelectedRK.ScL2 = value));
                                            template.AddComponentParameter(138, "ValueExpression", (Expression<Func<double?>>)(() => SelectedRK.ScL2));
                                            template.CloseComponent();
                                        }));
                                        item.CloseComponent();
                                    }));
                                    fields.CloseComponent();

                                    // Sconto 3
                                    fields.OpenComponent<FormItem>(139);
                                    fields.AddComponentParameter(140, "Field", "ScL3");
                                    fields.AddComponentParameter(141, "LabelText", "Sc.3:");
                                    fields.AddComponentParameter(142, "ColumnSpan", (int?)3);
                                    fields.AddAttribute(143, "ChildContent", (RenderFragment)(item =>
                                    {
                                        item.OpenComponent<Syncfusion.Blazor.DataForm.Template>(144);
                                        item.AddAttribute(145, "ChildContent", (RenderFragment)(template =>
                                        {
                                            template.AddMarkupContent(146, "<label class=\"e-form-label\">Sconto 3:</label>");
                                            template.OpenComponent<SfNumericTextBox<double?>>(147);
                                            template.AddComponentParameter(148, "Placeholder", "Sconto 3");
                                            template.AddComponentParameter(149, "Value", SelectedRK.ScL3);
                                            template.AddComponentParameter(150, "ValueChanged", EventCallback.Factory.Create<double?>(this, value => SelectedRK.ScL3 = value));
                                            template.AddComponentParameter(151, "ValueExpression", (Expression<Func<double?>>)(() => SelectedRK.ScL3));
                                            template.CloseComponent();
                                        }));
                                        item.CloseComponent();
                                    }));
                                    fields.CloseComponent();

                                    // These three items exist only when an existing row is being
                                    // edited; in add mode they are not rendered at all.
                                    if (!fAddRecord)
                                    {
                                        // Modifica in tutti i listini
                                        fields.OpenComponent<FormItem>(152);
                                        fields.AddComponentParameter(153, "Field", "ModificaInTuttiIListini");
                                        fields.AddComponentParameter(154, "LabelText", "Modifica in tutti i Listini");
                                        fields.AddComponentParameter(155, "ColumnSpan", (int?)3);
                                        fields.AddAttribute(156, "ChildContent", (RenderFragment)(item =>
                                        {
                                            item.OpenComponent<Syncfusion.Blazor.DataForm.Template>(157);
                                            item.AddAttribute(158, "ChildContent", (RenderFragment)(template =>
                                            {
                                                template.AddMarkupContent(159, "<label class=\"e-form-label\">Modifica in tutti i Listini:</label>");
                                                // The checkbox binds through Checked, CheckedChanged
                                                // and CheckedExpression instead of Value, and writes
                                                // ModificaInTuttiIListini, which is sent with the
                                                // PUT body.
                                                template.OpenComponent<SfCheckBox<bool>>(160);
                                                template.AddComponentParameter(161, "Checked", SelectedRK.ModificaInTuttiIListini);
                                                template.AddComponentParameter(162, "CheckedChanged", EventCallback.Factory.Create<bool>(this, value => SelectedRK.ModificaInTuttiIListini = value));
                                                template.AddComponentParameter(163, "CheckedExpression", (Expression<Func<bool>>)(() => SelectedRK.ModificaInTuttiIListini));
                                                template.CloseComponent();
                                            }));
                                            item.CloseComponent();
                                        }));
                                        fields.CloseComponent();

                                        // Variazione percentuale
                                        fields.OpenComponent<FormItem>(164);
                                        fields.AddComponentParameter(165, "Field", "VariazionePercentuale");
                                        fields.AddComponentParameter(166, "LabelText", "Variazione Percentuale:");
                                        fields.AddComponentParameter(167, "ColumnSpan", (int?)3);
                                        fields.AddAttribute(168, "ChildContent", (RenderFragment)(item =>
                                        {
                                            item.OpenComponent<Syncfusion.Blazor.DataForm.Template>(169);
                                            item.AddAttribute(170, "ChildContent", (RenderFragment)(template =>
                                            {
                                                template.AddMarkupContent(171, "<label class=\"e-form-label\">Variazione Percentuale:</label>");
                                                template.OpenComponent<SfNumericTextBox<decimal>>(172);
                                                template.AddComponentParameter(173, "Placeholder", "Variazione Percentuale");
                                                template.AddComponentParameter(174, "Value", SelectedRK.VariazionePercentuale);
                                                template.AddComponentParameter(175, "ValueChanged", EventCallback.Factory.Create<decimal>(this, value => SelectedRK.VariazionePercentuale = value));
                                                template.AddComponentParameter(176, "ValueExpression", (Expression<Func<decimal>>)(() => SelectedRK.VariazionePercentuale));
                                                template.CloseComponent();
                                            }));
                                            item.CloseComponent();
                                        }));
                                        fields.CloseComponent();

                                        // Variazione importo
                                        fields.OpenComponent<FormItem>(177);
                                        fields.AddComponentParameter(178, "Field", "VariazionePercentuale");
                                        fields.AddComponentParameter(179, "LabelText", "Variazione Importo:");
                                        fields.AddComponentParameter(180, "ColumnSpan", (int?)3);
                                        fields.AddAttribute(181, "ChildContent", (RenderFragment)(item =>
                                        {
                                            item.OpenComponent<Syncfusion.Blazor.DataForm.Template>(182);
                                            item.AddAttribute(183, "ChildContent", (RenderFragment)(template =>
                                            {
                                                template.AddMarkupContent(184, "<label class=\"e-form-label\">Variazione Importo:</label>");
                                                template.OpenComponent<SfNumericTextBox<decimal>>(185);
                                                template.AddComponentParameter(186, "Placeholder", "Variazione Importo");
                                                template.AddComponentParameter(187, "Value", SelectedRK.VariazioneImporto);
                                                template.AddComponentParameter(188, "ValueChanged", EventCallback.Factory.Create<decimal>(this, value => SelectedRK.VariazioneImporto = value));
                                                template.AddComponentParameter(189, "ValueExpression", (Expression<Func<decimal>>)(() => SelectedRK.VariazioneImporto));
                                                template.CloseComponent();
                                            }));
                                            item.CloseComponent();
                                        }));
                                        fields.CloseComponent();
                                    }
                                }));
                                form.CloseComponent();

                                // Replaces the form's default buttons with a single "Registra"
                                // button.
                                form.OpenComponent<FormButtons>(190);
                                form.AddAttribute(191, "ChildContent", (RenderFragment)(buttons =>
                                {
                                    buttons.OpenComponent<SfButton>(192);
                                    buttons.AddAttribute(193, "ChildContent", (RenderFragment)(caption =>
                                    {
                                        caption.AddContent(194, "Registra");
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

            // Dialog errori
            builder.OpenComponent<SfDialog>(195);
            builder.AddComponentParameter(196, "Width", "50%");
            builder.AddComponentParameter(197, "Height", "50%");
            builder.AddComponentParameter(198, "IsModal", true);
            // Visible is driven by ErrorDialogVisibility, and VisibleChanged writes it back when
            // the dialog closes itself, so the field and the dialog stay in step.
            builder.AddComponentParameter(199, "Visible", ErrorDialogVisibility);
            builder.AddComponentParameter(200, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => ErrorDialogVisibility = value));
            builder.AddAttribute(201, "ChildContent", (RenderFragment)(dialog =>
            {
                dialog.OpenComponent<DialogTemplates>(202);
                dialog.AddAttribute(203, "Header", (RenderFragment)(header =>
                {
                    header.AddContent(204, " Attenzione ");
                }));
                dialog.AddAttribute(205, "Content", (RenderFragment)(message =>
                {
                    message.OpenElement(206, "div");
                    // The message is read from MsgError on every render, so it shows whatever text
                    // the last failed load or save left there.
                    message.AddContent(207, MsgError);
                    message.CloseElement();
                }));
                dialog.CloseComponent();
                dialog.OpenComponent<DialogButtons>(208);
                dialog.AddAttribute(209, "ChildContent", (RenderFragment)(buttons =>
                {
                    buttons.OpenComponent<DialogButton>(210);
                    buttons.AddComponentParameter(211, "Content", "OK");
                    buttons.AddComponentParameter(212, "IsPrimary", true);
                    // OK only hides the dialog; the form stays on screen with the values entered,
                    // so the user can correct them and submit again.
                    buttons.AddComponentParameter(213, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ErrorDlgOKButtonClick));
                    buttons.CloseComponent();
                }));
                dialog.CloseComponent();
                dialog.OpenComponent<DialogAnimationSettings>(214);
                dialog.AddComponentParameter(215, "Effect", DialogEffect.None);
                dialog.CloseComponent();
            }));
            builder.CloseComponent();
        }
        #endregion


        #region InitilizeRegion
        /// <summary>
        /// Runs once per page instance: it parses the route, authorizes the HttpClient, loads the
        /// header and articles, then sets SelectedRK and fAddRecord through one of three paths,
        /// namely existing row found, not found or failed, and "NEW".
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            // With fewer than three "|"-separated parts, the indexing below throws before any
            // request; for example "NEW|L1|" gives Action "NEW", IDListinoParam "L1" and an empty
            // IDArticoloParam.
            string[] ArrayParam = ParameterID.Split("|");
            Action = ArrayParam[0];
            IDListinoParam = ArrayParam[1]; 
            IDArticoloParam = ArrayParam[2];
            // Must run before the first request so every call carries the bearer token.
            SetHttpTokenAndDb();
            //***LISTINO
            TestataListino testata = await Http.GetFromJsonAsync<TestataListino>("api/TestateListini/" + IDListinoParam);
            // A null body becomes an empty header, so the heading can still read Descrizione
            // without a null check.
            CurrentListino = testata ?? new TestataListino();
            //***ARRAY ARTICOLI.
            List < Articolo > articoli = await Http.GetFromJsonAsync<List<Articolo>>("api/Articoli/GetAll/**");
            // The list is loaded before the row so the row's article can be looked up in it right
            // away.
            ArrayArticoli = articoli ?? new List<Articolo>();

            // Every action other than "NEW", "EDIT" included, looks for an existing row first and
            // falls back to add mode when none matches.
            if (Action != "NEW")
            {
                try
                {
                    ArrayParam[1] = ArrayParam[1].Replace("'", ""); // Codice Listino
                    // GetFromJsonAsync throws on a non-success status, so a missing row or a
                    // server error lands in the catch block; 999999 is the Scaglione value this
                    // page uses for every row it reads, creates or updates.
                    Listino arr = await Http.GetFromJsonAsync<Listino>("api/Listini/" + IDListinoParam + "/" + IDArticoloParam + "/999999");
                    Listino ExistingRK = arr ?? new Listino();
                    //Carico Articolo....
                    CurrentArticoloSelezionato = ArrayArticoli.Where(a => a.ID == ExistingRK.IDArticolo).FirstOrDefault() ?? new Articolo();
                    ExistingRK.DescrizioneArticoloRicerca = CurrentArticoloSelezionato.Descrizione; 
                    // Edit mode is chosen only when the returned row's keys equal both requested
                    // IDs; for example, a request for L1/A5 that returns IDListino "L1" and
                    // IDArticolo "A5" opens that row for editing.
                    if ((ExistingRK.IDArticolo == IDArticoloParam) && (ExistingRK.IDListino == IDListinoParam))
                    {
                        // Dati passati corrispondono ad un Record esistente            
                        fAddRecord = false;
                        SelectedRK = new Listino();
                        // The fetched row is copied onto a fresh Listino, and the form edits that
                        // copy.
                        Helpers.MapHelper.CopyPropertiesTo(ExistingRK, SelectedRK);
                    }
                    else
                    {
                        // Dati passati non corrispondono ad un Record esistenten
                        SelectedRK = new Listino();
                        // No matching row: the form starts in add mode for this price list, with
                        // only the list ID and the fixed Scaglione filled in.
                        SelectedRK.IDListino = IDListinoParam;
                        SelectedRK.Scaglione = 999999;
                        fAddRecord = true;
                    }
                }
                catch (Exception ex)
                {
                    // Any failure of the lookup still gives a usable add-mode form, and the
                    // exception text is shown in the error dialog once the page renders.
                    string Messaggio = ex.Message;
                    SelectedRK = new Listino();
                    SelectedRK.IDListino = IDListinoParam;
                    SelectedRK.Scaglione = 999999;
                    fAddRecord = true;
                    MsgError = Messaggio;
                    ErrorDialogVisibility = true;
                }
            }
            else
            {
                // NEW RECORD - NUOVO RECORD
                SelectedRK = new Listino();
                // A brand-new row starts with zeroed price, discounts and minimum quantity; ScL4,
                // ScL5 and QtaMinima have no inputs on this form, so they are posted as 0.
                SelectedRK.IDListino =IDListinoParam;
                SelectedRK.Prezzo = 0;
                SelectedRK.ScL1 = 0;
                SelectedRK.ScL2 = 0;
                SelectedRK.ScL3 = 0;
                SelectedRK.Scaglione = 999999;
                SelectedRK.ScL4 = 0;
                SelectedRK.ScL5 = 0;
                SelectedRK.QtaMinima = 0;
                fAddRecord = true;
            }
            // Requests a render with the loaded data, which replaces the spinner with the form.
            await InvokeAsync(StateHasChanged);

        }
        #endregion
        /// <summary>
        /// Removes every default header from the shared HttpClient, then sets a bearer token taken
        /// from the static MauiProgram values, and caches the user's code, name and role for the
        /// update request.
        /// </summary>
        protected void SetHttpTokenAndDb()
        {
            Http.DefaultRequestHeaders.Clear();
            Http.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("bearer", MauiProgram.UserToken);
            CodiceUtente = MauiProgram.Codice;
            UserName = MauiProgram.UserName;
            UserRole = MauiProgram.UserRole;
        }
        #region Eventi
        /// <summary>
        /// Runs when an autocomplete suggestion is chosen; a change without ItemData leaves the row
        /// untouched.
        /// </summary>
        private async void ArticoloValueChangeHandler(ChangeEventArgs<string, Models.Articolo> args)
        {
            if (args.ItemData != null)
            {
                // The article is looked up again by ID in ArrayArticoli, and the row takes its ID,
                // the object itself and its PrezzoBase, so any price already typed is replaced.
                Models.Articolo ArticoloTrovato = ArrayArticoli.Where(c => c.ID == args.ItemData.ID).FirstOrDefault() ?? new Models.Articolo();
                SelectedRK.IDArticolo = ArticoloTrovato.ID;
                SelectedRK.Articolo = ArticoloTrovato;
                SelectedRK.Prezzo = ArticoloTrovato.PrezzoBase;
                await InvokeAsync(StateHasChanged);
            }
        }
        /// <summary>
        /// Runs when the code box's value changes; unlike the autocomplete handler, it fills in the
        /// ID, article and description but leaves Prezzo as it is.
        /// </summary>
        private async void IDArticoloChanged(ChangedEventArgs arg)
        {
            if (arg.Value != string.Empty)
            {
                Models.Articolo ArticoloTrovato = ArrayArticoli.Where(a => a.ID == arg.Value).FirstOrDefault() ?? new Models.Articolo();
                // The equality check makes sure a real article was found and not the fallback
                // instance; a code such as "A5" that is in the list fills in its description,
                // while an unknown code changes nothing.
                if (ArticoloTrovato.ID == arg.Value)
                {
                    SelectedRK.IDArticolo = ArticoloTrovato.ID;
                    SelectedRK.Articolo = ArticoloTrovato;
                    SelectedRK.DescrizioneArticoloRicerca = ArticoloTrovato.Descrizione;
                    await InvokeAsync(StateHasChanged);
                }
            }
        }
        /// <summary>
        /// Goes back to the detail page of the same price list without saving.
        /// </summary>
        private void onBackPageClick(MouseEventArgs args)
        {
            NavManager.NavigateTo("dettagliolistino/" + IDListinoParam);
        }


        /// <summary>
        /// Invalid submits do nothing here; the form's validation messages are the only feedback.
        /// </summary>
        public void OnInvalidSubmitHandler()
        {
        }
        /// <summary>
        /// Saves SelectedRK and then either navigates back or opens the error dialog; the messages
        /// it builds use CurrentArticoloSelezionato's description, and a thrown exception is
        /// treated the same way as a non-success status.
        /// </summary>
        private async void onValidSubmitHandler()
        {
            MsgError = "";
            if (fAddRecord) {
                // add new Listino
                try
                {
                    // In add mode the whole row is POSTed to "api/Listini"; any non-success status
                    // sets MsgError.
                    var postResult = await Http.PostAsJsonAsync<Models.Listino>("api/Listini", SelectedRK);
                    if (!postResult.IsSuccessStatusCode)
                    {
                        MsgError = "Errore immissione Listino : " + CurrentArticoloSelezionato.Descrizione;
                    }
                }
                catch (Exception ex)
                {
                    MsgError = "Errore immissione Listino : " + CurrentArticoloSelezionato.Descrizione;
                }
            }
            else {
                //Modifico i dati
                try
                {
                    // The fixed Scaglione is written into the row before the URL is built from it,
                    // so the route and the body carry the same value.
                    double Scaglione = 999999;
                    SelectedRK.Scaglione = Scaglione;
                    string CodUtente = "0";
                    // Only role "A" sends its own user code; every other role sends "0". For
                    // example, role "A" with code "U7" editing L1/A5 PUTs to
                    // "api/Listini/L1/A5/999999/U7".
                    if (UserRole =="A")
                    {
                        CodUtente = CodiceUtente;
                    }
                    var postResult = await Http.PutAsJsonAsync<Models.Listino>("api/Listini/" + SelectedRK.IDListino
                                                                            + "/" + SelectedRK.IDArticolo
                                                                            + "/" + SelectedRK.Scaglione.ToString()
                                                                            + "/" + CodUtente, SelectedRK);
                    if (!postResult.IsSuccessStatusCode)
                    {
                        MsgError = "Errore aggiornamento Listino: " + CurrentArticoloSelezionato.Descrizione;
                    }
                }
                catch(Exception ex)
                {
                    MsgError = "Errore aggiornamento Listino: " + CurrentArticoloSelezionato.Descrizione;
                }
            }

            // An empty MsgError means the save succeeded; in that case the page leaves, otherwise
            // it stays so the error can be shown.
            if (MsgError != "")
            {// Errore in registrazione
                ErrorDialogVisibility = true;
            }
            else
            {
                //return to Article's Listino page
                NavManager.NavigateTo("dettagliolistino/" + IDListinoParam);
            }



            // Re-renders so that, after a failed save, the dialog picks up the new MsgError and
            // visibility.
            await InvokeAsync(StateHasChanged);


        }
        /// <summary>
        /// Only hides the dialog; MsgError keeps its text until the next submit clears it.
        /// </summary>
        private void ErrorDlgOKButtonClick()
        {
            ErrorDialogVisibility = false;
            return;
        }
        #endregion
    }
}
