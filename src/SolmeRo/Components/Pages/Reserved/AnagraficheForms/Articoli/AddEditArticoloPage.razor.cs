/*
 * Shows a page for adding or editing one Articolo record, reached through a route parameter that
 * combines a mode, a supplier code and an optional article ID. OnInitializedAsync first sets the
 * bearer header from static MauiProgram values and loads the supplier list, then either fetches
 * the article for editing or prepares a blank one. The page is built by hand in BuildRenderTree: a
 * spinner while SelectedRK is null, then a header, a tab holding a Syncfusion data form bound to
 * SelectedRK, and a modal error dialog. A valid submit fills some derived fields, posts or puts
 * the record depending on fAddRecord, and then either shows the error dialog or navigates back to
 * the supplier's article list. SelectedRK, fAddRecord, CodiceFornitoreFilter and MsgError are the
 * state shared across these steps.
 */
using SolmeRo.Components.Layout;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using SolmeRo.Helpers;
using Models;
using System.Linq.Expressions;
using System.Net.Http.Json;
using FluentValidation;
using Microsoft.JSInterop;
using Syncfusion.Blazor;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.DataForm;
using Syncfusion.Blazor.DropDowns;
using Syncfusion.Blazor.Inputs;
using Syncfusion.Blazor.Navigations;
using Syncfusion.Blazor.Popups;
using Syncfusion.Blazor.Spinner;

namespace SolmeRo.Components.Pages.Reserved.AnagraficheForms.Articoli
{
    #region DEFINIZIONE LAYOUT E ROUTE
    /// <summary>
    /// The catch-all route segment delivers the whole remaining path as one ParameterID string,
    /// pipes included, and OnInitializedAsync splits it.
    /// </summary>
    [Layout(typeof(AnagraficheLayout))]
    [Route("/addeditarticolo/{*ParameterID}")]
    public class AddEditArticoloPage : ComponentBase
    {
        [Inject]
        private IJSRuntime? JS { get; set; }
        [Inject]
        private NavigationManager? NavManager { get; set; }
        /// <summary>
        /// Its default headers are rebuilt by SetHttpTokenAndDb before the first request, so every
        /// later call from this page sends the bearer token.
        /// </summary>
        [Inject]
        private HttpClient? Http { get; set; }
        /// <summary>
        /// Expected as "MODE|SUPPLIER" or "MODE|SUPPLIER|ID"; for example "NEW|F001" opens an empty
        /// record for supplier F001, while "EDIT|F001|'A123'" loads article A123.
        /// </summary>
        [Parameter]
        public string ParameterID { get; set; } = string.Empty;
        /// <summary>
        /// Second part of ParameterID; it pre-fills the supplier of a new record and builds the
        /// return URL, e.g. "F001" gives "articoli/F001".
        /// </summary>
        private string CodiceFornitoreFilter = string.Empty;
        /// <summary>
        /// Data source of the supplier dropdown, loaded once at initialisation; it is an empty list
        /// when the API returns a null body.
        /// </summary>
        public List<Fornitore> ArrayFornitori { get; set; } = new List<Fornitore>();
        /// <summary>
        /// An empty string means no error; the submit handler compares it with "" to choose between
        /// showing the dialog and navigating away.
        /// </summary>
        private string MsgError = "";
        public string UserRole { get; set; } = string.Empty;
        public string CodiceUtente { get; set; } = string.Empty;
        public string UserName { get; set; } = string.Empty;

