/*
 * Provides a Blazor page, built by hand through a RenderTreeBuilder, where a user adds or edits
 * one inventory record (ArticoloInventario) for an agent. OnInitializedAsync first sets the bearer
 * token on the shared HttpClient and loads the full article list. It then splits the route
 * parameter into mode, agent, article and date, and fetches the agent. In edit mode it fetches the
 * existing record and keeps edit mode only when that record's key matches the request. A spinner
 * shows until SelectedRK is set; after that, a tabbed data form is bound to it and checked by
 * InventarioValidator. A valid submit either posts or puts the record, then returns to the agent's
 * inventory list, or it shows the error dialog.
 */
using SolmeRo.Helpers;
using Models;
using FluentValidation;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Syncfusion.Blazor.DropDowns;
using Syncfusion.Blazor.Grids;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;

namespace SolmeRo.Components.Pages.Reserved.AnagraficheForms.Agenti
{
    /// <summary>
    /// The catch-all route segment puts the rest of the path into ParameterID. OnInitializedAsync
    /// later splits it on "|" into its parts.
    /// </summary>
    [Microsoft.AspNetCore.Components.Layout(typeof(Layout.AnagraficheLayout))]
    [Route("/addeditinventario/{*ParameterID}")]
    public class AddEditInventarioPage : ComponentBase
    {
        #region Parameters
        /// <summary>
        /// Must hold at least four "|"-separated parts: mode, agent code, article code and a
        /// yyyy-MM-dd date, each optionally wrapped in single quotes. With fewer parts, the
        /// indexing in OnInitializedAsync throws before anything renders.
        /// </summary>
        [Parameter]
        public string ParameterID { get; set; } = string.Empty;
        #endregion

        #region DeclaredVariables 
        /// <summary>
        /// Bound to the error dialog's Visible parameter. onValidSubmitHandler sets it to true when
        /// MsgError is not empty. The OK button, or the dialog's own VisibleChanged callback, sets
        /// it back to false.
        /// </summary>
        public bool ErrorDialogVisibility = false;
        public int ActiveTab = 0;
        /// <summary>
        /// A single validator instance is handed to the FluentValidationValidator inside the data
        /// form on every render.
        /// </summary>
        readonly InventarioValidator InventarioValidation = new();
        /// <summary>
        /// Holds the whole article catalogue, loaded once in OnInitializedAsync. It is the
        /// autocomplete's data source and the lookup table that turns an article ID into a
        /// description and units of measure.
        /// </summary>
        private List<Articolo> ArrayArticoli { get; set; } = new List<Articolo>();
        /// <summary>
        /// An empty string means the last save succeeded. onValidSubmitHandler resets it first and
        /// then reads it to choose between the error dialog and navigation.
        /// </summary>
        private string MsgError = "";
        /// <summary>
        /// UserRole, CodiceUtente and UserName are copied from MauiProgram's static values by
        /// SetHttpTokenAndDb.
        /// </summary>
        public string UserRole { get; set; } = string.Empty;
        public string CodiceUtente { get; set; } = string.Empty;
        public string UserName { get; set; } = string.Empty;
        /// <summary>
        /// Fetched by the agent code taken from the route. Its Codice becomes IDMagazzino on add
        /// and the agent part of the return URL. Its RagioneSociale appears in the header.
        /// </summary>
        public Agente SelectedAgente { get; set; } = new Agente();
        /// <summary>
        /// Set only by ArticoloValueChangeHandler, as the article matching the autocomplete choice.
        /// </summary>
        public Articolo SelectedArticolo { get; set; } = new Articolo();
        /// <summary>
        /// Stays null until OnInitializedAsync finishes, and BuildRenderTree reads null as "still
        /// loading". In edit mode it is a fresh instance filled from the fetched record, so the
        /// data form edits this object and not the response object.
        /// </summary>
        public ArticoloInventario SelectedRK { get; set; }
        /// <summary>
        /// Lists the units of measure offered for the chosen article: IDUm1 always, and IDUm2 only
        /// when it differs. Codice and Descrizione both hold the unit code.
        /// </summary>
        public List<CodiceDescrizione> ArrayUM = new();
        /// <summary>
        /// When true, a save does a POST and the header reads as a new record. When false, a save
        /// does a PUT to OriginalKeyPath. It becomes false only when the fetched record matches all
        /// three key parts of the route.
        /// </summary>
        public bool fAddRecord = true;
        /// <summary>
        /// Key path of the record loaded in edit mode, as "agent/article/yyyy-MM-dd".
        /// </summary>
        private string OriginalKeyPath = string.Empty;
        #endregion
        #region Injection
        [Inject] private IJSRuntime JS { get; set; }

