/*
 * Shows a Blazor page, built by hand with RenderTreeBuilder, that creates or edits a fresh-article
 * record through a REST API. ParameterID is split on '|' to get a mode flag, a supplier filter
 * and, when editing, a record code. OnInitializedAsync loads the supplier's product list and, for
 * edits, the record itself; until SelectedRK is set, the page shows only a spinner.
 * BuildRenderTree nests the tab, the data form, its fields and the radio buttons through the
 * Render* methods. On a valid submit the record is POSTed or PUT, and the page then either goes
 * back to the list or shows an error dialog filled from MsgError.
 */
using System.Text.Json;
using System.Net.Http;
using System.Net.Http.Json;
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Syncfusion.Blazor.DropDowns;
using Models;
using System.ComponentModel.DataAnnotations;
using Syncfusion.Blazor.Calendars;
using Syncfusion.Blazor.Popups;
using SolmeRo.Helpers;
using FluentValidation;
using Blazored.FluentValidation;
namespace SolmeRo.Components.Pages.Reserved.AnagraficheForms.Articoli
{

    /// <summary>
    /// The catch-all route segment puts everything after the prefix into ParameterID, slashes
    /// included, so the '|'-separated parts reach OnInitializedAsync whole.
    /// </summary>
    [Layout(typeof(Components.Layout.AnagraficheLayout))]
    [Route("/addeditarticolofresco/{*ParameterID}")]

    public class AddEditArticoloFrescoPage : ComponentBase
    {
        /// <summary>
        /// Bound two-way to the dialog's Visible parameter. It is set true after a failed save and
        /// reset by the OK button or by the dialog closing itself.
        /// </summary>
        public bool ErrorDialogVisibility = false;
        [Inject]
        IJSRuntime JS { get; set; }
        [Inject] private NavigationManager NavManager { get; set; }
        [Inject] private HttpClient Http { get; set; }
        /// <summary>
        /// Expected shape is mode|supplier for new records and mode|supplier|code otherwise, for
        /// example "NEW|F01" or "MOD|F01|'A12'". A mode other than the exact, case-sensitive "NEW"
        /// means edit.
        /// </summary>
        [Parameter] public string ParameterID { get; set; } = string.Empty;
        /// <summary>
        /// Second segment of ParameterID. It filters the product list and is added to the return
        /// URL, so the list page opens on the same supplier.
        /// </summary>
        private string CodiceFornitoreFilter = string.Empty;
        private FluentValidator ArticoloFrescoValidation { get; set; }
        /// <summary>
        /// Products of the current supplier. They feed the reference autocomplete and are searched
        /// by ID when one is picked.
        /// </summary>
        private List<Models.Articolo> ArrayArticoli { get; set; } = new List<Models.Articolo>();
        /// <summary>
        /// Text shown in the reference autocomplete. It is kept apart from SelectedRK, which stores
        /// only the product ID in RifProdotto.
        /// </summary>
        private string DescrizioneRifProdotto { get; set; } = string.Empty;

        /// <summary>
        /// An empty string means the last save succeeded; any other text is shown in the error
        /// dialog and stops the navigation back.
        /// </summary>
        private string MsgError = "";



        public string UserRole { get; set; } = string.Empty;
        public string CodiceUtente { get; set; } = string.Empty;

        public string UserName { get; set; } = string.Empty;

        /// <summary>
        /// Picks POST (true) or PUT (false) on submit and the heading text. It stays true unless an
        /// existing record with the same code was loaded.
        /// </summary>
        public bool fAddRecord = true;

