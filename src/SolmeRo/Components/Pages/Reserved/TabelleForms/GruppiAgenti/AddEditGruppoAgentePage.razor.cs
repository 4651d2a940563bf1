/*
 * Shows a form that adds or edits one GruppiAgenti record through the generic DatiGenerici web
 * API. OnInitializedAsync sets the bearer token and reads the route parameter. It then either
 * loads the record into SelectedRK in edit mode or starts an empty record in add mode. Until
 * SelectedRK is set, BuildRenderTree shows only a spinner. The data form edits SelectedRK in
 * place, and once DatoGenericoValidator passes, onValidSubmitHandler posts or puts it and returns
 * to the list page, or fills MsgError and opens the modal error dialog on failure.
 */
using System;
using FluentValidation;
using FluentValidation.Results;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using System.Threading.Tasks;
using System.Net.Http;
using System.Net.Http.Json;
using Blazored.FluentValidation;
using Syncfusion.Blazor;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.DataForm;
using Syncfusion.Blazor.Navigations;
using Syncfusion.Blazor.Popups;
using Syncfusion.Blazor.Spinner;
namespace SolmeRo.Components.Pages.Reserved.TabelleForms.GruppiAgenti
{
    /// <summary>
    /// The catch-all route parameter captures the rest of the path, slashes included, into
    /// ParameterID, which OnInitializedAsync then splits on '|'.
    /// </summary>
    [Layout(typeof(Layout.TabelleLayout))]
    [Route("/addeditgruppoagente/{*ParameterID}")]
    public class AddEditGruppoAgentePage : ComponentBase
    {
        [Inject]
        private IJSRuntime JS { get; set; }
        [Inject]
        private NavigationManager NavManager { get; set; }
        [Inject]
        private HttpClient Http { get; set; }
        [Parameter]
        public string ParameterID { get; set; } = String.Empty;
        /// <summary>
        /// One validator instance lives for the life of the page and is passed to
        /// FluentValidationValidator on every render.
        /// </summary>
        private DatoGenericoValidator DatoGenericoValidation = new DatoGenericoValidator();
        /// <summary>
        /// An empty string means the last save succeeded; any other text is shown in the error
        /// dialog and stops the return to the list.
        /// </summary>
        private String MsgError = "";
        /// <summary>
        /// These three user values are copied from MauiProgram by SetHttpTokenAndDb and are not
        /// read anywhere else in this page.
        /// </summary>
        public string UserRole { get; set; } = String.Empty;
        public string CodiceUtente { get; set; } = String.Empty;
        public string UserName { get; set; } = String.Empty;

        /// <summary>Copia del gruppo agenti</summary>
        /// <remarks>
        /// Riferimento al record del gruppo agenti
        /// </remarks>
        public Models.DatoGenerico SelectedRK { get; set; }

        /// <summary>
        /// Holds the Codice as it was loaded in edit mode and stays empty in add mode; the PUT path
        /// uses it as the record key.
        /// </summary>
        private string CodiceOriginale = String.Empty;

        /// <summary>
        /// Stays true unless OnInitializedAsync finds a matching record; it picks the heading and
        /// chooses between POST and PUT on save.
        /// </summary>
        public bool fAddRecord = true;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sequence numbers are fixed literals, one per code location. This lets the renderer
            // match elements between renders, which is why the add and edit branches use separate
            // number ranges.
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Anagrafica Gruppo Agenti")));
            builder.CloseComponent();

