/*
 * A Blazor page that adds or edits one customer category record, with a code (Codice) and a
 * description (Descrizione), through the api/CategorieClienti REST endpoints. OnInitializedAsync
 * first sets the bearer token on the injected HttpClient. It then splits ParameterID on '|' and
 * either starts an empty record or loads the requested one, choosing edit mode only when the
 * returned Codice matches the requested code. BuildRenderTree shows a spinner while SelectedRK is
 * null, then a header, a single tab holding the form from BuildDataForm, and a modal error dialog.
 * A valid submit POSTs or PUTs SelectedRK according to fAddRecord, then either shows the error
 * dialog or navigates back to the category list.
 */
using Blazored.FluentValidation;
using SolmeRo.Components.Layout;
using SolmeRo.Helpers;
using Models;
using FluentValidation;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using System.Net.Http.Json;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor;
using Syncfusion.Blazor.DataForm;
using Syncfusion.Blazor.Navigations;
using Syncfusion.Blazor.Popups;
using Syncfusion.Blazor.Spinner;


namespace SolmeRo.Components.Pages.Reserved.TabelleForms.CategorieClienti
{
    /// <summary>
    /// The catch-all {*ParameterID} route accepts the whole remaining path, which
    /// OnInitializedAsync reads as "NEW" or as a prefix and a quoted code separated by '|'; for
    /// example "x|'C01'" requests record C01.
    /// </summary>
    [Layout(typeof(TabelleLayout))]
    [Route("/addeditcategoriaclienti/{*ParameterID}")]
    public class AddEditCategoriaClientiPage : ComponentBase
    {
        [Inject] private IJSRuntime JS { get; set; } = default!;
        [Inject] private NavigationManager NavManager { get; set; } = default!;
        [Inject] private HttpClient Http { get; set; } = default!;
        [Parameter] public string ParameterID { get; set; } = string.Empty;

        // Fluent validation
        private CategoriaClientiValidator CategoriaClientiValidation = new CategoriaClientiValidator();

        /// <summary>
        /// An empty string means no error: onValidSubmitHandler clears it first and compares
        /// against "" to decide between showing the dialog and navigating away.
        /// </summary>
        private string MsgError = "";              // Errori in dialog
        public string UserRole { get; set; } = string.Empty;
        public string CodiceUtente { get; set; } = string.Empty;
        public string UserName { get; set; } = string.Empty;
        /// <summary>
        /// Set in OnInitializedAsync; it picks the header text in BuildRenderTree and POST versus
        /// PUT in onValidSubmitHandler.
        /// </summary>
        public bool fAddRecord = true;             // true=Add - false=Edit
        /// <summary>
        /// Bound two-way to the error SfDialog through Visible and VisibleChanged.
        /// </summary>
        public bool ErrorDialogVisibility = false;  // Error dialog visibilita

        public int ActiveTab = 0;  // non + usato
        /// <summary>
        /// Stays null until OnInitializedAsync assigns it, and BuildRenderTree uses that null to
        /// show the spinner; afterwards SfDataForm edits this instance in place, so at submit it
        /// holds the user's values.
        /// </summary>
        public Models.CategoriaClienti SelectedRK { get; set; }


        // Layout pagina
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sequence numbers are fixed literals so the renderer can match frames between
            // renders; each source position must keep its own number, but gaps are allowed.
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Anagrafica Categoria Clienti")));
            builder.CloseComponent();

            // First render happens before the awaited fetch completes, so this branch is what the
            // user sees while loading.
            if (SelectedRK == null)
            {
                // Lettura dati in corso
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
                // Intestazione con pulsante Back
                builder.OpenElement(15, "div");
                builder.AddAttribute(16, "class", "row");
                builder.OpenElement(17, "div");
                builder.AddAttribute(18, "class", "col-2");
                builder.OpenComponent<SfButton>(19);
                builder.AddComponentParameter(20, "title", "Back");
                builder.AddComponentParameter(21, "IconCss", "fa fa-arrow-left");
                builder.AddComponentParameter(22, "CssClass", "e-small e-round mb-2");
                builder.AddComponentParameter(23, "IsPrimary", true);
                // The callback is created with this page as receiver, so the page re-renders after
                // the click is handled.
                builder.AddComponentParameter(24, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onBackPageClick));
                builder.CloseComponent();
                builder.CloseElement();
                // Add mode shows a fixed title; edit mode appends the loaded record's Descrizione
                // to the title.
                if (fAddRecord)
                {
                    builder.AddMarkupContent(25, "<div class=\"col-10 d-flex justify-content-center \"><h2> Aggiungi nuova Categoria Clienti</h2></div>");
                }
                else
                {
                    builder.OpenElement(26, "div");
                    builder.AddAttribute(27, "class", "col-10 d-flex justify-content-center ");
                    builder.OpenElement(28, "h2");
                    builder.AddContent(29, " Modifica dati Categoria Clienti ");
                    builder.AddContent(30, SelectedRK.Descrizione);
                    builder.CloseElement();
                    builder.CloseElement();
                }
                builder.CloseElement();

