/*
 * Provides a settings page that loads the REST service address from apisettings.json in the app
 * data directory, edits it in a validated form and writes it back. OnInitializedAsync creates the
 * file if absent and deserializes it into CurrentSettings. The render tree shows a spinner until
 * CurrentSettings is set, then the form. A valid submit serializes the model to the same path,
 * updates MauiProgram.RESTUrl and opens a modal dialog with the outcome. The dialog's OK button
 * hides it and navigates to the home page.
 */
using Blazored.FluentValidation;
using Models;
using FluentValidation;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Microsoft.Maui.Storage;
using Newtonsoft.Json;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.DataForm;
using Syncfusion.Blazor.Popups;
using Syncfusion.Blazor.Spinner;
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace SolmeRo.Components.Pages.Public;

[Route("/impostazionidati")]
public class ImpostazioniDati : ComponentBase
{
    [Inject] private Microsoft.JSInterop.IJSRuntime JS { get; set; }

    [Inject] private NavigationManager NavManager { get; set; }

    [Inject] private HttpClient Http { get; set; }

    /// <summary>
    /// Full path of the settings file; set during initialization and reused by the save handler so
    /// both read and write the same file.
    /// </summary>
    string path = string.Empty;
    /// <summary>
    /// Raw JSON text: the file contents after loading, then the serialized model after a save.
    /// </summary>
    string strSettings = string.Empty;

    private FluentValidator ImpostazioniDatiValidation { get; set; }

    /// <summary>
    /// Rule set for AppSettings: RESTUrl must not be null, empty or whitespace-only, otherwise the
    /// form shows the message below. The URL format is not checked, so any non-blank text passes.
    /// </summary>
    public class FluentValidator : AbstractValidator<AppSettings>
    {
        public FluentValidator()
        {
            RuleFor(f => f.RESTUrl).NotEmpty()
                .WithMessage("Deve essere impostato un indirizzo valido per il servizio Dati");
        }

    }
    /// <summary>
    /// Null until loading finishes; the render tree treats null as the signal to show the spinner.
    /// SfDataForm binds edits directly into this instance, which the save handler then serializes.
    /// </summary>
    public AppSettings? CurrentSettings { get; set; }

    /// <summary>
    /// Sequence numbers are fixed per source position, as Blazor's diffing requires; the two
    /// branches use separate ranges, and the dialog follows both.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Impostazioni Dati")));
        builder.CloseComponent();

