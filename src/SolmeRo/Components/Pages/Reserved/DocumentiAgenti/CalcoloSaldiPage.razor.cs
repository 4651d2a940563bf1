/*
 * A Blazor page, built by hand through a RenderTreeBuilder, lets the user pick a year and month
 * and asks the server to recompute agent balances for that period. On initialization it copies the
 * bearer token and user identity from static MauiProgram members into the injected HttpClient and
 * the page's properties. Pressing the button shows a spinner and calls the recalculation endpoint
 * with Anno and Mese in the path. It then hides the spinner and opens a modal dialog whose MsgInfo
 * text reports success or failure. The dialog's OK button and its VisibleChanged callback both
 * write InfoDialogVisibility, so the dialog can close either way.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Syncfusion.Blazor;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.DropDowns;
using Syncfusion.Blazor.Grids;
using Syncfusion.Blazor.Popups;
using Syncfusion.Blazor.Spinner;
using Syncfusion.Blazor.Inputs;


namespace SolmeRo.Components.Pages.Reserved.DocumentiAgenti
{
    [Layout(typeof(SolmeRo.Components.Layout.DocumentiLayout))]
    [Route("/calcolosaldiagenti")]
    public class CalcoloSaldiPage : ComponentBase
    {
        [Inject] private IJSRuntime JS { get; set; }
        [Inject] private NavigationManager NavManager { get; set; }
        [Inject] private HttpClient Http { get; set; }
        /// <summary>
        /// Defaults to the current year and month. Both values are bound two-way to the numeric
        /// boxes and are read only when the request URL is built.
        /// </summary>
        public int Anno { get; set; } = DateTime.Today.Year;
        public int Mese { get; set; } = DateTime.Today.Month; 
        /// <summary>
        /// Passed to the SfDialog Visible parameter on every render and set to true after each
        /// calculation attempt.
        /// </summary>
        public bool InfoDialogVisibility = false;
        private string MsgInfo = "";
        public string UserRole { get; set; } = string.Empty;
        public string CodiceUtente { get; set; } = string.Empty;
        public string UserName { get; set; } = string.Empty;
        /// <summary>
        /// True only while the recalculation request is pending.
        /// </summary>
        private bool fSpinnerVisible { get; set; }

        /// <summary>
        /// The sequence numbers are fixed constants that Blazor's diff uses to match frames between
        /// renders. Any new element needs its own unused number, and existing numbers should not be
        /// reordered.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Calcolo Saldi Agenti")));
            builder.CloseComponent();

            builder.AddMarkupContent(3, "<div class=\"row\"><div class=\"col-12 d-flex justify-content-center \"><h2>Calcolo Saldi Agenti</h2></div></div>");

            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "row");

            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "col-4");
            builder.AddMarkupContent(8, "<label class=\"e-form-label\">Anno:</label>");
            builder.OpenComponent<SfNumericTextBox<int>>(9);
            // Min 0, Max 9999 and format "0000" display a year such as 5 as "0005".
            builder.AddAttribute(10, "Format", "0000");
            builder.AddAttribute(11, "Min", 0);
            builder.AddAttribute(12, "Max", 9999);
            builder.AddAttribute(13, "Value", Anno);
            // Together with Value and ValueExpression, this is the long form of @bind-Value.
            // Writing Anno here makes the next render pass the new value back to the box.
            builder.AddAttribute(14, "ValueChanged", EventCallback.Factory.Create<int>(this, value => Anno = value));
            builder.AddAttribute(15, "ValueExpression", (System.Linq.Expressions.Expression<Func<int>>)(() => Anno));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(16, "div");
            builder.AddAttribute(17, "class", "col-4");
            builder.AddMarkupContent(18, "<label class=\"e-form-label\">Mese:</label>");
            builder.OpenComponent<SfNumericTextBox<int>>(19);
            // Limited to 1 to 12 and shown as "03" for March, but the URL receives the plain
            // integer 3.
            builder.AddAttribute(20, "Format", "00");
            builder.AddAttribute(21, "Min", 1);
            builder.AddAttribute(22, "Max", 12);
            builder.AddAttribute(23, "Value", Mese);
            builder.AddAttribute(24, "ValueChanged", EventCallback.Factory.Create<int>(this, value => Mese = value));
            builder.AddAttribute(25, "ValueExpression", (System.Linq.Expressions.Expression<Func<int>>)(() => Mese));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(26, "div");
            builder.AddAttribute(27, "class", "col-4");
            builder.AddMarkupContent(28, "<label class=\"e-form-label\"></label>");
            builder.OpenComponent<SfButton>(29);
            builder.AddAttribute(30, "style", "width:100%");
            builder.AddAttribute(31, "IsPrimary", true);
            builder.AddAttribute(32, "onclick", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, onApplyCalcolo));
            builder.AddAttribute(33, "ChildContent", (RenderFragment)(button => button.AddContent(34, "Avvia Calcolo")));
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();

            builder.OpenElement(35, "div");
            builder.AddAttribute(36, "class", "row");
            builder.AddAttribute(37, "style", "height:500px");
            builder.OpenElement(38, "div");
            builder.AddAttribute(39, "class", "col-sm");
            builder.OpenElement(40, "div");
            builder.AddAttribute(41, "class", "spin-row");
            builder.OpenComponent<SfSpinner>(42);
            builder.AddAttribute(43, "Size", "80");
            builder.AddAttribute(44, "Label", "Calcolo Saldi in corso... Attendere");
            builder.AddAttribute(45, "Type", SpinnerType.Bootstrap4);
            builder.AddAttribute(46, "Visible", fSpinnerVisible);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenComponent<SfDialog>(47);
            builder.AddAttribute(48, "Width", "50%");
            builder.AddAttribute(49, "Height", "50%");
            builder.AddAttribute(50, "IsModal", true);
            builder.AddAttribute(51, "Visible", InfoDialogVisibility);
            // Keeps the field in step when the dialog changes its own visibility, so a later
            // render does not reopen it.
            builder.AddAttribute(52, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => InfoDialogVisibility = value));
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

                dialog.OpenComponent<DialogButtons>(60);
                dialog.AddAttribute(61, "ChildContent", (RenderFragment)(buttons =>
                {
                    buttons.OpenComponent<DialogButton>(62);
                    buttons.AddAttribute(63, "Content", "OK");
                    buttons.AddAttribute(64, "IsPrimary", true);
                    buttons.AddAttribute(65, "OnClick", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, InfoDlgOKButtonClick));
                    buttons.CloseComponent();
                }));
                dialog.CloseComponent();

                dialog.OpenComponent<DialogAnimationSettings>(66);
                dialog.AddAttribute(67, "Effect", DialogEffect.None);
                dialog.CloseComponent();
            }));
            builder.CloseComponent();
        }

        protected override async Task OnInitializedAsync()
        {
            // Must run before any request, because onApplyCalcolo relies on the Authorization
            // header set here.
            SetHttpTokenAndDb();
            await InvokeAsync(StateHasChanged);
        }
        protected void SetHttpTokenAndDb()
        {
            // Clearing removes every default header of the injected client, then only
            // Authorization is added back. It uses the "bearer" scheme and the token held in
            // MauiProgram.
            Http.DefaultRequestHeaders.Clear();
            Http.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("bearer", MauiProgram.UserToken);
            CodiceUtente = MauiProgram.Codice;
            UserName = MauiProgram.UserName;
            UserRole = MauiProgram.UserRole;
        }
        private void onBackPageClick(Microsoft.AspNetCore.Components.Web.MouseEventArgs args)
        {
            // The false argument keeps in-app routing instead of forcing a full page reload.
            NavManager.NavigateTo("reserved", false);
        }

            /// <summary>
            /// Because the handler is async void, the framework does not await it. The page
            /// therefore requests its own renders after each state change. The spinner first
            /// appears once the request yields at its await.
            /// </summary>
            private async void onApplyCalcolo(Microsoft.AspNetCore.Components.Web.MouseEventArgs args)
        {
            fSpinnerVisible = true;
            try
            {
                // For Anno 2024 and Mese 3 this requests "api/SaldiAgenti/RicalcolaSaldi/2024/3".
                // The returned bool is discarded. Only whether the call throws decides the
                // message, for example on a non-success status or a body that is not a JSON
                // boolean.
                await Http.GetFromJsonAsync<bool>("api/SaldiAgenti/RicalcolaSaldi/" + $"{Anno}" + "/" + $"{Mese}" );
            }
            catch (Exception)
            {
                // On failure the spinner is hidden and the error message is shown. The return
                // keeps the success message from overwriting it.
                fSpinnerVisible = false;
                MsgInfo = "Errore durante il Calcolo Saldi";
                InfoDialogVisibility = true;
                await InvokeAsync(StateHasChanged);
                return;
            }
            fSpinnerVisible = false;
            // This first render hides the spinner before the dialog text is set. The second render
            // opens the dialog with the success message.
            await InvokeAsync(StateHasChanged);
            MsgInfo = "Calcolo Saldi Terminato";
            InfoDialogVisibility = true;
            await InvokeAsync(StateHasChanged);
        }
        private void InfoDlgOKButtonClick()
        {
            // Closing the dialog this way leaves MsgInfo unchanged, so the next run always
            // replaces it before the dialog reopens.
            InfoDialogVisibility = false;
            // The render is queued on the component's dispatcher without being awaited.
            InvokeAsync(StateHasChanged);
        }
        private void onReservedClick(Microsoft.AspNetCore.Components.Web.MouseEventArgs args)
        {
            // Same navigation target and routing mode as onBackPageClick.
            NavManager.NavigateTo("reserved", false);
        }
    }
}