            // SelectedRK stays null until OnInitializedAsync assigns it, so the spinner covers the
            // time spent fetching the record.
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
                // Both branches render the same back button; only the heading differs, and in edit
                // mode the heading also shows the loaded Descrizione.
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
                    // The back button navigates to the list without saving, so any edits held in
                    // SelectedRK are dropped.
                    builder.AddComponentParameter(24, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onBackPageClick));
                    builder.CloseComponent();
                    builder.CloseElement();
                    builder.AddMarkupContent(25, "\r\n            ");
                    builder.AddMarkupContent(26, "<div class=\"col-10 d-flex justify-content-center \"><h2> Aggiungi nuovo Gruppo Agenti</h2></div>");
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
                    builder.AddContent(41, " Modifica dati Gruppo Agenti ");
                    builder.AddContent(42, SelectedRK.Descrizione);
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                }

                builder.OpenElement(43, "div");
                builder.AddAttribute(44, "class", "row");
                builder.OpenElement(45, "div");
                builder.AddAttribute(46, "class", "col-md-12");
                // A tab control with a single item. Previous and next animations are both set to
                // None, so the tab appears without an effect.
                builder.OpenComponent<SfTab>(47);
                builder.AddAttribute(48, "ChildContent", (RenderFragment)(tab =>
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
                        items.AddAttribute(60, "ChildContent", (RenderFragment)(header =>
                        {
                            header.OpenComponent<TabHeader>(61);
                            header.AddComponentParameter(62, "Text", "Dati Anagrafici");
                            header.CloseComponent();
                        }));
                        items.AddAttribute(63, "ContentTemplate", (RenderFragment)(content =>
                        {
                            content.OpenComponent<SfDataForm>(64);
                            // The form binds straight to SelectedRK, so the submit handler finds
                            // the edited values in that object with no separate copy step.
                            content.AddComponentParameter(65, "Model", SelectedRK);
                            // The grid has 12 columns: Codice spans 4 and Descrizione spans 8, so
                            // the two fields fill one row.
                            content.AddComponentParameter(66, "ColumnCount", 12);
                            content.AddComponentParameter(67, "ColumnSpacing", "10px");
                            // The FormValidator below decides which of the two callbacks fires
                            // when the form is submitted.
                            content.AddComponentParameter(68, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, onValidSubmitHandler));
                            content.AddComponentParameter(69, "OnInvalidSubmit", EventCallback.Factory.Create<EditContext>(this, OnInvalidSubmitHandler));
                            content.AddComponentParameter(70, "ButtonsAlignment", FormButtonsAlignment.Left);
                            content.AddAttribute(71, "ChildContent", (RenderFragment)(form =>
                            {
                                form.OpenComponent<FormValidator>(72);
                                form.AddAttribute(73, "ChildContent", (RenderFragment)(validator =>
                                {
                                    validator.OpenComponent<FluentValidationValidator>(74);
                                    // The cast matches the IValidator parameter type that
                                    // FluentValidationValidator expects.
                                    validator.AddComponentParameter(75, "Validator", (IValidator)DatoGenericoValidation);
                                    validator.CloseComponent();
                                }));
                                form.CloseComponent();
                                form.AddMarkupContent(76, "\r\n                                ");
                                form.OpenComponent<FormItems>(77);
                                form.AddAttribute(78, "ChildContent", (RenderFragment)(fields =>
                                {
                                    fields.OpenComponent<FormItem>(79);
                                    fields.AddComponentParameter(80, "Field", "Codice");
                                    fields.AddComponentParameter(81, "LabelText", "Codice:");
                                    fields.AddComponentParameter(82, "ColumnSpan", (int?)4);
                                    fields.CloseComponent();
                                    fields.AddMarkupContent(83, "\r\n                                    ");
                                    fields.OpenComponent<FormItem>(84);
                                    fields.AddComponentParameter(85, "Field", "Descrizione");
                                    fields.AddComponentParameter(86, "LabelText", "Descrizione:");
                                    fields.AddComponentParameter(87, "ColumnSpan", (int?)8);
                                    fields.CloseComponent();
                                }));
                                form.CloseComponent();
                                form.AddMarkupContent(88, "\r\n                                ");
                                // Registra is the only button in the form's button area and has no
                                // click handler of its own, so saving runs only through the form's
                                // submit callbacks.
                                form.OpenComponent<FormButtons>(89);
                                form.AddAttribute(90, "ChildContent", (RenderFragment)(buttons =>
                                {
                                    buttons.OpenComponent<SfButton>(91);
                                    buttons.AddAttribute(92, "ChildContent", (RenderFragment)(label => label.AddContent(93, "Registra")));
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

            // The error dialog sits outside the SelectedRK branches, so it is part of the tree in
            // every state, including while loading.
            builder.OpenComponent<SfDialog>(94);
            builder.AddComponentParameter(95, "Width", "50%");
            builder.AddComponentParameter(96, "Height", "50%");
            builder.AddComponentParameter(97, "IsModal", true);
            builder.AddComponentParameter(98, "Visible", ErrorDialogVisibility);
            // Writing back the dialog's own visibility changes keeps ErrorDialogVisibility in
            // step, so the next Visible value passed down matches what is on screen.
            builder.AddComponentParameter(99, "VisibleChanged", EventCallback.Factory.Create<bool>(this, (bool value) => { ErrorDialogVisibility = value; }));
            builder.AddAttribute(100, "ChildContent", (RenderFragment)(dialog =>
            {
                dialog.OpenComponent<DialogTemplates>(101);
                dialog.AddAttribute(102, "Header", (RenderFragment)(header => header.AddContent(103, " Attenzione ")));
                dialog.AddAttribute(104, "Content", (RenderFragment)(message =>
                {
                    message.OpenElement(105, "div");
                    // MsgError is read at render time, so the dialog shows whatever text the last
                    // failed save left there.
                    message.AddContent(106, MsgError);
                    message.CloseElement();
                }));
                dialog.CloseComponent();
                dialog.AddMarkupContent(107, "\r\n    ");
                dialog.OpenComponent<DialogButtons>(108);
                dialog.AddAttribute(109, "ChildContent", (RenderFragment)(buttons =>
                {
                    buttons.OpenComponent<DialogButton>(110);
                    buttons.AddComponentParameter(111, "Content", "OK");
                    buttons.AddComponentParameter(112, "IsPrimary", true);
                    // OK only hides the dialog; MsgError keeps its text until the next submit
                    // clears it.
                    buttons.AddComponentParameter(113, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ErrorDlgOKButtonClick));
                    buttons.CloseComponent();
                }));
                dialog.CloseComponent();
                dialog.AddMarkupContent(114, "\r\n    ");
                dialog.OpenComponent<DialogAnimationSettings>(115);
                dialog.AddComponentParameter(116, "Effect", DialogEffect.None);
                dialog.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>Inizializzazione della pagina</summary>
        /// <remarks>
        /// Inizializzazione della pagina con lettura del gruppo agenti dal db
        /// </remarks>
        protected override async Task OnInitializedAsync()
        {
            // The authorization header must be in place before the GET below is sent.
            SetHttpTokenAndDb();

            // For example, "x|'GruppiAgenti'|'A01'" splits into three parts. Once the quotes are
            // removed below, they lead to GET api/DatiGenerici/GruppiAgenti/A01; a first part of
            // exactly "NEW" (case-sensitive) skips the lookup.
            string[] array_param = ParameterID.Split("|");
            if (array_param[0] != "NEW")
            { 
                array_param[1] = array_param[1].Replace("'", "");
                array_param[2] = array_param[2].Replace("'", "");

                // A null JSON result is replaced by a new empty record, which then goes through
                // the same match check as any other result.
                Models.DatoGenerico tempDatoGenerico = await Http.GetFromJsonAsync<Models.DatoGenerico>($"api/DatiGenerici/" + array_param[1] + "/" + array_param[2]) ?? new Models.DatoGenerico();
                // Edit mode needs both the returned Tabella and the returned Codice to equal the
                // requested ones; any mismatch is treated as a new record.
                if (tempDatoGenerico.Tabella == array_param[1] && tempDatoGenerico.Codice == array_param[2])
                {
                    fAddRecord = false;
                    // The loaded code is kept aside so that the update targets this record even if
                    // the user changes the Codice field.
                    CodiceOriginale = tempDatoGenerico.Codice;
                    SelectedRK = new Models.DatoGenerico();
                    // The form gets its own DatoGenerico instance, filled from the fetched one
                    // through MapHelper.CopyPropertiesTo.
                    Helpers.MapHelper.CopyPropertiesTo<Models.DatoGenerico, Models.DatoGenerico>(tempDatoGenerico, SelectedRK);
                }
                else
                {
                    // When the lookup does not match, the page falls back to add mode, so saving
                    // will POST a new record instead of updating.
                    SelectedRK = new Models.DatoGenerico();
                    fAddRecord = true;
                }
            }
            else
            {
                SelectedRK = new Models.DatoGenerico();
                fAddRecord = true;
            }

            // Requests a render so that the form and heading replace the spinner as soon as
            // SelectedRK is set.
            await InvokeAsync(StateHasChanged);
        }

        protected void SetHttpTokenAndDb()
        {
            // Clear removes every default header on this HttpClient, not just Authorization,
            // before the bearer token is set again.
            Http.DefaultRequestHeaders.Clear();
            Http.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("bearer", MauiProgram.UserToken);
            CodiceUtente = MauiProgram.Codice;
            UserName = MauiProgram.UserName;
            UserRole = MauiProgram.UserRole;
        }
        private void onBackPageClick(MouseEventArgs args)
        {
            // Goes back to the list page by a relative address; false means the browser does not
            // force a full reload.
            NavManager.NavigateTo("gruppiagenti", false);
        }
        /// <summary>
        /// Trigger evento di submit non valido.
        /// </summary>       
        public void OnInvalidSubmitHandler()
        {
        }

        /// <summary>
        /// Trigger evento di submit valido. Salva le modifiche.
        /// </summary>
        public async void onValidSubmitHandler()
        {
        // Clearing the message first means a failure from an earlier attempt does not block
        // navigation after this save succeeds.
        MsgError = "";

            // fAddRecord, fixed during initialization, decides here whether the record is created
            // with POST or updated with PUT.
            if (fAddRecord) //Add
            {
                try
                {
                    // The table name is set on every add, so the new record is posted under
                    // GruppiAgenti whatever the model held before.
                    SelectedRK.Tabella = "GruppiAgenti";
                    var response = await Http.PostAsJsonAsync($"api/DatiGenerici", SelectedRK);
                
                    // A non-success status and a thrown exception produce the same message; the
                    // response body is not read.
                    if (!response.IsSuccessStatusCode)
                    {
                        MsgError = $"Errore immissione Gruppo: {SelectedRK.Descrizione}";
                    }
                }
                catch (Exception)
                {
                    MsgError = $"Errore immissione Gruppo: {SelectedRK.Descrizione}";
                }
            }
            else //Update
            {
                try
                {
                    // The path uses the Codice loaded with the record, so the request targets that
                    // record even if the code field is edited.
                    var response = await Http.PutAsJsonAsync($"api/DatiGenerici/"+SelectedRK.Tabella+"/"+CodiceOriginale, SelectedRK);
                    
                    if (!response.IsSuccessStatusCode)
                    {
                        MsgError = $"Errore aggiornamento Gruppo: {SelectedRK.Descrizione}";
                    }
                }
                catch (Exception)
                {
                    MsgError = $"Errore aggiornamento Gruppo : {SelectedRK.Descrizione}";
                }
            }

            // An empty MsgError is the only success signal that both branches share.
            if (MsgError != "")
            {
                ErrorDialogVisibility = true;
                // The handler is async void and is wrapped as a plain action, so the framework
                // renders when the first await is reached. Changes made after the HTTP call need
                // this explicit render to show the dialog.
                await InvokeAsync(StateHasChanged);
            }
            else
            {
                // On success the page leaves for the list, and the error dialog is never shown.
                NavManager.NavigateTo("gruppiagenti", false);
            }
        }
        /// <summary>
        /// Bound two ways to the dialog's Visible parameter; it is set true only by a failed save
        /// and false by OK or by the dialog itself.
        /// </summary>
        public bool ErrorDialogVisibility = false;
        private void ErrorDlgOKButtonClick()
        {
            ErrorDialogVisibility = false;
        }

        /// <summary>
        /// Validatore del record.
        /// </summary>
        public class DatoGenericoValidator : AbstractValidator<Models.DatoGenerico>
        {
            /// <summary>
            /// These rules run when the form is submitted, and their result decides between the
            /// valid and invalid submit callbacks.
            /// </summary>
            public DatoGenericoValidator()
            {
                // Each WithMessage applies only to the rule right before it, so NotEmpty reports
                // the library's default message, while MinimumLength(1) and MaximumLength(50) use
                // the texts given here.
                RuleFor(DatoGenerico => DatoGenerico.Codice).NotEmpty()
                    .MinimumLength(1).WithMessage("Il Codice non deve essere vuoto")
                 .MaximumLength(50).WithMessage("Il Codice non deve eccedere i 50 caratteri");

                // Descrizione must be non-empty and between 3 and 4000 characters long, so for
                // example "abc" passes the length checks.
                RuleFor(DatoGenerico => DatoGenerico.Descrizione).NotEmpty()
                    .MinimumLength(3).WithMessage("La Descrizione deve essere piu lunga di 3 caratteri")
                 .MaximumLength(4000).WithMessage("La Descrizione non deve eccedere i 4000 caratteri");

            }
        }

        public int ActiveTab = 0;

    }
}