        if (CurrentSettings == null)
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
            builder.AddMarkupContent(15, "<div class=\"row\"><div class=\"col-10 d-flex justify-content-center \"><h2>Impostazioni Dati</h2></div></div>");
            builder.OpenElement(16, "div");
            builder.AddAttribute(17, "class", "row");
            builder.OpenElement(18, "div");
            builder.AddAttribute(19, "class", "col-md-12");
            builder.OpenComponent<SfDataForm>(20);
            // The form edits this same object, so no copy step is needed before saving.
            builder.AddComponentParameter(21, "Model", CurrentSettings);
            builder.AddComponentParameter(22, "ColumnCount", 12);
            builder.AddComponentParameter(23, "ColumnSpacing", "10px");
            // The form raises OnValidSubmit only when its validators pass, so a blank address
            // never reaches the save handler.
            builder.AddComponentParameter(24, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, onValidSubmitHandler));
            builder.AddComponentParameter(25, "OnInvalidSubmit", EventCallback.Factory.Create<EditContext>(this, OnInvalidSubmitHandler));
            builder.AddComponentParameter(26, "ButtonsAlignment", FormButtonsAlignment.Left);
            builder.AddAttribute(27, "ChildContent", (RenderFragment)(form =>
            {
                form.OpenComponent<FormValidator>(28);
                form.AddAttribute(29, "ChildContent", (RenderFragment)(validator =>
                {
                    validator.OpenComponent<FluentValidationValidator>(30);
                    validator.AddComponentParameter(31, "Validator", ImpostazioniDatiValidation);
                    validator.CloseComponent();
                }));
                form.CloseComponent();
                form.AddMarkupContent(32, "\r\n                ");
                form.OpenComponent<FormItems>(33);
                form.AddAttribute(34, "ChildContent", (RenderFragment)(items =>
                {
                    items.OpenComponent<FormItem>(35);
                    // The field is named by string and must match the AppSettings property RESTUrl
                    // exactly, the same property the validation rule checks.
                    items.AddComponentParameter(36, "Field", "RESTUrl");
                    items.AddComponentParameter(37, "LabelText", "Indirizzo servizio Dati:");
                    items.AddComponentParameter(38, "ColumnSpan", (int?)12);
                    items.CloseComponent();
                }));
                form.CloseComponent();
                form.AddMarkupContent(39, "\r\n                ");
                form.OpenComponent<FormButtons>(40);
                form.AddAttribute(41, "ChildContent", (RenderFragment)(buttons =>
                {
                    buttons.OpenComponent<SfButton>(42);
                    buttons.AddAttribute(43, "ChildContent", (RenderFragment)(label => label.AddContent(44, "Registra")));
                    buttons.CloseComponent();
                }));
                form.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(45, "\r\n        ");
            builder.AddMarkupContent(46, "<div><p>Attenzione alla correttezza del dato inserito, in caso di errore non potrai eseguire un Login</p>\r\n            <br>\r\n            <p style=\"color:red\"><b>Dopo aver registrato un nuovo indirizzo del servizio dati chiudi questa applicazione e rientra per rendere operative le modifiche</b></p></div>");
            builder.CloseElement();
        }

        // The dialog is rendered in both branches; its visibility is driven only by
        // InfoDialogVisibility.
        builder.OpenComponent<SfDialog>(47);
        builder.AddComponentParameter(48, "Width", "50%");
        builder.AddComponentParameter(49, "Height", "50%");
        builder.AddComponentParameter(50, "IsModal", true);
        builder.AddComponentParameter(51, "Visible", InfoDialogVisibility);
        // Writes the dialog's own closing back into the field, so the next render does not reopen
        // it.
        builder.AddComponentParameter(52, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => InfoDialogVisibility = value));
        builder.AddAttribute(53, "ChildContent", (RenderFragment)(dialog =>
        {
            dialog.OpenComponent<DialogTemplates>(54);
            dialog.AddAttribute(55, "Header", (RenderFragment)(header => header.AddContent(56, " Attenzione ")));
            dialog.AddAttribute(57, "Content", (RenderFragment)(content =>
            {
                content.OpenElement(58, "div");
                content.AddContent(59, MsgInfo);
                content.CloseElement();
            }));
            dialog.CloseComponent();
            dialog.AddMarkupContent(60, "\r\n    ");
            dialog.OpenComponent<DialogButtons>(61);
            dialog.AddAttribute(62, "ChildContent", (RenderFragment)(buttons =>
            {
                buttons.OpenComponent<DialogButton>(63);
                buttons.AddComponentParameter(64, "Content", "OK");
                buttons.AddComponentParameter(65, "IsPrimary", true);
                // OK is the only handler that also navigates away after the dialog closes.
                buttons.AddComponentParameter(66, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, InfoDlgOKButtonClick));
                buttons.CloseComponent();
            }));
            dialog.CloseComponent();
            dialog.AddMarkupContent(67, "\r\n    ");
            dialog.OpenComponent<DialogAnimationSettings>(68);
            dialog.AddComponentParameter(69, "Effect", DialogEffect.None);
            dialog.CloseComponent();
        }));
        builder.CloseComponent();
    }

    protected override async Task OnInitializedAsync()
    {
        // AppDataDirectory is the per-app storage folder provided by MAUI.
        path = System.IO.Path.Combine(FileSystem.AppDataDirectory, "apisettings.json");
        // An empty file is created first so the read below does not fail on a missing file; the
        // using block disposes the writer at once, leaving a zero-length file.
        if (!System.IO.File.Exists(path))
        {
            using (var newFile = new StreamWriter(path)) { };
        }

        using (var reader = System.IO.File.OpenText(path))
        {
            strSettings = reader.ReadToEnd();
        }
        // Newtonsoft returns null for empty text, as with a freshly created file, so a new
        // AppSettings is used instead, and the form still appears.
        CurrentSettings = JsonConvert.DeserializeObject<AppSettings>(strSettings) ?? new AppSettings();
        // Requests a re-render so the spinner is replaced by the form.
        await InvokeAsync(StateHasChanged);

        return;
    }

    /// <summary>
    /// Text shown in the dialog body; set by the save handler before the dialog opens.
    /// </summary>
    private string MsgInfo = "";
    public bool InfoDialogVisibility = false;

    /// <summary>
    /// An invalid submit adds nothing beyond the validation messages the form already shows.
    /// </summary>
    public void OnInvalidSubmitHandler()
    {
        return;
    }

    /// <summary>
    /// Saves the edited settings and reports success or failure through the dialog rather than
    /// throwing.
    /// </summary>
    private async void onValidSubmitHandler()
    {
        try
        {

            // Scrittura
            strSettings = JsonConvert.SerializeObject(CurrentSettings);

            // A StreamWriter on a path replaces any existing content, so the file holds only the
            // latest settings. The trailing newline from WriteLine is ignored when the JSON is
            // parsed on the next load.
            using (var writer = new System.IO.StreamWriter(path))
            {
                writer.WriteLine(strSettings);
            }

            MsgInfo = "Aggiornamento eseguito con successo";
            // Reached only after the write succeeds, so a failed write leaves the in-memory
            // address unchanged.
            MauiProgram.RESTUrl = CurrentSettings.RESTUrl;
        }
        catch (Exception)
        {

            // Any exception from serializing or writing ends here, with only a generic message and
            // no detail kept.
            MsgInfo = "Errore in aggiornamento impostazioni dati, contattare il servizio tecnico";
        }

        // The dialog opens in both outcomes, and the re-render below makes it visible.
        InfoDialogVisibility = true;
        await InvokeAsync(StateHasChanged);

        return;
    }

    /// <summary>
    /// Closing the dialog always returns to the home page, whether the save succeeded or not.
    /// </summary>
    private void InfoDlgOKButtonClick()
    {
        InfoDialogVisibility = false;
        // forceLoad false keeps the navigation inside the running Blazor app instead of reloading
        // it.
        NavManager.NavigateTo("/", replace: false, forceLoad: false);
    }
}
