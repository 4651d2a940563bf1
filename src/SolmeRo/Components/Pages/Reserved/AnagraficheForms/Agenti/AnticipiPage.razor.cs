/*
 * Shows one agent's advance payments in a paged grid filtered by a date range, and lets the user
 * add, edit and delete them through a REST API. OnInitializedAsync first sets the bearer token,
 * then splits the route parameter into agent code and dates, loads the agent and calls
 * ApplyFilter. ApplyFilter fills Array_Anticipi, and that field decides the rendering: while it is
 * null a spinner shows, and once it holds a list the grid shows. Adding and double-clicking
 * navigate to the edit page. Deleting runs from onRemoveClick, which saves the checked rows in
 * SelectedRows, through a confirmation dialog, to RemoveDlgSiButtonClick, which deletes each row
 * and then either opens the error dialog or reloads the list.
 */
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.Grids;
using Syncfusion.Blazor.Spinner;
using Syncfusion.Blazor.Calendars;
using Syncfusion.Blazor.Popups;
using Microsoft.JSInterop;
using System.Linq.Expressions;
using System.Net.Http.Json;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace SolmeRo.Components.Pages.Reserved.AnagraficheForms.Agenti;

/// <summary>
/// The catch-all route parameter puts the rest of the path, including any slashes, into ParameterID
/// as one string.
/// </summary>
[Microsoft.AspNetCore.Components.Layout(typeof(Components.Layout.AnagraficheLayout))]
[Microsoft.AspNetCore.Components.Route("/anticipi/{*ParameterID}")]
public class AnticipiPage : ComponentBase
{
	[Microsoft.AspNetCore.Components.Inject] private IJSRuntime JS { get; set; }
	[Microsoft.AspNetCore.Components.Inject] private Microsoft.AspNetCore.Components.NavigationManager NavManager { get; set; }
	/// <summary>
	/// SetHttpTokenAndDb clears and replaces this client's default headers, so the change applies
	/// to every later request sent through this instance.
	/// </summary>
	[Microsoft.AspNetCore.Components.Inject] private HttpClient Http { get; set; }
	/// <summary>
	/// Expected as "agentCode|startDate|endDate". OnInitializedAsync indexes parts 0 to 2, so a
	/// value with fewer than three parts throws IndexOutOfRangeException.
	/// </summary>
	[Microsoft.AspNetCore.Components.Parameter] public string ParameterID { get; set; } = string.Empty;

	/// <summary>
	/// The today defaults are overwritten in OnInitializedAsync from the route parameter. The date
	/// pickers change these values without reloading the list.
	/// </summary>
	private DateTime DataInizialeFilter { get; set; } = DateTime.Today;
	private DateTime DataFinaleFilter { get; set; } = DateTime.Today;

	/// <summary>
	/// Null until the first ApplyFilter finishes, and BuildRenderTree shows the spinner while it is
	/// null. ApplyFilter sets a list on both success and failure, so it never returns to null.
	/// </summary>
	public List<Models.Anticipo> Array_Anticipi { get; set; }
	/// <summary>
	/// Replaced by the component reference captured when the grid renders. onRemoveClick and
	/// RemoveDlgNoButtonClick reach the grid through this field.
	/// </summary>
	private SfGrid<Models.Anticipo> Grid = new SfGrid<Models.Anticipo>();
	/// <summary>
	/// Snapshot of the checked rows taken by onRemoveClick and read by RemoveDlgSiButtonClick after
	/// the user confirms.
	/// </summary>
	public List<Models.Anticipo> SelectedRows { get; set; }

	/// <summary>
	/// Both flags are bound two-way to the dialogs' Visible parameter, so closing a dialog from its
	/// own UI also resets the flag.
	/// </summary>
	public bool RemoveDialogVisibility = false;
	public bool ErrorDialogVisibility = false;

	/// <summary>
	/// Starts as an empty instance, so the header and the request URLs can read it before, or
	/// without, a successful agent load.
	/// </summary>
	public Models.Agente SelectedAgente { get; set; } = new Models.Agente();