        /// <summary>
        /// Used by the back button and after a successful save to return to the inventory list.
        /// </summary>
        [Inject] NavigationManager NavManager { get; set; }
        /// <summary>
        /// A shared HttpClient whose default headers SetHttpTokenAndDb replaces. Every request on
        /// this page depends on that call running first.
        /// </summary>
        [Inject]
        private HttpClient Http { get; set; }

        #endregion

        #region Render
        /// <summary>
        /// Each builder call carries a fixed literal sequence number, which Blazor uses to match
        /// frames between renders. Keep every number unique and in source order when adding or
        /// moving elements. The error dialog is emitted after the if/else, so it exists in both the
        /// loading and loaded states.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Anagrafica Inventario Agente")));
            builder.CloseComponent();

            // SelectedRK is null only before OnInitializedAsync assigns it. In that state only the
            // spinner and the hidden dialog render.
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
                // The spinner is permanently visible inside this branch. It disappears once the
                // re-render at the end of OnInitializedAsync takes the other branch.
                builder.OpenComponent<Syncfusion.Blazor.Spinner.SfSpinner>(10);
                builder.AddComponentParameter(11, "Size", "80");
                builder.AddComponentParameter(12, "Label", "Lettura dati in corso... Attendere");
                builder.AddComponentParameter(13, "Type", Syncfusion.Blazor.Spinner.SpinnerType.Bootstrap4);
                builder.AddComponentParameter(14, "Visible", true);
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
            else
            {
                // intestazione con pulsante indietro
                builder.OpenElement(20, "div");
                builder.AddAttribute(21, "class", "row");
                builder.OpenElement(22, "div");
                builder.AddAttribute(23, "class", "col-2");
                builder.OpenComponent<Syncfusion.Blazor.Buttons.SfButton>(24);
                builder.AddComponentParameter(25, "title", "Back");
                builder.AddComponentParameter(26, "IconCss", "fa fa-arrow-left");
                builder.AddComponentParameter(27, "CssClass", "e-small e-round mb-2");
                builder.AddComponentParameter(28, "IsPrimary", true);
                // The back button leaves without saving. onBackPageClick builds the same list URL
                // that a successful save uses.
                builder.AddComponentParameter(29, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onBackPageClick));
                builder.CloseComponent();
                builder.CloseElement();
                builder.OpenElement(30, "div");
                builder.AddAttribute(31, "class", "col-10 d-flex justify-content-center ");
                builder.OpenElement(32, "h2");
                // The title switches on fAddRecord, so a failed key match in edit mode still shows
                // the add title.
                builder.AddContent(33, fAddRecord ? " Aggiungi nuovo Inventario " : " Modifica Inventario ");
                builder.AddContent(34, SelectedAgente.RagioneSociale);
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                // scheda dati
                builder.OpenElement(40, "div");
                builder.AddAttribute(41, "class", "row");
                builder.OpenElement(42, "div");
                builder.AddAttribute(43, "class", "col-md-12");
                // A single-tab SfTab. Both animation directions are set to None so the tab content
                // appears without a transition.
                builder.OpenComponent<Syncfusion.Blazor.Navigations.SfTab>(44);
                builder.AddAttribute(45, "ChildContent", (RenderFragment)(tab =>
                {
                    tab.OpenComponent<Syncfusion.Blazor.Navigations.TabAnimationSettings>(46);
                    tab.AddAttribute(47, "ChildContent", (RenderFragment)(anim =>
                    {
                        anim.OpenComponent<Syncfusion.Blazor.Navigations.TabAnimationPrevious>(48);
                        anim.AddComponentParameter(49, "Effect", Syncfusion.Blazor.AnimationEffect.None);
                        anim.CloseComponent();
                        anim.OpenComponent<Syncfusion.Blazor.Navigations.TabAnimationNext>(50);
                        anim.AddComponentParameter(51, "Effect", Syncfusion.Blazor.AnimationEffect.None);
                        anim.CloseComponent();
                    }));
                    tab.CloseComponent();
                    tab.OpenComponent<Syncfusion.Blazor.Navigations.TabItems>(52);
                    tab.AddAttribute(53, "ChildContent", (RenderFragment)(items =>
                    {
                        items.OpenComponent<Syncfusion.Blazor.Navigations.TabItem>(54);
                        items.AddAttribute(55, "ChildContent", (RenderFragment)(header =>
                        {
                            header.OpenComponent<Syncfusion.Blazor.Navigations.TabHeader>(56);
                            header.AddComponentParameter(57, "Text", "Dati Anagrafici");
                            header.CloseComponent();
                        }));
                        // The tab content is the local RenderDataForm function below, which reads
                        // SelectedRK afresh on every render.
                        items.AddAttribute(58, "ContentTemplate", (RenderFragment)RenderDataForm);
                        items.CloseComponent();
                    }));
                    tab.CloseComponent();
                }));
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();
            }

