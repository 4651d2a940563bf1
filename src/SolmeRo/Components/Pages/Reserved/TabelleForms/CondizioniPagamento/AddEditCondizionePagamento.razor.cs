/*
 * Creates or edits one payment-condition record (CondizionePagamento) through the
 * api/CondizioniPagamento endpoint. OnInitializedAsync sets the bearer token, reads ParameterID
 * and then either starts a blank record or loads one by code. The result goes into SelectedRK and
 * fAddRecord. BuildRenderTree shows a spinner until SelectedRK is set, then a tab holding a
 * Syncfusion data form bound to SelectedRK and checked by the nested FluentValidator. A valid
 * submit POSTs or PUTs depending on fAddRecord. Success navigates back to the list page, and any
 * failure text goes into MsgError, which the modal dialog shows while ErrorDialogVisibility is
 * true.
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
using Newtonsoft.Json;
using Syncfusion.Blazor;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.DataForm;
using Syncfusion.Blazor.Grids;
using Syncfusion.Blazor.Inputs;
using Syncfusion.Blazor.Navigations;
using Syncfusion.Blazor.Popups;
using Syncfusion.Blazor.Spinner;
using System.Net.Http.Headers;
using System.Net.Http.Json;

namespace SolmeRo.Components.Pages.Reserved.TabelleForms.CondizioniPagamento;

/// <summary>
/// The route uses a catch-all parameter, so ParameterID receives the whole rest of the path,
/// slashes included. The page renders inside TabelleLayout and builds its markup in code rather
/// than from a .razor template.
/// </summary>
[Layout(typeof(TabelleLayout))]
[Route("/addeditcondizionepagamento/{*ParameterID}")]
public class AddEditCondizionePagamentoPage : ComponentBase
{
    #region Property
    /// <summary>
    /// Handed to FluentValidationValidator inside the data form's FormValidator as its Validator;
    /// the rules themselves are in the nested FluentValidator class.
    /// </summary>
    private FluentValidator CondizionePagamentoValidation { get; set; }

    /// <summary>
    /// Record bound to the data form. It stays null until OnInitializedAsync assigns it, and
    /// BuildRenderTree checks that null to show the loading spinner instead of the form.
    /// </summary>
    public CondizionePagamento SelectedRK { get; set; }

    #endregion Property

    #region Layout
    /// <summary>
    /// Builds the page in three parts: the title, then either the spinner or a header plus a tab
    /// with the form, then the error dialog. Sequence numbers are fixed literals so the Blazor diff
    /// can match frames between renders; a new frame needs a number not already used at its level.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Anagrafica Condizione di Pagamento")));
        builder.CloseComponent();

        // Null only before initialization finishes or when loading threw; in the second case the
        // spinner stays and the error dialog below appears over it.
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
            // The add and edit headers differ only in their heading; both back buttons call
            // onBackPageClick.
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
                builder.AddMarkupContent(26, "<div class=\"col-10 d-flex justify-content-center \"><h2> Aggiungi nuova Condizione di Pagamento</h2></div>");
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
                builder.AddContent(41, " Modifica dati Condizione di Pagamento ");
                // The edit heading ends with the description of the loaded record.
                builder.AddContent(42, SelectedRK.Descrizione);
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }

            builder.OpenElement(43, "div");
            builder.AddAttribute(44, "class", "row");
            builder.OpenElement(45, "div");
            builder.AddAttribute(46, "class", "col-md-12");
            // A single tab, "Dati Anagrafici", whose content is BuildDataForm passed as the
            // ContentTemplate.
            builder.OpenComponent<SfTab>(47);
            builder.AddAttribute(48, "ChildContent", (RenderFragment)(tab =>
            {
                tab.OpenComponent<TabAnimationSettings>(49);
                tab.AddAttribute(50, "ChildContent", (RenderFragment)(animation =>
                {
                    animation.OpenComponent<TabAnimationPrevious>(51);
                    // Setting Effect None on both the previous and next settings turns off the
                    // tab-switch animation.
                    animation.AddComponentParameter(52, "Effect", AnimationEffect.None);
                    animation.CloseComponent();
                    animation.OpenComponent<TabAnimationNext>(54);
                    animation.AddComponentParameter(55, "Effect", AnimationEffect.None);
                    animation.CloseComponent();
                }));
                tab.CloseComponent();

                tab.OpenComponent<TabItems>(57);
                tab.AddAttribute(58, "ChildContent", (RenderFragment)(tabItems =>
                {
                    tabItems.OpenComponent<TabItem>(59);
                    tabItems.AddAttribute(60, "ChildContent", (RenderFragment)(header =>
                    {
                        header.OpenComponent<TabHeader>(61);
                        header.AddComponentParameter(62, "Text", "Dati Anagrafici");
                        header.CloseComponent();
                    }));
                    tabItems.AddAttribute(63, "ContentTemplate", (RenderFragment)BuildDataForm);
                    tabItems.CloseComponent();
                }));
                tab.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
        }

        // Rendered outside the SelectedRK branch so that errors from loading as well as from
        // saving can be shown. Visible plus VisibleChanged bind the dialog two-way to
        // ErrorDialogVisibility, so closing it from the dialog itself or from the OK button both
        // clear the flag.
        builder.OpenComponent<SfDialog>(253);
        builder.AddComponentParameter(254, "Width", "50%");
        builder.AddComponentParameter(255, "Height", "50%");
        builder.AddComponentParameter(256, "IsModal", true);
        builder.AddComponentParameter(257, "Visible", ErrorDialogVisibility);
        builder.AddComponentParameter(258, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => ErrorDialogVisibility = value));
        builder.AddAttribute(259, "ChildContent", (RenderFragment)(dialog =>
        {
            dialog.OpenComponent<DialogTemplates>(260);
            dialog.AddAttribute(261, "Header", (RenderFragment)(header => header.AddContent(262, " Attenzione ")));
            dialog.AddAttribute(263, "Content", (RenderFragment)(content =>
            {
                content.OpenElement(264, "div");
                // MsgError is added as text content, not as markup.
                content.AddContent(265, MsgError);
                content.CloseElement();
            }));
            dialog.CloseComponent();

            dialog.OpenComponent<DialogButtons>(267);
            dialog.AddAttribute(268, "ChildContent", (RenderFragment)(buttons =>
            {
                buttons.OpenComponent<DialogButton>(269);
                buttons.AddComponentParameter(270, "Content", "OK");
                buttons.AddComponentParameter(271, "IsPrimary", true);
                buttons.AddComponentParameter(272, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ErrorDlgOKButtonClick));
                buttons.CloseComponent();
            }));
            dialog.CloseComponent();

            dialog.OpenComponent<DialogAnimationSettings>(274);
            dialog.AddComponentParameter(275, "Effect", DialogEffect.None);
            dialog.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Builds the data form over SelectedRK on a 12-column grid. OnValidSubmit fires only when the
    /// FluentValidationValidator finds no errors; otherwise OnInvalidSubmit fires. Each row's spans
    /// add up to 12: Codice 3 + Descrizione 9, then three radio groups at 4 + 4 + 4, then six day
    /// fields at 2 each.
    /// </summary>
    private void BuildDataForm(RenderTreeBuilder form)
    {
        form.OpenComponent<SfDataForm>(64);
        form.AddComponentParameter(65, "Model", SelectedRK);
        form.AddComponentParameter(66, "ColumnCount", 12);
        form.AddComponentParameter(67, "ColumnSpacing", "10px");
        form.AddComponentParameter(68, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, onValidSubmitHandler));
        form.AddComponentParameter(69, "OnInvalidSubmit", EventCallback.Factory.Create<EditContext>(this, OnInvalidSubmitHandler));
        form.AddComponentParameter(70, "ButtonsAlignment", FormButtonsAlignment.Left);
        form.AddAttribute(71, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenComponent<FormValidator>(72);
            content.AddAttribute(73, "ChildContent", (RenderFragment)(validator =>
            {
                validator.OpenComponent<FluentValidationValidator>(74);
                validator.AddComponentParameter(75, "Validator", CondizionePagamentoValidation);
                validator.CloseComponent();
            }));
            content.CloseComponent();

            content.OpenComponent<FormItems>(77);
            content.AddAttribute(78, "ChildContent", (RenderFragment)(items =>
            {
                items.OpenComponent<FormItem>(79);
                // An item given only a Field leaves the choice of editor to the data form, based
                // on the model property.
                items.AddComponentParameter(80, "Field", "Codice");
                items.AddComponentParameter(81, "LabelText", "Codice:");
                items.AddComponentParameter(82, "ColumnSpan", (int?)3);
                items.CloseComponent();

                items.OpenComponent<FormItem>(84);
                items.AddComponentParameter(85, "Field", "Descrizione");
                items.AddComponentParameter(86, "LabelText", "Descrizione:");
                items.AddComponentParameter(87, "ColumnSpan", (int?)9);
                items.CloseComponent();

                // The template items start at 89, 112, 135 and so on. Each helper call uses four
                // numbers (sequence to sequence+3), so steps of 23 and then 15 keep the ranges
                // apart.
                AddTemplateFormItem(items, 89, "Tipo", 4, template =>
                {
                    template.AddMarkupContent(0, "<label class=\"e-form-label\">Tipo Pagamento</label>");
                    // Both buttons write SelectedRK.Tipo, "B" for Bancario and "R" for Diretto.
                    // Inside this template fragment the sequences restart at 0. Each
                    // AddRadioButton call takes seven numbers (1–7), so the second call starts at
                    // 8.
                    AddRadioButton(template, 1, "Bancario", "options1", "B", SelectedRK.Tipo, value => SelectedRK.Tipo = value, () => SelectedRK.Tipo);
                    AddRadioButton(template, 8, "Diretto", "options2", "R", SelectedRK.Tipo, value => SelectedRK.Tipo = value, () => SelectedRK.Tipo);
                });

                AddTemplateFormItem(items, 112, "FineMese", 4, template =>
                {
                    template.AddMarkupContent(0, "<label class=\"e-form-label\">Fine Mese</label>");
                    // The same two-button pattern stores "S" or "N" in FineMese, and in
                    // IVAPrimaScadenza below.
                    AddRadioButton(template, 1, "Si", "options3", "S", SelectedRK.FineMese, value => SelectedRK.FineMese = value, () => SelectedRK.FineMese);
                    AddRadioButton(template, 8, "No", "options4", "N", SelectedRK.FineMese, value => SelectedRK.FineMese = value, () => SelectedRK.FineMese);
                });

                AddTemplateFormItem(items, 135, "IVAPrimaScadenza", 4, template =>
                {
                    template.AddMarkupContent(0, "<label class=\"e-form-label\">IVA su prima Scadenza</label>");
                    AddRadioButton(template, 1, "Si", "options5", "S", SelectedRK.IVAPrimaScadenza, value => SelectedRK.IVAPrimaScadenza = value, () => SelectedRK.IVAPrimaScadenza);
                    AddRadioButton(template, 8, "No", "options6", "N", SelectedRK.IVAPrimaScadenza, value => SelectedRK.IVAPrimaScadenza = value, () => SelectedRK.IVAPrimaScadenza);
                });

                AddTemplateFormItem(items, 158, "GGScad1", 2, template =>
                {
                    template.AddMarkupContent(0, "<label class=\"e-form-label\">GG Scad 1:</label>");
                    // The field is a nullable int, so an empty box stores null; AddNumericTextBox
                    // limits input to 0–999.
                    AddNumericTextBox(template, 1, "GG Scad. 1", SelectedRK.GGScad1, value => SelectedRK.GGScad1 = value, () => SelectedRK.GGScad1);
                });

                AddTemplateFormItem(items, 173, "GGScad2", 2, template =>
                {
                    template.AddMarkupContent(0, "<label class=\"e-form-label\">GG Scad 2:</label>");
                    AddNumericTextBox(template, 1, "GG Scad. 2", SelectedRK.GGScad2, value => SelectedRK.GGScad2 = value, () => SelectedRK.GGScad2);
                });

                AddTemplateFormItem(items, 188, "GGScad3", 2, template =>
                {
                    template.AddMarkupContent(0, "<label class=\"e-form-label\">GG Scad 3:</label>");
                    AddNumericTextBox(template, 1, "GG Scad. 3", SelectedRK.GGScad3, value => SelectedRK.GGScad3 = value, () => SelectedRK.GGScad3);
                });

                AddTemplateFormItem(items, 203, "GGScad4", 2, template =>
                {
                    template.AddMarkupContent(0, "<label class=\"e-form-label\">GG Scad 4:</label>");
                    AddNumericTextBox(template, 1, "GG Scad. 4", SelectedRK.GGScad4, value => SelectedRK.GGScad4 = value, () => SelectedRK.GGScad4);
                });

                AddTemplateFormItem(items, 218, "GGScad5", 2, template =>
                {
                    template.AddMarkupContent(0, "<label class=\"e-form-label\">GG Scad 5:</label>");
                    AddNumericTextBox(template, 1, "GG Scad. 5", SelectedRK.GGScad5, value => SelectedRK.GGScad5 = value, () => SelectedRK.GGScad5);
                });

                AddTemplateFormItem(items, 233, "GGScad6", 2, template =>
                {
                    template.AddMarkupContent(0, "<label class=\"e-form-label\">GG Scad 6:</label>");
                    AddNumericTextBox(template, 1, "GG Scad. 6", SelectedRK.GGScad6, value => SelectedRK.GGScad6 = value, () => SelectedRK.GGScad6);
                });
            }));
            content.CloseComponent();

            // "Registra" is the only button in the form's button area and has no click handler of
            // its own; saving goes through the form's submit callbacks.
            content.OpenComponent<FormButtons>(248);
            content.AddAttribute(249, "ChildContent", (RenderFragment)(buttons =>
            {
                buttons.OpenComponent<SfButton>(250);
                buttons.AddAttribute(251, "ChildContent", (RenderFragment)(text => text.AddContent(252, "Registra")));
                buttons.CloseComponent();
            }));
            content.CloseComponent();
        }));
        form.CloseComponent();
    }

    /// <summary>
    /// Wraps a RenderFragment in a FormItem Template so custom editors sit in the data form's grid.
    /// It uses sequence to sequence+3 at the caller's level, while frames inside the wrapping
    /// lambda start at 0 because that lambda has its own builder.
    /// </summary>
    private static void AddTemplateFormItem(RenderTreeBuilder builder, int sequence, string field, int columnSpan, RenderFragment content)
    {
        builder.OpenComponent<FormItem>(sequence);
        builder.AddComponentParameter(sequence + 1, "Field", field);
        builder.AddComponentParameter(sequence + 2, "ColumnSpan", (int?)columnSpan);
        builder.AddAttribute(sequence + 3, "ChildContent", (RenderFragment)(item =>
        {
            item.OpenComponent<Syncfusion.Blazor.DataForm.Template>(0);
            item.AddAttribute(1, "ChildContent", content);
            item.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Renders one SfRadioButton with two-way binding. Checked receives the current field value,
    /// Value is the code this button stands for, CheckedChanged passes the chosen code to setValue,
    /// and CheckedExpression names the bound property for validation. It takes sequence to
    /// sequence+6.
    /// </summary>
    private void AddRadioButton(RenderTreeBuilder builder, int sequence, string label, string name, string value, string current, Action<string> setValue, System.Linq.Expressions.Expression<Func<string>> valueExpression)
    {
        builder.OpenComponent<SfRadioButton<string>>(sequence);
        builder.AddComponentParameter(sequence + 1, "Label", label);
        builder.AddComponentParameter(sequence + 2, "Name", name);
        builder.AddComponentParameter(sequence + 3, "Value", value);
        builder.AddComponentParameter(sequence + 4, "Checked", current);
        // The callback is created with this as its receiver, so the page re-renders after the
        // setter runs.
        builder.AddComponentParameter(sequence + 5, "CheckedChanged", EventCallback.Factory.Create(this, setValue));
        builder.AddComponentParameter(sequence + 6, "CheckedExpression", valueExpression);
        builder.CloseComponent();
    }

    /// <summary>
    /// The same binding trio as AddRadioButton, here on a nullable-int box clamped to Min 0 and Max
    /// 999; it also takes seven sequence numbers.
    /// </summary>
    private void AddNumericTextBox(RenderTreeBuilder builder, int sequence, string placeholder, int? current, Action<int?> setValue, System.Linq.Expressions.Expression<Func<int?>> valueExpression)
    {
        builder.OpenComponent<SfNumericTextBox<int?>>(sequence);
        builder.AddComponentParameter(sequence + 1, "Min", (int?)0);
        builder.AddComponentParameter(sequence + 2, "Max", (int?)999);
        builder.AddComponentParameter(sequence + 3, "Placeholder", placeholder);
        builder.AddComponentParameter(sequence + 4, "Value", current);
        builder.AddComponentParameter(sequence + 5, "ValueChanged", EventCallback.Factory.Create(this, setValue));
        builder.AddComponentParameter(sequence + 6, "ValueExpression", valueExpression);
        builder.CloseComponent();
    }
    #endregion Layout

    /// <summary>
    /// Sets the token, then decides between add and edit from ParameterID split on "|". Example:
    /// "X|'R30'" gives ["X", "'R30'"]; stripping the quotes leaves "R30", and the page GETs
    /// api/CondizioniPagamento/R30. If the returned Codice is "R30" the page enters edit mode; any
    /// other result gives a blank record in add mode. "NEW" skips the request entirely.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        // Must run before the GET, because that request relies on the Authorization header set
        // there.
        SetHttpTokenAndDb();
        // A parameter other than NEW that has no "|" yields a single element, so array_param[1]
        // throws inside the try and ends up as an error message.
        string[] array_param = ParameterID.Split("|");
        if (array_param[0] != "NEW")
        {
            try
            {
                array_param[1] = array_param[1].Replace("'", "");
                // A null response body is replaced by a blank record, so the comparison below does
                // not dereference null, and the page ends up in add mode.
                CondizionePagamento CondPag = await Http.GetFromJsonAsync<CondizionePagamento>("api/CondizioniPagamento/" + array_param[1]) ?? new CondizionePagamento();
                // An exact, case-sensitive string match. A different code or a blank record leads
                // to add mode, and the requested code is not copied into the new record.
                if (CondPag.Codice == array_param[1])
                {
                    fAddRecord = false;
                    SelectedRK = new CondizionePagamento();
                    // The form edits SelectedRK, a separate instance filled from CondPag, rather
                    // than the deserialized object itself.
                    Helpers.MapHelper.CopyPropertiesTo(CondPag, SelectedRK);
                }
                else
                {
                    SelectedRK = new CondizionePagamento();
                    fAddRecord = true;
                }
            }
            catch (Exception Err)
            {
                // SelectedRK stays null on this path, so the spinner keeps showing behind the
                // dialog.
                var Msg = Err.Message;
                MsgError = "Errore lettura Condizione di Pagamento: " + Msg;
                ErrorDialogVisibility = true;
            }
        }
        else
        {
            SelectedRK = new CondizionePagamento();
            fAddRecord = true;
        }
        // Re-renders with the final SelectedRK and fAddRecord, which replaces the spinner.
        await InvokeAsync(() => StateHasChanged());
    }
    /// <summary>
    /// Clears every default header on the injected HttpClient, then sets the bearer token from
    /// MauiProgram.UserToken. It also copies the user code, name and role from MauiProgram into
    /// this page's properties.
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
        // With forceLoad false this is a client-side navigation back to the list page.
        NavManager.NavigateTo("condizionipagamento", false);
    }
    /// <summary>
    /// Bound to OnInvalidSubmit, so a failed validation still has a callback; nothing is sent to
    /// the API.
    /// </summary>
    public void OnInvalidSubmitHandler()
    {
        //*** Non faccio Nulla    
    }

    /// <summary>
    /// An async void method bound through the Action overload, so the EventCallback cannot await
    /// it. The automatic re-render after the event therefore runs before the HTTP call returns,
    /// which is why the method calls StateHasChanged itself when it shows an error. Add mode POSTs
    /// and edit mode PUTs to api/CondizioniPagamento/{Codice}. A non-success status and a thrown
    /// exception produce the same message for each mode.
    /// </summary>
    private async void onValidSubmitHandler()
    {
        // Cleared first because an empty MsgError after the request is the success test below; a
        // leftover message would block navigation.
        MsgError = "";
        if (fAddRecord)
        {
            try
            {
                   var Response = await Http.PostAsJsonAsync("api/CondizioniPagamento", SelectedRK);
                   if (!Response.IsSuccessStatusCode)
                   {
                       MsgError = "Errore immissione Condizione di Pagamento: " + SelectedRK.Descrizione;
                   }
                }
                catch (Exception)
                {
                    MsgError = "Errore immissione Condizione di Pagamento: " + SelectedRK.Descrizione;
                 }
        }
        else
        {
            try
            {
                var Response = await Http.PutAsJsonAsync("api/CondizioniPagamento" + "/" + SelectedRK.Codice, SelectedRK);
                if (!Response.IsSuccessStatusCode)
                {
                    MsgError = "Errore aggiornamento Condizione di Pagamento: " + SelectedRK.Descrizione;
                }
            }
            catch (Exception)
            {
                MsgError = "Errore aggiornamento Condizione di Pagamento: " + SelectedRK.Descrizione;
            }
        }
        // On success the page returns to the list. On failure the user stays on the form with the
        // dialog open, so the data can be corrected and submitted again.
        if (MsgError != "")
        {
            ErrorDialogVisibility = true;
            await InvokeAsync(StateHasChanged);
        }
        else
        {
            NavManager.NavigateTo("condizionipagamento", false);
        }
    }

    /// <summary>
    /// Only hides the dialog; MsgError is kept until the next submit clears it.
    /// </summary>
    private void ErrorDlgOKButtonClick()
    {
        ErrorDialogVisibility = false;
    }

    #region AllProperty
    [Inject]
    private IJSRuntime JS { get; set; }

    [Inject]
    private NavigationManager NavManager { get; set; }

    [Inject]
    private HttpClient Http { get; set; }
    /// <summary>
    /// Filled from the catch-all route segment: either "NEW", or text split on "|" whose second
    /// element is the record code.
    /// </summary>
    [Parameter]
    public string ParameterID { get; set; } = string.Empty;

    /// <summary>
    /// Set by load and save failures and shown in the dialog body; an empty string means no error.
    /// </summary>
    private string MsgError = "";
    public bool ErrorDialogVisibility;

    public string UserRole { get; set; } = string.Empty;
    public string CodiceUtente { get; set; } = string.Empty;
    public string UserName { get; set; } = string.Empty;
    /// <summary>
    /// true means a valid submit POSTs a new record, false means it PUTs the loaded one;
    /// OnInitializedAsync sets it.
    /// </summary>
    public bool fAddRecord = true;

    public int ActiveTab = 0;

    #endregion AllProperty

    #region UDFClass
    /// <summary>
    /// Codice and Descrizione are required, with at most 20 and 50 characters. Tipo, FineMese and
    /// IVAPrimaScadenza are required. The GGScad fields have no rule here, only the 0–999 limits of
    /// their editors. NotEmpty rejects null, empty and whitespace-only strings. Example: a
    /// 21-character Codice passes NotEmpty, fails MaximumLength(20) and reports the second message.
    /// </summary>
    public class FluentValidator : AbstractValidator<CondizionePagamento>
    {

        public FluentValidator()
        {
            // Each WithMessage applies to the rule just before it in the chain.
            RuleFor(CondizionePagamento => CondizionePagamento.Codice).NotEmpty().WithMessage("Il codice non deve essere vuoto").MaximumLength(20).WithMessage("Il codice non deve eccedere i 20 caratteri");
            RuleFor(CondizionePagamento => CondizionePagamento.Descrizione).NotEmpty().WithMessage("La Descrizione non deve essere vuota").MaximumLength(50).WithMessage("La Descrizione non deve eccedere i 50 caratteri");
            RuleFor(CondizionePagamento => CondizionePagamento.Tipo).NotEmpty().WithMessage("Il Tipo Pagamento non deve essere vuoto");
            RuleFor(CondizionePagamento => CondizionePagamento.FineMese).NotEmpty().WithMessage("Il Fine Mese non deve essere vuoto");
            RuleFor(CondizionePagamento => CondizionePagamento.IVAPrimaScadenza).NotEmpty().WithMessage("IVA su prima scadenza non deve essere vuoto");
        }

    }
    #endregion UDFClass
}