	public string UserRole { get; set; } = string.Empty;
    public string CodiceUtente { get; set; } = string.Empty;
    public string UserName { get; set; } = string.Empty;
    /// <summary>
    /// Collects the text for failed deletions shown in the error dialog. It is reset at the start
    /// of each confirmed removal.
    /// </summary>
    private string MsgError = "";

	/// <summary>
	/// The sequence numbers are fixed literals, unique across the whole tree, which lets Blazor's
	/// diff match nodes between renders. New nodes need new unused numbers rather than reused ones.
	/// </summary>
	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenComponent<PageTitle>(0);
		builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Lista Anticipi Agente")));
		builder.CloseComponent();

		// The loading state lasts until ApplyFilter assigns a list, including an empty one.
		if (Array_Anticipi == null)
		{
			// attesa caricamento dati
			builder.OpenElement(3, "div");
			builder.AddAttribute(4, "class", "row");
			builder.AddAttribute(5, "style", "height:500px");
			builder.OpenElement(6, "div");
			builder.AddAttribute(7, "class", "col-sm");
			builder.OpenElement(8, "div");
			builder.AddAttribute(9, "class", "spin-row");
			builder.OpenComponent<SfSpinner>(10);
			builder.AddAttribute(11, "Size", "80");
			builder.AddAttribute(12, "Label", "Lettura dati in corso... Attendere");
			builder.AddAttribute(13, "Type", Syncfusion.Blazor.Spinner.SpinnerType.Bootstrap4);
			builder.AddAttribute(14, "Visible", true);
			builder.CloseComponent();
			builder.CloseElement();
			builder.CloseElement();
			builder.CloseElement();
		}
		else
		{
			builder.OpenElement(15, "div");
			builder.AddAttribute(16, "class", "container-fluid");

			// intestazione
			builder.OpenElement(17, "div");
			builder.AddAttribute(18, "class", "row");
			builder.OpenElement(19, "div");
			builder.AddAttribute(20, "class", "col-2");
			builder.OpenComponent<SfButton>(21);
			builder.AddAttribute(22, "title", "Home");
			builder.AddAttribute(23, "IconCss", "fa fa-arrow-left");
			builder.AddAttribute(24, "CssClass", "e-small e-round mb-2");
			builder.AddAttribute(25, "IsPrimary", true);
			builder.AddAttribute(26, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onAgentiClick));
			builder.CloseComponent();
			builder.CloseElement();
			builder.OpenElement(27, "div");
			builder.AddAttribute(28, "class", "col-10 d-flex justify-content-center ");
			builder.OpenElement(29, "h1");
			builder.AddContent(30, " Acconti ");
			// If the agent could not be loaded, this shows the RagioneSociale of the empty
			// fallback Agente.
			builder.AddContent(31, SelectedAgente.RagioneSociale);
			builder.CloseElement();
			builder.CloseElement();
			builder.CloseElement();

