/*
 * Loads one stored setting (table "FasceOrarie", code "ORDINIFRESCO") from a REST API, shows it as
 * an editable form and saves it back. OnInitializedAsync first sets the bearer token from
 * MauiProgram, then fetches the record, fills SelectedRK with its start time, end time and
 * hide-closed-clients flag, and sets fAddRecord to choose between POST and PUT for the later save.
 * While SelectedRK is null the page shows a spinner; once it is set, a tab hosts an SfDataForm
 * that edits SelectedRK in place, checked by FluentValidator. On a valid submit,
 * onValidSubmitHandler turns the fields back into text, sends them, and either navigates to
 * "reserved" or fills MsgError and opens the modal error dialog.
 */
#pragma warning disable 1591

namespace SolmeRo.Components.Pages.Reserved
{
    namespace ImpostazioniForms
    {
        using System;
        using System.Linq.Expressions;
        using Microsoft.AspNetCore.Components;
        using Microsoft.AspNetCore.Components.Forms;
        using Microsoft.AspNetCore.Components.Rendering;
        using Microsoft.AspNetCore.Components.Routing;
        using Microsoft.AspNetCore.Components.Web;
        using Microsoft.AspNetCore.Components.Web.Virtualization;
        using Microsoft.JSInterop;
        using SolmeRo;
        using SolmeRo.Components;
        using Models;
        using System.Threading.Tasks;
        using System.Net;
        using System.Net.Http;
        using System.Net.Http.Json;
        using Syncfusion.Blazor.Inputs;
        using Syncfusion.Blazor.Grids;
        using Syncfusion.Blazor.DataForm;
        using Blazored.FluentValidation;
        using FluentValidation;
        using Syncfusion.Blazor.Buttons;
        using Syncfusion.Blazor.Popups;
        using Syncfusion.Blazor.Spinner;
        using Syncfusion.Blazor.Navigations;
        using Syncfusion.Blazor.Calendars;

        [Layout(typeof(SolmeRo.Components.Layout.ImpostazioniLayout))]
        [Route("/fasceorarie")]
        public class FasceOrariePage : ComponentBase
        {
            /// <summary>
            /// An empty string means "no error". onValidSubmitHandler resets it at the start of
            /// every save and sets it on failure, and its emptiness decides between opening the
            /// dialog and navigating away. Its text is rendered inside the dialog.
            /// </summary>
            private string MsgError = "";

            /// <summary>
            /// SetHttpTokenAndDb copies this and the next two properties from the static
            /// MauiProgram values at initialization.
            /// </summary>
            public string UserRole { get; set; } = string.Empty;
            public string CodiceUtente { get; set; } = string.Empty;
            public string UserName { get; set; } = string.Empty;
            /// <summary>
            /// True means the stored record was not found, so the save must POST to create it;
            /// false means it exists and is replaced with PUT. OnInitializedAsync always overwrites
            /// the initial true.
            /// </summary>
            public bool fAddRecord = true;

            /// <summary>
            /// Bound two-way to the SfDialog's Visible parameter. A failed save sets it to true;
            /// the OK button or the dialog itself (through VisibleChanged) sets it back to false.
            /// </summary>
            public bool ErrorDialogVisibility = false;
            public int ActiveTab = 0;

            [Inject] private IJSRuntime JS { get; set; } = default!;
            [Inject] private NavigationManager NavManager { get; set; } = default!;
            [Inject] private HttpClient Http { get; set; } = default!;

            /// <summary>
            /// Defines the validation rules for the time slot form.
            /// </summary>
            private FluentValidator FasciaOrariaValidation { get; set; }

            /// <summary>
            /// Gets or Sets SelectedRK.
            /// </summary>  
            public FasciaOraria SelectedRK { get; set; }

            public class FluentValidator : AbstractValidator<FasciaOraria>
            {
                /// <summary>
                /// Constructor that sets the validation rules for the time slots.
                /// </summary>
                public FluentValidator()
                {
                    // For a value type, NotEmpty fails only on the default value. For TimeOnly
                    // that is 00:00, so picking exactly midnight as start or end is rejected with
                    // this message.
                    RuleFor(f => f.Start).NotEmpty().WithMessage("Deve essere selezionata una ora di inizio");
                    RuleFor(f => f.End).NotEmpty().WithMessage("Deve essere selezionata una ora di fine");
                }
            }