            // dialogo errori
            builder.OpenComponent<Syncfusion.Blazor.Popups.SfDialog>(200);
            builder.AddComponentParameter(201, "Width", "50%");
            builder.AddComponentParameter(202, "Height", "50%");
            builder.AddComponentParameter(203, "IsModal", true);
            builder.AddComponentParameter(204, "Visible", ErrorDialogVisibility);
            builder.AddComponentParameter(205, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => { ErrorDialogVisibility = value; }));
            builder.AddAttribute(206, "ChildContent", (RenderFragment)(dialog =>
            {
                dialog.OpenComponent<Syncfusion.Blazor.Popups.DialogTemplates>(207);
                dialog.AddAttribute(208, "Header", (RenderFragment)(header => header.AddContent(209, " Attenzione ")));
                dialog.AddAttribute(210, "Content", (RenderFragment)(content =>
                {
                    content.OpenElement(211, "div");
                    // Shows the message built by onValidSubmitHandler for the failed POST or PUT.
                    content.AddContent(212, MsgError);
                    content.CloseElement();
                }));
                dialog.CloseComponent();
                dialog.OpenComponent<Syncfusion.Blazor.Popups.DialogButtons>(213);
                dialog.AddAttribute(214, "ChildContent", (RenderFragment)(buttons =>
                {
                    buttons.OpenComponent<Syncfusion.Blazor.Popups.DialogButton>(215);
                    buttons.AddComponentParameter(216, "Content", "OK");
                    buttons.AddComponentParameter(217, "IsPrimary", true);
                    // Only hides the dialog, so the user stays on the form with the entered values
                    // and can submit again.
                    buttons.AddComponentParameter(218, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ErrorDlgOKButtonClick));
                    buttons.CloseComponent();
                }));
                dialog.CloseComponent();
                dialog.OpenComponent<Syncfusion.Blazor.Popups.DialogAnimationSettings>(219);
                dialog.AddComponentParameter(220, "Effect", Syncfusion.Blazor.Popups.DialogEffect.None);
                dialog.CloseComponent();
            }));
            builder.CloseComponent();

            // Builds the data form bound to SelectedRK on a 12-column grid. The first row's spans
            // are 3 + 3 + 6 = 12 (date, code, description) and the second row's are 6 + 6 (unit,
            // quantity). Validation runs on submit, then one of the two submit handlers.
            void RenderDataForm(RenderTreeBuilder form)
            {
                form.OpenComponent<Syncfusion.Blazor.DataForm.SfDataForm>(60);
                form.AddComponentParameter(61, "Model", SelectedRK);
                form.AddComponentParameter(62, "ColumnCount", 12);
                form.AddComponentParameter(63, "ColumnSpacing", "10px");
                form.AddComponentParameter(64, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, onValidSubmitHandler));
                form.AddComponentParameter(65, "OnInvalidSubmit", EventCallback.Factory.Create<EditContext>(this, OnInvalidSubmitHandler));
                form.AddComponentParameter(66, "ButtonsAlignment", Syncfusion.Blazor.DataForm.FormButtonsAlignment.Left);
                form.AddAttribute(67, "ChildContent", (RenderFragment)(content =>
                {
                    content.OpenComponent<Syncfusion.Blazor.DataForm.FormValidator>(68);
                    content.AddAttribute(69, "ChildContent", (RenderFragment)(validator =>
                    {
                        validator.OpenComponent<Blazored.FluentValidation.FluentValidationValidator>(70);
                        // The cast to the non-generic IValidator matches the type of the Validator
                        // parameter.
                        validator.AddComponentParameter(71, "Validator", (IValidator)InventarioValidation);
                        validator.CloseComponent();
                    }));
                    content.CloseComponent();

                    content.OpenComponent<Syncfusion.Blazor.DataForm.FormItems>(72);
                    content.AddAttribute(73, "ChildContent", (RenderFragment)(items =>
                    {
                        // Data rilevazione
                        items.OpenComponent<Syncfusion.Blazor.DataForm.FormItem>(74);
                        // Each Field value matches an ArticoloInventario property name so the
                        // validator's messages land on the right item.
                        items.AddComponentParameter(75, "Field", "Data");
                        items.AddComponentParameter(76, "LabelText", "Data Rilevaz:");
                        items.AddComponentParameter(77, "ColumnSpan", (int?)3);
                        items.AddAttribute(78, "ChildContent", (RenderFragment)(item =>
                        {
                            item.OpenComponent<Syncfusion.Blazor.DataForm.Template>(79);
                            item.AddAttribute(80, "ChildContent", (RenderFragment)(field =>
                            {
                                field.AddMarkupContent(81, "<label class=\"e-form-label\">Data Rilevaz:</label>");
                                field.OpenComponent<Syncfusion.Blazor.Calendars.SfDatePicker<DateTime>>(82);
                                field.AddComponentParameter(83, "Value", SelectedRK.Data);
                                field.AddComponentParameter(84, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, value => { SelectedRK.Data = value; }));
                                // ValueExpression tells the EditContext which model property this
                                // picker edits, which validation needs to attach messages to the
                                // Data field.
                                field.AddComponentParameter(85, "ValueExpression", (System.Linq.Expressions.Expression<Func<DateTime>>)(() => SelectedRK.Data));
                                field.CloseComponent();
                            }));
                            item.CloseComponent();
                        }));
                        items.CloseComponent();

                        // Codice articolo
                        items.OpenComponent<Syncfusion.Blazor.DataForm.FormItem>(90);
                        items.AddComponentParameter(91, "Field", "IDArticolo");
                        items.AddComponentParameter(92, "LabelText", "Cod. Articolo:");
                        items.AddComponentParameter(93, "ColumnSpan", (int?)3);
                        items.AddAttribute(94, "ChildContent", (RenderFragment)(item =>
                        {
                            item.OpenComponent<Syncfusion.Blazor.DataForm.Template>(95);
                            item.AddAttribute(96, "ChildContent", (RenderFragment)(field =>
                            {
                                field.OpenComponent<Syncfusion.Blazor.Inputs.SfTextBox>(97);
                                // Two callbacks work together here. ValueChanged writes the typed
                                // text straight into IDArticolo, while ValueChange runs
                                // IDArticoloChanged, which fills the description and units only
                                // when the text equals an article ID. A code that matches nothing
                                // stays in IDArticolo with the old description and units.
                                field.AddComponentParameter(98, "ValueChange", EventCallback.Factory.Create<Syncfusion.Blazor.Inputs.ChangedEventArgs>(this, IDArticoloChanged));
                                field.AddComponentParameter(99, "FloatLabelType", Syncfusion.Blazor.Inputs.FloatLabelType.Auto);
                                field.AddComponentParameter(100, "Placeholder", "Cerca x Codice");
                                field.AddComponentParameter(101, "Value", SelectedRK.IDArticolo);
                                field.AddComponentParameter(102, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { SelectedRK.IDArticolo = value; }));
                                field.AddComponentParameter(103, "ValueExpression", (System.Linq.Expressions.Expression<Func<string>>)(() => SelectedRK.IDArticolo));
                                field.CloseComponent();
                            }));
                            item.CloseComponent();
                        }));
                        items.CloseComponent();

                        // Descrizione articolo
                        items.OpenComponent<Syncfusion.Blazor.DataForm.FormItem>(110);
                        items.AddComponentParameter(111, "Field", "DescrizioneArticolo");
                        items.AddComponentParameter(112, "ColumnSpan", (int?)6);
                        items.AddAttribute(113, "ChildContent", (RenderFragment)(item =>
                        {
                            item.OpenComponent<Syncfusion.Blazor.DataForm.Template>(114);
                            item.AddAttribute(115, "ChildContent", (RenderFragment)(field =>
                            {
                                field.AddMarkupContent(116, "<label class=\"e-form-label\">Articolo:</label>");
                                // The bound value is the description string, because the field
                                // setting maps Value to Descrizione. The ValueChange event
                                // supplies the chosen Articolo, so ArticoloValueChangeHandler can
                                // set the ID and units.
                                field.OpenComponent<SfAutoComplete<string, Articolo>>(117);
                                field.AddComponentParameter(118, "EnableVirtualization", true);
                                field.AddComponentParameter(119, "Placeholder", "Riferimento Prodotto");
                                field.AddComponentParameter(120, "AllowFiltering", true);
                                field.AddComponentParameter(121, "DataSource", (IEnumerable<Articolo>)ArrayArticoli);
                                field.AddComponentParameter(122, "Value", SelectedRK.DescrizioneArticolo);
                                field.AddComponentParameter(123, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { SelectedRK.DescrizioneArticolo = value; }));
                                field.AddComponentParameter(124, "ValueExpression", (System.Linq.Expressions.Expression<Func<string>>)(() => SelectedRK.DescrizioneArticolo));
                                field.AddAttribute(125, "ChildContent", (RenderFragment)(settings =>
                                {
                                    settings.OpenComponent<AutoCompleteFieldSettings>(126);
                                    settings.AddComponentParameter(127, "Value", "Descrizione");
                                    settings.CloseComponent();
                                    settings.OpenComponent<AutoCompleteEvents<string, Articolo>>(128);
                                    settings.AddComponentParameter(129, "ValueChange", EventCallback.Factory.Create<ChangeEventArgs<string, Articolo>>(this, ArticoloValueChangeHandler));
                                    settings.CloseComponent();
                                }));
                                field.CloseComponent();
                            }));
                            item.CloseComponent();
                        }));
                        items.CloseComponent();

                        // Unita' di misura
                        items.OpenComponent<Syncfusion.Blazor.DataForm.FormItem>(140);
                        items.AddComponentParameter(141, "Field", "IDUm");
                        items.AddComponentParameter(142, "ColumnSpan", (int?)6);
                        items.AddAttribute(143, "ChildContent", (RenderFragment)(item =>
                        {
                            item.OpenComponent<Syncfusion.Blazor.DataForm.Template>(144);
                            item.AddAttribute(145, "ChildContent", (RenderFragment)(field =>
                            {
                                field.AddMarkupContent(146, "<label class=\"e-form-label\">U.M:</label>");
                                // Offers ArrayUM, which is empty until an article is chosen or
                                // loaded in edit mode. It stores the unit's Codice in IDUm and
                                // shows its Descrizione.
                                field.OpenComponent<SfDropDownList<string, CodiceDescrizione>>(147);
                                field.AddComponentParameter(148, "EnableVirtualization", true);
                                field.AddComponentParameter(149, "Placeholder", "Seleziona UM");
                                field.AddComponentParameter(150, "DataSource", (IEnumerable<CodiceDescrizione>)ArrayUM);
                                field.AddComponentParameter(151, "Value", SelectedRK.IDUm);
                                field.AddComponentParameter(152, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { SelectedRK.IDUm = value; }));
                                field.AddComponentParameter(153, "ValueExpression", (System.Linq.Expressions.Expression<Func<string>>)(() => SelectedRK.IDUm));
                                field.AddAttribute(154, "ChildContent", (RenderFragment)(settings =>
                                {
                                    settings.OpenComponent<DropDownListFieldSettings>(155);
                                    settings.AddComponentParameter(156, "Value", "Codice");
                                    settings.AddComponentParameter(157, "Text", "Descrizione");
                                    settings.CloseComponent();
                                }));
                                field.CloseComponent();
                            }));
                            item.CloseComponent();
                        }));
                        items.CloseComponent();

                        // Quantita'
                        items.OpenComponent<Syncfusion.Blazor.DataForm.FormItem>(160);
                        items.AddComponentParameter(161, "Field", "Saldo");
                        items.AddComponentParameter(162, "ColumnSpan", (int?)6);
                        items.AddAttribute(163, "ChildContent", (RenderFragment)(item =>
                        {
                            item.OpenComponent<Syncfusion.Blazor.DataForm.Template>(164);
                            item.AddAttribute(165, "ChildContent", (RenderFragment)(field =>
                            {
                                field.AddMarkupContent(166, "<label class=\"e-form-label\">Qta:</label>");
                                field.OpenComponent<Syncfusion.Blazor.Inputs.SfNumericTextBox<decimal>>(167);
                                // The lower bound of zero matches the validator's Saldo rule, and
                                // N2 shows two decimals.
                                field.AddComponentParameter(168, "Min", decimal.Zero);
                                field.AddComponentParameter(169, "Format", "N2");
                                field.AddComponentParameter(170, "Placeholder", "Qta");
                                field.AddComponentParameter(171, "Value", SelectedRK.Saldo);
                                field.AddComponentParameter(172, "ValueChanged", EventCallback.Factory.Create<decimal>(this, value => { SelectedRK.Saldo = value; }));
                                field.AddComponentParameter(173, "ValueExpression", (System.Linq.Expressions.Expression<Func<decimal>>)(() => SelectedRK.Saldo));
                                field.CloseComponent();
                            }));
                            item.CloseComponent();
                        }));
                        items.CloseComponent();
                    }));
                    content.CloseComponent();

                    content.OpenComponent<Syncfusion.Blazor.DataForm.FormButtons>(180);
                    content.AddAttribute(181, "ChildContent", (RenderFragment)(buttons =>
                    {
                        // The form's only button. Submitting runs the FluentValidation rules and
                        // then onValidSubmitHandler or OnInvalidSubmitHandler.
                        buttons.OpenComponent<Syncfusion.Blazor.Buttons.SfButton>(182);
                        buttons.AddAttribute(183, "ChildContent", (RenderFragment)(text => text.AddContent(184, "Registra")));
                        buttons.CloseComponent();
                    }));
                    content.CloseComponent();
                }));
                form.CloseComponent();
            }
        }
        #endregion

        #region OnInit

        /// <summary>
        /// The order of steps matters. The token must be set before the first request, and
        /// ArrayArticoli must be loaded before the edit branch looks up the article's description
        /// and units.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            SetHttpTokenAndDb();

            // A null response becomes an empty list, which leaves the autocomplete empty and every
            // article lookup unmatched.
            ArrayArticoli = await Http.GetFromJsonAsync<List<Articolo>>("api/Articoli/GetAll/**") ?? new List<Articolo>();

            var array_param = ParameterID.Split("|");

            // Single quotes are stripped from agent, article and date before they go into URLs and
            // comparisons, for example "'A01'" becomes "A01". Mode is left as it is.
            array_param[1] = array_param[1].Replace("'", "");
            array_param[2] = array_param[2].Replace("'", "");
            array_param[3] = array_param[3].Replace("'", "");

            // A null response gives a default Agente, whose Codice and RagioneSociale are then
            // whatever that type defaults to.
            var ThisAgente = await Http.GetFromJsonAsync<Agente>($"api/Agenti/{array_param[1]}") ?? new Agente();
            SelectedAgente = ThisAgente;

            // Any first part other than exactly "NEW" counts as an edit request.
            if (array_param[0] != "NEW")
            {
                // Modo EDIT : carica Record 
                var ExistingRK = await Http.GetFromJsonAsync<ArticoloInventario>($"api/ArticoliInventario/{array_param[1]}/{array_param[2]}/{array_param[3]}") ?? new ArticoloInventario();

                // Accepts the fetched record only when its warehouse equals the requested agent
                // code and its article equals the requested article. An empty default record falls
                // through to add mode.
                if (ExistingRK.IDMagazzino == array_param[1] && ExistingRK.IDArticolo == array_param[2])
                {
                    // Compares only the date part, formatted as yyyy-MM-dd, so any time of day
                    // stored on the record does not affect the match.
                    if (ExistingRK.Data.ToString("yyyy-MM-dd") == array_param[3])
                    {
                        fAddRecord = false;
                        OriginalKeyPath = $"{ExistingRK.IDMagazzino}/{ExistingRK.IDArticolo}/{ExistingRK.Data.ToString("yyyy-MM-dd")}";
                        SelectedRK = new ArticoloInventario();
                        // Helpers.MapHelper copies the fetched values onto the fresh SelectedRK
                        // instance.
                        Helpers.MapHelper.CopyPropertiesTo<ArticoloInventario, ArticoloInventario>(ExistingRK, SelectedRK);

                        // The description and unit list are rebuilt from the catalogue, not taken
                        // from the record. If the article is not in ArrayArticoli, an empty
                        // Articolo supplies the description and unit codes.
                        var thisarticolo = ArrayArticoli.Where(a => a.ID == ExistingRK.IDArticolo).FirstOrDefault() ?? new Articolo();
                        SelectedRK.DescrizioneArticolo = thisarticolo.Descrizione;
                        var IDum1 = new Models.CodiceDescrizione() { Codice = thisarticolo.IDUm1, Descrizione = thisarticolo.IDUm1 };
                        var IDum2 = new Models.CodiceDescrizione() { Codice = thisarticolo.IDUm2, Descrizione = thisarticolo.IDUm2 };
                        ArrayUM.Clear();
                        ArrayUM.Add(IDum1);
                        // For example, IDUm1 "KG" with IDUm2 "KG" gives one entry, while "KG" with
                        // "PZ" gives two.
                        if (IDum2.Codice != IDum1.Codice)
                        {
                            ArrayUM.Add(IDum2);
                        }
                    }
                    else
                    {
                        // The date did not match, so the page falls back to a blank record in add
                        // mode. A save then posts under SelectedAgente.Codice.
                        SelectedRK = new ArticoloInventario();
                        ArrayUM = new List<Models.CodiceDescrizione>();
                        fAddRecord = true;

                    }
                }
                else
                { // nuovo record 
                    // The warehouse or article did not match, or the fetch returned nothing, so a
                    // blank record in add mode is used.
                    SelectedRK = new ArticoloInventario();
                    ArrayUM = new List<Models.CodiceDescrizione>();
                    fAddRecord = true;
                }
            }
            else
            {
                // nuovo record 
                SelectedRK = new ArticoloInventario();
                ArrayUM = new List<Models.CodiceDescrizione>();
                fAddRecord = true;
            }
            // Re-renders so the spinner branch gives way to the form now that SelectedRK is set.
            await InvokeAsync(StateHasChanged);
        }
        #endregion
        #region ButtonClick
        /// <summary>
        /// Clears every default header on the shared client, then sets a bearer Authorization
        /// header from MauiProgram.UserToken. It also copies the user's code, name and role into
        /// this page's properties.
        /// </summary>
        protected void SetHttpTokenAndDb()
        {
            Http.DefaultRequestHeaders.Clear();
            Http.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("bearer", MauiProgram.UserToken);
            CodiceUtente = MauiProgram.Codice;
            UserName = MauiProgram.UserName;
            UserRole = MauiProgram.UserRole;
        }

        /// <summary>
        /// Navigates to the inventory list for this agent with a 90-day window ending today, for
        /// example "inventari/A01|&lt;today minus 90 days&gt;|&lt;today&gt;" with both dates as
        /// yyyy-MM-dd. It neither forces a full reload nor replaces the history entry.
        /// </summary>
        private void onBackPageClick(Microsoft.AspNetCore.Components.Web.MouseEventArgs args)
        {
            var fineperiodo = DateTime.Today;
            var inizioperiodo = fineperiodo - new TimeSpan(90, 0, 0, 0);
            NavManager.NavigateTo("inventari/" + SelectedAgente.Codice + "|" + inizioperiodo.ToString("yyyy-MM-dd") + "|" + fineperiodo.ToString("yyyy-MM-dd"), false, false);
        }

        #endregion
        #region AutocompleteEvents

        /// <summary>
        /// Reacts to a committed change of the code text box. An empty value does nothing, and so
        /// does a value with no exactly equal article ID, because the ?? fallback gives an Articolo
        /// whose ID fails the equality check.
        /// </summary>
        private async void IDArticoloChanged(Syncfusion.Blazor.Inputs.ChangedEventArgs arg)
        {
            if (arg.Value != String.Empty)
            {
                Articolo thisarticolo = ArrayArticoli.Where(a => a.ID == arg.Value).FirstOrDefault() ?? new Articolo();
                if (thisarticolo.ID == arg.Value)
                {
                    SelectedRK.IDArticolo = thisarticolo.ID;
                    SelectedRK.DescrizioneArticolo = thisarticolo.Descrizione;
                    // Null unit codes become empty strings, so the comparison below treats two
                    // missing units as the same unit and adds a single empty entry.
                    var IDum1 = new Models.CodiceDescrizione() { Codice = thisarticolo.IDUm1 ?? string.Empty, Descrizione = thisarticolo.IDUm1 ?? string.Empty };
                    var IDum2 = new Models.CodiceDescrizione() { Codice = thisarticolo.IDUm2 ?? string.Empty, Descrizione = thisarticolo.IDUm2 ?? string.Empty };
                    ArrayUM.Clear();
                    ArrayUM.Add(IDum1);
                    if (IDum2.Codice != IDum1.Codice)
                    {
                        ArrayUM.Add(IDum2);
                    }
                    // Re-renders so the autocomplete and unit list pick up the new description and
                    // ArrayUM.
                    await InvokeAsync(StateHasChanged);
                }
            }
        }

        /// <summary>
        /// Runs when the description autocomplete changes. When ItemData is null nothing here runs:
        /// the ValueChanged binding still writes the typed text into DescrizioneArticolo, while
        /// IDArticolo and ArrayUM keep their previous values.
        /// </summary>
        private async void ArticoloValueChangeHandler(ChangeEventArgs<string, Articolo> args)
        {
            if (args.ItemData != null)
            {
                SelectedRK.IDArticolo = args.ItemData.ID;
                // Looks the article up again in ArrayArticoli by the selected ID, falling back to
                // an empty Articolo when it is absent.
                SelectedArticolo = ArrayArticoli.Where(c => c.ID == args.ItemData.ID).FirstOrDefault() ?? new Articolo();
                SelectedRK.DescrizioneArticolo = SelectedArticolo.Descrizione ?? string.Empty;
                var IDum1 = new Models.CodiceDescrizione() { Codice = SelectedArticolo.IDUm1 ?? string.Empty, Descrizione = SelectedArticolo.IDUm1 ?? string.Empty };
                var IDum2 = new Models.CodiceDescrizione() { Codice = SelectedArticolo.IDUm2 ?? string.Empty, Descrizione = SelectedArticolo.IDUm2 ?? string.Empty };
                ArrayUM.Clear();
                ArrayUM.Add(IDum1);
                if (IDum2.Codice != IDum1.Codice)
                {
                    ArrayUM.Add(IDum2);
                }
                await InvokeAsync(StateHasChanged);
            }
        }

        #endregion

        #region SubmitEvent
        /// <summary>
        /// Does nothing, because the data form shows the validator's messages next to the fields
        /// itself.
        /// </summary>
        public void OnInvalidSubmitHandler()
        {
        }

        /// <summary>
        /// Runs only after validation passes. It picks POST or PUT from fAddRecord, records any
        /// failure in MsgError, and then either opens the error dialog or navigates back.
        /// </summary>
        public async void onValidSubmitHandler()
        {
            MsgError = "";

            if (fAddRecord)
            {
                // Crea nuovo Record
                try
                {
                    // Only new records get their warehouse from the page's agent. In edit mode
                    // IDMagazzino keeps the value copied from the fetched record.
                    SelectedRK.IDMagazzino = SelectedAgente.Codice;
                    var addresult = await Http.PostAsJsonAsync("api/ArticoliInventario", SelectedRK);
                    if (!addresult.IsSuccessStatusCode)
                    {
                        // A non-success status and a thrown exception both produce a message built
                        // from the article description. The status code and exception detail are
                        // not shown.
                        MsgError = "Errore immissione Inventario: " + SelectedRK.DescrizioneArticolo;
                    }
                }
                catch (Exception e)
                {
                    MsgError = $"Errore immissione Inventario: {SelectedRK.DescrizioneArticolo}";
                }
            }
            else
            {
                // Aggiorna Record
                try
                {
                    // Update addresses the record by warehouse, article and date as yyyy-MM-dd.
                    // The key used is the one of the record loaded at start, whatever is edited.
                    var updateresult = await Http.PutAsJsonAsync($"api/ArticoliInventario/{OriginalKeyPath}", SelectedRK);
                    if (!updateresult.IsSuccessStatusCode)
                    {
                        MsgError = "Errore aggiornamento Inventario: " + SelectedRK.DescrizioneArticolo;
                    }
                }
                catch (Exception e)
                {
                    // Uses the same handling as the add branch: any failure is reduced to a
                    // message naming the article description.
                    MsgError = "Errore aggiornamento Inventario : " + SelectedRK.DescrizioneArticolo;
                }
            }

            // Any failure keeps the user on the page with the dialog open. Success leaves for the
            // list.
            if (MsgError != "")
            {
                ErrorDialogVisibility = true;
                await InvokeAsync(StateHasChanged);
            }
            else
            {
                // Builds the same 90-day list URL as onBackPageClick, so the user returns to the
                // view that includes today's records.
                var fineperiodo = DateTime.Today;
                var inizioperiodo = fineperiodo - new TimeSpan(90, 0, 0, 0);
                NavManager.NavigateTo("inventari/" + SelectedAgente.Codice + "|" + inizioperiodo.ToString("yyyy-MM-dd") + "|" + fineperiodo.ToString("yyyy-MM-dd"), false, false);
            }
        }

        #endregion

        #region Dialog
        private void ErrorDlgOKButtonClick()
        {
            // Closing the dialog keeps the form and MsgError as they are. The next submit clears
            // MsgError at its start.
            ErrorDialogVisibility = false;
        }

        #endregion
        #region Classes
        /// <summary>
        /// Holds the rules that the FluentValidationValidator in the data form enforces before
        /// onValidSubmitHandler can run.
        /// </summary>
        public class InventarioValidator : AbstractValidator<ArticoloInventario>
        {
            public InventarioValidator()
            {
                // NotEmpty on a DateTime rejects its default value, so a date that was never
                // picked blocks the save.
                RuleFor(Inventario => Inventario.Data)
                    .NotEmpty()
                    .WithMessage("La data Inventario non deve essere vuota");
                // WithMessage attaches only to the last rule in the chain, the
                // greater-than-or-equal-to-zero check, so that message appears for a negative
                // Saldo.
                RuleFor(Inventario => Inventario.Saldo)
                    .NotNull()
                    .GreaterThanOrEqualTo(0)
                    .WithMessage("Digita un Saldo maggiore o uguale a zero per l'articolo");
                // The article choice is enforced through the description, not the ID. A null,
                // empty or whitespace DescrizioneArticolo fails.
                RuleFor(Inventario => Inventario.DescrizioneArticolo)
                    .NotEmpty()
                    .WithMessage("Seleziona un Riferimento Articolo");
                // Only a null IDUm is rejected by this rule.
                RuleFor(Inventario => Inventario.IDUm)
                    .NotNull()
                    .WithMessage("Seleziona una U.M");
            }
        }
        #endregion
    }
}