        public int ActiveTab;
        /// <summary>
        /// Stays null until OnInitializedAsync has finished. BuildRenderTree uses that null to show
        /// the spinner instead of the form, whose fields all dereference this object.
        /// </summary>
        public Models.ArticoloFresco SelectedRK { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The page title is emitted on every render, before the loading or data branch.
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Anagrafica Articolo Fresco")));
            builder.CloseComponent();

            // While the data is loading, only the spinner (plus the error dialog below) is
            // rendered, so no form code runs against a null model.
            if (SelectedRK == null)
            {
                //Attesa lettura dati
                builder.OpenElement(3, "div");
                builder.AddAttribute(4, "class", "row");
                builder.AddAttribute(5, "style", "height:500px");
                builder.OpenElement(6, "div");
                builder.AddAttribute(7, "class", "col-sm");
                builder.OpenElement(8, "div");
                builder.AddAttribute(9, "class", "spin-row");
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
                //Intestazione con pulsante di ritorno
                builder.OpenElement(15, "div");
                builder.AddAttribute(16, "class", "row");
                builder.OpenElement(17, "div");
                builder.AddAttribute(18, "class", "col-2");
                builder.OpenComponent<Syncfusion.Blazor.Buttons.SfButton>(19);
                builder.AddComponentParameter(20, "title", "Back");
                builder.AddComponentParameter(21, "IconCss", "fa fa-arrow-left");
                builder.AddComponentParameter(22, "CssClass", "e-small e-round mb-2");
                builder.AddComponentParameter(23, "IsPrimary", true);
                // The EventCallback is bound to this component, so Blazor re-renders the page
                // after the handler. Here the handler just navigates away.
                builder.AddComponentParameter(24, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onBackPageClick));
                builder.CloseComponent();
                builder.CloseElement();
                builder.OpenElement(25, "div");
                builder.AddAttribute(26, "class", "col-10 d-flex justify-content-center ");
                builder.OpenElement(27, "h2");
                // In edit mode the heading adds the description stored in the record, so an empty
                // description leaves just the fixed text.
                if (fAddRecord)
                {
                    builder.AddContent(28, " Aggiungi nuovo Articolo Fresco");
                }
                else
                {
                    builder.AddContent(29, " Modifica dati Articolo Fresco ");
                    builder.AddContent(30, SelectedRK.Descrizione);
                }
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(31, "div");
                builder.AddAttribute(32, "class", "row");
                builder.OpenElement(33, "div");
                builder.AddAttribute(34, "class", "col-md-12");
                builder.OpenComponent<Syncfusion.Blazor.Navigations.SfTab>(35);
                // The tab's content is the RenderTabContent method, passed as a RenderFragment. It
                // has its own sequence numbers, starting again from 0.
                builder.AddAttribute(36, "ChildContent", (RenderFragment)RenderTabContent);
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();
            }