        /// <summary>
        /// Bound two-way to the dialog's Visible parameter, so setting it true and re-rendering
        /// opens the error dialog.
        /// </summary>
        public bool ErrorDialogVisibility = false;
        public int ActiveTab;
        #region GESTIONE VALIDAZIONE FORM INPUT!
        /// <summary>
        /// Handed to the FluentValidationValidator inside the data form in BuildDataForm.
        /// </summary>
        private FluentValidator? ArticoloValidation { get; set; }
        #endregion
        /// <summary>
        /// Rules checked on submit: for example, a 36-character ID or a PrezzoBase of 0 fails, and
        /// PzConf 0.5 passes. The numeric boxes allow a minimum of 0, so a zero price is only
        /// stopped here.
        /// </summary>
        public class FluentValidator : AbstractValidator<Articolo>
        {
            public FluentValidator()
            {
                // An empty ID gets only the first message, because an empty string passes
                // MaximumLength; "Il codice…" length errors start at 36 characters.
                this.RuleFor(Articolo => Articolo.ID).NotEmpty().WithMessage("Il codice non deve essere vuoto").MaximumLength(35).WithMessage("Il codice non deve eccedere i 35 caratteri");
                this.RuleFor(Articolo => Articolo.Descrizione).NotEmpty().WithMessage("La Descrizione non deve essere vuota").MaximumLength(100).WithMessage("La Descrizione non deve eccedere i 100 caratteri");
                this.RuleFor(Articolo => Articolo.Fornitore).NotEmpty().WithMessage("Seleziona il Fornitore abituale");
                this.RuleFor(Articolo => Articolo.IDUm1).NotEmpty().WithMessage("Imposta una U.M");
                this.RuleFor(Articolo => Articolo.IDTipoIVA).NotEmpty().WithMessage("Imposta un codice IVA");
                // WithMessage applies to the GreaterThan check, so a value of 0 or below produces
                // this message.
                this.RuleFor(Articolo => Articolo.PrezzoBase).NotNull().GreaterThan(0).WithMessage("Digita un valore di Prezzo Base");
                this.RuleFor(Articolo => Articolo.PzConf).NotNull().GreaterThan(0).WithMessage("Digita un valore di Pz. x Conf.");
            }
        }

        #region CARICAMENTO DATI!
        /// <summary>
        /// Stays null until OnInitializedAsync assigns it; every path in that method assigns a
        /// non-null instance, and null is what makes the page show the spinner.
        /// </summary>
        public Articolo? SelectedRK { get; set; }

        /// <summary>
        /// True sends a POST on submit, false sends a PUT; it becomes false only when the fetched
        /// article's ID matches the requested one.
        /// </summary>
        public bool fAddRecord = true;
        /// <summary>
        /// Renders that happen during the awaits below see SelectedRK as null and show the spinner;
        /// once this method finishes, the form appears in add or edit mode.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            // Must run before the first GET so that the request carries the bearer token.
            SetHttpTokenAndDb();
            List<Fornitore> ListaFornitori = await Http.GetFromJsonAsync<List<Fornitore>>("api/Fornitori/GetAll/N") ?? new List<Fornitore>();
            ArrayFornitori = ListaFornitori ?? new List<Fornitore>();
            // For example, "EDIT|F001|'A123'" gives the parts "EDIT", "F001" and "'A123'".
            string[] array_param = ParameterID.Split("|");
            // This runs outside the try block, so a ParameterID without a "|" throws
            // IndexOutOfRangeException out of initialisation rather than reaching the error
            // dialog.
            CodiceFornitoreFilter = array_param[1];
            // Any first part other than the exact string "NEW" is treated as an edit request.
            if (array_param[0] != "NEW")
            {
                try
                {
                    #region novita .Net9 - Modifiche per nuova tabella RK!
                    // Strips single quotes, e.g. "'A123'" becomes "A123". The stripped value is
                    // used both in the request URL and in the ID comparison below, and a missing
                    // third part throws here and is caught.
                    array_param[2] = array_param[2].Replace("'", "");
                    #endregion
                    // A null response body becomes a blank Articolo, which then fails the ID match
                    // and falls into add mode.
                    var ArticoloEdit = await Http.GetFromJsonAsync<Articolo>("api/Articoli/" + array_param[2]) ?? new Articolo();
                    #region novita .Net9 - Modifiche per nuova tabella RK!
                    // Edit mode is entered only on an exact, case-sensitive match between the
                    // returned ID and the requested one.
                    if (ArticoloEdit.ID == array_param[2])
                    {
                        fAddRecord = false;
                        SelectedRK = new Articolo();
                        ArticoloEdit.CopyPropertiesTo<Articolo, Articolo>(SelectedRK);
                    }
                    else
                    {
                        // Unlike the NEW branch, this blank record gets no supplier and no PzConf
                        // default.
                        SelectedRK = new Articolo();
                        fAddRecord = true;
                    }
                    #endregion
                }
                catch (Exception e)
                {
                    // Any failure in the fetch path ends here, including HTTP errors,
                    // deserialisation errors and a missing ID part. The message is shown in the
                    // dialog on the next render, and the page continues in add mode with an empty
                    // record.
                    var msg = e.Message;
                    MsgError = "Errore lettura Articolo: " + msg;
                    ErrorDialogVisibility = true;
                    SelectedRK = new Articolo();
                    fAddRecord = true;
                }
            }
            else
            {
                SelectedRK = new Articolo();
                fAddRecord = true;
                #region novita .Net9 - Modifiche per nuova tabella RK!
                // The new record takes the supplier code from the route, and PzConf 1 lets the
                // PzConf rule pass if the user leaves it unchanged.
                SelectedRK.Fornitore = CodiceFornitoreFilter;
                SelectedRK.PzConf = 1;
                #endregion
            }
            // Triggers a re-render now that SelectedRK is set, which replaces the spinner with the
            // form.
            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Copies the user's token, code, name and role from static MauiProgram properties into
        /// this page.
        /// </summary>
        protected void SetHttpTokenAndDb()
        {
            // Clear removes every default header on this client, not only Authorization, before
            // the bearer header is added again.
            this.Http.DefaultRequestHeaders.Clear();
            this.Http.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("bearer", MauiProgram.UserToken);
            this.CodiceUtente = MauiProgram.Codice;
            this.UserName = MauiProgram.UserName;
            this.UserRole = MauiProgram.UserRole;
        }
        #endregion

