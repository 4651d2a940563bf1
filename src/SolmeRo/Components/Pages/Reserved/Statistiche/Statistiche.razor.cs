/*
 * Renders a sales-statistics page. The user picks an agent, a date range and a report type ("S" or
 * "P"), then requests a PDF report from the server and hands the response to a browser-side
 * script. On initialization the component sets the injected HttpClient's authorization header from
 * values held by MauiProgram, loads the agent list and fills the two report types. The button
 * handler reads the fields that the dropdowns and date pickers write through their ValueChanged
 * callbacks. Once agent and type are both set, it shows a spinner for the duration of the request
 * and hides it again on every path. A modal info dialog shows MsgInfo and is closed by its OK
 * button.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.Calendars;
using Syncfusion.Blazor.DropDowns;
using Syncfusion.Blazor.Popups;
using Syncfusion.Blazor.Spinner;

using System.Linq.Expressions;
using System.Net.Http.Json;
using System.Net.Http.Headers;
using Models;

namespace SolmeRo.Components.Pages.Reserved.Statistiche;

[Microsoft.AspNetCore.Components.Layout(typeof(SolmeRo.Components.Layout.DDTLayout))]
[Route("/statistiche")]
public class StatistichePage : ComponentBase
{
    [Inject]
    private IJSRuntime JS { get; set; }

    [Inject]
    private NavigationManager NavManager { get; set; }

    [Inject]
    private HttpClient Http { get; set; }

    /// <summary>
    /// Both dates start as today, so an untouched form asks for a single-day range; the pickers
    /// overwrite them through ValueChanged.
    /// </summary>
    public DateTime dtStart { get; set; } = DateTime.Today;
    public DateTime dtEnd { get; set; } = DateTime.Today;

    /// <summary>
    /// Holds the Codice of the selected agent; while it stays empty, the print button does nothing.
    /// </summary>
    public string CodiceAgenteFilter { get; set; } = string.Empty;

    public List<Agente> Array_Agenti { get; set; } = new List<Agente>();

    /// <summary>
    /// Filled with the two report types in OnInitializedAsync; the Codice of the chosen entry is
    /// what lands in TipoStatistica.
    /// </summary>
    public List<CodiceDescrizione> TipiStampa = new List<CodiceDescrizione>();

    /// <summary>
    /// Defaults to "S", matching the first entry added to TipiStampa, so the type dropdown already
    /// has a selection. onApplyStampa treats "S" as statistics and any other non-empty value as
    /// prospetto.
    /// </summary>
    public string TipoStatistica { get; set; } = "S"; // 'S'tatistica o 'P'rospetto

    /// <summary>
    /// Bound two-way to the dialog's Visible parameter; InfoDlgOKButtonClick sets it back to false.
    /// </summary>
    public bool InfoDialogVisibility = false;
    private string MsgInfo = "";

	public string UserRole { get; set; } = string.Empty;
	public string CodiceUtente { get; set; } = string.Empty;
	public string UserName { get; set; } = string.Empty;


	/// <summary>
	/// Passed to the spinner's Visible parameter during rendering, so a change shows only after
	/// StateHasChanged triggers a new render.
	/// </summary>
	private bool fSpinnerVisible { get; set; } = false;

    /// <summary>
    /// Builds the markup by hand. The integer in each call is a Blazor sequence number used to diff
    /// successive renders, so each must stay a fixed constant for its call site rather than being
    /// computed at runtime.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Statistiche di Vendita")));
        builder.CloseComponent();
        builder.AddMarkupContent(3, "\r\n\r\n\r\n");
        builder.AddMarkupContent(4, "<div class=\"row\"><div class=\"col-12 d-flex justify-content-center \"><h2>Statistiche di Vendita</h2></div></div>\r\n\r\n\r\n");

        // agent selection
        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "row mt-4");
        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "col-12");
        builder.AddMarkupContent(9, "<label class=\"e-form-label\">Agente:</label>\r\n        ");
        // Two-way binding: Value pushes CodiceAgenteFilter down, ValueChanged writes the selection
        // back, and ValueExpression identifies the bound field to the component.
        builder.OpenComponent<SfDropDownList<string, Agente>>(10);
        builder.AddComponentParameter(11, "EnableVirtualization", true);
        builder.AddComponentParameter(12, "DataSource", (IEnumerable<Agente>)Array_Agenti);
        builder.AddComponentParameter(13, "Value", CodiceAgenteFilter);
        builder.AddComponentParameter(14, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { CodiceAgenteFilter = value; }));
        builder.AddComponentParameter(15, "ValueExpression", (Expression<Func<string>>)(() => CodiceAgenteFilter));
        // Maps each Agente's Codice to the selected value and its RagioneSociale to the visible
        // text, so the filter receives the code, not the name.
        builder.AddAttribute(16, "ChildContent", (RenderFragment)(fields =>
        {
            fields.OpenComponent<DropDownListFieldSettings>(17);
            fields.AddComponentParameter(18, "Value", "Codice");
            fields.AddComponentParameter(19, "Text", "RagioneSociale");
            fields.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(20, "\r\n\r\n");

        // dates, report type and start button
        builder.OpenElement(21, "div");
        builder.AddAttribute(22, "class", "row mt-4");

        builder.OpenElement(23, "div");
        builder.AddAttribute(24, "class", "col-3");
        builder.AddMarkupContent(25, "<label class=\"e-form-label\">Dalla Data:</label>\r\n        ");
        // The picker only stores the new date through ValueChanged; nothing is requested until the
        // button is clicked.
        builder.OpenComponent<SfDatePicker<DateTime>>(26);
        builder.AddComponentParameter(27, "Value", dtStart);
        builder.AddComponentParameter(28, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, value => { dtStart = value; }));
        builder.AddComponentParameter(29, "ValueExpression", (Expression<Func<DateTime>>)(() => dtStart));
        builder.CloseComponent();
        builder.CloseElement();
        builder.AddMarkupContent(30, "\r\n\r\n    ");

        builder.OpenElement(31, "div");
        builder.AddAttribute(32, "class", "col-3");
        builder.AddMarkupContent(33, "<label class=\"e-form-label\">Alla Data:</label>\r\n        ");
        builder.OpenComponent<SfDatePicker<DateTime>>(34);
        builder.AddComponentParameter(35, "Value", dtEnd);
        builder.AddComponentParameter(36, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, value => { dtEnd = value; }));
        builder.AddComponentParameter(37, "ValueExpression", (Expression<Func<DateTime>>)(() => dtEnd));
        builder.CloseComponent();
        builder.CloseElement();
        builder.AddMarkupContent(38, "\r\n\r\n    ");

        builder.OpenElement(39, "div");
        builder.AddAttribute(40, "class", "col-3");
        builder.AddMarkupContent(41, "<label class=\"e-form-label\">Tipo Stampa:</label>\r\n        ");
        // Same binding pattern as the agent list, reading Codice and Descrizione from the
        // TipiStampa entries.
        builder.OpenComponent<SfDropDownList<string, CodiceDescrizione>>(42);
        builder.AddComponentParameter(43, "EnableVirtualization", true);
        builder.AddComponentParameter(44, "DataSource", (IEnumerable<CodiceDescrizione>)TipiStampa);
        builder.AddComponentParameter(45, "Value", TipoStatistica);
        builder.AddComponentParameter(46, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { TipoStatistica = value; }));
        builder.AddComponentParameter(47, "ValueExpression", (Expression<Func<string>>)(() => TipoStatistica));
        builder.AddAttribute(48, "ChildContent", (RenderFragment)(fields =>
        {
            fields.OpenComponent<DropDownListFieldSettings>(49);
            fields.AddComponentParameter(50, "Value", "Codice");
            fields.AddComponentParameter(51, "Text", "Descrizione");
            fields.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseElement();
        builder.AddMarkupContent(52, "\r\n\r\n    ");

        builder.OpenElement(53, "div");
        builder.AddAttribute(54, "class", "col-3");
        builder.AddMarkupContent(55, "<label class=\"e-form-label\"></label>\r\n        ");
        builder.OpenComponent<SfButton>(56);
        builder.AddComponentParameter(57, "style", "width:100%");
        builder.AddComponentParameter(58, "IsPrimary", true);
        // Routes clicks to onApplyStampa, which does all the report work.
        builder.AddComponentParameter(59, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onApplyStampa));
        builder.AddAttribute(60, "ChildContent", (RenderFragment)(button => button.AddContent(61, "Avvia Stampa")));
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();
        builder.AddMarkupContent(62, "\r\n\r\n");

        // spinner
        builder.OpenElement(63, "div");
        builder.AddAttribute(64, "class", "row mt-4");
        builder.AddAttribute(65, "style", "height:500px");
        builder.OpenElement(66, "div");
        builder.AddAttribute(67, "class", "col-sm");
        builder.OpenElement(68, "div");
        builder.AddAttribute(69, "class", "spin-row");
        builder.OpenComponent<SfSpinner>(70);
        builder.AddComponentParameter(71, "Size", "80");
        builder.AddComponentParameter(72, "Label", "Generazione Stampa in corso... Attendere");
        builder.AddComponentParameter(73, "Type", SpinnerType.Bootstrap4);
        builder.AddComponentParameter(74, "Visible", fSpinnerVisible);
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(75, "\r\n\r\n\r\n");

        // info dialog
        builder.OpenComponent<SfDialog>(76);
        builder.AddComponentParameter(77, "Width", "50%");
        builder.AddComponentParameter(78, "Height", "50%");
        builder.AddComponentParameter(79, "IsModal", true);
        // Because Visible is bound two-way, closing the dialog from the dialog itself also resets
        // InfoDialogVisibility.
        builder.AddComponentParameter(80, "Visible", InfoDialogVisibility);
        builder.AddComponentParameter(81, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => { InfoDialogVisibility = value; }));
        builder.AddAttribute(82, "ChildContent", (RenderFragment)(dialog =>
        {
            dialog.OpenComponent<DialogTemplates>(83);
            dialog.AddAttribute(84, "Header", (RenderFragment)(header => header.AddContent(85, " Attenzione ")));
            dialog.AddAttribute(86, "Content", (RenderFragment)(content =>
            {
                content.OpenElement(87, "div");
                // Adding MsgInfo as content renders it as text, not as markup.
                content.AddContent(88, MsgInfo);
                content.CloseElement();
            }));
            dialog.CloseComponent();
            dialog.AddMarkupContent(89, "\r\n    ");
            dialog.OpenComponent<DialogButtons>(90);
            dialog.AddAttribute(91, "ChildContent", (RenderFragment)(buttons =>
            {
                buttons.OpenComponent<DialogButton>(92);
                buttons.AddComponentParameter(93, "Content", "OK");
                buttons.AddComponentParameter(94, "IsPrimary", true);
                buttons.AddComponentParameter(95, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, InfoDlgOKButtonClick));
                buttons.CloseComponent();
            }));
            dialog.CloseComponent();
            dialog.AddMarkupContent(96, "\r\n    ");
            dialog.OpenComponent<DialogAnimationSettings>(97);
            dialog.AddComponentParameter(98, "Effect", DialogEffect.None);
            dialog.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Runs when the component is created. Headers are set first because the agent request below
    /// relies on the authorization header set there.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
		SetHttpTokenAndDb();
		// A null JSON result becomes an empty list, so the dropdown always gets a non-null source.
		Array_Agenti = await Http.GetFromJsonAsync<List<Agente>>("api/Agenti/GetAll/NO_CHECK") ?? new List<Agente>();

        CodiceDescrizione tstampa, tpsp;

		// These two codes are the values onApplyStampa distinguishes: "S" selects the statistics
		// endpoint and file name, anything else the prospetto ones.
		tstampa = new CodiceDescrizione { Codice = "S", Descrizione = "Statistica" };
		tpsp = new CodiceDescrizione { Codice = "P", Descrizione = "Prospetto" };
		TipiStampa.Add(tstampa);
		TipiStampa.Add(tpsp);

		// Forces a render so the loaded agents and types appear.
		await InvokeAsync(StateHasChanged);

    }

	/// <summary>
	/// Clears every default header on this HttpClient before setting Authorization, so any header
	/// added earlier is dropped. The bearer token from MauiProgram.UserToken then goes with every
	/// later request, including the report calls in onApplyStampa. The user code, name and role are
	/// copied onto the page's properties.
	/// </summary>
	protected void SetHttpTokenAndDb()
	{
		Http.DefaultRequestHeaders.Clear();
		Http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("bearer", MauiProgram.UserToken);
		CodiceUtente = MauiProgram.Codice;
		UserName = MauiProgram.UserName;
		UserRole = MauiProgram.UserRole;
	}

	/// <summary>
	/// Does nothing unless both an agent and a type are chosen. For agent A01 and type "S" it
	/// requests /api/Agenti/GetReportStatistica/A01/{start}/{end}/PDF, with dates formatted as
	/// yyyy-MM-dd. It reads the whole response as a string and passes it, with the file name
	/// Statistica_A01.pdf, to the JS function saveAsFile.
	/// </summary>
	private async void onApplyStampa(MouseEventArgs args)
	{
		string retrep = string.Empty;

		if ((CodiceAgenteFilter != string.Empty) && (TipoStatistica != string.Empty))
		{
			// The spinner is shown and rendered before the request starts, so it stays visible
			// while the response is awaited.
			fSpinnerVisible = true;
			await InvokeAsync(StateHasChanged);

			try
			{
				if (TipoStatistica == "S")
				{
					retrep = await Http.GetStringAsync("/api/Agenti/GetReportStatistica/" + CodiceAgenteFilter + "/" + dtStart.ToString("yyyy-MM-dd") + "/" + dtEnd.ToString("yyyy-MM-dd") + "/PDF");
				}
				else
				{
					retrep = await Http.GetStringAsync("/api/Agenti/GetReportProspetto/" + CodiceAgenteFilter + "/" + dtStart.ToString("yyyy-MM-dd") + "/" + dtEnd.ToString("yyyy-MM-dd") + "/PDF");
				}
			}
			catch (Exception)
			{
				// A failed request hides the spinner and returns here, so nothing is passed to the
				// script.
				fSpinnerVisible = false;
				await InvokeAsync(StateHasChanged);
				return;
			}

			// Errors from the script call are caught and ignored; the spinner is hidden afterwards
			// either way.
			try
			{
				if (TipoStatistica == "S")
				{
					await JS!.InvokeAsync<object>("saveAsFile", "Statistica_" + CodiceAgenteFilter + ".pdf", retrep);
				}
				else
				{
					await JS!.InvokeAsync<object>("saveAsFile", "Prospetto_" + CodiceAgenteFilter + ".pdf", retrep);
				}

			}
			catch (Exception)
			{
			}
			fSpinnerVisible = false;
			await InvokeAsync(StateHasChanged);
		}
	}

	/// <summary>
	/// Hides the dialog and queues a render; the returned task is not awaited.
	/// </summary>
	private void InfoDlgOKButtonClick()
    {
		InfoDialogVisibility = false;
		InvokeAsync(StateHasChanged);
	}

    /// <summary>
    /// Navigates to the reserved route inside the app without forcing a full page reload.
    /// </summary>
    private void onReservedClick(MouseEventArgs args)
    {
        NavManager.NavigateTo("reserved", forceLoad: false);
    }
}