            //Dialog di errore
            builder.OpenComponent<SfDialog>(37);
            // The dialog is rendered in both branches, so a save error can be shown whatever state
            // the page is in.
            builder.AddComponentParameter(38, "Width", "50%");
            builder.AddComponentParameter(39, "Height", "50%");
            builder.AddComponentParameter(40, "IsModal", true);
            builder.AddComponentParameter(41, "Visible", ErrorDialogVisibility);
            // Keeps ErrorDialogVisibility in step when the dialog changes its own visibility, so
            // the next render does not reopen a dialog the user has closed.
            builder.AddComponentParameter(42, "VisibleChanged", EventCallback.Factory.Create<bool>(this, (bool value) => { ErrorDialogVisibility = value; }));
            builder.AddAttribute(43, "ChildContent", (RenderFragment)(dialog =>
            {
                dialog.OpenComponent<DialogTemplates>(44);
                dialog.AddAttribute(45, "Header", (RenderFragment)(header => header.AddContent(46, " Attenzione ")));
                dialog.AddAttribute(47, "Content", (RenderFragment)(content =>
                {
                    content.OpenElement(48, "div");
                    // MsgError is read each time the fragment renders, so the dialog shows the
                    // message from the latest submit.
                    content.AddContent(49, MsgError);
                    content.CloseElement();
                }));
                dialog.CloseComponent();
                dialog.OpenComponent<DialogButtons>(50);
                dialog.AddAttribute(51, "ChildContent", (RenderFragment)(buttons =>
                {
                    buttons.OpenComponent<DialogButton>(52);
                    buttons.AddComponentParameter(53, "Content", "OK");
                    buttons.AddComponentParameter(54, "IsPrimary", true);
                    // OK closes the dialog by clearing ErrorDialogVisibility. The re-render comes
                    // from the EventCallback bound to this component.
                    buttons.AddComponentParameter(55, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ErrorDlgOKButtonClick));
                    buttons.CloseComponent();
                }));
                dialog.CloseComponent();
                dialog.OpenComponent<DialogAnimationSettings>(56);
                dialog.AddComponentParameter(57, "Effect", DialogEffect.None);
                dialog.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Contenuto del Tab con i dati anagrafici
        /// </summary>
        private void RenderTabContent(RenderTreeBuilder tab)
        {
            // Both tab-switch animations are set to None, so moving between tabs is instant.
            tab.OpenComponent<Syncfusion.Blazor.Navigations.TabAnimationSettings>(0);
            tab.AddAttribute(1, "ChildContent", (RenderFragment)(animation =>
            {
                animation.OpenComponent<Syncfusion.Blazor.Navigations.TabAnimationPrevious>(2);
                animation.AddComponentParameter(3, "Effect", Syncfusion.Blazor.AnimationEffect.None);
                animation.CloseComponent();
                animation.OpenComponent<Syncfusion.Blazor.Navigations.TabAnimationNext>(4);
                animation.AddComponentParameter(5, "Effect", Syncfusion.Blazor.AnimationEffect.None);
                animation.CloseComponent();
            }));
            tab.CloseComponent();

            // Only one tab item is defined. Its header is "Dati Anagrafici" and its body is the
            // data form.
            tab.OpenComponent<Syncfusion.Blazor.Navigations.TabItems>(6);
            tab.AddAttribute(7, "ChildContent", (RenderFragment)(items =>
            {
                items.OpenComponent<Syncfusion.Blazor.Navigations.TabItem>(8);
                items.AddAttribute(9, "ChildContent", (RenderFragment)(header =>
                {
                    header.OpenComponent<Syncfusion.Blazor.Navigations.TabHeader>(10);
                    header.AddComponentParameter(11, "Text", "Dati Anagrafici");
                    header.CloseComponent();
                }));
                // ContentTemplate defers the form to RenderDataForm, which renders only when the
                // tab item renders its content.
                items.AddAttribute(12, "ContentTemplate", (RenderFragment)RenderDataForm);
                items.CloseComponent();
            }));
            tab.CloseComponent();
        }

        /// <summary>
        /// Form dati Articolo Fresco
        /// </summary>
        private void RenderDataForm(RenderTreeBuilder form)
        {
            form.OpenComponent<Syncfusion.Blazor.DataForm.SfDataForm>(0);
            // The form edits SelectedRK in place, so field changes write straight into the object
            // that is later sent to the API.
            form.AddComponentParameter(1, "Model", SelectedRK);
            // The grid is 12 columns wide, and the ColumnSpan values in RenderFormItems add up to
            // 12 per visual row: 3+9, 12, 6+6 and 4+4+4.
            form.AddComponentParameter(2, "ColumnCount", 12);
            form.AddComponentParameter(3, "ColumnSpacing", "10px");
            // OnValidSubmit fires only when the validator reports no errors. The handler then
            // saves, and an invalid submit reaches the empty OnInvalidSubmitHandler instead.
            form.AddComponentParameter(4, "OnValidSubmit", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Forms.EditContext>(this, onValidSubmitHandler));
            form.AddComponentParameter(5, "OnInvalidSubmit", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Forms.EditContext>(this, OnInvalidSubmitHandler));
            form.AddComponentParameter(6, "ButtonsAlignment", Syncfusion.Blazor.DataForm.FormButtonsAlignment.Left);
            form.AddAttribute(7, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent<Syncfusion.Blazor.DataForm.FormValidator>(8);
                content.AddAttribute(9, "ChildContent", (RenderFragment)(validator =>
                {
                    validator.OpenComponent<FluentValidationValidator>(10);
                    // Passes the ArticoloFrescoValidation property to the FluentValidation
                    // component as its Validator parameter.
                    validator.AddComponentParameter(11, "Validator", ArticoloFrescoValidation);
                    validator.CloseComponent();
                }));
                content.CloseComponent();

                content.OpenComponent<Syncfusion.Blazor.DataForm.FormItems>(12);
                content.AddAttribute(13, "ChildContent", (RenderFragment)RenderFormItems);
                content.CloseComponent();

                // The single "Registra" button carries no click handler of its own; as the form's
                // button, it triggers the form submit.
                content.OpenComponent<Syncfusion.Blazor.DataForm.FormButtons>(14);
                content.AddAttribute(15, "ChildContent", (RenderFragment)(buttons =>
                {
                    buttons.OpenComponent<Syncfusion.Blazor.Buttons.SfButton>(16);
                    buttons.AddAttribute(17, "ChildContent", (RenderFragment)(text => text.AddContent(18, "Registra")));
                    buttons.CloseComponent();
                }));
                content.CloseComponent();
            }));
            form.CloseComponent();
        }