        /// <summary>
        /// Returns to the article list filtered by the supplier code taken from the route.
        /// </summary>
        private void onBackPageClick(MouseEventArgs args)
        {
            #region novita .Net9 - Modifiche per nuova tabella RK!
            this.NavManager.NavigateTo("articoli/" + CodiceFornitoreFilter);
            #endregion
        }

        #region Gestione Form Registrazioni
        /// <summary>
        /// Takes no action, so a failed validation leaves the record and the page as they are.
        /// </summary>
        public void OnInvalidSubmitHandler()
        {
        }
        // dopo validazione inserra record e torna indietro di pagina!
        private async void onValidSubmitHandler()
        {
            #region novita .Net9 - Modifiche per nuova tabella RK!
            // Reset first so that an error from an earlier attempt does not stop the navigation
            // after a successful save.
            MsgError = "";
            // Derived fields are filled just before saving: cost equals price (PrezzoBase 12.50
            // gives CostoBase 12.50), and the second unit copies the first with operator "M" and
            // coefficient 1.
            SelectedRK.CostoBase = SelectedRK.PrezzoBase;
            SelectedRK.IDUm2 = SelectedRK.IDUm1;
            SelectedRK.OpUM1UM2 = "M";
            SelectedRK.CoeffUM1UM2 = 1;
            // The mode chosen during initialisation selects POST for a new record or PUT for an
            // existing one.
            if (fAddRecord)
            {
                try
                {
                    // A non-success status code and a thrown exception both produce the same
                    // message, which includes the record's description.
                    var response = await this.Http.PostAsJsonAsync<Articolo>("api/Articoli", SelectedRK);
                    if (!response.IsSuccessStatusCode) MsgError = "Errore immissione Articolo: " + SelectedRK.Descrizione;
                }
                catch (Exception)
                {
                    MsgError = "Errore immissione Articolo: " + SelectedRK.Descrizione;
                }
            }
            else
            {
                try
                {
                    // The PUT URL is built from SelectedRK.ID as it is now in the form, because
                    // the ID field stays editable in edit mode.
                    var response = await this.Http.PutAsJsonAsync<Articolo>("api/Articoli/" + SelectedRK.ID, SelectedRK);
                    if (!response.IsSuccessStatusCode) MsgError = "Errore aggiornamento Articolo: " + SelectedRK.Descrizione;
                }
                catch (Exception)
                {
                    MsgError = "Errore aggiornamento Articolo: " + SelectedRK.Descrizione;
                }
            }
            // On error the page stays open with the dialog shown; on success it returns to the
            // list.
            if (MsgError != "")
            {
                ErrorDialogVisibility = true;
                // The handler is async void, so the render that the event callback triggers on its
                // own happens at the first await, before the response arrives. This call
                // re-renders once MsgError is known so the dialog actually opens.
                StateHasChanged();
            }
            else
            {
                this.NavManager.NavigateTo("articoli/" + CodiceFornitoreFilter);
            }
            #endregion
        }

