/*
 * Collects user name and password in a Syncfusion data form, checks with a FluentValidation rule
 * set that neither is empty, and only then posts them to the data service. A successful reply
 * fills the static login state in MauiProgram that later pages read for their bearer token, role
 * and agent code, then navigates away. Any failure instead writes a message into MsgInfo and
 * raises a modal dialog that shows it; the dialog's visibility lives in InfoDialogVisibility,
 * which the OK button and the dialog itself set back to false.
 */
using Blazored.FluentValidation;
using FluentValidation;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Models;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.DataForm;
using Syncfusion.Blazor.Popups;
using System;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;

namespace SolmeRo.Components.Pages.Public;

/// <summary>
/// Login page: posts user name and password to the data service, keeps the user, role, token and
/// agent code it answers in MauiProgram and opens the reserved area.
/// </summary>
[Route("/login")]
public class Login : ComponentBase
{
    [Inject] private NavigationManager NavManager { get; set; }

    [Inject] private HttpClient Http { get; set; }

    /// <summary>
    /// FluentValidationValidator plugs these two rules into the form's EditContext, so
    /// OnValidSubmit fires only when both fields are non-empty; each message is in Italian and is
    /// shown for its own field.
    /// </summary>
    public class FluentValidator : AbstractValidator<User>
    {
        public FluentValidator()
        {
            RuleFor(f => f.UserName).NotEmpty().WithMessage("Inserire il nome utente");
            RuleFor(f => f.Password).NotEmpty().WithMessage("Inserire la password");
        }
    }

    /// <summary>
    /// One validator instance is created with the page and reused for every submit.
    /// </summary>
    private FluentValidator LoginValidation { get; } = new FluentValidator();

    /// <summary>
    /// The form edits this instance in place, so the submit handler posts exactly what was typed;
    /// its other properties keep their defaults.
    /// </summary>
    private User Credentials { get; set; } = new User();

    /// <summary>
    /// MsgInfo is written before InfoDialogVisibility turns true, so the render that opens the
    /// dialog already carries the new text.
    /// </summary>
    private string MsgInfo = "";
    public bool InfoDialogVisibility = false;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Login")));
        builder.CloseComponent();

        builder.AddMarkupContent(3, "<div class=\"row\"><div class=\"col-10 d-flex justify-content-center \"><h2>Login</h2></div></div>");
        builder.OpenComponent<SfDataForm>(4);
        builder.AddComponentParameter(5, "Model", Credentials);
        builder.AddComponentParameter(6, "ColumnCount", 12);
        builder.AddComponentParameter(7, "ColumnSpacing", "10px");
        // Fires only after validation passes; an empty field keeps the request from being sent at
        // all.
        builder.AddComponentParameter(8, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, OnValidSubmitHandler));
        builder.AddComponentParameter(9, "ButtonsAlignment", FormButtonsAlignment.Left);
        builder.AddAttribute(10, "ChildContent", (RenderFragment)(form =>
        {
            form.OpenComponent<FormValidator>(11);
            form.AddAttribute(12, "ChildContent", (RenderFragment)(validator =>
            {
                validator.OpenComponent<FluentValidationValidator>(13);
                validator.AddComponentParameter(14, "Validator", LoginValidation);
                validator.CloseComponent();
            }));
            form.CloseComponent();
            form.OpenComponent<FormItems>(48);
            form.AddAttribute(15, "ChildContent", (RenderFragment)(items =>
            {
                items.OpenComponent<FormItem>(16);
                items.AddComponentParameter(17, "Field", "UserName");
                items.AddComponentParameter(18, "LabelText", "Nome utente:");
                items.AddComponentParameter(19, "ColumnSpan", (int?)6);
                items.CloseComponent();
                items.OpenComponent<FormItem>(20);
                items.AddComponentParameter(21, "Field", "Password");
                items.AddComponentParameter(22, "LabelText", "Password:");
                // The Password editor type masks the typed characters in the form.
                items.AddComponentParameter(23, "EditorType", FormEditorType.Password);
                items.AddComponentParameter(24, "ColumnSpan", (int?)6);
                items.CloseComponent();
            }));
            form.CloseComponent();
            form.OpenComponent<FormButtons>(25);
            form.AddAttribute(26, "ChildContent", (RenderFragment)(buttons =>
            {
                buttons.OpenComponent<SfButton>(27);
                buttons.AddComponentParameter(28, "IsPrimary", true);
                buttons.AddAttribute(29, "ChildContent", (RenderFragment)(label => label.AddContent(30, "Accedi")));
                buttons.CloseComponent();
            }));
            form.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenComponent<SfDialog>(31);
        builder.AddComponentParameter(32, "Width", "50%");
        builder.AddComponentParameter(33, "IsModal", true);
        // Visible is passed one way from the flag; VisibleChanged writes back any change the
        // dialog makes by itself, so the flag and the dialog stay in step.
        builder.AddComponentParameter(34, "Visible", InfoDialogVisibility);
        builder.AddComponentParameter(35, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => InfoDialogVisibility = value));
        builder.AddAttribute(36, "ChildContent", (RenderFragment)(dialog =>
        {
            dialog.OpenComponent<DialogTemplates>(37);
            dialog.AddAttribute(38, "Header", (RenderFragment)(header => header.AddContent(39, " Attenzione ")));
            dialog.AddAttribute(40, "Content", (RenderFragment)(content => content.AddContent(41, MsgInfo)));
            dialog.CloseComponent();
            dialog.OpenComponent<DialogButtons>(42);
            dialog.AddAttribute(43, "ChildContent", (RenderFragment)(buttons =>
            {
                buttons.OpenComponent<DialogButton>(44);
                buttons.AddComponentParameter(45, "Content", "OK");
                buttons.AddComponentParameter(46, "IsPrimary", true);
                // OK only lowers the flag; the EventCallback re-renders the page, which closes the
                // dialog.
                buttons.AddComponentParameter(47, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => InfoDialogVisibility = false));
                buttons.CloseComponent();
            }));
            dialog.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Runs inside an EventCallback, so when it completes the page re-renders and a raised
    /// InfoDialogVisibility shows the dialog.
    /// </summary>
    private async Task OnValidSubmitHandler()
    {
        try
        {
            // The whole Credentials object is serialised as JSON, including the fields the form
            // never edits.
            var response = await Http.PostAsJsonAsync("api/Account/Login", Credentials);
            if (response.IsSuccessStatusCode)
            {
                var user = await response.Content.ReadFromJsonAsync<User>();
                // These four static values are what later pages copy before their own requests,
                // for example ClientiPage's SetHttpTokenAndDb, which reads token, code, name and
                // role.
                MauiProgram.UserName = user.UserName;
                MauiProgram.UserRole = user.Role;
                MauiProgram.UserToken = user.Token;
                MauiProgram.Codice = user.Codice;
                // The return skips the dialog flag below, so a successful login never opens the
                // dialog.
                NavManager.NavigateTo("reserved");
                return;
            }
            // On a non-success status the raw response body becomes the dialog text, whatever the
            // service sends.
            MsgInfo = await response.Content.ReadAsStringAsync();
        }
        catch (Exception)
        {
            MsgInfo = "Servizio dati non raggiungibile: controllare l'indirizzo in Impostazioni Dati";
        }
        // Reached on both failure paths: the non-success status and the caught exception.
        InfoDialogVisibility = true;
    }
}