        /// <summary>
        /// Campi del form
        /// </summary>
        private void RenderFormItems(RenderTreeBuilder items)
        {
            //Codice
            items.OpenComponent<Syncfusion.Blazor.DataForm.FormItem>(0);
            // Fields without a ChildContent template, such as Codice, Descrizione and CodArtForn,
            // get the form's default editor for the property named in Field.
            items.AddComponentParameter(1, "Field", "Codice");
            items.AddComponentParameter(2, "LabelText", "Codice:");
            items.AddComponentParameter(3, "ColumnSpan", (int?)3);
            items.CloseComponent();

            //Riferimento Prodotto
            items.OpenComponent<Syncfusion.Blazor.DataForm.FormItem>(4);
            // RifProdotto uses a custom template, so it shows an autocomplete of product
            // descriptions rather than a raw editor for the stored ID.
            items.AddComponentParameter(5, "Field", "RifProdotto");
            items.AddComponentParameter(6, "ColumnSpan", (int?)9);
            items.AddAttribute(7, "ChildContent", (RenderFragment)(item =>
            {
                item.OpenComponent<Syncfusion.Blazor.DataForm.Template>(8);
                item.AddAttribute(9, "ChildContent", (RenderFragment)(template =>
                {
                    template.AddMarkupContent(10, "<label class=\"e-form-label\">Riferimento Prodotto:</label>\r\n");
                    // Typed as string value over Articolo items. With the Value field set to
                    // Descrizione, the bound value is the product's description text, not its ID.
                    template.OpenComponent<SfAutoComplete<string, Models.Articolo>>(11);
                    template.AddComponentParameter(12, "EnableVirtualization", true);
                    template.AddComponentParameter(13, "Placeholder", "Riferimento Prodotto");
                    template.AddComponentParameter(14, "AllowFiltering", true);
                    template.AddComponentParameter(15, "DataSource", (IEnumerable<Models.Articolo>)ArrayArticoli);
                    template.AddComponentParameter(16, "Value", DescrizioneRifProdotto);
                    // Stores what the autocomplete reports as its value, which is only the display
                    // text. The ID is stored by ArticoloValueChangeHandler.
                    template.AddComponentParameter(17, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => { DescrizioneRifProdotto = value; }));
                    template.AddComponentParameter(18, "ValueExpression", (Expression<Func<string>>)(() => DescrizioneRifProdotto));
                    template.AddAttribute(19, "ChildContent", (RenderFragment)(settings =>
                    {
                        settings.OpenComponent<AutoCompleteFieldSettings>(20);
                        settings.AddComponentParameter(21, "Value", "Descrizione");
                        settings.CloseComponent();
                        settings.OpenComponent<AutoCompleteEvents<string, Models.Articolo>>(22);
                        // The ValueChange event passes the selected Articolo in ItemData.
                        // ArticoloValueChangeHandler uses it to fill RifProdotto and Descrizione.
                        settings.AddComponentParameter(23, "ValueChange", EventCallback.Factory.Create<Syncfusion.Blazor.DropDowns.ChangeEventArgs<string, Models.Articolo>>(this, ArticoloValueChangeHandler));
                        settings.CloseComponent();
                    }));
                    template.CloseComponent();
                }));
                item.CloseComponent();
            }));
            items.CloseComponent();

            //Descrizione
            items.OpenComponent<Syncfusion.Blazor.DataForm.FormItem>(24);
            items.AddComponentParameter(25, "Field", "Descrizione");
            items.AddComponentParameter(26, "LabelText", "Descrizione:");
            items.AddComponentParameter(27, "ColumnSpan", (int?)12);
            items.CloseComponent();