        /// <summary>
        /// Only hides the dialog; the render that follows the button's event callback applies the
        /// change, and the form keeps its current values.
        /// </summary>
        private void ErrorDlgOKButtonClick()
        {
            ErrorDialogVisibility = false;
            return;
        }

        #endregion

        #region LAYOUT PAGINA
        /// <summary>
        /// The page markup is built by hand. Each sequence number is a fixed literal tied to one
        /// source position and must stay unique and constant, because Blazor's diffing uses these
        /// numbers to match frames between renders.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Anagrafica Articolo")));
            builder.CloseComponent();
            // True only before OnInitializedAsync assigns SelectedRK, i.e. while the supplier list
            // or article is still loading.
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
                // Both header branches have the same back button; the edit branch also shows the
                // article's current description.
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
                    builder.AddComponentParameter(24, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onBackPageClick));
                    builder.CloseComponent();
                    builder.CloseElement();
                    builder.AddMarkupContent(25, "\r\n            ");
                    builder.AddMarkupContent(26, "<div class=\"col-10 d-flex justify-content-center \"><h2> Aggiungi nuovo Articolo</h2></div>");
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
                    builder.AddMarkupContent(37, "\r\n            ");
                    builder.OpenElement(38, "div");
                    builder.AddAttribute(39, "class", "col-10 d-flex justify-content-center ");
                    builder.OpenElement(40, "h2");
                    builder.AddContent(41, " Modifica dati Articolo ");
                    // Added as text content, so the description is rendered escaped rather than
                    // parsed as markup.
                    builder.AddContent(42, SelectedRK.Descrizione);
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                }
                builder.OpenElement(43, "div");
                builder.AddAttribute(44, "class", "row");
                builder.OpenElement(45, "div");
                builder.AddAttribute(46, "class", "col-md-12");
                // The tab's whole content comes from BuildTabs, which in turn holds the data form.
                builder.OpenComponent<SfTab>(47);
                builder.AddAttribute(48, "ChildContent", (RenderFragment)BuildTabs);
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();
            }
            // The dialog is outside the if/else, so it is rendered in every state, including while
            // the spinner shows.
            builder.OpenComponent<SfDialog>(199);
            builder.AddComponentParameter(200, "Width", "50%");
            builder.AddComponentParameter(201, "Height", "50%");
            builder.AddComponentParameter(202, "IsModal", true);
            builder.AddComponentParameter(203, "Visible", ErrorDialogVisibility);
            // Keeps the field in sync when the dialog closes itself, so a later render does not
            // reopen it with a stale true.
            builder.AddComponentParameter(204, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => ErrorDialogVisibility = value));
            builder.AddAttribute(205, "ChildContent", (RenderFragment)(dialog =>
            {
                dialog.OpenComponent<DialogTemplates>(206);
                dialog.AddAttribute(207, "Header", (RenderFragment)(header => header.AddContent(208, " Attenzione ")));
                dialog.AddAttribute(209, "Content", (RenderFragment)(content =>
                {
                    content.OpenElement(210, "div");
                    // Shows whatever MsgError holds, from initialisation or from the last submit.
                    content.AddContent(211, MsgError);
                    content.CloseElement();
                }));
                dialog.CloseComponent();
                dialog.AddMarkupContent(212, "\r\n    ");
                dialog.OpenComponent<DialogButtons>(213);
                dialog.AddAttribute(214, "ChildContent", (RenderFragment)(buttons =>
                {
                    buttons.OpenComponent<DialogButton>(215);
                    buttons.AddComponentParameter(216, "Content", "OK");
                    buttons.AddComponentParameter(217, "IsPrimary", true);
                    // The OK button hides the dialog through ErrorDlgOKButtonClick.
                    buttons.AddComponentParameter(218, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ErrorDlgOKButtonClick));
                    buttons.CloseComponent();
                }));
                dialog.CloseComponent();
                dialog.AddMarkupContent(219, "\r\n    ");
                dialog.OpenComponent<DialogAnimationSettings>(220);
                dialog.AddComponentParameter(221, "Effect", DialogEffect.None);
                dialog.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Builds one tab, "Dati Anagrafici", with previous/next animations turned off, and takes
        /// its content from BuildDataForm.
        /// </summary>
        private void BuildTabs(RenderTreeBuilder tab)
        {
            tab.OpenComponent<TabAnimationSettings>(49);
            tab.AddAttribute(50, "ChildContent", (RenderFragment)(animation =>
            {
                animation.OpenComponent<TabAnimationPrevious>(51);
                animation.AddComponentParameter(52, "Effect", AnimationEffect.None);
                animation.CloseComponent();
                animation.AddMarkupContent(53, "\r\n                    ");
                animation.OpenComponent<TabAnimationNext>(54);
                animation.AddComponentParameter(55, "Effect", AnimationEffect.None);
                animation.CloseComponent();
            }));
            tab.CloseComponent();
            tab.AddMarkupContent(56, "\r\n                ");
            tab.OpenComponent<TabItems>(57);
            tab.AddAttribute(58, "ChildContent", (RenderFragment)(items =>
            {
                items.OpenComponent<TabItem>(59);
                items.AddAttribute(60, "ChildContent", (RenderFragment)(item =>
                {
                    item.OpenComponent<TabHeader>(61);
                    item.AddComponentParameter(62, "Text", "Dati Anagrafici");
                    item.CloseComponent();
                }));
                // ContentTemplate holds the tab body, which is the whole data form.
                items.AddAttribute(63, "ContentTemplate", (RenderFragment)BuildDataForm);
                items.CloseComponent();
            }));
            tab.CloseComponent();
        }

        /// <summary>
        /// Binds the Syncfusion data form to the same SelectedRK instance that the submit handler
        /// changes and sends. It uses a 12-column grid, attaches the FluentValidation rules, and
        /// adds a "Registra" button.
        /// </summary>
        private void BuildDataForm(RenderTreeBuilder form)
        {
            form.OpenComponent<SfDataForm>(64);
            form.AddComponentParameter(65, "Model", SelectedRK);
            form.AddComponentParameter(66, "ColumnCount", 12);
            form.AddComponentParameter(67, "ColumnSpacing", "10px");
            // A valid submit runs onValidSubmitHandler, which saves the record and then navigates
            // or shows the error dialog.
            form.AddComponentParameter(68, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, onValidSubmitHandler));
            form.AddComponentParameter(69, "OnInvalidSubmit", EventCallback.Factory.Create<EditContext>(this, OnInvalidSubmitHandler));
            form.AddComponentParameter(70, "ButtonsAlignment", default(FormButtonsAlignment));
            form.AddAttribute(71, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent<FormValidator>(72);
                content.AddAttribute(73, "ChildContent", (RenderFragment)(validator =>
                {
                    validator.OpenComponent<Blazored.FluentValidation.FluentValidationValidator>(74);
                    // Passes the page's validator instance to the FluentValidation component so
                    // that the rules in FluentValidator take part in the form's validation.
                    validator.AddComponentParameter(75, "Validator", (IValidator?)ArticoloValidation);
                    validator.CloseComponent();
                }));
                content.CloseComponent();
                content.AddMarkupContent(76, "\r\n                                ");
                content.OpenComponent<FormItems>(77);
                content.AddAttribute(78, "ChildContent", (RenderFragment)BuildFormItems);
                content.CloseComponent();
                content.AddMarkupContent(193, "\r\n                                ");
                content.OpenComponent<FormButtons>(194);
                content.AddAttribute(195, "ChildContent", (RenderFragment)(buttons =>
                {
                    buttons.OpenComponent<SfButton>(196);
                    buttons.AddAttribute(197, "ChildContent", (RenderFragment)(text => text.AddContent(198, "Registra")));
                    buttons.CloseComponent();
                }));
                content.CloseComponent();
            }));
            form.CloseComponent();
        }

        /// <summary>
        /// Column spans add up to 12 on each row: 3+9 for code and description, 12 for supplier,
        /// 4+4+4 for unit, VAT and pieces, and 3+3+3+3 for price and the three discounts. Items
        /// without a template leave the editor to the data form, while templated items bind
        /// manually with Value, ValueChanged and ValueExpression.
        /// </summary>
        private void BuildFormItems(RenderTreeBuilder items)
        {
            items.OpenComponent<FormItem>(79);
            items.AddComponentParameter(80, "Field", "ID");
            items.AddComponentParameter(81, "LabelText", "Codice:");
            items.AddComponentParameter(82, "ColumnSpan", 3);
            items.CloseComponent();
            items.AddMarkupContent(83, "\r\n                                    ");
            items.OpenComponent<FormItem>(84);
            items.AddComponentParameter(85, "Field", "Descrizione");
            items.AddComponentParameter(86, "LabelText", "Descrizione:");
            items.AddComponentParameter(87, "ColumnSpan", 9);
            items.CloseComponent();
            items.AddMarkupContent(88, "\r\n                                    ");
            items.OpenComponent<FormItem>(89);
            items.AddComponentParameter(90, "Field", "Fornitore");
            items.AddComponentParameter(91, "ColumnSpan", 12);
            items.AddAttribute(92, "ChildContent", (RenderFragment)(item =>
            {
                item.OpenComponent<Syncfusion.Blazor.DataForm.Template>(93);
                item.AddAttribute(94, "ChildContent", (RenderFragment)(template =>
                {
                    template.AddMarkupContent(95, "<label class=\"e-form-label\">Fornitore Abituale:</label>\r\n                                            ");
                    // Stores the supplier's Codice in Articolo.Fornitore and shows its
                    // RagioneSociale. The Contains filter and virtualization help with long
                    // supplier lists.
                    template.OpenComponent<SfDropDownList<string, Fornitore>>(96);
                    template.AddComponentParameter(97, "EnableVirtualization", true);
                    template.AddComponentParameter(98, "AllowFiltering", true);
                    template.AddComponentParameter(99, "FilterType", Syncfusion.Blazor.DropDowns.FilterType.Contains);
                    template.AddComponentParameter(100, "Placeholder", "Seleziona Fornitore");
                    template.AddComponentParameter(101, "DataSource", ArrayFornitori);
                    template.AddComponentParameter(102, "Value", SelectedRK!.Fornitore);
                    template.AddComponentParameter(103, "ValueChanged", EventCallback.Factory.Create<string>(this, value => SelectedRK!.Fornitore = value));
                    // ValueExpression identifies the bound property, so validation messages for
                    // Fornitore are linked to this dropdown.
                    template.AddComponentParameter(104, "ValueExpression", (Expression<Func<string>>)(() => SelectedRK!.Fornitore));
                    template.AddAttribute(105, "ChildContent", (RenderFragment)(fields =>
                    {
                        fields.OpenComponent<DropDownListFieldSettings>(106);
                        fields.AddComponentParameter(107, "Value", "Codice");
                        fields.AddComponentParameter(108, "Text", "RagioneSociale");
                        fields.CloseComponent();
                    }));
                    template.CloseComponent();
                }));
                item.CloseComponent();
            }));
            items.CloseComponent();
            items.AddMarkupContent(109, "\r\n                                    ");
            items.OpenComponent<FormItem>(110);
            items.AddComponentParameter(111, "Field", "IDUm1");
            items.AddComponentParameter(112, "LabelText", "U.M:");
            items.AddComponentParameter(113, "ColumnSpan", 4);
            items.CloseComponent();
            items.AddMarkupContent(114, "\r\n                                    ");
            items.OpenComponent<FormItem>(115);
            items.AddComponentParameter(116, "Field", "IDTipoIVA");
            items.AddComponentParameter(117, "LabelText", "IVA:");
            items.AddComponentParameter(118, "ColumnSpan", 4);
            items.CloseComponent();
            items.AddMarkupContent(119, "\r\n                                    ");
            items.OpenComponent<FormItem>(120);
            items.AddComponentParameter(121, "Field", "PzConf");
            items.AddComponentParameter(122, "ColumnSpan", 4);
            items.AddAttribute(123, "ChildContent", (RenderFragment)(item =>
            {
                item.OpenComponent<Syncfusion.Blazor.DataForm.Template>(124);
                item.AddAttribute(125, "ChildContent", (RenderFragment)(template =>
                {
                    template.AddMarkupContent(126, "<label class=\"e-form-label\">Pz. x Conf:</label>\r\n                                            ");
                    // PzConf is bound as a double with a minimum of 0; the validator also requires
                    // it to be above 0.
                    template.OpenComponent<SfNumericTextBox<double>>(127);
                    template.AddComponentParameter(128, "Min", 0d);
                    template.AddComponentParameter(129, "Placeholder", "Pz. x Conf.");
                    template.AddComponentParameter(130, "Value", SelectedRK!.PzConf);
                    template.AddComponentParameter(131, "ValueChanged", EventCallback.Factory.Create<double>(this, value => SelectedRK!.PzConf = value));
                    template.AddComponentParameter(132, "ValueExpression", (Expression<Func<double>>)(() => SelectedRK!.PzConf));
                    template.CloseComponent();
                }));
                item.CloseComponent();
            }));
            items.CloseComponent();
            items.AddMarkupContent(133, "\r\n\r\n                                    ");
            items.OpenComponent<FormItem>(134);
            items.AddComponentParameter(135, "Field", "PrezzoBase");
            items.AddComponentParameter(136, "ColumnSpan", 3);
            items.AddAttribute(137, "ChildContent", (RenderFragment)(item =>
            {
                item.OpenComponent<Syncfusion.Blazor.DataForm.Template>(138);
                item.AddAttribute(139, "ChildContent", (RenderFragment)(template =>
                {
                    template.AddMarkupContent(140, "<label class=\"e-form-label\">Prezzo Base:</label>\r\n                                            ");
                    // "C2" shows the price as currency with two decimals, using the current
                    // culture.
                    template.OpenComponent<SfNumericTextBox<decimal>>(141);
                    template.AddComponentParameter(142, "Min", decimal.Zero);
                    template.AddComponentParameter(143, "Format", "C2");
                    template.AddComponentParameter(144, "Placeholder", "Prezzo Base");
                    template.AddComponentParameter(145, "Value", SelectedRK!.PrezzoBase);
                    template.AddComponentParameter(146, "ValueChanged", EventCallback.Factory.Create<decimal>(this, value => SelectedRK!.PrezzoBase = value));
                    template.AddComponentParameter(147, "ValueExpression", (Expression<Func<decimal>>)(() => SelectedRK!.PrezzoBase));
                    template.CloseComponent();
                }));
                item.CloseComponent();
            }));
            items.CloseComponent();
            items.AddMarkupContent(148, "\r\n\r\n                                    ");
            items.OpenComponent<FormItem>(149);
            // The three discount fields have no validation rules; each accepts any value from 0
            // up, shown with two decimals.
            items.AddComponentParameter(150, "Field", "ScontoBase1");
            items.AddComponentParameter(151, "ColumnSpan", 3);
            items.AddAttribute(152, "ChildContent", (RenderFragment)(item =>
            {
                item.OpenComponent<Syncfusion.Blazor.DataForm.Template>(153);
                item.AddAttribute(154, "ChildContent", (RenderFragment)(template =>
                {
                    template.AddMarkupContent(155, "<label class=\"e-form-label\">Sconto 1:</label>\r\n                                            ");
                    template.OpenComponent<SfNumericTextBox<decimal>>(156);
                    template.AddComponentParameter(157, "Min", decimal.Zero);
                    template.AddComponentParameter(158, "Format", "N2");
                    template.AddComponentParameter(159, "Placeholder", "Sconto 1");
                    template.AddComponentParameter(160, "Value", SelectedRK!.ScontoBase1);
                    template.AddComponentParameter(161, "ValueChanged", EventCallback.Factory.Create<decimal>(this, value => SelectedRK!.ScontoBase1 = value));
                    template.AddComponentParameter(162, "ValueExpression", (Expression<Func<decimal>>)(() => SelectedRK!.ScontoBase1));
                    template.CloseComponent();
                }));
                item.CloseComponent();
            }));
            items.CloseComponent();
            items.AddMarkupContent(163, "\r\n\r\n                                    ");
            items.OpenComponent<FormItem>(164);
            items.AddComponentParameter(165, "Field", "ScontoBase2");
            items.AddComponentParameter(166, "ColumnSpan", 3);
            items.AddAttribute(167, "ChildContent", (RenderFragment)(item =>
            {
                item.OpenComponent<Syncfusion.Blazor.DataForm.Template>(168);
                item.AddAttribute(169, "ChildContent", (RenderFragment)(template =>
                {
                    template.AddMarkupContent(170, "<label class=\"e-form-label\">Sconto 2:</label>\r\n                                            ");
                    template.OpenComponent<SfNumericTextBox<decimal>>(171);
                    template.AddComponentParameter(172, "Min", decimal.Zero);
                    template.AddComponentParameter(173, "Format", "N2");
                    template.AddComponentParameter(174, "Placeholder", "Sconto 2");
                    template.AddComponentParameter(175, "Value", SelectedRK!.ScontoBase2);
                    template.AddComponentParameter(176, "ValueChanged", EventCallback.Factory.Create<decimal>(this, value => SelectedRK!.ScontoBase2 = value));
                    template.AddComponentParameter(177, "ValueExpression", (Expression<Func<decimal>>)(() => SelectedRK!.ScontoBase2));
                    template.CloseComponent();
                }));
                item.CloseComponent();
            }));
            items.CloseComponent();
            items.AddMarkupContent(178, "\r\n                                    ");
            items.OpenComponent<FormItem>(179);
            items.AddComponentParameter(180, "Field", "ScontoBase3");
            items.AddComponentParameter(181, "ColumnSpan", 3);
            items.AddAttribute(182, "ChildContent", (RenderFragment)(item =>
            {
                item.OpenComponent<Syncfusion.Blazor.DataForm.Template>(183);
                item.AddAttribute(184, "ChildContent", (RenderFragment)(template =>
                {
                    template.AddMarkupContent(185, "<label class=\"e-form-label\">Sconto 3:</label>\r\n                                            ");
                    template.OpenComponent<SfNumericTextBox<decimal>>(186);
                    template.AddComponentParameter(187, "Min", decimal.Zero);
                    template.AddComponentParameter(188, "Format", "N2");
                    template.AddComponentParameter(189, "Placeholder", "Sconto 3");
                    template.AddComponentParameter(190, "Value", SelectedRK!.ScontoBase3);
                    template.AddComponentParameter(191, "ValueChanged", EventCallback.Factory.Create<decimal>(this, value => SelectedRK!.ScontoBase3 = value));
                    template.AddComponentParameter(192, "ValueExpression", (Expression<Func<decimal>>)(() => SelectedRK!.ScontoBase3));
                    template.CloseComponent();
                }));
                item.CloseComponent();
            }));
            items.CloseComponent();
        }
        #endregion
    }
    #endregion
}