            /// <summary>
            /// Sequence numbers mark fixed source positions for Blazor's diffing, so they must stay
            /// constant and in ascending order within each builder. Each nested RenderFragment has
            /// its own builder and may restart its numbering at 0.
            /// </summary>
            protected override void BuildRenderTree(RenderTreeBuilder builder)
            {
                builder.OpenComponent<PageTitle>(0);
                builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Fasce Orarie")));
                builder.CloseComponent();

                // The first render happens while OnInitializedAsync is still awaiting the GET, so
                // this branch is what the user sees during loading.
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
                    builder.AddMarkupContent(15, "<div class=\"row\"><div class=\"col-12 d-flex justify-content-center \"><h2> Modifica Fasce Orarie di Non Utilizzo</h2></div></div>");
                    builder.OpenElement(16, "div");
                    builder.AddAttribute(17, "class", "row");
                    builder.OpenElement(18, "div");
                    builder.AddAttribute(19, "class", "col-md-12");
                    // The tab's items, and through them the data form, are built by
                    // BuildTabContent. That method is reached only in this branch, so the form
                    // code can rely on SelectedRK being non-null.
                    builder.OpenComponent<SfTab>(20);
                    builder.AddAttribute(21, "ChildContent", (RenderFragment)BuildTabContent);
                    builder.CloseComponent();
                    builder.CloseElement();
                    builder.CloseElement();
                }

                // The dialog is emitted in both branches, so an error can be shown whatever state
                // the page is in. Its visibility comes only from ErrorDialogVisibility.
                builder.OpenComponent<SfDialog>(22);
                builder.AddComponentParameter(23, "Width", "50%");
                builder.AddComponentParameter(24, "Height", "50%");
                builder.AddComponentParameter(25, "IsModal", true);
                builder.AddComponentParameter(26, "Visible", ErrorDialogVisibility);
                // Keeps the field in step when the dialog closes itself. Otherwise the next render
                // would pass Visible=true again and reopen it.
                builder.AddComponentParameter(27, "VisibleChanged", EventCallback.Factory.Create<bool>(this, (bool value) => { ErrorDialogVisibility = value; }));
                builder.AddAttribute(28, "ChildContent", (RenderFragment)(dialog =>
                {
                    dialog.OpenComponent<DialogTemplates>(0);
                    dialog.AddAttribute(1, "Header", (RenderFragment)(header => header.AddContent(2, " Attenzione ")));
                    dialog.AddAttribute(3, "Content", (RenderFragment)(content =>
                    {
                        content.OpenElement(4, "div");
                        content.AddContent(5, MsgError);
                        content.CloseElement();
                    }));
                    dialog.CloseComponent();

                    dialog.OpenComponent<DialogButtons>(6);
                    dialog.AddAttribute(7, "ChildContent", (RenderFragment)(buttons =>
                    {
                        buttons.OpenComponent<DialogButton>(8);
                        buttons.AddComponentParameter(9, "Content", "OK");
                        buttons.AddComponentParameter(10, "IsPrimary", true);
                        // The callback is created with this component as receiver, so after
                        // ErrorDlgOKButtonClick runs the page re-renders and the dialog
                        // disappears.
                        buttons.AddComponentParameter(11, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ErrorDlgOKButtonClick));
                        buttons.CloseComponent();
                    }));
                    dialog.CloseComponent();

                    dialog.OpenComponent<DialogAnimationSettings>(12);
                    dialog.AddComponentParameter(13, "Effect", DialogEffect.None);
                    dialog.CloseComponent();
                }));
                builder.CloseComponent();
            }

            /// <summary>
            /// Turns off tab switching animations and declares one tab item whose content template
            /// is the data form built by BuildDataForm.
            /// </summary>
            private void BuildTabContent(RenderTreeBuilder tab)
            {
                tab.OpenComponent<TabAnimationSettings>(0);
                tab.AddAttribute(1, "ChildContent", (RenderFragment)(animation =>
                {
                    animation.OpenComponent<TabAnimationPrevious>(2);
                    animation.AddComponentParameter(3, "Effect", Syncfusion.Blazor.AnimationEffect.None);
                    animation.CloseComponent();
                    animation.OpenComponent<TabAnimationNext>(4);
                    animation.AddComponentParameter(5, "Effect", Syncfusion.Blazor.AnimationEffect.None);
                    animation.CloseComponent();
                }));
                tab.CloseComponent();

                tab.OpenComponent<TabItems>(6);
                tab.AddAttribute(7, "ChildContent", (RenderFragment)(items =>
                {
                    items.OpenComponent<TabItem>(8);
                    items.AddAttribute(9, "ChildContent", (RenderFragment)(item =>
                    {
                        item.OpenComponent<TabHeader>(10);
                        item.AddComponentParameter(11, "Text", "Impostazioni Fasce Orarie e Visibilità Clienti Chiusi");
                        item.CloseComponent();
                    }));
                    items.AddAttribute(12, "ContentTemplate", (RenderFragment)BuildDataForm);
                    items.CloseComponent();
                }));
                tab.CloseComponent();
            }