            //Pz. x Conf.
            items.OpenComponent<Syncfusion.Blazor.DataForm.FormItem>(28);
            items.AddComponentParameter(29, "Field", "Multiplo");
            items.AddComponentParameter(30, "ColumnSpan", (int?)6);
            items.AddAttribute(31, "ChildContent", (RenderFragment)(item =>
            {
                item.OpenComponent<Syncfusion.Blazor.DataForm.Template>(32);
                item.AddAttribute(33, "ChildContent", (RenderFragment)(template =>
                {
                    template.AddMarkupContent(34, "<label class=\"e-form-label\">Pz. x Conf:</label>\r\n");
                    template.OpenComponent<Syncfusion.Blazor.Inputs.SfNumericTextBox<double>>(35);
                    template.AddComponentParameter(36, "Placeholder", "Pz. x Conf.");
                    // Value, ValueChanged and ValueExpression together act as a two-way binding to
                    // SelectedRK.Multiplo. The expression lets validation messages attach to that
                    // property.
                    template.AddComponentParameter(37, "Value", SelectedRK.Multiplo);
                    template.AddComponentParameter(38, "ValueChanged", EventCallback.Factory.Create<double>(this, (double value) => { SelectedRK.Multiplo = value; }));
                    template.AddComponentParameter(39, "ValueExpression", (Expression<Func<double>>)(() => SelectedRK.Multiplo));
                    template.CloseComponent();
                }));
                item.CloseComponent();
            }));
            items.CloseComponent();

            //Codice Articolo Fornitore
            items.OpenComponent<Syncfusion.Blazor.DataForm.FormItem>(40);
            items.AddComponentParameter(41, "Field", "CodArtForn");
            items.AddComponentParameter(42, "LabelText", "Codice Art. Fornitore:");
            items.AddComponentParameter(43, "ColumnSpan", (int?)6);
            items.CloseComponent();

            //Operatore
            items.OpenComponent<Syncfusion.Blazor.DataForm.FormItem>(44);
            items.AddComponentParameter(45, "Field", "Operatore");
            items.AddComponentParameter(46, "ColumnSpan", (int?)4);
            items.AddAttribute(47, "ChildContent", (RenderFragment)(item =>
            {
                item.OpenComponent<Syncfusion.Blazor.DataForm.Template>(48);
                item.AddAttribute(49, "ChildContent", (RenderFragment)(template =>
                {
                    // Both radio buttons bind the same string property. "M" means the pack
                    // quantity is multiplied by the coefficient and "D" means it is divided, so
                    // only one of the two values is stored.
                    template.AddMarkupContent(50, "<label class=\"e-form-label\">Per trasformare la Confezione nella U.M del prodotto si deve:</label>\r\n");
                    // Each call passes its own outer sequence number (51 and 52). Inside
                    // RenderRadioButton's region the same inner numbers can then be used twice
                    // without clashing.
                    RenderRadioButton(template, 51, "Moltiplicare", "optMoltiplicare", "M", SelectedRK.Operatore, value => { SelectedRK.Operatore = value; }, () => SelectedRK.Operatore);
                    RenderRadioButton(template, 52, "Dividere", "optDividere", "D", SelectedRK.Operatore, value => { SelectedRK.Operatore = value; }, () => SelectedRK.Operatore);
                }));
                item.CloseComponent();
            }));
            items.CloseComponent();

            //Coefficente
            items.OpenComponent<Syncfusion.Blazor.DataForm.FormItem>(53);
            items.AddComponentParameter(54, "Field", "Coefficente");
            items.AddComponentParameter(55, "ColumnSpan", (int?)4);
            items.AddAttribute(56, "ChildContent", (RenderFragment)(item =>
            {
                item.OpenComponent<Syncfusion.Blazor.DataForm.Template>(57);
                item.AddAttribute(58, "ChildContent", (RenderFragment)(template =>
                {
                    template.AddMarkupContent(59, "<label class=\"e-form-label\">Coefficente:</label>\r\n");
                    template.OpenComponent<Syncfusion.Blazor.Inputs.SfNumericTextBox<double>>(60);
                    // A Min of 0 keeps the spinner and typed input from going below zero. No
                    // FluentValidation rule covers this field.
                    template.AddComponentParameter(61, "Min", 0d);
                    template.AddComponentParameter(62, "Placeholder", "Coefficente");
                    template.AddComponentParameter(63, "Value", SelectedRK.Coefficente);
                    template.AddComponentParameter(64, "ValueChanged", EventCallback.Factory.Create<double>(this, (double value) => { SelectedRK.Coefficente = value; }));
                    template.AddComponentParameter(65, "ValueExpression", (Expression<Func<double>>)(() => SelectedRK.Coefficente));
                    template.CloseComponent();
                }));
                item.CloseComponent();
            }));
            items.CloseComponent();