			// filtro date
			builder.OpenElement(32, "div");
			builder.AddAttribute(33, "class", "row");
			builder.OpenElement(34, "div");
			builder.AddAttribute(35, "class", "col-4");
			builder.AddMarkupContent(36, "<label class=\"e-form-label\">Dalla Data:</label>");
			builder.OpenComponent<SfDatePicker<DateTime>>(37);
			builder.AddAttribute(38, "Value", DataInizialeFilter);
			// Only stores the date. The grid reloads only when Applica Filtro runs
			// onApplyFilterClick.
			builder.AddAttribute(39, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, value => DataInizialeFilter = value));
			builder.AddAttribute(40, "ValueExpression", (Expression<Func<DateTime>>)(() => DataInizialeFilter));
			builder.CloseComponent();
			builder.CloseElement();
			builder.OpenElement(41, "div");
			builder.AddAttribute(42, "class", "col-4");
			builder.AddMarkupContent(43, "<label class=\"e-form-label\">Alla Data:</label>");
			builder.OpenComponent<SfDatePicker<DateTime>>(44);
			builder.AddAttribute(45, "Value", DataFinaleFilter);
			builder.AddAttribute(46, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, value => DataFinaleFilter = value));
			builder.AddAttribute(47, "ValueExpression", (Expression<Func<DateTime>>)(() => DataFinaleFilter));
			builder.CloseComponent();
			builder.CloseElement();
			builder.OpenElement(48, "div");
			builder.AddAttribute(49, "class", "col-4");
			builder.AddMarkupContent(50, "<label class=\"e-form-label\"></label>");
			builder.OpenComponent<SfButton>(51);
			builder.AddAttribute(52, "style", "width:100%");
			builder.AddAttribute(53, "IsPrimary", true);
			builder.AddAttribute(54, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onApplyFilterClick));
			builder.AddAttribute(55, "ChildContent", (RenderFragment)(text => text.AddContent(56, "Applica Filtro")));
			builder.CloseComponent();
			builder.CloseElement();
			builder.CloseElement();

			// pulsanti aggiungi / rimuovi
			builder.OpenElement(57, "div");
			builder.AddAttribute(58, "class", "row mt-3");
			builder.OpenElement(59, "div");
			builder.AddAttribute(60, "class", "col-xs-2 col-sm-2 col-lg-2 col-md-2");
			builder.OpenComponent<SfButton>(61);
			builder.AddAttribute(62, "title", "Aggiungi");
			builder.AddAttribute(63, "IconCss", "fa fa-add");
			builder.AddAttribute(64, "CssClass", "e-small e-round mb-2");
			builder.AddAttribute(65, "IsPrimary", true);
			builder.AddAttribute(66, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onAddClick));
			builder.CloseComponent();
			builder.CloseElement();
			builder.OpenElement(67, "div");
			builder.AddAttribute(68, "class", "col-xs-2 col-sm-2 col-lg-2 col-md-2");
			builder.OpenComponent<SfButton>(69);
			builder.AddAttribute(70, "title", "Rimuovi");
			builder.AddAttribute(71, "IconCss", "fa fa-trash");
			builder.AddAttribute(72, "CssClass", "e-small e-round mb-2");
			builder.AddAttribute(73, "IsPrimary", true);
			builder.AddAttribute(74, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onRemoveClick));
			builder.CloseComponent();
			builder.CloseElement();
			builder.CloseElement();

			// griglia anticipi
			builder.OpenComponent<SfGrid<Models.Anticipo>>(75);
			// ApplyFilter assigns a new list, and the next render passes it here and rebinds the
			// grid.
			builder.AddAttribute(76, "DataSource", Array_Anticipi);
			builder.AddAttribute(77, "AllowPaging", true);
			builder.AddAttribute(78, "AllowSorting", true);
			builder.AddAttribute(79, "AllowFiltering", true);
			builder.AddAttribute(80, "ChildContent", (RenderFragment)(grid =>
			{
				grid.OpenComponent<GridFilterSettings>(81);
				grid.AddAttribute(82, "Type", Syncfusion.Blazor.Grids.FilterType.Menu);
				grid.CloseComponent();

				grid.OpenComponent<GridPageSettings>(83);
				grid.AddAttribute(84, "PageSize", 20);
				// Passing true shows the page-size selector with the grid's default choices.
				grid.AddAttribute(85, "PageSizes", (object)true);
				grid.CloseComponent();

				grid.OpenComponent<GridSelectionSettings>(86);
				// With CheckboxOnly, rows are checked only through the checkbox column, so
				// clicking a row to open the editor does not add it to the removal set.
				grid.AddAttribute(87, "CheckboxOnly", true);
				// PersistSelection keeps checked rows while the user changes page, so
				// GetSelectedRecordsAsync can return rows from several pages.
				grid.AddAttribute(88, "PersistSelection", true);
				grid.AddAttribute(89, "Type", Syncfusion.Blazor.Grids.SelectionType.Multiple);
				grid.CloseComponent();

				grid.OpenComponent<GridEvents<Models.Anticipo>>(90);
				grid.AddAttribute(91, "OnRecordDoubleClick", EventCallback.Factory.Create<RecordDoubleClickEventArgs<Models.Anticipo>>(this, RecordDoubleClickHandler));
				grid.CloseComponent();

				grid.OpenComponent<GridColumns>(92);
				grid.AddAttribute(93, "ChildContent", (RenderFragment)(columns =>
				{
					columns.OpenComponent<GridColumn>(94);
					columns.AddAttribute(95, "Type", Syncfusion.Blazor.Grids.ColumnType.CheckBox);
					columns.AddAttribute(96, "AllowFiltering", false);
					columns.AddAttribute(97, "AllowSorting", false);
					columns.AddAttribute(98, "Width", "50");
					columns.CloseComponent();

					columns.OpenComponent<GridColumn>(99);
					columns.AddAttribute(100, "Field", "DataAnticipo");
					columns.AddAttribute(101, "HeaderText", "Data");
					columns.AddAttribute(102, "Format", "dd/MM/yyyy");
					columns.AddAttribute(103, "TextAlign", Syncfusion.Blazor.Grids.TextAlign.Right);
					columns.AddAttribute(104, "Width", "15%");
					columns.CloseComponent();

					columns.OpenComponent<GridColumn>(105);
					columns.AddAttribute(106, "Field", "Importo");
					columns.AddAttribute(107, "HeaderText", "Importo");
					// C2 formats the amount as currency with two decimals in the current culture.
					columns.AddAttribute(108, "Format", "C2");
					columns.AddAttribute(109, "TextAlign", Syncfusion.Blazor.Grids.TextAlign.Right);
					columns.AddAttribute(110, "Width", "15%");
					columns.CloseComponent();

					columns.OpenComponent<GridColumn>(111);
					columns.AddAttribute(112, "Field", "Note");
					columns.AddAttribute(113, "HeaderText", "Note");
					columns.AddAttribute(114, "TextAlign", Syncfusion.Blazor.Grids.TextAlign.Right);
					columns.AddAttribute(115, "Width", "70%");
					columns.CloseComponent();
				}));
				grid.CloseComponent();
			}));
			// Runs only in the loaded branch, so Grid refers to the rendered grid only after the
			// data has arrived.
			builder.AddComponentReferenceCapture(116, component => Grid = (SfGrid<Models.Anticipo>)component);
			builder.CloseComponent();

			builder.CloseElement();
		}

		// dialog conferma rimozione
		builder.OpenComponent<SfDialog>(117);
		builder.AddAttribute(118, "Width", "50%");
		builder.AddAttribute(119, "Height", "50%");
		builder.AddAttribute(120, "IsModal", true);
		builder.AddAttribute(121, "Visible", RemoveDialogVisibility);
		builder.AddAttribute(122, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => RemoveDialogVisibility = value));
		builder.AddAttribute(123, "ChildContent", (RenderFragment)(dialog =>
		{
			dialog.OpenComponent<DialogTemplates>(124);
			dialog.AddAttribute(125, "Header", (RenderFragment)(header => header.AddContent(126, " Attenzione ")));
			dialog.AddAttribute(127, "Content", (RenderFragment)(content => content.AddMarkupContent(128, "<p>Confermi la rimozione degli Acconti selezionati?</p>")));
			dialog.CloseComponent();

			dialog.OpenComponent<DialogButtons>(129);
			dialog.AddAttribute(130, "ChildContent", (RenderFragment)(buttons =>
			{
				buttons.OpenComponent<DialogButton>(131);
				buttons.AddAttribute(132, "Content", "No");
				buttons.AddAttribute(133, "IsPrimary", true);
				buttons.AddAttribute(134, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, RemoveDlgNoButtonClick));
				buttons.CloseComponent();

				buttons.OpenComponent<DialogButton>(135);
				buttons.AddAttribute(136, "Content", "Si");
				buttons.AddAttribute(137, "IsPrimary", false);
				buttons.AddAttribute(138, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, RemoveDlgSiButtonClick));
				buttons.CloseComponent();
			}));
			dialog.CloseComponent();

			dialog.OpenComponent<DialogAnimationSettings>(139);
			dialog.AddAttribute(140, "Effect", Syncfusion.Blazor.Popups.DialogEffect.None);
			dialog.CloseComponent();
		}));
		builder.CloseComponent();

		// dialog errori
		builder.OpenComponent<SfDialog>(141);
		builder.AddAttribute(142, "Width", "50%");
		builder.AddAttribute(143, "Height", "50%");
		builder.AddAttribute(144, "IsModal", true);
		builder.AddAttribute(145, "Visible", ErrorDialogVisibility);
		builder.AddAttribute(146, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => ErrorDialogVisibility = value));
		builder.AddAttribute(147, "ChildContent", (RenderFragment)(dialog =>
		{
			dialog.OpenComponent<DialogTemplates>(148);
			dialog.AddAttribute(149, "Header", (RenderFragment)(header => header.AddContent(150, " Attenzione ")));
			dialog.AddAttribute(151, "Content", (RenderFragment)(content =>
			{
				content.OpenElement(152, "div");
				// AddContent inserts MsgError as text, so it is rendered escaped and not as
				// markup.
				content.AddContent(153, MsgError);
				content.CloseElement();
			}));
			dialog.CloseComponent();

			dialog.OpenComponent<DialogButtons>(154);
			dialog.AddAttribute(155, "ChildContent", (RenderFragment)(buttons =>
			{
				buttons.OpenComponent<DialogButton>(156);
				buttons.AddAttribute(157, "Content", "OK");
				buttons.AddAttribute(158, "IsPrimary", true);
				buttons.AddAttribute(159, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ErrorDlgOKButtonClick));
				buttons.CloseComponent();
			}));
			dialog.CloseComponent();

			dialog.OpenComponent<DialogAnimationSettings>(160);
			dialog.AddAttribute(161, "Effect", Syncfusion.Blazor.Popups.DialogEffect.None);
			dialog.CloseComponent();
		}));
		builder.CloseComponent();
	}

    protected override async Task OnInitializedAsync()
	{
		// Must run before the requests below so they carry the bearer token.
		SetHttpTokenAndDb();

		// recupera il codice Agente
		string[] ParameterChunks = ParameterID.Split('|');
		DataInizialeFilter = DateTime.Parse(ParameterChunks[1]);
		DataFinaleFilter = DateTime.Parse(ParameterChunks[2]);
		Models.Agente agente = null;
		try
		{
			// Calls GET api/Agenti/{code}. Any failure is swallowed and leaves agente null.
			agente = await Http.GetFromJsonAsync<Models.Agente>("api/Agenti/" + ParameterChunks[0]);
		}
		catch (Exception exx)
		{
			var msg = exx.Message;
		}
		// On a failed or null load, the page continues with an empty Agente, whose Codice then
		// goes into the list URL.
		SelectedAgente = agente ?? new Models.Agente();

		// When this await returns, Array_Anticipi is non-null and the first render leaves the
		// spinner.
		await ApplyFilter();
	}

	protected void SetHttpTokenAndDb()
	{
		// Clear removes every default header, not only Authorization, before the token is set
		// again.
		Http.DefaultRequestHeaders.Clear();
		// Reads the token from the static MauiProgram state at call time, so it uses whatever
		// token is current when the page initialises.
		Http.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("bearer", MauiProgram.UserToken);
		CodiceUtente = MauiProgram.Codice;
		UserName = MauiProgram.UserName;
		UserRole = MauiProgram.UserRole;
	}

	/// <summary>
	/// Reloads using whatever dates the pickers hold now.
	/// </summary>
	private async void onApplyFilterClick(MouseEventArgs args)
	{
		await ApplyFilter();
	}

	private async Task<bool> ApplyFilter()
	{
		try
		{
			// The path has the form api/Anticipi/{agent code}/{start}/{end}, with both dates
			// written as yyyy-MM-dd whatever the current culture.
			var Temp = await Http.GetFromJsonAsync<List<Models.Anticipo>>("api/Anticipi/" + SelectedAgente.Codice + "/" + DataInizialeFilter.ToString("yyyy-MM-dd") + "/" + DataFinaleFilter.ToString("yyyy-MM-dd"));
			// A null response body becomes an empty list, so the grid shows no rows instead of
			// staying in the loading state.
			Array_Anticipi = Temp ?? new List<Models.Anticipo>();
		}
		catch (Exception exx)
		{
			var msg = exx.Message;
			// On failure the grid shows empty and no message is displayed; the error text is kept
			// only in a local variable.
			Array_Anticipi = new List<Models.Anticipo>();
		}
		// Goes through InvokeAsync because this also runs from event handlers. The method returns
		// true on every path.
		await InvokeAsync(() => StateHasChanged());
		return true;
	}

	private void onAgentiClick(MouseEventArgs args)
	{
		// forceLoad false keeps the app loaded, and replace false adds a history entry, so Back
		// returns to this page.
		NavManager.NavigateTo("agenti", false, false);
	}

	private void onAddClick(MouseEventArgs args)
	{
		// Opens the editor in NEW mode with this agent's code, using the same three-part pipe
		// format as the edit route.
		NavManager.NavigateTo("addeditanticipo/NEW|" + SelectedAgente.Codice + "|XXX", false, false);
	}

	public void RecordDoubleClickHandler(RecordDoubleClickEventArgs<Models.Anticipo> args)
	{
		// Takes the agent code from the clicked row rather than from SelectedAgente, plus the
		// row's IDAnticipo for EDIT mode.
		NavManager.NavigateTo("addeditanticipo/EDIT|" + args.RowData.CodiceAgente + "|" + args.RowData.IDAnticipo.ToString(), false, false);
	}

	private async void onRemoveClick(MouseEventArgs args)
	{
		// Saves the selection now, because the dialog's Si handler reads SelectedRows later.
		SelectedRows = await this.Grid.GetSelectedRecordsAsync();
		// With nothing checked, no dialog opens and the click only triggers a re-render.
		if (SelectedRows.Count > 0)
		{
			RemoveDialogVisibility = true;
		}
		await InvokeAsync(() => StateHasChanged());
	}

	private void ErrorDlgOKButtonClick()
	{
		ErrorDialogVisibility = false;
	}
	private async void RemoveDlgNoButtonClick()
	{
		// Unchecks every row so the next Rimuovi starts from an empty selection. SelectedRows
		// keeps its old value, but it is replaced before the dialog can open again.
		await this.Grid.ClearSelectionAsync();
		RemoveDialogVisibility = false;
		await InvokeAsync(() => StateHasChanged());
	}

	private async void RemoveDlgSiButtonClick(MouseEventArgs args)
	{
		// Hides the dialog before the deletions start.
		RemoveDialogVisibility = false;
        MsgError = "";
        if (SelectedRows != null)
		{
			if (SelectedRows.Count > 0)
			{
                // Rows are deleted one request at a time, in selection order, and a failure does
                // not stop the remaining rows.
                foreach (var row in SelectedRows)
				{
					try
					{
						// DELETE api/Anticipi/{id} is expected to return the deleted record.
						// Success is judged by its IDAnticipo matching the row's, and a null body
						// counts as a mismatch through the empty Anticipo.
						var riga = await Http.DeleteFromJsonAsync<Models.Anticipo>("api/Anticipi/" + row.IDAnticipo.ToString());
						if ((riga ?? new Models.Anticipo()).IDAnticipo != row.IDAnticipo)
						{
							// errore
							MsgError += "Errore rimozione Acconto: " + row.Note;
						}
					}
					catch (Exception ex)
					{
						var MsgEx = ex.Message;
						// errore
						if (MsgError == "")
						{
							MsgError += "Errore rimozione Acconto: " + row.Note;
						}
						else
						{
							MsgError += " - " + row.Note;
						}
					}
				}

				// visualizza errori
				if (MsgError != "")
				{
					ErrorDialogVisibility = true;
				}
				else
				{
					// Reloads only when every deletion succeeded, so the grid drops the removed
					// rows.
					await ApplyFilter();
				}
			}
		}
		// Re-renders to apply the dialog flags, since this async void handler finishes after the
		// event's own render.
		await InvokeAsync(() => StateHasChanged());
	}
}