            private void BuildDataForm(RenderTreeBuilder form)
            {
                form.OpenComponent<SfDataForm>(0);
                form.AddComponentParameter(1, "Model", SelectedRK);
                form.AddComponentParameter(2, "ColumnCount", 12);
                form.AddComponentParameter(3, "ColumnSpacing", "10px");
                // The Action overload drops the EditContext argument. Because onValidSubmitHandler
                // is async void, the callback finishes at the handler's first await rather than
                // when the save completes.
                form.AddComponentParameter(4, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, new Action(onValidSubmitHandler)));
                form.AddComponentParameter(5, "OnInvalidSubmit", EventCallback.Factory.Create<EditContext>(this, new Action(OnInvalidSubmitHandler)));
                form.AddComponentParameter(6, "ButtonsAlignment", FormButtonsAlignment.Left);
                form.AddAttribute(7, "ChildContent", (RenderFragment)(content =>
                {
                    content.OpenComponent<FormValidator>(8);
                    content.AddAttribute(9, "ChildContent", (RenderFragment)(validator =>
                    {
                        validator.OpenComponent<FluentValidationValidator>(10);
                        // The FluentValidator instance is handed to the Blazored FluentValidation
                        // component, which runs its rules against the form's model when the form
                        // is submitted.
                        validator.AddComponentParameter(11, "Validator", (IValidator)FasciaOrariaValidation);
                        validator.CloseComponent();
                    }));
                    content.CloseComponent();

                    content.OpenComponent<FormItems>(12);
                    content.AddAttribute(13, "ChildContent", (RenderFragment)BuildFormItems);
                    content.CloseComponent();

                    content.OpenComponent<FormButtons>(14);
                    content.AddAttribute(15, "ChildContent", (RenderFragment)(buttons =>
                    {
                        buttons.OpenComponent<SfButton>(16);
                        buttons.AddAttribute(17, "ChildContent", (RenderFragment)(button => button.AddContent(18, "Registra")));
                        buttons.CloseComponent();
                    }));
                    content.CloseComponent();
                }));
                form.CloseComponent();
            }

            /// <summary>
            /// Builds three form items whose Field strings match the FasciaOraria property names,
            /// so validation messages attach to the right item. Each template spells out Value,
            /// ValueChanged and ValueExpression by hand: the change callback writes into
            /// SelectedRK, and the expression tells the EditContext which field is being edited.
            /// </summary>
            private void BuildFormItems(RenderTreeBuilder items)
            {
                items.OpenComponent<FormItem>(0);
                items.AddComponentParameter(1, "Field", "Start");
                items.AddComponentParameter(2, "LabelText", "Ora Iniziale:");
                items.AddComponentParameter(3, "ColumnSpan", (int?)6);
                items.AddAttribute(4, "ChildContent", (RenderFragment)(item =>
                {
                    item.OpenComponent<Syncfusion.Blazor.DataForm.Template>(5);
                    item.AddAttribute(6, "ChildContent", (RenderFragment)(template =>
                    {
                        template.AddMarkupContent(7, "<label class=\"e-form-label\">Ora Iniziale:</label>");
                        template.OpenComponent<SfTimePicker<TimeOnly>>(8);
                        // Read on every render, so the picker always shows the current model
                        // value, including the defaults or parsed text set in OnInitializedAsync.
                        template.AddComponentParameter(9, "Value", SelectedRK.Start);
                        template.AddComponentParameter(10, "ValueChanged", EventCallback.Factory.Create<TimeOnly>(this, (TimeOnly value) => { SelectedRK.Start = value; }));
                        template.AddComponentParameter(11, "ValueExpression", (Expression<Func<TimeOnly>>)(() => SelectedRK.Start));
                        template.CloseComponent();
                    }));
                    item.CloseComponent();
                }));
                items.CloseComponent();

                items.OpenComponent<FormItem>(12);
                items.AddComponentParameter(13, "Field", "End");
                items.AddComponentParameter(14, "LabelText", "Ora Finale:");
                items.AddComponentParameter(15, "ColumnSpan", (int?)6);
                items.AddAttribute(16, "ChildContent", (RenderFragment)(item =>
                {
                    item.OpenComponent<Syncfusion.Blazor.DataForm.Template>(17);
                    item.AddAttribute(18, "ChildContent", (RenderFragment)(template =>
                    {
                        template.AddMarkupContent(19, "<label class=\"e-form-label\">Ora Finale:</label>");
                        template.OpenComponent<SfTimePicker<TimeOnly>>(20);
                        template.AddComponentParameter(21, "Value", SelectedRK.End);
                        template.AddComponentParameter(22, "ValueChanged", EventCallback.Factory.Create<TimeOnly>(this, (TimeOnly value) => { SelectedRK.End = value; }));
                        template.AddComponentParameter(23, "ValueExpression", (Expression<Func<TimeOnly>>)(() => SelectedRK.End));
                        template.CloseComponent();
                    }));
                    item.CloseComponent();
                }));
                items.CloseComponent();

                items.OpenComponent<FormItem>(24);
                items.AddComponentParameter(25, "Field", "HideClientiChiusi");
                items.AddComponentParameter(26, "LabelText", "Nascondi Clienti Chiusi:");
                items.AddComponentParameter(27, "ColumnSpan", (int?)6);
                items.AddAttribute(28, "ChildContent", (RenderFragment)(item =>
                {
                    item.OpenComponent<Syncfusion.Blazor.DataForm.Template>(29);
                    item.AddAttribute(30, "ChildContent", (RenderFragment)(template =>
                    {
                        template.AddMarkupContent(31, "<label class=\"e-form-label\">Nascondi Clienti Chiusi:</label>");
                        template.OpenComponent<SfCheckBox<bool>>(32);
                        // Checked reflects the flag that onValidSubmitHandler later stores as "S"
                        // or "N" in Testo3.
                        template.AddComponentParameter(33, "Checked", SelectedRK.HideClientiChiusi);
                        template.AddComponentParameter(34, "CheckedChanged", EventCallback.Factory.Create<bool>(this, (bool value) => { SelectedRK.HideClientiChiusi = value; }));
                        template.AddComponentParameter(35, "CheckedExpression", (Expression<Func<bool>>)(() => SelectedRK.HideClientiChiusi));
                        template.CloseComponent();
                    }));
                    item.CloseComponent();
                }));
                items.CloseComponent();
            }

            /// <summary>
            /// A null response body falls back to an empty DatoGenerico. Its Tabella and Codice
            /// then fail the match below, and the page starts from the defaults in add mode.
            /// </summary>
            protected override async Task OnInitializedAsync()
            {
                SetHttpTokenAndDb();
                var DatiAgg = await Http.GetFromJsonAsync<DatoGenerico>($"api/DatiGenerici/FasceOrarie/ORDINIFRESCO") ?? new DatoGenerico();

                SelectedRK = new();
                // A record counts as existing only when both key fields echo the requested ones.
                // Otherwise it is treated as missing and given the defaults 06:30–09:30 with
                // closed clients hidden.
                if (DatiAgg.Tabella != "FasceOrarie" || DatiAgg.Codice != "ORDINIFRESCO")
                {
                    fAddRecord = true;
                    DatiAgg.Tabella = "FasceOrarie";
                    DatiAgg.Codice = "ORDINIFRESCO";
                    SelectedRK.Start = new TimeOnly(06, 30);
                    SelectedRK.End = new TimeOnly(09, 30);
                    SelectedRK.HideClientiChiusi = true;
                }
                else
                {
                    fAddRecord = false;
                    // TimeOnly.Parse uses the current culture and throws FormatException on text
                    // it cannot read. A null field falls back to the default time instead.
                    SelectedRK.Start = TimeOnly.Parse(DatiAgg.Testo1 ?? "6:30");
                    SelectedRK.End = TimeOnly.Parse(DatiAgg.Testo2 ?? "9:30");
                    // Only the exact text "N" shows closed clients. For example, Testo3 = null
                    // gives null != "N", which is true, so they are hidden, and "S" hides them as
                    // well.
                    SelectedRK.HideClientiChiusi = DatiAgg.Testo3 != "N";
                }
                // Requests a render so the spinner is replaced by the form now that SelectedRK is
                // set.
                await InvokeAsync(StateHasChanged);
            }

            /// <summary>
            /// Must run before any request: it clears every default header on the injected
            /// HttpClient and then sets the bearer token from MauiProgram.UserToken. Any header
            /// that code elsewhere set on the same instance is removed.
            /// </summary>
            protected void SetHttpTokenAndDb()
            {
                Http.DefaultRequestHeaders.Clear();
                Http.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("bearer", MauiProgram.UserToken);

                CodiceUtente = MauiProgram.Codice;
                UserName = MauiProgram.UserName;
                UserRole = MauiProgram.UserRole;
            }

            private void onBackPageClick(MouseEventArgs args)
            {
                // The relative path is resolved against the app's base URI, the same target a
                // successful save navigates to.
                NavManager.NavigateTo("reserved");
            }

            /// <summary>
            /// Does nothing, so an invalid submit sends no request and leaves the form as it is.
            /// </summary>
            public void OnInvalidSubmitHandler()
            {
            }

            /// <summary>
            /// Rebuilds the record from its fixed key, whatever was fetched. Times are stored with
            /// TimeOnly.ToString, which uses the current culture's short time format, so
            /// OnInitializedAsync can read them back with TimeOnly.Parse under the same culture.
            /// For example, HideClientiChiusi false becomes Testo3 "N", and the next load turns "N"
            /// back into an unchecked box.
            /// </summary>
            private async void onValidSubmitHandler()
            {
                MsgError = "";
                DatoGenerico ExistingRK = new DatoGenerico();
                ExistingRK.Tabella = "FasceOrarie";
                ExistingRK.Codice = "ORDINIFRESCO";
                ExistingRK.Testo1 = SelectedRK.Start.ToString();
                ExistingRK.Testo2 = SelectedRK.End.ToString();
                ExistingRK.Testo3 = SelectedRK.HideClientiChiusi ? "S" : "N";

                HttpResponseMessage? result = null;
                try
                {
                    // An existing record is replaced at api/DatiGenerici/FasceOrarie/ORDINIFRESCO;
                    // a missing one is created by posting to the collection route.
                    if (!fAddRecord)
                    {
                        result = await Http.PutAsJsonAsync("api/DatiGenerici/" + ExistingRK.Tabella + "/" + ExistingRK.Codice, ExistingRK);
                    }
                    else
                    {
                        result = await Http.PostAsJsonAsync("api/DatiGenerici", ExistingRK);
                    }
                }
                catch (Exception ex) when (ex is HttpRequestException || ex is TaskCanceledException)
                {
                    MsgError = "Errore aggiornamento Fascia Oraria:  " + ExistingRK.Codice;
                }
                // A non-success HTTP status, a network error or a timeout is turned into a message.
                if (result != null && !result.IsSuccessStatusCode)
                {
                    MsgError = "Errore aggiornamento Fascia Oraria:  " + ExistingRK.Codice; ;
                }

                // Success is decided only by MsgError being empty, which covers both the exception
                // path and the status-code path above.
                if (MsgError != "")
                {
                    // The handler runs outside the EventCallback's awaited path, so a render is
                    // requested here to show the dialog.
                    ErrorDialogVisibility = true;
                    await InvokeAsync(StateHasChanged);
                }
                else
                {
                    // On success the page leaves at once, so fAddRecord never needs updating after
                    // a POST.
                    NavManager.NavigateTo("reserved");
                }
            }

            /// <summary>
            /// Only hides the dialog. MsgError keeps its text until the next submit clears it.
            /// </summary>
            private void ErrorDlgOKButtonClick()
            {
                ErrorDialogVisibility = false;
            }

            /// <summary>
            /// Form model mirroring the stored record: Start maps to Testo1, End to Testo2, and
            /// HideClientiChiusi to Testo3 as "S" or "N". The conversions happen in
            /// OnInitializedAsync and onValidSubmitHandler.
            /// </summary>
            public class FasciaOraria
            {
                public TimeOnly Start { get; set; }
                public TimeOnly End { get; set; }
                public bool HideClientiChiusi { get; set; }

            }
        }
    }
}
#pragma warning restore 1591