            //Generazione Documenti Agenti
            items.OpenComponent<Syncfusion.Blazor.DataForm.FormItem>(66);
            items.AddComponentParameter(67, "Field", "GenerazioneDocAgenti");
            items.AddComponentParameter(68, "ColumnSpan", (int?)4);
            items.AddAttribute(69, "ChildContent", (RenderFragment)(item =>
            {
                item.OpenComponent<Syncfusion.Blazor.DataForm.Template>(70);
                item.AddAttribute(71, "ChildContent", (RenderFragment)(template =>
                {
                    template.AddMarkupContent(72, "<label class=\"e-form-label\">Generazione Documenti Agenti:</label>\r\n");
                    // Same pattern as the Operatore choice, with "S" and "N" as the two values
                    // stored in GenerazioneDocAgenti.
                    RenderRadioButton(template, 73, "Si", "optSi", "S", SelectedRK.GenerazioneDocAgenti, value => { SelectedRK.GenerazioneDocAgenti = value; }, () => SelectedRK.GenerazioneDocAgenti);
                    RenderRadioButton(template, 74, "No", "optNo", "N", SelectedRK.GenerazioneDocAgenti, value => { SelectedRK.GenerazioneDocAgenti = value; }, () => SelectedRK.GenerazioneDocAgenti);
                }));
                item.CloseComponent();
            }));
            items.CloseComponent();
        }

