/*
 * Shows and saves the details of one agent record from a Blazor page, with the render tree built
 * in C# instead of Razor markup. OnInitializedAsync sets the bearer token, loads the agent groups,
 * and then either fetches an existing agent or starts a blank one, depending on ParameterID. The
 * result is held in SelectedRK, which every render helper binds to directly; while it is null the
 * page shows only a spinner. A valid submit POSTs a new agent or PUTs an existing one, as chosen
 * by fAddRecord. Any failure is routed through MsgError and ErrorDialogVisibility to a modal
 * dialog.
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
using System.Linq.Expressions;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using Syncfusion.Blazor.DataForm;
using Syncfusion.Blazor;
using Syncfusion.Blazor.Spinner;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.DropDowns;
using Syncfusion.Blazor.Inputs;
using Syncfusion.Blazor.Navigations;
using Syncfusion.Blazor.Popups;

namespace SolmeRo.Components.Pages.Reserved.AnagraficheForms.Agenti
{
    /// <summary>
    /// The catch-all segment lets ParameterID hold the whole rest of the path, for example "NEW" or
    /// "X|'A01'", which OnInitializedAsync splits on "|".
    /// </summary>
    [Route("/addeditagente/{*ParameterID}")]
    [Layout(typeof(AnagraficheLayout))]
    public class AddEditAgentePage : ComponentBase
    {
        [Inject] private IJSRuntime JS { get; set; }
        [Inject] NavigationManager NavManager { get; set; }
        [Inject] private HttpClient Http { get; set; }

        /// <summary>
        /// Handed to the FluentValidationValidator inside RenderDataForm as the validator for the
        /// bound agent.
        /// </summary>
        private FluentValidator AgenteValidation { get; set; }

        /// <summary>
        /// The first "|"-separated token selects the mode: "NEW" starts a blank agent, and anything
        /// else needs a second token that holds the agent code.
        /// </summary>
        [Parameter]
        public string ParameterID { get; set; } = string.Empty;

        /// <summary>
        /// Holds the text of the error dialog; onValidSubmitHandler treats an empty value as
        /// success.
        /// </summary>
        private string MsgError = "";
        /// <summary>
        /// Bound two ways to the SfDialog's Visible property, so the dialog shows exactly when this
        /// is true.
        /// </summary>
        public bool ErrorDialogVisibility;

        public string UserRole { get; set; } = string.Empty;
        public string CodiceUtente { get; set; } = string.Empty;
        public string UserName { get; set; } = string.Empty;

        /// <summary>
        /// Stays null until OnInitializedAsync assigns it, and BuildRenderTree shows the spinner
        /// until then. Every form field reads and writes this instance directly.
        /// </summary>
        public Agente SelectedRK { get; set; }

        /// <summary>
        /// Data source of the group dropdown, which uses Codice as the stored value and Descrizione
        /// as the shown text.
        /// </summary>
        public List<DatoGenerico> ArrayGruppiAgenti { get; set; } = new();

        /// <summary>
        /// The first render happens at the first await, while SelectedRK is still null, so the
        /// spinner appears. Every branch below assigns SelectedRK, including the error branch, so
        /// the form always replaces the spinner once loading ends.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            // Must run before the GET calls below so that they carry the bearer token.
            SetHttpTokenAndDb();

            var gruppoagenti = await Http.GetFromJsonAsync<List<DatoGenerico>>($"api/DatiGenerici/GruppiAgenti");
            // A null JSON response becomes an empty list, so the dropdown never gets a null data
            // source.
            ArrayGruppiAgenti = gruppoagenti ?? new List<DatoGenerico>();

            // Example: "X|'A01'" splits into ["X", "'A01'"]. "NEW" splits into ["NEW"], which
            // never reaches the index-1 access.
            string[] array_param = ParameterID.Split("|");

            if (array_param[0] != "NEW")
            {
                try
                {
                    // Strips single quotes from the code, so "'A01'" becomes "A01" before it is
                    // used in the URL and in the comparison. If there is no second token, the
                    // index access throws and the catch below handles it.
                    array_param[1] = array_param[1].Replace("'", "");

                    // A null body becomes an empty Agente, which then goes through the same code
                    // comparison as a real response.
                    Agente getValues = await Http.GetFromJsonAsync<Agente>($"api/Agenti/" + array_param[1]) ?? new();

                    // Edit mode is entered only when the returned record's Codice exactly matches
                    // the requested code. For example, asking for "A01" and getting Codice "A01"
                    // back loads the record for editing.
                    if (getValues.Codice == array_param[1])
                    {
                        fAddRecord = false;

                        SelectedRK = new Agente();
                        // The form edits a fresh Agente filled by copying from the response,
                        // instead of the deserialized object itself.
                        MapHelper.CopyPropertiesTo(getValues, SelectedRK);
                    }
                    else
                    {
                        // When the code does not match, the page falls back to adding a new blank
                        // agent.
                        SelectedRK = new Agente();
                        fAddRecord = true;
                    }

                }
                catch (Exception ex)
                {
                    // Covers HTTP and deserialization errors and a missing second token alike. The
                    // page still gets a blank record in add mode, and the error dialog opens with
                    // the exception message.
                    string s1 = ex.Message;
                    SelectedRK = new Agente();
                    fAddRecord = true;
                    MsgError = "Errore lettura agente: " + s1;
                    ErrorDialogVisibility = true;
                }

            }
            else
            {
                SelectedRK = new Agente();
                fAddRecord = true;
            }

            // Requests a re-render so the header and form replace the spinner with the loaded
            // state.
            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Reads the session values from the static MauiProgram properties into this page's fields,
        /// and sets up the injected HttpClient for every later request.
        /// </summary>
        protected void SetHttpTokenAndDb()
        {
            // Removes every default header from the injected client before the authorization
            // header is set, so only the bearer header is present afterwards.
            Http.DefaultRequestHeaders.Clear();

            Http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("bearer", MauiProgram.UserToken);

            CodiceUtente = MauiProgram.Codice;
            UserName = MauiProgram.UserName;
            UserRole = MauiProgram.UserRole;
        }

        public int ActiveTab = 0;

        /// <summary>
        /// True means a submit POSTs a new agent and the header reads "Aggiungi"; false means it
        /// PUTs by Codice and the header shows the company name.
        /// </summary>
        public bool fAddRecord = true;

        /// <summary>
        /// Returns to the agent list with no save, and any edits in SelectedRK are left behind.
        /// </summary>
        private void onBackPageClick(MouseEventArgs args)
        {
            NavManager.NavigateTo("agenti");
        }

        /// <summary>
        /// Bound to OnInvalidSubmit. It does nothing, so no request is sent and the page stays as
        /// it is.
        /// </summary>
        public void OnInvalidSubmitHandler()
        {
        }

        // Validate Submit post data
        private async Task onValidSubmitHandler()
        {
            // Cleared first so an error from an earlier attempt does not block navigation after a
            // save that succeeds.
            MsgError = "";

            if (fAddRecord)
            {
                try
                {
                    // Sends the whole bound record. A non-success status and a thrown exception
                    // produce the same message, naming only the company name.
                    HttpResponseMessage res = await Http.PostAsJsonAsync($"api/Agenti", SelectedRK);

                    if (!res.IsSuccessStatusCode)
                    {
                        MsgError = "Errore immissione agente: " + SelectedRK.RagioneSociale;
                    }
                }
                catch (Exception ex)
                {
                    MsgError = "Errore immissione agente: " + SelectedRK.RagioneSociale;
                }
            }
            else
            {
                try
                {
                    // The URL key is the current Codice of the bound record, and the body is the
                    // whole record.
                    HttpResponseMessage res = await Http.PutAsJsonAsync($"api/Agenti/" + SelectedRK.Codice, SelectedRK);

                    if (!res.IsSuccessStatusCode)
                    {
                        MsgError = "Errore aggiornamento agente: " + SelectedRK.RagioneSociale;
                    }
                }
                catch (Exception ex)
                {
                    MsgError = "Errore aggiornamento agente: " + SelectedRK.RagioneSociale;
                }
            }

            // One check covers both branches: a non-empty message opens the dialog and keeps the
            // user on the page, while success returns to the list.
            if (MsgError != "")
            {
                ErrorDialogVisibility = true;
            }
            else
            {
                NavManager.NavigateTo("agenti");
            }
        }

        private void ErrorDlgOKButtonClick()
        {
            ErrorDialogVisibility = false;
        }

        /// <summary>
        /// The page title is emitted first. Then either the spinner or the header and tab panel is
        /// shown, depending on SelectedRK. The error dialog component is always in the tree and is
        /// only shown or hidden through its Visible value.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(0, "Anagrafica Agente")));
            builder.CloseComponent();

            // This null check is what shows the loading spinner between the first render and the
            // end of OnInitializedAsync.
            if (SelectedRK == null)
            {
                builder.OpenElement(2, "div");
                builder.AddAttribute(3, "class", "row");
                builder.AddAttribute(4, "style", "height:500px");
                builder.OpenElement(5, "div");
                builder.AddAttribute(6, "class", "col-sm");
                builder.OpenElement(7, "div");
                builder.AddAttribute(8, "class", "spin-row");
                builder.OpenComponent<SfSpinner>(9);
                builder.AddAttribute(10, "Size", "80");
                builder.AddAttribute(11, "Label", "Lettura dati in corso... Attendere");
                builder.AddAttribute(12, "Type", SpinnerType.Bootstrap4);
                builder.AddAttribute(13, "Visible", true);
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
            else
            {
                // The region gives RenderHeader its own sequence-number space, so its numbers
                // starting at 0 do not clash with the ones used here.
                builder.OpenRegion(14);
                RenderHeader(builder);
                builder.CloseRegion();

                builder.OpenElement(15, "div");
                builder.AddAttribute(16, "class", "row");
                builder.OpenElement(17, "div");
                builder.AddAttribute(18, "class", "col-md-12");
                builder.OpenComponent<SfTab>(19);
                builder.AddAttribute(20, "ChildContent", (RenderFragment)RenderTabs);
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();
            }

            // Emitted outside the if/else, so an error raised during loading can still be shown
            // next to the fallback form.
            builder.OpenComponent<SfDialog>(21);
            builder.AddAttribute(22, "Width", "50%");
            builder.AddAttribute(23, "Height", "50%");
            builder.AddAttribute(24, "IsModal", true);
            builder.AddAttribute(25, "Visible", ErrorDialogVisibility);
            // Writes back visibility changes made by the dialog itself, keeping the field in line
            // with what is on screen.
            builder.AddAttribute(26, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => { ErrorDialogVisibility = value; }));
            builder.AddAttribute(27, "ChildContent", (RenderFragment)RenderErrorDialog);
            builder.CloseComponent();
        }

        /// <summary>
        /// The back button navigates to the list. The title uses distinct sequence numbers for each
        /// branch (13, and 14 and 15), so switching modes diffs cleanly.
        /// </summary>
        private void RenderHeader(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "row");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "col-2");
            builder.OpenComponent<SfButton>(4);
            builder.AddAttribute(5, "title", "Back");
            builder.AddAttribute(6, "IconCss", "fa fa-arrow-left");
            builder.AddAttribute(7, "CssClass", "e-small e-round mb-2");
            builder.AddAttribute(8, "IsPrimary", true);
            builder.AddAttribute(9, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onBackPageClick));
            builder.CloseComponent();
            builder.CloseElement();
            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "col-10 d-flex justify-content-center ");
            builder.OpenElement(12, "h2");
            // Reads fAddRecord on each render, so the title follows the mode that
            // OnInitializedAsync chose.
            if (fAddRecord)
            {
                builder.AddContent(13, " Aggiungi nuovo Agente");
            }
            else
            {
                builder.AddContent(14, " Modifica dati Agente ");
                builder.AddContent(15, SelectedRK.RagioneSociale);
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Builds one tab, "Dati Anagrafici", whose content is the data form. The previous and next
        /// animations are both set to None.
        /// </summary>
        private void RenderTabs(RenderTreeBuilder builder)
        {
            builder.OpenComponent<TabAnimationSettings>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(animation =>
            {
                animation.OpenComponent<TabAnimationPrevious>(0);
                animation.AddAttribute(1, "Effect", AnimationEffect.None);
                animation.CloseComponent();
                animation.OpenComponent<TabAnimationNext>(2);
                animation.AddAttribute(3, "Effect", AnimationEffect.None);
                animation.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<TabItems>(2);
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(items =>
            {
                items.OpenComponent<TabItem>(0);
                items.AddAttribute(1, "ChildContent", (RenderFragment)(item =>
                {
                    item.OpenComponent<TabHeader>(0);
                    item.AddAttribute(1, "Text", "Dati Anagrafici");
                    item.CloseComponent();
                }));
                // The form is passed as ContentTemplate, so it is built through RenderDataForm
                // each time the tab content renders.
                items.AddAttribute(2, "ContentTemplate", (RenderFragment)RenderDataForm);
                items.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Binds SfDataForm to SelectedRK on a 12-column grid. The form's valid and invalid submits
        /// go to the two handlers, with FluentValidation plugged in through the form's validator
        /// slot.
        /// </summary>
        private void RenderDataForm(RenderTreeBuilder builder)
        {
            builder.OpenComponent<SfDataForm>(0);
            // The form edits SelectedRK in place, and that same object is sent by
            // onValidSubmitHandler.
            builder.AddAttribute(1, "Model", (object)SelectedRK);
            builder.AddAttribute(2, "ColumnCount", 12);
            builder.AddAttribute(3, "ColumnSpacing", "10px");
            // onValidSubmitHandler takes no EditContext, and the factory overload accepts a
            // parameterless handler for this callback.
            builder.AddAttribute(4, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, onValidSubmitHandler));
            builder.AddAttribute(5, "OnInvalidSubmit", EventCallback.Factory.Create<EditContext>(this, OnInvalidSubmitHandler));
            builder.AddAttribute(6, "ButtonsAlignment", FormButtonsAlignment.Left);
            builder.AddAttribute(7, "ChildContent", (RenderFragment)(form =>
            {
                form.OpenComponent<Syncfusion.Blazor.DataForm.FormValidator>(0);
                form.AddAttribute(1, "ChildContent", (RenderFragment)(validator =>
                {
                    validator.OpenComponent<FluentValidationValidator>(0);
                    // The validator object handed over here decides which rules block the submit.
                    validator.AddAttribute(1, "Validator", (IValidator)AgenteValidation);
                    validator.CloseComponent();
                }));
                form.CloseComponent();

                form.OpenComponent<FormItems>(2);
                form.AddAttribute(3, "ChildContent", (RenderFragment)RenderFormItems);
                form.CloseComponent();

                // The only custom button, "Registra", triggers the form submit that leads to the
                // handlers above.
                form.OpenComponent<FormButtons>(4);
                form.AddAttribute(5, "ChildContent", (RenderFragment)(buttons =>
                {
                    buttons.OpenComponent<SfButton>(0);
                    buttons.AddAttribute(1, "ChildContent", (RenderFragment)(caption => caption.AddContent(0, "Registra")));
                    buttons.CloseComponent();
                }));
                form.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Each call passes the model property name, a label, and a span out of the form's 12
        /// columns. The spans are grouped to add up to 12, for example 3+9 for Codice and
        /// RagioneSociale, and 3+6+3 for the address line. Fields given a template render custom
        /// editors, and most of them pass a null label because the template draws its own label.
        /// </summary>
        private void RenderFormItems(RenderTreeBuilder builder)
        {
            AddFormItem(builder, 0, "Codice", "Codice:", 3);
            AddFormItem(builder, 1, "RagioneSociale", "Ragione Sociale:", 9);
            AddFormItem(builder, 2, "Indirizzo", "Indirizzo:", 12);

            AddFormItem(builder, 3, "CAP", "CAP:", 3);
            AddFormItem(builder, 4, "Localita", "Località:", 6);
            AddFormItem(builder, 5, "Provincia", "Prov.:", 3);

            AddFormItem(builder, 6, "PartitaIVA", "Partita IVA:", 6);
            AddFormItem(builder, 7, "CodiceFiscale", "Codice Fiscale:", 6);

            AddFormItem(builder, 8, "Telefono", "Telefono:", 6);
            AddFormItem(builder, 9, "EMail", "E-Mail:", 6);

            // Testo3 is edited through the group dropdown, whose value is a DatoGenerico Codice.
            AddFormItem(builder, 10, "Testo3", null, 12, RenderGruppoAgenti);

            // Each lambda pair writes to and names the same property, so the control updates
            // SelectedRK and can take part in validation.
            AddFormItem(builder, 11, "Valore1", "Pref. DDT 1:", 3,
                NumericTemplate("Pref. DDT 1", "N0", SelectedRK.Valore1, value => SelectedRK.Valore1 = value, () => SelectedRK.Valore1));
            AddFormItem(builder, 12, "Valore2", null, 3,
                NumericTemplate("Pref. DDT 2", "N0", SelectedRK.Valore2, value => SelectedRK.Valore2 = value, () => SelectedRK.Valore2));
            AddFormItem(builder, 13, "Valore3", null, 3,
                NumericTemplate("Margine 1", null, SelectedRK.Valore3, value => SelectedRK.Valore3 = value, () => SelectedRK.Valore3));
            AddFormItem(builder, 14, "Valore6", null, 3,
                NumericTemplate("Margine 2", null, SelectedRK.Valore6, value => SelectedRK.Valore6 = value, () => SelectedRK.Valore6));

            AddFormItem(builder, 15, "Testo1", "Codice Esterno:", 3,
                TextTemplate("Codice Esterno", SelectedRK.Testo1, value => SelectedRK.Testo1 = value, () => SelectedRK.Testo1));
            AddFormItem(builder, 16, "Testo4", null, 3,
                TextTemplate("Cod. Ditta CEDAM", SelectedRK.Testo4, value => SelectedRK.Testo4 = value, () => SelectedRK.Testo4));
            AddFormItem(builder, 17, "Testo5", null, 3,
                TextTemplate("Cod. Cliente", SelectedRK.Testo5, value => SelectedRK.Testo5 = value, () => SelectedRK.Testo5));
            AddFormItem(builder, 18, "Valore7", null, 3,
                NumericTemplate("% Provvigione", null, SelectedRK.Valore7, value => SelectedRK.Valore7 = value, () => SelectedRK.Valore7));

            AddFormItem(builder, 19, "Testo6", "Targa Automezzo:", 3,
                TextTemplate("Targa Automezzo", SelectedRK.Testo6, value => SelectedRK.Testo6 = value, () => SelectedRK.Testo6));
            // These two numeric fields are edited as "No"/"Si" radio pairs, each pair with its own
            // two group names.
            AddFormItem(builder, 20, "Valore4", null, 3,
                YesNoTemplate("Calcolo Saldi Avanzato", "options0", "options1", SelectedRK.Valore4, value => SelectedRK.Valore4 = value, () => SelectedRK.Valore4));
            AddFormItem(builder, 21, "Valore5", null, 3,
                YesNoTemplate("Presente su Riepilogo Fresco", "options2", "options3", SelectedRK.Valore5, value => SelectedRK.Valore5 = value, () => SelectedRK.Valore5));
        }

        /// <summary>
        /// The region lets every item reuse local sequence numbers 0 to 4, while the outer sequence
        /// (0 to 21) keeps items apart. LabelText and ChildContent are added only when given, so a
        /// null label omits the attribute entirely.
        /// </summary>
        private void AddFormItem(RenderTreeBuilder builder, int sequence, string field, string labelText, int columnSpan, RenderFragment template = null)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<FormItem>(0);
            builder.AddAttribute(1, "Field", field);
            if (labelText != null)
            {
                builder.AddAttribute(2, "LabelText", labelText);
            }
            // The cast to int? is needed because the column-span value is passed as a nullable int
            // here.
            builder.AddAttribute(3, "ColumnSpan", (int?)columnSpan);
            // A given template is wrapped in a DataForm Template component as the item's content.
            // Without one, only the field and label are passed.
            if (template != null)
            {
                builder.AddAttribute(4, "ChildContent", (RenderFragment)(item =>
                {
                    item.OpenComponent<Syncfusion.Blazor.DataForm.Template>(0);
                    item.AddAttribute(1, "ChildContent", template);
                    item.CloseComponent();
                }));
            }
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Writes a plain label with the "e-form-label" class, and is shared by every custom
        /// template.
        /// </summary>
        private static void AddFormLabel(RenderTreeBuilder builder, string caption)
        {
            builder.OpenElement(0, "label");
            builder.AddAttribute(1, "class", "e-form-label");
            builder.AddContent(2, caption);
            builder.CloseElement();
        }

        /// <summary>
        /// A virtualized dropdown with "contains" filtering over the agent groups. It uses sequence
        /// numbers from 3 upward because AddFormLabel uses 0 to 2 in the same builder.
        /// </summary>
        private void RenderGruppoAgenti(RenderTreeBuilder builder)
        {
            AddFormLabel(builder, "Gruppo Agenti:");
            builder.OpenComponent<SfDropDownList<string, DatoGenerico>>(3);
            builder.AddAttribute(4, "EnableVirtualization", true);
            builder.AddAttribute(5, "AllowFiltering", true);
            builder.AddAttribute(6, "FilterType", Syncfusion.Blazor.DropDowns.FilterType.Contains);
            builder.AddAttribute(7, "Placeholder", "Seleziona Gruppo Agenti");
            builder.AddAttribute(8, "DataSource", (IEnumerable<DatoGenerico>)ArrayGruppiAgenti);
            builder.AddAttribute(9, "Value", SelectedRK.Testo3);
            // Value, ValueChanged and ValueExpression together form a manual two-way binding to
            // SelectedRK.Testo3.
            builder.AddAttribute(10, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { SelectedRK.Testo3 = value; }));
            builder.AddAttribute(11, "ValueExpression", (Expression<Func<string>>)(() => SelectedRK.Testo3));
            builder.AddAttribute(12, "ChildContent", (RenderFragment)(fields =>
            {
                fields.OpenComponent<DropDownListFieldSettings>(0);
                fields.AddAttribute(1, "Value", "Codice");
                fields.AddAttribute(2, "Text", "Descrizione");
                fields.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// The value is captured when RenderFormItems calls this method, and it is refreshed
        /// because the form items are rebuilt on each render. The input is limited to 0 to 999, and
        /// a format is added only when one is given, for example "N0" for the DDT prefixes.
        /// </summary>
        private RenderFragment NumericTemplate(string caption, string format, double? value, Action<double?> setValue, Expression<Func<double?>> valueExpression) => builder =>
        {
            AddFormLabel(builder, caption);
            builder.OpenComponent<SfNumericTextBox<double?>>(3);
            builder.AddAttribute(4, "Min", (double?)0);
            builder.AddAttribute(5, "Max", (double?)999);
            if (format != null)
            {
                builder.AddAttribute(6, "Format", format);
            }
            builder.AddAttribute(7, "Placeholder", caption);
            builder.AddAttribute(8, "Value", value);
            builder.AddAttribute(9, "ValueChanged", EventCallback.Factory.Create<double?>(this, setValue));
            builder.AddAttribute(10, "ValueExpression", valueExpression);
            builder.CloseComponent();
        };

        /// <summary>
        /// A text-box counterpart of NumericTemplate, with the caption used as both label and
        /// placeholder.
        /// </summary>
        private RenderFragment TextTemplate(string caption, string value, Action<string> setValue, Expression<Func<string>> valueExpression) => builder =>
        {
            AddFormLabel(builder, caption);
            builder.OpenComponent<SfTextBox>(3);
            builder.AddAttribute(4, "Placeholder", caption);
            builder.AddAttribute(5, "Value", value);
            builder.AddAttribute(6, "ValueChanged", EventCallback.Factory.Create<string>(this, setValue));
            builder.AddAttribute(7, "ValueExpression", valueExpression);
            builder.CloseComponent();
        };

        /// <summary>
        /// Renders a label and two radio buttons, "No" with value "0" and "Si" with value "1",
        /// which share the bound value and setter.
        /// </summary>
        private RenderFragment YesNoTemplate(string caption, string nameNo, string nameYes, double? value, Action<double?> setValue, Expression<Func<double?>> valueExpression) => builder =>
        {
            AddFormLabel(builder, caption);
            AddRadioButton(builder, 3, "No", nameNo, "0", value, setValue, valueExpression);
            AddRadioButton(builder, 4, "Si", nameYes, "1", value, setValue, valueExpression);
        };

        /// <summary>
        /// Each button gets its own region, so sequences 3 and 4 from YesNoTemplate keep the two
        /// buttons apart while both reuse the local numbers 0 to 6.
        /// </summary>
        private void AddRadioButton(RenderTreeBuilder builder, int sequence, string label, string name, string radioValue, double? value, Action<double?> setValue, Expression<Func<double?>> valueExpression)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<SfRadioButton<double?>>(0);
            builder.AddAttribute(1, "Label", label);
            builder.AddAttribute(2, "Name", name);
            builder.AddAttribute(3, "Value", radioValue);
            builder.AddAttribute(4, "Checked", value);
            builder.AddAttribute(5, "CheckedChanged", EventCallback.Factory.Create<double?>(this, setValue));
            builder.AddAttribute(6, "CheckedExpression", valueExpression);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// The dialog header is fixed text and the body shows MsgError. The single OK button only
        /// clears ErrorDialogVisibility, and the open and close animation is turned off.
        /// </summary>
        private void RenderErrorDialog(RenderTreeBuilder builder)
        {
            builder.OpenComponent<DialogTemplates>(0);
            builder.AddAttribute(1, "Header", (RenderFragment)(header => header.AddContent(0, " Attenzione ")));
            builder.AddAttribute(2, "Content", (RenderFragment)(content =>
            {
                content.OpenElement(0, "div");
                content.AddContent(1, MsgError);
                content.CloseElement();
            }));
            builder.CloseComponent();

            builder.OpenComponent<DialogButtons>(3);
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(buttons =>
            {
                buttons.OpenComponent<DialogButton>(0);
                buttons.AddAttribute(1, "Content", "OK");
                buttons.AddAttribute(2, "IsPrimary", true);
                buttons.AddAttribute(3, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ErrorDlgOKButtonClick));
                buttons.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<DialogAnimationSettings>(5);
            builder.AddAttribute(6, "Effect", DialogEffect.None);
            builder.CloseComponent();
        }


        /// <summary>
        /// Nested validator for Agente. Codice and RagioneSociale must not be empty, and the other
        /// rules only cap text lengths.
        /// </summary>
        public class FluentValidator : AbstractValidator<Models.Agente>
        {

            public FluentValidator()
            {
                // Each rule stops at 50 characters here. For example, a 51-character code fails
                // with the second message even though it is not empty.
                RuleFor(agente => agente.Codice).NotEmpty().WithMessage("Il codice non deve essere vuoto").MaximumLength(50).WithMessage("Il codice non deve eccedere i 50 caratteri");
                RuleFor(agente => agente.RagioneSociale).NotEmpty().WithMessage("La ragione sociale non deve essere vuota").MaximumLength(50).WithMessage("La ragione sociale non deve eccedere i 50 caratteri");
                RuleFor(agente => agente.Indirizzo).MaximumLength(50).WithMessage("L'Indirizzo non deve eccedere i 50 caratteri");
                RuleFor(agente => agente.CAP).MaximumLength(6).WithMessage("Il CAP non deve eccedere i 6 caratteri");
                RuleFor(agente => agente.Localita).MaximumLength(50).WithMessage("La localita' non deve eccedere i 50 caratteri");
                RuleFor(agente => agente.Provincia).MaximumLength(4).WithMessage("La provinca non deve eccedere i 4 caratteri");
                RuleFor(agente => agente.PartitaIVA).MaximumLength(11).WithMessage("La partita IVA non deve eccedere gli 11 caratteri");
                RuleFor(agente => agente.CodiceFiscale).MaximumLength(16).WithMessage("Il codice fiscale non deve eccedere i 16 caratteri");
                RuleFor(agente => agente.Telefono).MaximumLength(30).WithMessage("Il telefono non deve eccedere i 30 caratteri");
                RuleFor(agente => agente.EMail).MaximumLength(50).WithMessage("La E-Mail non deve eccedere i 50 caratteri");
            }
        }

    }
}
