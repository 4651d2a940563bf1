/*
 * Blazor page that adds or edits one agent's balance for a single month. On start it reads the
 * agent code, year and month from the route and loads the agent and, unless the route says "NEW",
 * the matching balance record from the REST API. Whether that record comes back and matches
 * decides add or edit mode. BuildRenderTree shows a spinner until SelectedRK is set, then a
 * Syncfusion data form bound directly to SelectedRK and checked by the nested FluentValidation
 * validator. A valid submit POSTs or PUTs the record and then either returns to the agent's
 * balance list or opens a modal error dialog driven by MsgError and ErrorDialogVisibility.
 */
#pragma warning disable 1591

namespace SolmeRo.Components.Pages.Reserved.AnagraficheForms.Agenti
{
    using System;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Components.Forms;
    using Microsoft.AspNetCore.Components.Rendering;
    using Microsoft.AspNetCore.Components.Routing;
    using Microsoft.AspNetCore.Components.Web;
    using Microsoft.AspNetCore.Components.Web.Virtualization;
    using Microsoft.JSInterop;
    using Syncfusion.Blazor.Grids;
    using SolmeRo;
    using SolmeRo.Components;
    using System.Net;
    using System.Net.Http;
    using System.Net.Http.Json;
    using System.Text.Json;
    using Models;
    using FluentValidation;
    using Syncfusion.Blazor.Popups;
    using SolmeRo.Helpers;
    using Syncfusion.Blazor.Buttons;


    [Layout(typeof(SolmeRo.Components.Layout.AnagraficheLayout))]
    [Route("/addeditsaldo/{*ParameterID}")]
    public partial class AddEditSaldoPage : ComponentBase
    {

        [Inject]
        private IJSRuntime JS { get; set; }

        [Inject]
        private NavigationManager NavManager { get; set; }

        /// <summary>
        /// Shared client whose default headers are rewritten by SetHttpTokenAndDb, which must run
        /// before any request made here.
        /// </summary>
        [Inject]
        private HttpClient Http { get; set; }

        /// <summary>
        /// Catch-all route value holding four '|'-separated segments: mode, agent code, year and
        /// month. A first segment of "NEW" forces add mode, and single quotes are stripped from the
        /// other three before use.
        /// </summary>
        [Parameter]
        public string ParameterID { get; set; } = string.Empty;

        /// <summary>
        /// One instance for the page's lifetime, handed to the FluentValidationValidator inside the
        /// form on every render.
        /// </summary>
        SaldoValidator SaldoValidation = new SaldoValidator();
        /// <summary>
        /// Empty after a successful submit. Any other text is shown in the error dialog and is the
        /// signal for opening it.
        /// </summary>
        private string MsgError = "";

        /// <summary>
        /// User role
        /// </summary>

        public string UserRole { get; set; } = string.Empty;
        /// <summary>
        /// Filled from MauiProgram by SetHttpTokenAndDb together with UserName and UserRole.
        /// </summary>
        public string CodiceUtente { get; set; } = string.Empty;
        public string UserName { get; set; } = string.Empty;


        /// <summary>
        /// Starts as an empty Agente so the header can read RagioneSociale and the back navigation
        /// can read Codice even if the API returned null.
        /// </summary>
        public Models.Agente SelectedAgente { get; set; } = new Models.Agente();
        /// <summary>
        /// Stays null until OnInitializedAsync finishes, and BuildRenderTree uses that null to show
        /// the spinner instead of the form. The form binds to this instance, so every edit changes
        /// it in place, and it is the object sent on submit.
        /// </summary>
        public Models.SaldoAgente SelectedRK { get; set; }
        /// <summary>
        /// Chooses POST or PUT on submit, the header text, and whether the month can be edited.
        /// </summary>
        public bool fAddRecord = true;
        /// <summary>
        /// Two-way bound to the dialog's Visible. Set by the submit handler on error and cleared by
        /// the OK button or by the dialog itself through VisibleChanged.
        /// </summary>
        public bool ErrorDialogVisibility = false;
        public int ActiveTab = 0;