                // Tab con form dati
                builder.OpenElement(43, "div");
                builder.AddAttribute(44, "class", "row");
                builder.OpenElement(45, "div");
                builder.AddAttribute(46, "class", "col-md-12");
                // A single tab with animations disabled; its content comes from BuildDataForm.
                builder.OpenComponent<SfTab>(47);
                builder.AddAttribute(48, "ChildContent", (RenderFragment)(tab =>
                {
                    tab.OpenComponent<TabAnimationSettings>(49);
                    tab.AddAttribute(50, "ChildContent", (RenderFragment)(animation =>
                    {
                        animation.OpenComponent<TabAnimationPrevious>(51);
                        animation.AddComponentParameter(52, "Effect", AnimationEffect.None);
                        animation.CloseComponent();
                        animation.OpenComponent<TabAnimationNext>(54);
                        animation.AddComponentParameter(55, "Effect", AnimationEffect.None);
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
                        // The method group is cast to RenderFragment, so BuildDataForm runs at
                        // each render and reads the current SelectedRK.
                        items.AddAttribute(63, "ContentTemplate", (RenderFragment)BuildDataForm);
                        items.CloseComponent();
                    }));
                    tab.CloseComponent();
                }));
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();
            }

            // Dialog errori
            builder.OpenComponent<SfDialog>(94);
            builder.AddComponentParameter(95, "Width", "50%");
            builder.AddComponentParameter(96, "Height", "50%");
            builder.AddComponentParameter(97, "IsModal", true);
            builder.AddComponentParameter(98, "Visible", ErrorDialogVisibility);
            // Writes back into ErrorDialogVisibility when the dialog closes itself, keeping the
            // field in step with the dialog's real state.
            builder.AddComponentParameter(99, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => ErrorDialogVisibility = value));
            builder.AddAttribute(100, "ChildContent", (RenderFragment)(dialog =>
            {
                dialog.OpenComponent<DialogTemplates>(101);
                dialog.AddAttribute(102, "Header", (RenderFragment)(header => header.AddContent(103, " Attenzione ")));
                dialog.AddAttribute(104, "Content", (RenderFragment)(content =>
                {
                    content.OpenElement(105, "div");
                    // MsgError is read at render time, so the dialog shows whatever message
                    // onValidSubmitHandler set before re-rendering.
                    content.AddContent(106, MsgError);
                    content.CloseElement();
                }));
                dialog.CloseComponent();
                dialog.OpenComponent<DialogButtons>(108);
                dialog.AddAttribute(109, "ChildContent", (RenderFragment)(buttons =>
                {
                    buttons.OpenComponent<DialogButton>(110);
                    buttons.AddComponentParameter(111, "Content", "OK");
                    buttons.AddComponentParameter(112, "IsPrimary", true);
                    buttons.AddComponentParameter(113, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ErrorDlgOKButtonClick));
                    buttons.CloseComponent();
                }));
                dialog.CloseComponent();
                dialog.OpenComponent<DialogAnimationSettings>(115);
                dialog.AddComponentParameter(116, "Effect", DialogEffect.None);
                dialog.CloseComponent();
            }));
            builder.CloseComponent();
        }



        // Form dati Categoria Clienti
        private void BuildDataForm(RenderTreeBuilder form)
        {
            form.OpenComponent<SfDataForm>(64);
            // The model is passed as object; SfDataForm binds its fields to SelectedRK's
            // properties directly, not to a copy.
            form.AddComponentParameter(65, "Model", (object)SelectedRK);
            form.AddComponentParameter(66, "ColumnCount", 12);
            form.AddComponentParameter(67, "ColumnSpacing", "10px");
            // OnValidSubmit runs only after the FluentValidation rules below pass; otherwise
            // OnInvalidSubmit runs.
            form.AddComponentParameter(68, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, onValidSubmitHandler));
            form.AddComponentParameter(69, "OnInvalidSubmit", EventCallback.Factory.Create<EditContext>(this, OnInvalidSubmitHandler));
            form.AddComponentParameter(70, "ButtonsAlignment", FormButtonsAlignment.Left);
            form.AddAttribute(71, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent<FormValidator>(72);
                content.AddAttribute(73, "ChildContent", (RenderFragment)(validator =>
                {
                    validator.OpenComponent<FluentValidationValidator>(74);
                    // Supplies the nested CategoriaClientiValidator rules to the form's
                    // validation.
                    validator.AddComponentParameter(75, "Validator", (IValidator)CategoriaClientiValidation);
                    validator.CloseComponent();
                }));
                content.CloseComponent();

                content.OpenComponent<FormItems>(77);
                content.AddAttribute(78, "ChildContent", (RenderFragment)(items =>
                {
                    items.OpenComponent<FormItem>(79);
                    // Field names must match property names on Models.CategoriaClienti; the spans
                    // 4 and 8 add up to the form's ColumnCount of 12, so both fields share one
                    // row.
                    items.AddComponentParameter(80, "Field", "Codice");
                    items.AddComponentParameter(81, "LabelText", "Codice:");
                    items.AddComponentParameter(82, "ColumnSpan", (int?)4);
                    items.CloseComponent();
                    items.OpenComponent<FormItem>(84);
                    items.AddComponentParameter(85, "Field", "Descrizione");
                    items.AddComponentParameter(86, "LabelText", "Descrizione:");
                    items.AddComponentParameter(87, "ColumnSpan", (int?)8);
                    items.CloseComponent();
                }));
                content.CloseComponent();

                content.OpenComponent<FormButtons>(89);
                content.AddAttribute(90, "ChildContent", (RenderFragment)(buttons =>
                {
                    buttons.OpenComponent<SfButton>(91);
                    buttons.AddAttribute(92, "ChildContent", (RenderFragment)(label => label.AddContent(93, "Registra")));
                    buttons.CloseComponent();
                }));
                content.CloseComponent();
            }));
            form.CloseComponent();
        }


        protected override async Task OnInitializedAsync()
        {
            //Token e db
            SetHttpTokenAndDb();

            // The first element chooses between new and existing; the second, present only for
            // existing records, is the code.
            string[] array_param = ParameterID.Split('|');


            // The comparison is exact and case-sensitive, so only "NEW" selects add mode here.
            if (array_param[0] != "NEW")
            {
                // passato un record da modificare
                array_param[1] = array_param[1].Replace("'", "");
                // A null body or an error status becomes an empty model, so its Codice will not
                // match the requested code and the page falls through to add mode.
                Models.CategoriaClienti recordAttuale;
                try
                {
                    // Exceptions other than HttpRequestException, such as a JSON deserialization
                    // error, are not caught here and leave OnInitializedAsync.
                    recordAttuale = (await Http.GetFromJsonAsync<Models.CategoriaClienti>("api/CategorieClienti/" + array_param[1]))
                        ?? new Models.CategoriaClienti();
                }
                catch (HttpRequestException)
                {
                    recordAttuale = new Models.CategoriaClienti();
                }

                // Exact string match: requesting "C01" and receiving Codice "C01" gives edit mode,
                // while "c01" would not.
                if (recordAttuale.Codice == array_param[1])
                {
                    fAddRecord = false;
                    // SelectedRK is a fresh instance filled from recordAttuale, so form edits
                    // never touch the object the HTTP call returned.
                    SelectedRK = new Models.CategoriaClienti();
                    // Copia dati in SelectedRK
                    MapHelper.CopyPropertiesTo(recordAttuale, SelectedRK);
                }
                else
                {
                    // record 'letto ' non congruente - eseguo add
                    SelectedRK = new Models.CategoriaClienti();
                    fAddRecord = true;
                }
            }
            else
            {
                SelectedRK = new Models.CategoriaClienti();
                fAddRecord = true;
            }

            // Triggers a re-render after SelectedRK is assigned, replacing the spinner with the
            // header and form.
            await InvokeAsync(StateHasChanged);
        }



        // Set proprietà per chiamare controller check su db
        protected void SetHttpTokenAndDb()
        {
            // Clearing all default headers before setting Authorization leaves the token as the
            // only default header on this client.
            Http.DefaultRequestHeaders.Clear();
            // The token comes from the static MauiProgram.UserToken and is sent with every later
            // request made through Http.
            Http.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("bearer", MauiProgram.UserToken);

            CodiceUtente = MauiProgram.Codice;
            UserName = MauiProgram.UserName;
            UserRole = MauiProgram.UserRole;
        }



        // Back to page  //
        private void onBackPageClick(Microsoft.AspNetCore.Components.Web.MouseEventArgs args)
        {
            // Passes forceLoad false and replace false, so Blazor navigates in-app and adds a
            // history entry.
            NavManager.NavigateTo($"categorieclienti", false, false);
        }



        // Handler invalid submit
        public void OnInvalidSubmitHandler()
        {
        }


        // Handler for valid submit
        public async void onValidSubmitHandler()
        {
            // Cleared so a message left over from an earlier failed submit does not block
            // navigation after a success.
            MsgError = "";

            // Add  
            if (fAddRecord == true)
            {
                try
                {
                    // add new CategoriaClienti  
                    HttpResponseMessage response = await Http.PostAsJsonAsync(
                                 "api/CategorieClienti", SelectedRK);

                    // A non-success status is turned into a message instead of an exception, so
                    // both failure paths end in the same dialog.
                    if (!response.IsSuccessStatusCode)
                    {
                        MsgError = "Errore immissione Categoria Clienti: " + SelectedRK.Descrizione;
                    }
                }
                catch (Exception)
                {
                    MsgError = "Errore immissione Categoria Clienti: " + SelectedRK.Descrizione;
                }
            }
            else
            {
                try
                {
                    // Update record CategoriaClienti    
                    HttpResponseMessage response = await Http.PutAsJsonAsync(
                                $"api/CategorieClienti/{SelectedRK.Codice}", SelectedRK);

                    if (!response.IsSuccessStatusCode)
                    {
                        MsgError = "Errore aggiornamento Categoria Clienti: " + SelectedRK.Descrizione;
                    }

                }
                catch (Exception)
                {
                    MsgError = "Errore aggiornamento Categoria Clienti : " + SelectedRK.Descrizione;
                }
            }

            // controllo errori
            if (MsgError != "")
            {
                ErrorDialogVisibility = true;
                await InvokeAsync(StateHasChanged);
            }
            else
            {
                // Back to categorieclienti
                NavManager.NavigateTo($"categorieclienti", false, false);
            }
        }

        //Dialog Error
        private void ErrorDlgOKButtonClick()
        {
            // Called through an EventCallback, so the page re-renders and passes Visible false to
            // the dialog.
            this.ErrorDialogVisibility = false;
        }


        // Regole di validazione Categoria Clienti
        public class CategoriaClientiValidator : AbstractValidator<Models.CategoriaClienti>
        {
            public CategoriaClientiValidator()
            {
                // NotEmpty rejects null, empty and whitespace-only codes with FluentValidation's
                // default message, because each WithMessage applies only to the rule just before
                // it; the accepted length is 1 to 50 characters.
                RuleFor(categoria => categoria.Codice)
                    .NotEmpty()
                    .MinimumLength(1).WithMessage("Il Codice non deve essere vuoto")
                    .MaximumLength(50).WithMessage("Il Codice non deve eccedere i 50 caratteri");

                // MinimumLength(3) accepts exactly three characters, so "ABC" passes and "AB"
                // fails; 51 or more characters fail MaximumLength.
                RuleFor(categoria => categoria.Descrizione)
                    .NotEmpty()
                    .MinimumLength(3).WithMessage("La Descrizione deve essere piu lunga di 3 caratteri")
                    .MaximumLength(50).WithMessage("La Descrizione non deve eccedere i 50 caratteri");
            }
        }
    }
}