        /// <summary>
        /// Radio button legato a un campo stringa
        /// </summary>
        private void RenderRadioButton(RenderTreeBuilder builder, int sequence, string label, string name, string value, string current, Action<string> setter, Expression<Func<string>> expression)
        {
            // OpenRegion starts a new sequence-number scope under the caller's number. The fixed
            // numbers 0 to 6 below can then be used on every call and still diff correctly against
            // the last render.
            builder.OpenRegion(sequence);
            builder.OpenComponent<Syncfusion.Blazor.Buttons.SfRadioButton<string>>(0);
            builder.AddComponentParameter(1, "Label", label);
            builder.AddComponentParameter(2, "Name", name);
            builder.AddComponentParameter(3, "Value", value);
            // Checked gets the current property value. Each button compares it with its own Value,
            // so the one whose code matches the property shows as selected.
            builder.AddComponentParameter(4, "Checked", current);
            // The setter is wrapped in an EventCallback bound to this component, so choosing a
            // button writes the new code into SelectedRK and re-renders the page.
            builder.AddComponentParameter(5, "CheckedChanged", EventCallback.Factory.Create<string>(this, setter));
            builder.AddComponentParameter(6, "CheckedExpression", expression);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        protected override async Task OnInitializedAsync()


        {

            // Sets the auth header before any request, since all API calls below use the same
            // injected HttpClient.
            SetHttpTokenAndDb();
            // Split on '|' without a length check, so ParameterID needs at least two parts here
            // and, when not in NEW mode, a third for the code.
            string[] array_param = ParameterID.Split('|');
            CodiceFornitoreFilter = array_param[1];
            // The product list is filtered by supplier through the URL path, for example
            // api/Articoli/GetAll/F01, and loads in both add and edit mode.
            var response1 = await Http.GetFromJsonAsync<List<Models.Articolo>>("api/Articoli/GetAll/" + CodiceFornitoreFilter);
            ArrayArticoli = response1 ?? new List<Articolo>();


            // Any first segment other than exactly "NEW" starts a load of the existing record.
            if (array_param[0] != "NEW")
            {
                {
                    try
                    {

                        //Toglie gli apici singoli
                        array_param[2] = array_param[2].Replace("'", "");


                        //Ricerca univoco per Codice


                        var response = await Http.GetFromJsonAsync<ArticoloFresco>("api/ArticoliFresco/" + array_param[2]);
                        // A null response becomes an empty record. Its code then differs from the
                        // requested one, so the else branch opens add mode.
                        ArticoloFresco articoloFresco = response ?? new ArticoloFresco();
                        // The fetched code must equal the requested one (quotes already removed).
                        // For example, a request for A12 that returns a record with code A12
                        // enters edit mode; anything else falls through to add mode.
                        if (articoloFresco.Codice == array_param[2])
                        {
                            fAddRecord = false;
                            // SelectedRK is a new instance that CopyPropertiesTo fills from the
                            // fetched record, rather than the deserialized response object itself.
                            SelectedRK = new ArticoloFresco();

                            articoloFresco.CopyPropertiesTo<ArticoloFresco, ArticoloFresco>(SelectedRK);


                            // A second call gets the referenced product only to show its
                            // description in the autocomplete. A null description becomes an empty
                            // string.
                            var responseArt = await Http.GetFromJsonAsync<Articolo>("api/Articoli/" + SelectedRK.RifProdotto);
                            Articolo a = responseArt ?? new Articolo();
                            DescrizioneRifProdotto = a.Descrizione ?? "";
                        }
                        else
                        {
                            SelectedRK = new ArticoloFresco();
                            fAddRecord = true;

                        }


                    }
                    catch (Exception e)
                    {

                        // The message is stored locally and not shown. If the exception happens
                        // after SelectedRK was set, for example during the product lookup, the
                        // record already copied and fAddRecord=false are kept.
                        string msg = e.Message;
                        // A failed load of the article opens an empty form in add mode.
                        SelectedRK ??= new ArticoloFresco();

                    }
                }
            }
            else
            {
                SelectedRK = new ArticoloFresco();
                fAddRecord = true;
            }
            // Asks for a render now that SelectedRK is set, which swaps the spinner for the form.
            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Clears every default header on the injected HttpClient before setting the bearer token,
        /// so only the Authorization header remains afterwards. It also copies the current user's
        /// code, name and role from MauiProgram's static fields.
        /// </summary>
        protected void SetHttpTokenAndDb()
        {
            //Sets HTTP Header for API Authentication
            Http.DefaultRequestHeaders.Clear();
            Http.DefaultRequestHeaders.Authorization =
                new System.Net.Http.Headers.AuthenticationHeaderValue(
                    "bearer", MauiProgram.UserToken);

            CodiceUtente = MauiProgram.Codice;
            UserName = MauiProgram.UserName;
            UserRole = MauiProgram.UserRole;

        }
        /// <summary>
        /// Navigazione alla pagina di partenza
        /// </summary>
        /// <param name="args"></param>
        private void onBackPageClick(MouseEventArgs args)
        {
            // The relative path resolves against the app's base URI. The false arguments ask for
            // in-app navigation without a full reload and without replacing the history entry.
            NavManager.NavigateTo("articolifresco/" + CodiceFornitoreFilter, false, false);
        }

        /// <summary>
        /// Submit non valido
        /// </summary>
        public void OnInvalidSubmitHandler()
        {

        }


        /// <summary>
        /// Submit del form valido
        /// </summary>

        private async void onValidSubmitHandler()

        {
            // Cleared first so that only this submit's outcome decides between the dialog and the
            // navigation below.
            MsgError = "";
            //Nuovo Articolo
            if (this.fAddRecord)
            {
                try
                {
                    // A new record is POSTed whole to the collection endpoint. A non-success
                    // status and a thrown exception both produce the same message, built from the
                    // description.
                    HttpResponseMessage response = await Http.PostAsJsonAsync("api/ArticoliFresco", SelectedRK);

                    if (!response.IsSuccessStatusCode)
                    {
                        MsgError = ("Errore immissione Articolo: " + SelectedRK.Descrizione);

                    }
                }
                catch (Exception ex)
                {
                    MsgError = ("Errore immissione Articolo: " + SelectedRK.Descrizione);
                }

            }

            else
            {
                try
                {
                    //PUT Modifica record esistente
                    HttpResponseMessage response = await Http.PutAsJsonAsync("api/ArticoliFresco/" + SelectedRK.Codice, SelectedRK);


                    if (!response.IsSuccessStatusCode)
                    {
                        MsgError = ("Errore aggiornamento Articolo: " + SelectedRK.Descrizione);
                    }
                }
                catch (Exception ex)
                {
                    MsgError = ("Errore aggiornamento Articolo: " + SelectedRK.Descrizione);
                }
            }


            // Any text in MsgError means the save failed. The page then stays open with the dialog
            // visible; otherwise it goes back to the supplier's list.
            if (MsgError != "")
            {
                // This assignment follows an await inside an async void handler, so the
                // re-render is requested here to show the dialog.
                ErrorDialogVisibility = true;
                await InvokeAsync(StateHasChanged);
            }
            else
            {
                // Same destination as the back button, so a successful save returns to the list
                // filtered by the same supplier.
                NavManager.NavigateTo("articolifresco/" + CodiceFornitoreFilter, false, false);
            }


        }


        /// <summary>
        /// Runs only when a product is actually selected. Clearing the autocomplete gives null
        /// ItemData and leaves RifProdotto and Descrizione as they were.
        /// </summary>
        private async void ArticoloValueChangeHandler(Syncfusion.Blazor.DropDowns.ChangeEventArgs<string, Models.Articolo> args)
        {
            
            if (args.ItemData!=null)
            {
                // The ID is looked up again in ArrayArticoli. If no match is found, an empty
                // Articolo is used, which sets RifProdotto to its default ID and Descrizione to
                // "".
                Articolo a = ArrayArticoli.Where(c => c.ID == args.ItemData.ID).FirstOrDefault() ?? new Articolo();

                SelectedRK.RifProdotto = a.ID;
                // Choosing a product overwrites any description already typed in the form's
                // Descrizione field with the product's own description.
                SelectedRK.Descrizione = a.Descrizione??"";

                
                
                // Re-renders the form so the Descrizione editor shows the newly copied value.
                await InvokeAsync(StateHasChanged);

                
            }

        }





        private void ErrorDlgOKButtonClick()
        {
            // Only the flag is reset. The EventCallback that calls this method re-renders the
            // page, which hides the dialog.
            ErrorDialogVisibility = false;
        }

        /// <summary>
        /// Validation rules for ArticoloFresco. Each WithMessage replaces the default text of the
        /// rule just before it in the chain.
        /// </summary>
        public class FluentValidator : AbstractValidator<ArticoloFresco>
        {
            public FluentValidator()
            {
                // An empty code gets the first message. A 36-character code passes NotEmpty but
                // fails MaximumLength(35) and gets the second message.
                RuleFor(Articolo => Articolo.Codice)
                     .NotEmpty()
                     .WithMessage("Il codice non deve essere vuoto")
                     .MaximumLength(35)
                     .WithMessage("Il codice non deve eccedere i 35 caratteri");

                // The description must be non-empty and at most 80 characters. Picking a product
                // copies that product's description into this field, so both limits apply to the
                // copied text too.
                RuleFor(Articolo => Articolo.Descrizione)
                     .NotEmpty()
                     .WithMessage("La Descrizione non deve essere vuota")
                     .MaximumLength(80)
                     .WithMessage("La Descrizione non deve eccedere gli 80 caratteri");

                // The record must reference a product. The stored value is the ID set by
                // ArticoloValueChangeHandler, not the autocomplete text.
                RuleFor(Articolo => Articolo.RifProdotto)
                     .NotEmpty()
                     .WithMessage("Il Riferimento Prodotto non deve essere vuoto");

                // The message is attached to GreaterThan(0). A value of 0 or -1 fails with "Digita
                // un valore di Pz. x Conf.", while 0.5 or 6 passes.
                RuleFor(Articolo => Articolo.Multiplo)
                     .NotNull()
                     .GreaterThan(0)
                     .WithMessage("Digita un valore di Pz. x Conf.");
                
               
            }
        }
    }
}