        /// <summary>
        /// Every sequence number is a fixed literal per call site, because Blazor's diffing matches
        /// frames by these numbers across renders. The add and edit headers use separate ranges, so
        /// switching mode rebuilds the header instead of patching it.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title =>
            {
                title.AddContent(2, "Anagrafica Saldo Agente");
            }));
            builder.CloseComponent();

            // Loading state, shown while the agent and balance requests are still running.
            if (SelectedRK == null)
            {
                //---------------------------
                // Attesa caricamento dati
                //---------------------------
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
                //---------------------------
                // Intestazione
                //---------------------------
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
                    // Creating the callback with this as receiver makes the page re-render after
                    // the click, although the handler only navigates away.
                    builder.AddComponentParameter(24, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onBackPageClick));
                    builder.CloseComponent();
                    builder.CloseElement();
                    builder.OpenElement(26, "div");
                    builder.AddAttribute(27, "class", "col-10 d-flex justify-content-center ");
                    builder.OpenElement(28, "h2");
                    builder.AddContent(29, " Aggiungi nuovo Saldo ");
                    builder.AddContent(30, SelectedAgente.RagioneSociale);
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                }
                else
                {
                    builder.OpenElement(31, "div");
                    builder.AddAttribute(32, "class", "row");
                    builder.OpenElement(33, "div");
                    builder.AddAttribute(34, "class", "col-2");
                    builder.OpenComponent<SfButton>(35);
                    builder.AddComponentParameter(36, "title", "Back");
                    builder.AddComponentParameter(37, "IconCss", "fa fa-arrow-left");
                    builder.AddComponentParameter(38, "CssClass", "e-small e-round mb-2");
                    builder.AddComponentParameter(39, "IsPrimary", true);
                    builder.AddComponentParameter(40, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onBackPageClick));
                    builder.CloseComponent();
                    builder.CloseElement();
                    builder.OpenElement(42, "div");
                    builder.AddAttribute(43, "class", "col-10 d-flex justify-content-center ");
                    builder.OpenElement(44, "h2");
                    builder.AddContent(45, " Modifica Saldo ");
                    builder.AddContent(46, SelectedAgente.RagioneSociale);
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                }

                //---------------------------
                // Form del saldo
                //---------------------------
                builder.OpenElement(47, "div");
                builder.AddAttribute(48, "class", "row");
                builder.OpenElement(49, "div");
                builder.AddAttribute(50, "class", "col-md-12");
                // A single-tab SfTab. Setting the previous and next animation effects to None
                // switches off tab transition animations.
                builder.OpenComponent<Syncfusion.Blazor.Navigations.SfTab>(51);
                builder.AddAttribute(52, "ChildContent", (RenderFragment)(tab =>
                {
                    tab.OpenComponent<Syncfusion.Blazor.Navigations.TabAnimationSettings>(53);
                    tab.AddAttribute(54, "ChildContent", (RenderFragment)(animation =>
                    {
                        animation.OpenComponent<Syncfusion.Blazor.Navigations.TabAnimationPrevious>(55);
                        animation.AddComponentParameter(56, "Effect", Syncfusion.Blazor.AnimationEffect.None);
                        animation.CloseComponent();
                        animation.OpenComponent<Syncfusion.Blazor.Navigations.TabAnimationNext>(58);
                        animation.AddComponentParameter(59, "Effect", Syncfusion.Blazor.AnimationEffect.None);
                        animation.CloseComponent();
                    }));
                    tab.CloseComponent();

                    tab.OpenComponent<Syncfusion.Blazor.Navigations.TabItems>(61);
                    tab.AddAttribute(62, "ChildContent", (RenderFragment)(items =>
                    {
                        items.OpenComponent<Syncfusion.Blazor.Navigations.TabItem>(63);
                        items.AddAttribute(64, "ChildContent", (RenderFragment)(item =>
                        {
                            item.OpenComponent<Syncfusion.Blazor.Navigations.TabHeader>(65);
                            item.AddComponentParameter(66, "Text", "Dati Anagrafici");
                            item.CloseComponent();
                        }));
                        items.AddAttribute(67, "ContentTemplate", (RenderFragment)(content =>
                        {
                            content.OpenComponent<Syncfusion.Blazor.DataForm.SfDataForm>(68);
                            // The data form edits SelectedRK directly. OnValidSubmit fires only
                            // after the FluentValidation rules pass, and OnInvalidSubmit fires
                            // otherwise.
                            content.AddComponentParameter(69, "Model", SelectedRK);
                            content.AddComponentParameter(70, "ColumnCount", 12);
                            content.AddComponentParameter(71, "ColumnSpacing", "10px");
                            content.AddComponentParameter(72, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, onValidSubmitHandler));
                            content.AddComponentParameter(73, "OnInvalidSubmit", EventCallback.Factory.Create<EditContext>(this, OnInvalidSubmitHandler));
                            content.AddComponentParameter(74, "ButtonsAlignment", Syncfusion.Blazor.DataForm.FormButtonsAlignment.Left);
                            content.AddAttribute(75, "ChildContent", (RenderFragment)(form =>
                            {
                                form.OpenComponent<Syncfusion.Blazor.DataForm.FormValidator>(76);
                                form.AddAttribute(77, "ChildContent", (RenderFragment)(validator =>
                                {
                                    validator.OpenComponent<Blazored.FluentValidation.FluentValidationValidator>(78);
                                    // Cast to the non-generic IValidator, the parameter type the
                                    // validator component takes.
                                    validator.AddComponentParameter(79, "Validator", (IValidator)SaldoValidation);
                                    validator.CloseComponent();
                                }));
                                form.CloseComponent();

                                form.OpenComponent<Syncfusion.Blazor.DataForm.FormItems>(81);
                                form.AddAttribute(82, "ChildContent", (RenderFragment)(fields =>
                                {
                                    //---------------------------
                                    // Anno
                                    //---------------------------
                                    fields.OpenComponent<Syncfusion.Blazor.DataForm.FormItem>(83);
                                    fields.AddComponentParameter(84, "Field", "Anno");
                                    fields.AddComponentParameter(85, "ColumnSpan", (int?)4);
                                    fields.AddAttribute(86, "ChildContent", (RenderFragment)(field =>
                                    {
                                        field.OpenComponent<Syncfusion.Blazor.DataForm.Template>(87);
                                        field.AddAttribute(88, "ChildContent", (RenderFragment)(input =>
                                        {
                                            input.AddMarkupContent(89, "<label class=\"e-form-label\">Anno:</label>\r\n");
                                            input.OpenComponent<Syncfusion.Blazor.Inputs.SfNumericTextBox<int>>(90);
                                            // The year is always read-only: it comes from the
                                            // route in add mode and from the loaded record in edit
                                            // mode.
                                            input.AddComponentParameter(91, "Enabled", false);
                                            input.AddComponentParameter(92, "Format", "0000");
                                            input.AddComponentParameter(93, "Placeholder", "Anno");
                                            input.AddComponentParameter(94, "Value", SelectedRK.Anno);
                                            input.AddComponentParameter(95, "ValueChanged", EventCallback.Factory.Create<int>(this, value => SelectedRK.Anno = value));
                                            // ValueExpression gives the form the field identifier
                                            // it uses to attach validation messages to this input.
                                            input.AddComponentParameter(96, "ValueExpression", (System.Linq.Expressions.Expression<Func<int>>)(() => SelectedRK.Anno));
                                            input.CloseComponent();
                                        }));
                                        field.CloseComponent();
                                    }));
                                    fields.CloseComponent();

                                    //---------------------------
                                    // Mese
                                    //---------------------------
                                    fields.OpenComponent<Syncfusion.Blazor.DataForm.FormItem>(98);
                                    fields.AddComponentParameter(99, "Field", "Mese");
                                    fields.AddComponentParameter(100, "ColumnSpan", (int?)4);
                                    fields.AddAttribute(101, "ChildContent", (RenderFragment)(field =>
                                    {
                                        field.OpenComponent<Syncfusion.Blazor.DataForm.Template>(102);
                                        field.AddAttribute(103, "ChildContent", (RenderFragment)(input =>
                                        {
                                            input.AddMarkupContent(104, "<label class=\"e-form-label\">Mese:</label>\r\n");
                                            input.OpenComponent<Syncfusion.Blazor.Inputs.SfNumericTextBox<short>>(105);
                                            // The box keeps the month within 1–12. In add mode the
                                            // month starts at the short default of 0, which the
                                            // validator's NotEmpty rejects until the user types a
                                            // value.
                                            input.AddComponentParameter(106, "Min", (short)1);
                                            input.AddComponentParameter(107, "Max", (short)12);
                                            input.AddComponentParameter(108, "Format", "00");
                                            input.AddComponentParameter(109, "Placeholder", "Mese");
                                            input.AddComponentParameter(110, "Value", SelectedRK.Mese);
                                            input.AddComponentParameter(111, "ValueChanged", EventCallback.Factory.Create<short>(this, value => SelectedRK.Mese = value));
                                            input.AddComponentParameter(112, "ValueExpression", (System.Linq.Expressions.Expression<Func<short>>)(() => SelectedRK.Mese));
                                            // The month can be changed only while adding. When
                                            // editing, it stays equal to the month the record was
                                            // loaded with.
                                            input.AddComponentParameter(113, "Enabled", fAddRecord);
                                            input.CloseComponent();
                                        }));
                                        field.CloseComponent();
                                    }));
                                    fields.CloseComponent();

                                    //---------------------------
                                    // Saldo
                                    //---------------------------
                                    fields.OpenComponent<Syncfusion.Blazor.DataForm.FormItem>(114);
                                    fields.AddComponentParameter(115, "Field", "Saldo");
                                    fields.AddComponentParameter(116, "ColumnSpan", (int?)4);
                                    fields.AddAttribute(117, "ChildContent", (RenderFragment)(field =>
                                    {
                                        field.OpenComponent<Syncfusion.Blazor.DataForm.Template>(118);
                                        field.AddAttribute(119, "ChildContent", (RenderFragment)(input =>
                                        {
                                            input.AddMarkupContent(120, "<label class=\"e-form-label\">Saldo:</label>\r\n");
                                            input.OpenComponent<Syncfusion.Blazor.Inputs.SfNumericTextBox<decimal?>>(121);
                                            // The box allows 0, but the validator requires more
                                            // than 0. For example, entering 0 passes this Min,
                                            // fails GreaterThan(0), and goes to OnInvalidSubmit
                                            // with no request sent. "c2" shows a currency value
                                            // with two decimals in the current culture.
                                            input.AddComponentParameter(122, "Min", (decimal?)0m);
                                            input.AddComponentParameter(123, "Format", "c2");
                                            input.AddComponentParameter(124, "Placeholder", "Saldo");
                                            input.AddComponentParameter(125, "Value", SelectedRK.Saldo);
                                            input.AddComponentParameter(126, "ValueChanged", EventCallback.Factory.Create<decimal?>(this, value => SelectedRK.Saldo = value));
                                            input.AddComponentParameter(127, "ValueExpression", (System.Linq.Expressions.Expression<Func<decimal?>>)(() => SelectedRK.Saldo));
                                            input.CloseComponent();
                                        }));
                                        field.CloseComponent();
                                    }));
                                    fields.CloseComponent();
                                }));
                                form.CloseComponent();

                                form.OpenComponent<Syncfusion.Blazor.DataForm.FormButtons>(129);
                                form.AddAttribute(130, "ChildContent", (RenderFragment)(buttons =>
                                {
                                    buttons.OpenComponent<SfButton>(131);
                                    buttons.AddAttribute(132, "ChildContent", (RenderFragment)(label =>
                                    {
                                        label.AddContent(133, "Registra");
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

            //---------------------------
            // Dialog errore
            //---------------------------
            builder.OpenComponent<SfDialog>(134);
            // The dialog sits outside the loading check, so it is part of the tree in every state
            // and appears only when ErrorDialogVisibility is true.
            builder.AddComponentParameter(135, "Width", "50%");
            builder.AddComponentParameter(136, "Height", "50%");
            builder.AddComponentParameter(137, "IsModal", true);
            builder.AddComponentParameter(138, "Visible", ErrorDialogVisibility);
            // Keeps the field in step when the dialog changes its own visibility, so the next
            // render does not reopen it.
            builder.AddComponentParameter(139, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => ErrorDialogVisibility = value));
            builder.AddAttribute(140, "ChildContent", (RenderFragment)(dialog =>
            {
                dialog.OpenComponent<DialogTemplates>(141);
                dialog.AddAttribute(142, "Header", (RenderFragment)(header =>
                {
                    header.AddContent(143, " Attenzione ");
                }));
                dialog.AddAttribute(144, "Content", (RenderFragment)(message =>
                {
                    message.OpenElement(145, "div");
                    message.AddContent(146, MsgError);
                    message.CloseElement();
                }));
                dialog.CloseComponent();

                dialog.OpenComponent<DialogButtons>(148);
                dialog.AddAttribute(149, "ChildContent", (RenderFragment)(buttons =>
                {
                    buttons.OpenComponent<DialogButton>(150);
                    buttons.AddComponentParameter(151, "Content", "OK");
                    buttons.AddComponentParameter(152, "IsPrimary", true);
                    buttons.AddComponentParameter(153, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ErrorDlgOKButtonClick));
                    buttons.CloseComponent();
                }));
                dialog.CloseComponent();

                dialog.OpenComponent<DialogAnimationSettings>(155);
                dialog.AddComponentParameter(156, "Effect", DialogEffect.None);
                dialog.CloseComponent();
            }));
            builder.CloseComponent();
        }


        /// <summary>
        /// Runs once when the page starts: set the auth header, load the agent, then either load
        /// the existing balance or prepare a new one, and finally trigger a render so the spinner
        /// is replaced by the form.
        /// </summary>
        protected override async System.Threading.Tasks.Task OnInitializedAsync()
        {

            // Must come first, because the GET calls below need the bearer token on the client.
            SetHttpTokenAndDb();

            //-------------------------------------------------
            // Carica agente
            //-------------------------------------------------
            string[] array_param = ParameterID.Split("|");
            array_param[1] = array_param[1].Replace("'", "");
            array_param[2] = array_param[2].Replace("'", "");
            array_param[3] = array_param[3].Replace("'", "");

            // GetFromJsonAsync throws on a non-success status, so a missing agent raises an
            // exception here. Null, and the fallback to an empty Agente, happens only when the
            // body is JSON null.
            var response_ag = await Http.GetFromJsonAsync<Models.Agente>("api/Agenti/" + array_param[1]);
            SelectedAgente = response_ag ?? new Models.Agente();

            // Any first segment other than "NEW" tries to load an existing balance for code, year
            // and month.
            if (array_param[0] != "NEW")
            {
                // A null body is replaced by an empty SaldoAgente, whose fields are then compared
                // with the route like any other response.
                var response = await Http.GetFromJsonAsync<Models.SaldoAgente>("api/SaldiAgenti/" + array_param[1] + "/" + array_param[2] + "/" + array_param[3])
                   ?? new Models.SaldoAgente();
                // The checks compare text, so each route segment must equal the field's ToString
                // exactly. For example, a month segment of "3" matches Mese 3, but "03" does not
                // and leads to add mode.
                if (response.CodiceAgente.ToString() == array_param[1])
                {
                    if (response.Anno.ToString() == array_param[2])
                    {
                        if (response.Mese.ToString() == array_param[3])
                        {
                            // All three keys match, so this is edit mode. The loaded values are
                            // copied into a new SaldoAgente, which becomes the form model.
                            fAddRecord = false;
                            SelectedRK = new Models.SaldoAgente();
                            MapHelper.CopyPropertiesTo(response, SelectedRK);
                        }
                        else
                        {
                            // The month returned differs from the one requested, so a new record
                            // is prepared for the same agent and year with the month left at its
                            // default.
                            fAddRecord = true;
                            SelectedRK = new Models.SaldoAgente();
                            SelectedRK.CodiceAgente = array_param[1];
                            // Int32.Parse throws a FormatException if the year segment, after
                            // quote removal, is not an integer.
                            SelectedRK.Anno = Int32.Parse(array_param[2]);
                        }
                    }
                    else
                    {
                        // The year differs, so this falls back to add mode the same way.
                        fAddRecord = true;
                        SelectedRK = new Models.SaldoAgente();
                        SelectedRK.CodiceAgente = array_param[1];
                        SelectedRK.Anno = Int32.Parse(array_param[2]);
                    }
                }
                else
                {
                    // The agent code differs, so this falls back to add mode the same way.
                    fAddRecord = true;
                    SelectedRK = new Models.SaldoAgente();
                    SelectedRK.CodiceAgente = array_param[1];
                    SelectedRK.Anno = Int32.Parse(array_param[2]);
                }
            }
            else
            {
                // The route asked for a new record: agent code and year come from the route, and
                // the month must be entered in the form.
                fAddRecord = true;
                SelectedRK = new Models.SaldoAgente();
                SelectedRK.CodiceAgente = array_param[1];
                SelectedRK.Anno = Int32.Parse(array_param[2]);
            }

            // Forces a render now that SelectedRK is set, so the spinner gives way to the form.
            await InvokeAsync(StateHasChanged);

        }


        /// <summary>
        /// Recupera parametri utente
        /// </summary>
        protected void SetHttpTokenAndDb()
        {
            //---------------------------
            // Set della chiamata Http
            //---------------------------
            Http.DefaultRequestHeaders.Clear();
            // The Clear above removes every default header on the shared client, not just
            // Authorization, before the bearer token from MauiProgram.UserToken is set for all
            // later requests.
            Http.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("bearer", MauiProgram.UserToken);

            //--------------------------
            // Caratteristiche utente
            //--------------------------
            CodiceUtente = MauiProgram.Codice;
            // User details are copied into the page properties. No code shown here reads them.
            UserName = MauiProgram.UserName;
            UserRole = MauiProgram.UserRole;
        }


        private void onBackPageClick(MouseEventArgs args)
        {
            // Returns to the agent's balance list for the current calendar year, not the record's
            // year. For example, after opening an older year's record, the list opens on this
            // year.
            NavManager.NavigateTo("saldi/" + SelectedAgente.Codice + "|" + DateTime.Today.Year.ToString(), false);
        }

        /// <summary>
        /// Left empty: when validation fails, the data form shows its own messages, and no request
        /// is sent.
        /// </summary>
        public void OnInvalidSubmitHandler()
        {
        }



        /// <summary>
        /// The method takes no arguments and returns void, so the EventCallback wraps it as a plain
        /// action and does not await the HTTP work. State changes after the awaits therefore need
        /// the explicit InvokeAsync(StateHasChanged) below.
        /// </summary>
        public async void onValidSubmitHandler()
        {
            // Cleared first so a message left from an earlier failed submit does not reopen the
            // dialog.
            MsgError = "";
            if (fAddRecord)
            {
                //--------------------------------------
                // Aggiungi record al DB utente
                //--------------------------------------
                try
                {
                    // The agent code is taken from the loaded agent rather than the route text
                    // before POSTing the new record.
                    SelectedRK.CodiceAgente = SelectedAgente.Codice;
                    // A non-success status and a thrown exception lead to the same kind of
                    // message, which includes the month so the user knows which entry failed.
                    var response = await Http.PostAsJsonAsync("api/SaldiAgenti", SelectedRK);
                    if (!response.IsSuccessStatusCode)
                    {
                        MsgError = "Errore immissione Saldo Mese : " + SelectedRK.Mese.ToString();
                    }
                }
                catch (Exception e)
                {
                    MsgError = "Errore immissione Saldo Mese: " + SelectedRK.Mese.ToString();
                }
            }
            else
            {
                //--------------------------------------
                // Aggiorna record al DB utente
                //--------------------------------------
                try
                {
                    // Update addresses the record by code, year and month from SelectedRK;
                    // the month field is read-only in edit mode, so this is the record that was
                    // loaded.
                    var response = await Http.PutAsJsonAsync("api/SaldiAgenti/" + SelectedRK.CodiceAgente + "/" + SelectedRK.Anno.ToString() + "/" + SelectedRK.Mese.ToString(), SelectedRK);
                    // As with the insert, any non-success status of the PUT is reported through
                    // MsgError instead of being thrown.
                    if (!response.IsSuccessStatusCode)
                    {
                        MsgError = "Errore aggiornamento Saldo Mese: " + SelectedRK.Mese.ToString();
                    }
                }
                catch (Exception e)
                {
                    MsgError = "Errore aggiornamento Saldo Mese : " + SelectedRK.Mese.ToString();
                }
            }

            // MsgError is the only signal of failure: non-empty opens the dialog, empty leaves the
            // page.
            if (MsgError != "")
            {
                ErrorDialogVisibility = true;
                // Needed because the framework does not await this async void handler and would
                // not otherwise re-render after the request.
                await InvokeAsync(StateHasChanged);
            }
            else
            {
                // After a successful save, the same list navigation as the back button runs, again
                // using the current year.
                NavManager.NavigateTo("saldi/" + SelectedAgente.Codice + "|" + DateTime.Today.Year.ToString(), false);
            }


        }

        //---------------------------
        // Evento Button OK Errore
        //---------------------------

        private void ErrorDlgOKButtonClick()
        {
            // Hides the dialog. The re-render comes from the event callback, and MsgError is left
            // as it is until the next submit clears it.
            ErrorDialogVisibility = false;
        }



        /// <summary>
        /// Rules checked by the form's FluentValidationValidator before OnValidSubmit may run.
        /// </summary>
        public class SaldoValidator : AbstractValidator<Models.SaldoAgente>
        {
            public SaldoValidator()
            {
                // For a short, NotEmpty rejects 0, which is the month's starting value in add
                // mode.
                RuleFor(Saldo => Saldo.Mese).NotEmpty().WithMessage("Il Mese del Saldo non deve essere vuoto");
                // Saldo must be non-null and greater than 0. WithMessage sets the text only for
                // GreaterThan, so a null amount gets NotNull's default message instead.
                RuleFor(Saldo => Saldo.Saldo).NotNull().GreaterThan(0).WithMessage("Digita un importo del Saldo");
            }
        }

        #pragma warning restore 1591
    }
}
