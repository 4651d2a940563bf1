/*
 * Creates or edits one DocumentoAgente, with its header and its detail rows, and saves it through
 * the REST API, with the whole page built in code in BuildRenderTree. OnInitializedAsync sets the
 * bearer header, loads articles and agents, then splits ParameterID to either load an existing
 * document or start a new one numbered after the last one of the current year. SelectedRK stays
 * null until then, so only a spinner shows. Header fields bind to SelectedRK inside a data form
 * checked by DocumentoAgenteValidator. Rows live in SelectedRK.Righe and are edited one at a time
 * in a modal dialog on CurrentRigaDocumentoAgente, where nAddEditRigaDocumentoAgente tells the OK
 * button whether to append the row or copy it back onto the row with the same NumeroRiga.
 */
using Microsoft.AspNetCore.Components;
using System.ComponentModel.DataAnnotations;
using Models;
using SolmeRo.Helpers;
using System.Net.Http.Json;
using SolmeRo.Components.Layout;
using System.Linq.Expressions;
using Syncfusion.Blazor.Grids;
using Syncfusion.Blazor.DropDowns;
using Syncfusion.Blazor.Inputs;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.Calendars;
using Syncfusion.Blazor.DataForm;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using Syncfusion.Blazor.Popups;
using FluentValidation;
using Blazored.FluentValidation;
using MouseEventArgs = Microsoft.AspNetCore.Components.Web.MouseEventArgs;

namespace SolmeRo.Components.Pages.Reserved.DocumentiAgenti
{
    /// <summary>
    /// The catch-all route parameter {*ParameterID} takes the rest of the path, slashes included,
    /// as one string. OnInitializedAsync then splits that string on "|".
    /// </summary>
    [Layout(typeof(DocumentiLayout))]
    [Route("/addeditdocumentoagente/{*ParameterID}")]
    public class AddEditDocumentoAgentePage : ComponentBase
    {
        //Instances 
        [Inject] private IJSRuntime JS { get; set; }
        [Inject] private NavigationManager NavManager { get; set; }
        /// <summary>
        /// The default headers of this HttpClient are cleared and rewritten by SetHttpTokenAndDb at
        /// every initialization, so each request from this page carries the bearer token read at
        /// that moment.
        /// </summary>
        [Inject] private HttpClient Http { get; set; }
        /// <summary>
        /// Expected shape: at least five "|"-separated parts. Part 0 is "NEW", or anything else to
        /// open an existing document. Parts 1 and 2 are the year and number, with single quotes
        /// stripped. Parts 3 and 4 are joined back into IntervalloDateFilter. With fewer than five
        /// parts OnInitializedAsync throws IndexOutOfRangeException.
        /// </summary>
        [Parameter] public string ParameterID { get; set; } = string.Empty;

        /// <summary>
        /// Only the row dialog reads this value; the two warning dialogs pass DialogEffect.None
        /// directly.
        /// </summary>
        private DialogEffect animationEffect = DialogEffect.None;
        /// <summary>
        /// One validator instance per page. RenderContenutoModello hands it to
        /// FluentValidationValidator, so these rules decide whether the header form's OnValidSubmit
        /// runs.
        /// </summary>
        private DocumentoAgenteValidator DocumentoAgenteValidation = new DocumentoAgenteValidator();

        /// <summary>
        /// Holds parts 3 and 4 of ParameterID joined with "|" and is appended to "documentiagenti/"
        /// when leaving the page, so the list page gets the same pair back. For example,
        /// "NEW|x|x|A|B" gives "A|B" and navigation to "documentiagenti/A|B".
        /// </summary>
        public string IntervalloDateFilter { get; set; } = string.Empty;

        //Vari
        protected DocumentoAgente? SelectedRK { get; set; }
        /// <summary>
        /// The row being edited in the row dialog. In add mode it is a new object; after a double
        /// click it is a copy of the grid's RowData for that row.
        /// </summary>
        protected DettaglioDocumentoAgente CurrentRigaDocumentoAgente { get; set; } = new DettaglioDocumentoAgente();

        /// <summary>
        /// This initial instance is never rendered. The reference capture in RenderGrigliaRighe
        /// replaces it with the live grid, and every selection, sort and refresh call below goes to
        /// that captured instance.
        /// </summary>
        SfGrid<DettaglioDocumentoAgente> GridRigheDocumentoAgente = new SfGrid<DettaglioDocumentoAgente>();
        /// <summary>
        /// Replaced by the reference capture on the Quantita input of the row dialog. Both article
        /// handlers call FocusAsync on it after filling a row, which moves the cursor to the
        /// quantity.
        /// </summary>
        SfNumericTextBox<Double> txtQta = new SfNumericTextBox<double>();
        SfAutoComplete<string, Articolo> txtArticolo = new SfAutoComplete<string, Articolo>();

        /// <summary>
        /// Filled by onRemoveClick from the grid selection and read later by the "Si" button of the
        /// confirmation dialog. The rows removed are therefore those selected when the delete
        /// button was pressed.
        /// </summary>
        protected List<DettaglioDocumentoAgente> SelectedRows { get; set; } = new List<DettaglioDocumentoAgente>();
        /// <summary>
        /// Set to the "new row" text by InitializeCurrentRiga and to the "edit row" text by the
        /// double-click handler, then read by the row dialog header at render time.
        /// </summary>
        protected string HeaderDialogRigaDocumentoAgente = "";
        /// <summary>
        /// Shared data source of the header agent dropdown and of the row's "Altro Agente"
        /// dropdown. Both show RagioneSociale and bind Codice.
        /// </summary>
        protected List<Agente> ListaAgenti = new List<Agente>();

        public string UserRole { get; set; } = string.Empty;
        public string CodiceUtente { get; set; } = string.Empty;
        public string UserName { get; set; } = string.Empty;

        /// <summary>
        /// onValidSubmitHandler treats any non-empty value as a failed save, and the error dialog
        /// renders this text.
        /// </summary>
        private string MsgError = "";
        /// <summary>
        /// True for a new document, false only when the ParameterID lookup found a matching
        /// document. It picks the page title, whether Numero can be edited, and POST versus PUT on
        /// save.
        /// </summary>
        public Boolean fAddRecord = true;
        /// <summary>
        /// 1 means the row dialog appends a new row and 2 means it edits an existing one.
        /// onAddClick and the double-click handler set it; OnRigaDocumentoAgenteBtnOKClick reads
        /// it.
        /// </summary>
        public int nAddEditRigaDocumentoAgente = 1;
        public int ActiveTab;

        //block gestione modale
        public bool RemoveDialogVisibility = false;
        public bool ErrorDialogVisibility = false;
        /// <summary>
        /// Two-way bound to the row dialog. The OK handler never resets it, so the dialog closes
        /// only through Annulla, the close icon, or any other way the dialog writes back false.
        /// </summary>
        private bool AddEditRigaDocumentoAgenteVisible = false;

        public string DataBaseId { get; set; } = string.Empty;

        /// <summary>
        /// Loaded once in OnInitializedAsync. It is the autocomplete's data source and the lookup
        /// table for article codes that are typed, picked, or found on a row opened for editing.
        /// </summary>
        private List<Articolo> ArrayArticoli { get; set; } = new List<Articolo>();
        /// <summary>
        /// Article of the row being edited. InitializeCurrentRiga resets it, and the double-click
        /// handler sets it from ArrayArticoli, falling back to an empty Articolo when the code is
        /// not found.
        /// </summary>
        private Articolo SelectedArticolo { get; set; } = new Articolo();

        /// <summary>
        /// U.M choices for the row dialog. It is cleared and refilled with exactly two entries, the
        /// article's IDUm1 and IDUm2 or empty strings when these are null, each time an article is
        /// chosen or a row is opened for editing.
        /// </summary>
        public List<CodiceDescrizione> ArrayUM = new List<CodiceDescrizione>();
        /// <summary>
        /// Holds the three fixed row types I, O and D, added in OnInitializedAsync. The OK handler
        /// gives "D" rows a lighter check than the other two.
        /// </summary>
        public List<CodiceDescrizione> ArrayTipiRiga = new List<CodiceDescrizione>();

        /// <summary>
        /// Title first, then either the spinner (while SelectedRK is null) or the document, then
        /// the three dialogs. The dialogs are always in the tree and only shown or hidden through
        /// their bound flags. Each part sits in its own region, so every helper can number its
        /// frames from zero without clashing with the caller's sequence numbers.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Microsoft.AspNetCore.Components.Web.PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(0, "Documento Agente")));
            builder.CloseComponent();

            if (SelectedRK == null)
            {
                builder.OpenRegion(2);
                RenderAttesa(builder);
                builder.CloseRegion();
            }
            else
            {
                builder.OpenRegion(3);
                RenderDocumento(builder);
                builder.CloseRegion();
            }

            builder.OpenRegion(4);
            // The content fragment reads MsgError at render time, so a handler must set MsgError
            // before switching ErrorDialogVisibility on. The setter lambda lets the dialog write
            // its own visibility back when it closes.
            RenderAvviso(builder, ErrorDialogVisibility, value => ErrorDialogVisibility = value,
                content =>
                {
                    content.OpenElement(0, "div");
                    content.AddContent(1, MsgError);
                    content.CloseElement();
                },
                buttons => RenderPulsanteDialogo(buttons, 0, "OK", true, EventCallback.Factory.Create<MouseEventArgs>(this, ErrorDlgOKButtonClick)));
            builder.CloseRegion();

            builder.OpenRegion(5);
            // Confirmation before deleting rows. The "No" button starts at sequence 0 and "Si" at
            // 4 because RenderPulsanteDialogo uses four sequence numbers per button.
            RenderAvviso(builder, RemoveDialogVisibility, value => RemoveDialogVisibility = value,
                content =>
                {
                    content.OpenElement(0, "p");
                    content.AddContent(1, "Confermi la rimozione delle righe selezionate?");
                    content.CloseElement();
                },
                buttons =>
                {
                    RenderPulsanteDialogo(buttons, 0, "No", true, EventCallback.Factory.Create<MouseEventArgs>(this, RemoveRigheDlgNoButtonClick));
                    RenderPulsanteDialogo(buttons, 4, "Si", false, EventCallback.Factory.Create<MouseEventArgs>(this, RemoveRigheDlgSiButtonClick));
                });
            builder.CloseRegion();

            builder.OpenRegion(6);
            RenderDialogoRiga(builder);
            builder.CloseRegion();
        }

        private void RenderAttesa(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "row");
            builder.AddAttribute(2, "style", "height:500px");
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "col-sm");
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "spin-row");
            builder.OpenComponent<Syncfusion.Blazor.Spinner.SfSpinner>(7);
            builder.AddComponentParameter(8, "Size", "80");
            builder.AddComponentParameter(9, "Label", "Lettura dati in corso... Attendere");
            builder.AddComponentParameter(10, "Type", Syncfusion.Blazor.Spinner.SpinnerType.Bootstrap4);
            builder.AddComponentParameter(11, "Visible", true);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        private void RenderDocumento(RenderTreeBuilder builder)
        {
            builder.OpenRegion(0);
            RenderIntestazione(builder, fAddRecord ? "Aggiungi nuovo Documento Agente" : "Modifica Documento Agente");
            builder.CloseRegion();

            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "class", "row");
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "col-md-12");

            // The data form edits SelectedRK directly. OnValidSubmit saves the document.
            // OnInvalidSubmit does nothing, so the validation messages are all the user sees when
            // a rule fails.
            builder.OpenComponent<SfDataForm>(5);
            builder.AddComponentParameter(6, "Model", SelectedRK);
            builder.AddComponentParameter(7, "ColumnCount", 12);
            builder.AddComponentParameter(8, "ColumnSpacing", "10px");
            builder.AddComponentParameter(9, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, onValidSubmitHandler));
            builder.AddComponentParameter(10, "OnInvalidSubmit", EventCallback.Factory.Create<EditContext>(this, OnInvalidSubmitHandler));
            builder.AddComponentParameter(11, "ButtonsAlignment", FormButtonsAlignment.Left);
            builder.AddAttribute(12, "ChildContent", (RenderFragment)RenderContenutoModello);
            builder.CloseComponent();

            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "class", "row mt-3");
            builder.OpenRegion(15);
            // The add and remove buttons sit outside the data form, so pressing them never
            // triggers form validation or submission.
            RenderPulsanteTondo(builder, "col-xs-1 col-sm-1 col-lg-1 col-md-1", "Aggiungi Riga", "fa fa-add", "e-small e-round mb-1", onAddClick);
            builder.CloseRegion();
            builder.OpenRegion(16);
            RenderPulsanteTondo(builder, "col-xs-1 col-sm-1 col-lg-1 col-md-1", "Rimuovi Righe selezionate", "fa fa-trash", "e-small e-round mb-1", onRemoveClick);
            builder.CloseRegion();
            builder.CloseElement();

            builder.OpenRegion(17);
            // The row grid sits below the form. It shows the same SelectedRK.Righe list that the
            // save request sends.
            RenderGrigliaRighe(builder);
            builder.CloseRegion();

            builder.CloseElement();
            builder.CloseElement();
        }

        private void RenderIntestazione(RenderTreeBuilder builder, string title)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "row");
            builder.OpenRegion(2);
            // Back navigates to the list with the saved date range and sends nothing, so unsaved
            // changes are dropped.
            RenderPulsanteTondo(builder, "col-2", "Back", "fa fa-arrow-left", "e-small e-round mb-2", onBackPageClick);
            builder.CloseRegion();
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "col-10 d-flex justify-content-center ");
            builder.OpenElement(5, "h2");
            builder.AddContent(6, title);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Renders a round icon button inside a column div, using sequences 0 to 7, so callers wrap
        /// it in a region. The click is wrapped in an EventCallback tied to this component, which
        /// makes Blazor re-render the page after the handler returns.
        /// </summary>
        private void RenderPulsanteTondo(RenderTreeBuilder builder, string columnClass, string title, string iconCss, string cssClass, Action<MouseEventArgs> click)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", columnClass);
            builder.OpenComponent<SfButton>(2);
            builder.AddComponentParameter(3, "title", title);
            builder.AddComponentParameter(4, "IconCss", iconCss);
            builder.AddComponentParameter(5, "CssClass", cssClass);
            builder.AddComponentParameter(6, "IsPrimary", true);
            builder.AddComponentParameter(7, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, click));
            builder.CloseComponent();
            builder.CloseElement();
        }

        private void RenderContenutoModello(RenderTreeBuilder form)
        {
            // FormValidator carries the FluentValidationValidator, so the data form checks
            // SelectedRK against DocumentoAgenteValidation's rules.
            form.OpenComponent<FormValidator>(0);
            form.AddAttribute(1, "ChildContent", (RenderFragment)(validator =>
            {
                validator.OpenComponent<FluentValidationValidator>(0);
                validator.AddComponentParameter(1, "Validator", DocumentoAgenteValidation);
                validator.CloseComponent();
            }));
            form.CloseComponent();

            form.OpenComponent<FormItems>(2);
            form.AddAttribute(3, "ChildContent", (RenderFragment)RenderCampiDocumento);
            form.CloseComponent();

            form.OpenComponent<FormButtons>(4);
            form.AddAttribute(5, "ChildContent", (RenderFragment)(buttons =>
            {
                buttons.OpenComponent<SfButton>(0);
                buttons.AddAttribute(1, "ChildContent", (RenderFragment)(text => text.AddContent(0, "Registra")));
                buttons.CloseComponent();
            }));
            form.CloseComponent();
        }

        /// <summary>
        /// Each Field name must match a DocumentoAgente property, because the data form uses it to
        /// tie the item to its value and its validation message. fPagato uses the built-in switch
        /// editor, which the form binds itself through the Field name; the other items bring their
        /// own templates.
        /// </summary>
        private void RenderCampiDocumento(RenderTreeBuilder items)
        {
            items.OpenRegion(0);
            RenderCampoModello(items, "CodiceAgente", null, 12, RenderAgente);
            items.CloseRegion();

            items.OpenRegion(1);
            RenderCampoModello(items, "Data", "Data Documento:", 4, RenderDataDocumento);
            items.CloseRegion();

            items.OpenRegion(2);
            RenderCampoModello(items, "Numero", "Numero Documento:", 4, RenderNumeroDocumento);
            items.CloseRegion();

            items.OpenComponent<FormItem>(3);
            items.AddComponentParameter(4, "EditorType", FormEditorType.Switch);
            items.AddComponentParameter(5, "Field", "fPagato");
            items.AddComponentParameter(6, "LabelText", "Pagato:");
            items.AddComponentParameter(7, "ColumnSpan", (int?)4);
            items.CloseComponent();

            items.OpenRegion(8);
            // Totals are bound to SelectedRK through a setter and an expression each. This page
            // never derives them from the rows; they change only through these inputs.
            RenderCampoModello(items, "Merce", "Tot. Merce:", 4,
                totale => RenderTotale(totale, "Tot. Merce:", SelectedRK.Merce, value => SelectedRK.Merce = value, () => SelectedRK.Merce));
            items.CloseRegion();

            items.OpenRegion(9);
            RenderCampoModello(items, "IVA", "Tot. IVA:", 4,
                totale => RenderTotale(totale, "Tot. IVA:", SelectedRK.IVA, value => SelectedRK.IVA = value, () => SelectedRK.IVA));
            items.CloseRegion();

            items.OpenRegion(10);
            RenderCampoModello(items, "Valore", "Tot. Documento", 4,
                totale => RenderTotale(totale, "Tot. Documento", SelectedRK.Valore, value => SelectedRK.Valore = value, () => SelectedRK.Valore));
            items.CloseRegion();
        }

        /// <summary>
        /// Wraps a custom template in a FormItem. A null labelText leaves LabelText unset, which
        /// the agent field uses because its template draws its own "Agente:" label.
        /// </summary>
        private static void RenderCampoModello(RenderTreeBuilder builder, string field, string? labelText, int columnSpan, RenderFragment template)
        {
            builder.OpenComponent<FormItem>(0);
            builder.AddComponentParameter(1, "Field", field);
            if (labelText != null)
            {
                builder.AddComponentParameter(2, "LabelText", labelText);
            }
            builder.AddComponentParameter(3, "ColumnSpan", (int?)columnSpan);
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(item =>
            {
                item.OpenComponent<Syncfusion.Blazor.DataForm.Template>(0);
                item.AddAttribute(1, "ChildContent", template);
                item.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Uses three sequence numbers from sequence onward, which is why every template that calls
        /// it with 0 opens its input at 3.
        /// </summary>
        private static void RenderEtichetta(RenderTreeBuilder builder, int sequence, string text)
        {
            builder.OpenElement(sequence, "label");
            builder.AddAttribute(sequence + 1, "class", "e-form-label");
            builder.AddContent(sequence + 2, text);
            builder.CloseElement();
        }

        private void RenderAgente(RenderTreeBuilder builder)
        {
            RenderEtichetta(builder, 0, "Agente:");
            builder.OpenComponent<SfDropDownList<string, Agente>>(3);
            builder.AddComponentParameter(4, "AllowFiltering", true);
            builder.AddComponentParameter(5, "FilterType", Syncfusion.Blazor.DropDowns.FilterType.Contains);
            builder.AddComponentParameter(6, "Placeholder", "Seleziona Agente");
            builder.AddComponentParameter(7, "DataSource", ListaAgenti);
            // Two-way binding on CodiceAgente. Passing the expression lets the validator's
            // "Agente" message attach to this dropdown; AddBinding uses sequences 8 to 10, so
            // ChildContent follows at 11.
            AddBinding(builder, 8, "Value", SelectedRK.CodiceAgente, value => SelectedRK.CodiceAgente = value, () => SelectedRK.CodiceAgente);
            builder.AddAttribute(11, "ChildContent", (RenderFragment)(dropdown =>
            {
                dropdown.OpenComponent<DropDownListFieldSettings>(0);
                dropdown.AddComponentParameter(1, "Value", "Codice");
                dropdown.AddComponentParameter(2, "Text", "RagioneSociale");
                dropdown.CloseComponent();
                dropdown.OpenComponent<DropDownListEvents<string, Agente>>(3);
                // Besides binding the code, the change handler also stores the whole Agente
                // object.
                dropdown.AddComponentParameter(4, "ValueChange", EventCallback.Factory.Create<Syncfusion.Blazor.DropDowns.ChangeEventArgs<string, Agente>>(this, OnDDLAgentiValueChange));
                dropdown.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private void RenderDataDocumento(RenderTreeBuilder builder)
        {
            RenderEtichetta(builder, 0, "Data Documento:");
            builder.OpenComponent<SfDatePicker<DateTime>>(3);
            // Binds Data. The validator's NotEmpty on this DateTime fails only for the default
            // value.
            AddBinding(builder, 4, "Value", SelectedRK.Data, value => SelectedRK.Data = value, () => SelectedRK.Data);
            builder.CloseComponent();
        }

        private void RenderNumeroDocumento(RenderTreeBuilder builder)
        {
            RenderEtichetta(builder, 0, "Numero Documento:");
            builder.OpenComponent<SfTextBox>(3);
            // Numero can be edited only for a new document. In edit mode the PUT URL in
            // onValidSubmitHandler is built from Anno and Numero.
            builder.AddComponentParameter(4, "Enabled", fAddRecord);
            AddBinding(builder, 5, "Value", SelectedRK.Numero, value => SelectedRK.Numero = value, () => SelectedRK.Numero);
            builder.CloseComponent();
        }

        /// <summary>
        /// Renders a currency input without spin buttons. The value, setter and expression all
        /// point to the same SelectedRK total, passed in by RenderCampiDocumento.
        /// </summary>
        private void RenderTotale(RenderTreeBuilder builder, string label, double value, Action<double> setter, Expression<Func<double>> expression)
        {
            RenderEtichetta(builder, 0, label);
            builder.OpenComponent<SfNumericTextBox<double>>(3);
            builder.AddComponentParameter(4, "ShowSpinButton", false);
            builder.AddComponentParameter(5, "Format", "C2");
            AddBinding(builder, 6, "Value", value, setter, expression);
            builder.CloseComponent();
        }

        private void RenderGrigliaRighe(RenderTreeBuilder builder)
        {
            // The grid's DataSource is SelectedRK.Righe itself. Handlers change that list and then
            // call Refresh to redraw. Selection is checkbox-only and multiple; the first selected
            // record decides where InitializeCurrentRiga places a new row.
            builder.OpenComponent<SfGrid<DettaglioDocumentoAgente>>(0);
            builder.AddComponentParameter(1, "DataSource", SelectedRK.Righe);
            builder.AddComponentParameter(2, "AllowPaging", true);
            builder.AddComponentParameter(3, "AllowSorting", true);
            builder.AddComponentParameter(4, "AllowFiltering", true);
            builder.AddAttribute(5, "ChildContent", (RenderFragment)(grid =>
            {
                grid.OpenComponent<GridFilterSettings>(0);
                grid.AddComponentParameter(1, "Type", Syncfusion.Blazor.Grids.FilterType.Menu);
                grid.CloseComponent();

                grid.OpenComponent<GridPageSettings>(2);
                grid.AddComponentParameter(3, "PageSize", 20);
                grid.AddComponentParameter(4, "PageSizes", true);
                grid.CloseComponent();

                grid.OpenComponent<GridSelectionSettings>(5);
                grid.AddComponentParameter(6, "CheckboxOnly", true);
                grid.AddComponentParameter(7, "PersistSelection", true);
                grid.AddComponentParameter(8, "Type", SelectionType.Multiple);
                grid.CloseComponent();

                grid.OpenComponent<GridEvents<DettaglioDocumentoAgente>>(9);
                grid.AddComponentParameter(10, "OnRecordDoubleClick", EventCallback.Factory.Create<RecordDoubleClickEventArgs<DettaglioDocumentoAgente>>(this, RigaDocumentoAgenteDoubleClickHandler));
                grid.CloseComponent();

                grid.OpenComponent<GridColumns>(11);
                grid.AddAttribute(12, "ChildContent", (RenderFragment)RenderColonneRighe);
                grid.CloseComponent();
            }));
            // The reference capture takes sequence 6, after ChildContent at 5, and stores the live
            // grid into GridRigheDocumentoAgente.
            builder.AddComponentReferenceCapture(6, reference => GridRigheDocumentoAgente = (SfGrid<DettaglioDocumentoAgente>)reference);
            builder.CloseComponent();
        }

        private void RenderColonneRighe(RenderTreeBuilder columns)
        {
            columns.OpenComponent<GridColumn>(0);
            columns.AddComponentParameter(1, "Type", ColumnType.CheckBox);
            columns.AddComponentParameter(2, "AllowFiltering", false);
            columns.AddComponentParameter(3, "AllowSorting", false);
            columns.AddComponentParameter(4, "Width", "50");
            columns.CloseComponent();

            columns.OpenRegion(5);
            // Columns without a text function show the raw field value. The checkbox column above
            // has no field and feeds the grid's selection.
            RenderColonna(columns, "IDArticolo", "Codice", null, Syncfusion.Blazor.Grids.TextAlign.Left, "8%");
            columns.CloseRegion();

            columns.OpenRegion(6);
            RenderColonna(columns, "Descrizione", "Descrizione", null, Syncfusion.Blazor.Grids.TextAlign.Left, "32%");
            columns.CloseRegion();

            columns.OpenRegion(7);
            RenderColonna(columns, "IDUm", "U.M", null, Syncfusion.Blazor.Grids.TextAlign.Left, "10%");
            columns.CloseRegion();

            columns.OpenRegion(8);
            RenderColonna(columns, "Quantita", "Qta", ColumnType.Double, Syncfusion.Blazor.Grids.TextAlign.Right, "10%",
                riga => riga.Quantita != 0 ? riga.Quantita.ToString("N2") : null);
            columns.CloseRegion();

            columns.OpenRegion(9);
            RenderColonna(columns, "Prezzo", "Prezzo", ColumnType.Double, Syncfusion.Blazor.Grids.TextAlign.Right, "10%",
                riga => riga.Prezzo > 0 ? riga.Prezzo.ToString("C2") : null);
            columns.CloseRegion();

            columns.OpenRegion(10);
            RenderColonna(columns, "AliquotaIVA", "IVA", ColumnType.Double, Syncfusion.Blazor.Grids.TextAlign.Center, "10%");
            columns.CloseRegion();

            columns.OpenRegion(11);
            RenderColonna(columns, "Sc1", "Sc1", ColumnType.Double, Syncfusion.Blazor.Grids.TextAlign.Center, "5%",
                riga => riga.Sc1 > 0 ? riga.Sc1.ToString() : null);
            columns.CloseRegion();

            columns.OpenRegion(12);
            RenderColonna(columns, "Sc2", "Sc2", ColumnType.Double, Syncfusion.Blazor.Grids.TextAlign.Center, "5%",
                riga => riga.Sc2 > 0 ? riga.Sc2.ToString() : null);
            columns.CloseRegion();

            columns.OpenRegion(13);
            RenderColonna(columns, "Sc3", "Sc3", ColumnType.Double, Syncfusion.Blazor.Grids.TextAlign.Center, "5%",
                riga => riga.Sc3 > 0 ? riga.Sc3.ToString() : null);
            columns.CloseRegion();

            columns.OpenRegion(14);
            RenderColonna(columns, "TipoRiga", "T.R", null, Syncfusion.Blazor.Grids.TextAlign.Center, "5%");
            columns.CloseRegion();
        }

        /// <summary>
        /// Type is set only when given; otherwise the grid chooses it. The Template is added only
        /// when testo is given. It receives the row as object, falls back to an empty row if the
        /// cast fails, and renders nothing when testo returns null.
        /// </summary>
        private static void RenderColonna(RenderTreeBuilder builder, string field, string headerText, ColumnType? type, Syncfusion.Blazor.Grids.TextAlign textAlign, string width, Func<DettaglioDocumentoAgente, string?>? testo = null)
        {
            builder.OpenComponent<GridColumn>(0);
            builder.AddComponentParameter(1, "Field", field);
            builder.AddComponentParameter(2, "HeaderText", headerText);
            if (type.HasValue)
            {
                builder.AddComponentParameter(3, "Type", type.Value);
            }
            builder.AddComponentParameter(4, "TextAlign", textAlign);
            builder.AddComponentParameter(5, "Width", width);
            if (testo != null)
            {
                builder.AddAttribute(6, "Template", (RenderFragment<object>)(context => cell =>
                {
                    var riga = context as DettaglioDocumentoAgente ?? new DettaglioDocumentoAgente();
                    string? valore = testo(riga);
                    if (valore != null)
                    {
                        cell.OpenElement(0, "span");
                        cell.AddContent(1, valore);
                        cell.CloseElement();
                    }
                }));
            }
            builder.CloseComponent();
        }

        /// <summary>
        /// Modal warning dialog with a fixed " Attenzione " header. AddBinding without an
        /// expression uses sequences 4 and 5 only, so ChildContent follows at 7.
        /// </summary>
        private void RenderAvviso(RenderTreeBuilder builder, bool visible, Action<bool> setVisible, RenderFragment content, RenderFragment buttons)
        {
            builder.OpenComponent<SfDialog>(0);
            builder.AddComponentParameter(1, "Width", "50%");
            builder.AddComponentParameter(2, "Height", "50%");
            builder.AddComponentParameter(3, "IsModal", true);
            AddBinding(builder, 4, "Visible", visible, setVisible);
            builder.AddAttribute(7, "ChildContent", (RenderFragment)(dialog =>
            {
                dialog.OpenComponent<DialogTemplates>(0);
                dialog.AddAttribute(1, "Header", (RenderFragment)(header => header.AddContent(0, " Attenzione ")));
                dialog.AddAttribute(2, "Content", content);
                dialog.CloseComponent();

                dialog.OpenComponent<DialogButtons>(3);
                dialog.AddAttribute(4, "ChildContent", buttons);
                dialog.CloseComponent();

                dialog.OpenComponent<DialogAnimationSettings>(5);
                dialog.AddComponentParameter(6, "Effect", DialogEffect.None);
                dialog.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Uses four sequence numbers from sequence onward: the button and its three parameters.
        /// </summary>
        private static void RenderPulsanteDialogo(RenderTreeBuilder builder, int sequence, string text, bool primary, EventCallback<MouseEventArgs> click)
        {
            builder.OpenComponent<DialogButton>(sequence);
            builder.AddComponentParameter(sequence + 1, "Content", text);
            builder.AddComponentParameter(sequence + 2, "IsPrimary", primary);
            builder.AddComponentParameter(sequence + 3, "OnClick", click);
            builder.CloseComponent();
        }

        /// <summary>
        /// The row dialog renders an EditForm on CurrentRigaDocumentoAgente. InitializeCurrentRiga
        /// and the double-click handler replace that object, so the EditForm receives a new Model
        /// and builds a fresh EditContext, dropping the previous row's validation state.
        /// </summary>
        private void RenderDialogoRiga(RenderTreeBuilder builder)
        {
            builder.OpenComponent<SfDialog>(0);
            builder.AddComponentParameter(1, "Width", "850px");
            builder.AddComponentParameter(2, "Height", "60%");
            builder.AddComponentParameter(3, "IsModal", true);
            builder.AddComponentParameter(4, "ShowCloseIcon", true);
            AddBinding(builder, 5, "Visible", AddEditRigaDocumentoAgenteVisible, value => AddEditRigaDocumentoAgenteVisible = value);
            builder.AddAttribute(8, "ChildContent", (RenderFragment)(dialog =>
            {
                dialog.OpenComponent<DialogTemplates>(0);
                dialog.AddAttribute(1, "Header", (RenderFragment)(header => header.AddContent(0, HeaderDialogRigaDocumentoAgente)));
                dialog.AddAttribute(2, "Content", (RenderFragment)(content =>
                {
                    content.OpenComponent<EditForm>(0);
                    content.AddComponentParameter(1, "Model", CurrentRigaDocumentoAgente);
                    // The EditContext argument is ignored; every field binds straight to
                    // CurrentRigaDocumentoAgente.
                    content.AddAttribute(2, "ChildContent", (RenderFragment<EditContext>)(context => (RenderFragment)RenderCampiRiga));
                    content.CloseComponent();
                }));
                dialog.CloseComponent();

                dialog.OpenComponent<DialogAnimationSettings>(3);
                dialog.AddComponentParameter(4, "Effect", animationEffect);
                dialog.CloseComponent();

                dialog.OpenComponent<DialogEvents>(5);
                dialog.CloseComponent();

                dialog.OpenComponent<DialogButtons>(6);
                dialog.AddAttribute(7, "ChildContent", (RenderFragment)(buttons =>
                {
                    // These buttons are outside the EditForm, so OK does not submit it.
                    // OnRigaDocumentoAgenteBtnOKClick applies its own checks instead.
                    RenderPulsanteDialogo(buttons, 0, "OK", true, EventCallback.Factory.Create<MouseEventArgs>(this, OnRigaDocumentoAgenteBtnOKClick));
                    RenderPulsanteDialogo(buttons, 4, "Annulla", false, EventCallback.Factory.Create<MouseEventArgs>(this, OnRigaDocumentoAgenteBtnCancelClick));
                }));
                dialog.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private void RenderCampiRiga(RenderTreeBuilder form)
        {
            // DataAnnotationsValidator reports attribute errors under the fields through
            // RenderMessaggio. The OK button does not read them and decides only by its own rules.
            form.OpenComponent<DataAnnotationsValidator>(0);
            form.CloseComponent();

            form.OpenElement(1, "div");
            form.AddAttribute(2, "class", "row");
            form.AddAttribute(3, "style", "background-color:lightgray");
            form.OpenRegion(4);
            // The grey top row holds two ways to pick an article: by exact code and by
            // description.
            RenderRicercaArticolo(form);
            form.CloseRegion();
            form.CloseElement();

            form.OpenElement(5, "div");
            form.AddAttribute(6, "class", "row mt-3");
            form.OpenRegion(7);
            RenderTestoRiga(form, "col-9 ml-3", "Descrizione", CurrentRigaDocumentoAgente.Descrizione,
                value => CurrentRigaDocumentoAgente.Descrizione = value, () => CurrentRigaDocumentoAgente.Descrizione);
            form.CloseRegion();
            form.OpenRegion(8);
            RenderCodiciRiga(form, "Tipo Riga", ArrayTipiRiga, CurrentRigaDocumentoAgente.TipoRiga,
                value => CurrentRigaDocumentoAgente.TipoRiga = value, () => CurrentRigaDocumentoAgente.TipoRiga);
            form.CloseRegion();
            form.CloseElement();

            form.OpenElement(9, "div");
            form.AddAttribute(10, "class", "row mt-3");
            form.OpenRegion(11);
            RenderTestoRiga(form, "col-12 ml-3", "Aggiuntiva", CurrentRigaDocumentoAgente.Aggiuntiva,
                value => CurrentRigaDocumentoAgente.Aggiuntiva = value, () => CurrentRigaDocumentoAgente.Aggiuntiva);
            form.CloseRegion();
            form.CloseElement();

            form.OpenElement(12, "div");
            form.AddAttribute(13, "class", "row mt-3");
            form.OpenRegion(14);
            RenderCodiciRiga(form, "U.M", ArrayUM, CurrentRigaDocumentoAgente.IDUm,
                value => CurrentRigaDocumentoAgente.IDUm = value, () => CurrentRigaDocumentoAgente.IDUm);
            form.CloseRegion();
            form.OpenRegion(15);
            RenderNumeroRiga(form, "col-3 ml-3", null, "Quantita", CurrentRigaDocumentoAgente.Quantita,
                value => CurrentRigaDocumentoAgente.Quantita = value, () => CurrentRigaDocumentoAgente.Quantita,
                reference => txtQta = reference);
            form.CloseRegion();
            form.OpenRegion(16);
            RenderNumeroRiga(form, "col-3 ml-3", 0, "Prezzo", CurrentRigaDocumentoAgente.Prezzo,
                value => CurrentRigaDocumentoAgente.Prezzo = value, () => CurrentRigaDocumentoAgente.Prezzo);
            form.CloseRegion();
            form.OpenRegion(17);
            RenderNumeroRiga(form, "col-3 ml-3", 0, "IVA", CurrentRigaDocumentoAgente.AliquotaIVA,
                value => CurrentRigaDocumentoAgente.AliquotaIVA = value, () => CurrentRigaDocumentoAgente.AliquotaIVA);
            form.CloseRegion();
            form.CloseElement();

            form.OpenElement(18, "div");
            form.AddAttribute(19, "class", "row mt-3");
            form.OpenRegion(20);
            RenderNumeroRiga(form, "col-4 ml-3", 0, "Sc. 1", CurrentRigaDocumentoAgente.Sc1,
                value => CurrentRigaDocumentoAgente.Sc1 = value, () => CurrentRigaDocumentoAgente.Sc1);
            form.CloseRegion();
            form.OpenRegion(21);
            RenderNumeroRiga(form, "col-4 ml-3", 0, "Sc. 2", CurrentRigaDocumentoAgente.Sc2,
                value => CurrentRigaDocumentoAgente.Sc2 = value, () => CurrentRigaDocumentoAgente.Sc2);
            form.CloseRegion();
            form.OpenRegion(22);
            RenderNumeroRiga(form, "col-4 ml-3", 0, "Sc. 3", CurrentRigaDocumentoAgente.Sc3,
                value => CurrentRigaDocumentoAgente.Sc3 = value, () => CurrentRigaDocumentoAgente.Sc3);
            form.CloseRegion();
            form.CloseElement();

            form.OpenElement(23, "div");
            form.AddAttribute(24, "class", "row mt-3");
            form.OpenRegion(25);
            RenderAltroAgente(form);
            form.CloseRegion();
            form.CloseElement();
        }

        private void RenderRicercaArticolo(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "col-4 ml-3 mb-2");
            builder.OpenComponent<SfTextBox>(2);
            // ValueChange fires when the typed code is committed, and IDArticoloChanged then fills
            // the row from the article with that exact ID. The binding below has already stored
            // the typed text in IDArticolo.
            builder.AddComponentParameter(3, "ValueChange", EventCallback.Factory.Create<Syncfusion.Blazor.Inputs.ChangedEventArgs>(this, IDArticoloChanged));
            builder.AddComponentParameter(4, "FloatLabelType", FloatLabelType.Auto);
            builder.AddComponentParameter(5, "Placeholder", "Cerca x Codice");
            AddBinding(builder, 6, "Value", CurrentRigaDocumentoAgente.IDArticolo,
                value => CurrentRigaDocumentoAgente.IDArticolo = value, () => CurrentRigaDocumentoAgente.IDArticolo);
            builder.CloseComponent();
            RenderMessaggio(builder, 9, () => CurrentRigaDocumentoAgente.IDArticolo);
            builder.CloseElement();

            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "col-8 ml-3 mr-3 mb-2");
            // The autocomplete's value is bound to Descrizione, the same property as the
            // "Descrizione" text box below, so both show and edit one string. Picking a suggestion
            // raises ArticoloValueChangeHandler with the chosen Articolo.
            builder.OpenComponent<SfAutoComplete<string, Articolo>>(13);
            builder.AddComponentParameter(14, "FloatLabelType", FloatLabelType.Auto);
            builder.AddComponentParameter(15, "EnableVirtualization", true);
            builder.AddComponentParameter(16, "Placeholder", "Cerca x Descrizione");
            builder.AddComponentParameter(17, "AllowFiltering", true);
            builder.AddComponentParameter(18, "DataSource", ArrayArticoli);
            AddBinding(builder, 19, "Value", CurrentRigaDocumentoAgente.Descrizione,
                value => CurrentRigaDocumentoAgente.Descrizione = value, () => CurrentRigaDocumentoAgente.Descrizione);
            builder.AddAttribute(22, "ChildContent", (RenderFragment)(autocomplete =>
            {
                autocomplete.OpenComponent<AutoCompleteFieldSettings>(0);
                autocomplete.AddComponentParameter(1, "Value", "Descrizione");
                autocomplete.CloseComponent();
                autocomplete.OpenComponent<AutoCompleteEvents<string, Articolo>>(2);
                autocomplete.AddComponentParameter(3, "ValueChange", EventCallback.Factory.Create<Syncfusion.Blazor.DropDowns.ChangeEventArgs<string, Articolo>>(this, ArticoloValueChangeHandler));
                autocomplete.CloseComponent();
            }));
            builder.CloseComponent();
            RenderMessaggio(builder, 23, () => CurrentRigaDocumentoAgente.Descrizione);
            builder.CloseElement();
        }

        /// <summary>
        /// A text box plus a ValidationMessage for the same expression. The expression must point
        /// at the same property the setter writes.
        /// </summary>
        private void RenderTestoRiga(RenderTreeBuilder builder, string columnClass, string placeholder, string value, Action<string> setter, Expression<Func<string>> expression)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", columnClass);
            builder.OpenComponent<SfTextBox>(2);
            builder.AddComponentParameter(3, "FloatLabelType", FloatLabelType.Auto);
            builder.AddComponentParameter(4, "Placeholder", placeholder);
            AddBinding(builder, 5, "Value", value, setter, expression);
            builder.CloseComponent();
            RenderMessaggio(builder, 8, expression);
            builder.CloseElement();
        }

        /// <summary>
        /// Dropdown that binds Codice and shows Descrizione. For the U.M list both are the same
        /// unit code.
        /// </summary>
        private void RenderCodiciRiga(RenderTreeBuilder builder, string placeholder, List<CodiceDescrizione> dataSource, string value, Action<string> setter, Expression<Func<string>> expression)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "col-3 ml-3");
            builder.OpenComponent<SfDropDownList<string, CodiceDescrizione>>(2);
            builder.AddComponentParameter(3, "EnableVirtualization", true);
            builder.AddComponentParameter(4, "FloatLabelType", FloatLabelType.Auto);
            builder.AddComponentParameter(5, "Placeholder", placeholder);
            builder.AddComponentParameter(6, "DataSource", dataSource);
            AddBinding(builder, 7, "Value", value, setter, expression);
            builder.AddAttribute(10, "ChildContent", (RenderFragment)(dropdown =>
            {
                dropdown.OpenComponent<DropDownListFieldSettings>(0);
                dropdown.AddComponentParameter(1, "Value", "Codice");
                dropdown.AddComponentParameter(2, "Text", "Descrizione");
                dropdown.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();
        }

        /// <summary>
        /// Min is set only when min has a value. Quantita passes null, so negative quantities can
        /// be typed, while the other numbers pass 0. The capture callback is used only by Quantita,
        /// to fill txtQta.
        /// </summary>
        private void RenderNumeroRiga(RenderTreeBuilder builder, string columnClass, double? min, string placeholder, double value, Action<double> setter, Expression<Func<double>> expression, Action<SfNumericTextBox<double>>? capture = null)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", columnClass);
            builder.OpenComponent<SfNumericTextBox<double>>(2);
            if (min.HasValue)
            {
                builder.AddComponentParameter(3, "Min", min.Value);
            }
            builder.AddComponentParameter(4, "Placeholder", placeholder);
            builder.AddComponentParameter(5, "FloatLabelType", FloatLabelType.Auto);
            AddBinding(builder, 6, "Value", value, setter, expression);
            if (capture != null)
            {
                builder.AddComponentReferenceCapture(9, reference => capture((SfNumericTextBox<double>)reference));
            }
            builder.CloseComponent();
            RenderMessaggio(builder, 10, expression);
            builder.CloseElement();
        }

        /// <summary>
        /// The "Ad Altro Agente" switch and the "Altro Agente" dropdown bind separate fields. The
        /// dropdown is rendered and editable whatever the switch state.
        /// </summary>
        private void RenderAltroAgente(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "col-3 ml-3 mt-4");
            builder.OpenElement(2, "label");
            builder.AddAttribute(3, "for", "checked");
            builder.AddAttribute(4, "style", "padding: 10px 10px 10px 0");
            builder.AddContent(5, "Ad Altro Agente");
            builder.CloseElement();
            builder.OpenComponent<SfSwitch<bool>>(6);
            AddBinding(builder, 7, "Checked", CurrentRigaDocumentoAgente.fAdAltroAgente,
                value => CurrentRigaDocumentoAgente.fAdAltroAgente = value, () => CurrentRigaDocumentoAgente.fAdAltroAgente);
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "col-9 ml-3");
            builder.OpenComponent<SfDropDownList<string, Agente>>(12);
            builder.AddComponentParameter(13, "EnableVirtualization", true);
            builder.AddComponentParameter(14, "AllowFiltering", true);
            builder.AddComponentParameter(15, "FilterType", Syncfusion.Blazor.DropDowns.FilterType.Contains);
            builder.AddComponentParameter(16, "FloatLabelType", FloatLabelType.Auto);
            builder.AddComponentParameter(17, "Placeholder", "Altro Agente");
            builder.AddComponentParameter(18, "DataSource", ListaAgenti);
            AddBinding(builder, 19, "Value", CurrentRigaDocumentoAgente.CodiceAltroAgente,
                value => CurrentRigaDocumentoAgente.CodiceAltroAgente = value, () => CurrentRigaDocumentoAgente.CodiceAltroAgente);
            builder.AddAttribute(22, "ChildContent", (RenderFragment)(dropdown =>
            {
                dropdown.OpenComponent<DropDownListFieldSettings>(0);
                dropdown.AddComponentParameter(1, "Value", "Codice");
                dropdown.AddComponentParameter(2, "Text", "RagioneSociale");
                dropdown.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();
        }

        /// <summary>
        /// ValidationMessage&lt;TValue&gt; needs an expression of the same type as the field. It
        /// takes two sequence numbers.
        /// </summary>
        private static void RenderMessaggio<TValue>(RenderTreeBuilder builder, int sequence, Expression<Func<TValue>> expression)
        {
            builder.OpenComponent<Microsoft.AspNetCore.Components.Forms.ValidationMessage<TValue>>(sequence);
            builder.AddComponentParameter(sequence + 1, "For", expression);
            builder.CloseComponent();
        }

        private void AddBinding<TValue>(RenderTreeBuilder builder, int sequence, string name, TValue value, Action<TValue> setter, Expression<Func<TValue>>? expression = null)
        {
            builder.AddComponentParameter(sequence, name, value);
            builder.AddComponentParameter(sequence + 1, name + "Changed", EventCallback.Factory.Create<TValue>(this, setter));
            if (expression != null)
            {
                builder.AddComponentParameter(sequence + 2, name + "Expression", expression);
            }
        }

        /// <summary>
        /// Order matters here: the headers are set first, then articles and agents load while
        /// SelectedRK is still null. When the document appears, its dropdowns therefore already
        /// have their data.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            //Svuoto DefaultrequestHeaders e reimposto Token ad ogni onInitialize
            SetHttpTokenAndDb();
            // A null response becomes an empty list, which leaves the code lookup and the
            // autocomplete with no matches.
            var fenvicarticoli = (await Http.GetFromJsonAsync<List<Articolo>>($"api/Articoli/GetAll/**")) ?? new List<Articolo>();
            ArrayArticoli = fenvicarticoli;
            //Inizializzo array tipi riga
            CodiceDescrizione importo = new()
            {
                Codice = "I",
                Descrizione = "Importo"
            };
            CodiceDescrizione omaggio = new()
            {
                Codice = "O",
                Descrizione = "Omaggio"
            };
            CodiceDescrizione descrizione = new()
            {
                Codice = "D",
                Descrizione = "Descrizione"
            };
            ArrayTipiRiga.Add(importo);
            ArrayTipiRiga.Add(omaggio);
            ArrayTipiRiga.Add(descrizione);
            var fetchedvendors = (await Http.GetFromJsonAsync<List<Agente>>($"api/Agenti/GetAll/NO_CHECK"));
            ListaAgenti = fetchedvendors ?? new List<Agente>();
            //Gestisco Parametro ID passato da pagina documentagenti
            string[] array_param = ParameterID.Split("|");

            // Computed before the NEW check, so both branches keep the date range for the Back
            // button and the post-save navigation.
            IntervalloDateFilter = array_param[3] + "|" + array_param[4];

            if (array_param[0] != "NEW")
            {
                // Single quotes are removed from the year and number before they go into the
                // request URL.
                array_param[1] = array_param[1].Replace("'", "");
                array_param[2] = array_param[2].Replace("'", "");

                // A null response becomes an empty DocumentoAgente, which then fails the match
                // below.
                var checkid = (await Http.GetFromJsonAsync<DocumentoAgente>($"api/DocumentiAgenti/{array_param[1]}/{array_param[2]}")) ?? new DocumentoAgente();

                // Edit mode applies only when the API returns the same number and year that were
                // asked for; anything else falls through to a new document. int.Parse runs only
                // after the numbers match, and a non-numeric year then throws FormatException.
                if (checkid.Numero == array_param[2] && checkid.Anno == int.Parse(array_param[1]))
                {
                    fAddRecord = false;
                    SelectedRK = new DocumentoAgente();
                    MapHelper.CopyPropertiesTo(checkid, SelectedRK);
                }
                else 
                {

                    // Fallback when the lookup finds nothing: a new document dated today, Pagato
                    // "N", and the next free number of the year.
                    fAddRecord = true;
                    SelectedRK = new DocumentoAgente();
                    SelectedRK.Data = DateTime.Today;
                    SelectedRK.Anno = DateTime.Today.Year;
                    SelectedRK.Pagato = "N";

                    // The new number is the year's last number plus one, kept as a string. For
                    // example, a last number of 41 gives "42".
                    int LastSerial = (await Http.GetFromJsonAsync<int>($"api/DocumentiAgenti/GetLastDocumento/" + SelectedRK.Anno.ToString()));
                    SelectedRK.Numero = (LastSerial + 1).ToString();
                    SelectedRK.Righe = new List<DettaglioDocumentoAgente>();
                }
            }
            else 
            {
                fAddRecord = true;
                SelectedRK = new DocumentoAgente();
                SelectedRK.Data = DateTime.Today;
                SelectedRK.Anno = DateTime.Today.Year;
                SelectedRK.Pagato = "N";

                int LastSerial = (await Http.GetFromJsonAsync<int>($"api/DocumentiAgenti/GetLastDocumento/" + SelectedRK.Anno.ToString()));
                SelectedRK.Numero = (LastSerial + 1).ToString();
                SelectedRK.Righe = new List<DettaglioDocumentoAgente>();
            }
            // Re-renders once SelectedRK is set, which swaps the spinner for the document.
            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// async void: the EventCallback re-renders when the method reaches its first await, so the
        /// explicit StateHasChanged at the end is what shows the filled fields. An empty code is
        /// ignored.
        /// </summary>
        private async void IDArticoloChanged(Syncfusion.Blazor.Inputs.ChangedEventArgs arg)
        {
            if (arg.Value != string.Empty)
            {
                //Verifico se codice Articolo è presente in anagrafica
                Articolo articolo = ArrayArticoli.Where(a => a.ID == arg.Value).FirstOrDefault() ?? new Articolo();

                // Only an exact, case-sensitive ID match fills the row. Otherwise the row keeps
                // its other values and only IDArticolo holds the typed text.
                if (articolo.ID == arg.Value)
                {
                    CurrentRigaDocumentoAgente.IDArticolo = articolo.ID;
                    CurrentRigaDocumentoAgente.Descrizione = articolo.Descrizione;
                    CurrentRigaDocumentoAgente.IDUm = articolo.IDUm1 ?? string.Empty;
                    CurrentRigaDocumentoAgente.Aggiuntiva = articolo.Aggiuntiva ?? "";

                    // IDUm is set to IDUm1 above, so the first of the two rebuilt entries is the
                    // selected unit.
                    ArrayUM.Clear();
                    CodiceDescrizione um = new()
                    {
                        Codice = articolo.IDUm1 ?? "",
                        Descrizione = articolo.IDUm1 ?? "",
                    };
                    CodiceDescrizione um1 = new()
                    {
                        Codice = articolo.IDUm2 ?? "",
                        Descrizione = articolo.IDUm2 ?? "",
                    };
                    ArrayUM.Add(um);
                    ArrayUM.Add(um1);
                    CurrentRigaDocumentoAgente.TipoRiga = "I";
                    // Price and discounts go through ToString and double.Parse in the current
                    // culture. IDTipoIVA is parsed as the VAT rate, "0" when null, and a
                    // non-numeric value throws FormatException.
                    CurrentRigaDocumentoAgente.Prezzo = double.Parse(articolo.CostoBase.ToString());
                    CurrentRigaDocumentoAgente.Sc1 = double.Parse(articolo.ScontoBase1.ToString());
                    CurrentRigaDocumentoAgente.Sc2 = double.Parse(articolo.ScontoBase2.ToString());
                    CurrentRigaDocumentoAgente.Sc3 = double.Parse(articolo.ScontoBase3.ToString());
                    CurrentRigaDocumentoAgente.AliquotaIVA = double.Parse(articolo.IDTipoIVA ?? "0");
                    // Moves focus to the quantity, then re-renders so the dialog shows the filled
                    // fields.
                    await txtQta.FocusAsync();
                    await InvokeAsync(StateHasChanged);
                }
            }
        }
        private async void ArticoloValueChangeHandler(Syncfusion.Blazor.DropDowns.ChangeEventArgs<string, Articolo> args)
        {
            // Runs only when a suggestion was actually chosen. Free text typed without picking
            // changes only Descrizione, through the binding.
            if(args.Value != null && args.ItemData != null) {

                CurrentRigaDocumentoAgente.IDArticolo = args.ItemData.ID;
                CurrentRigaDocumentoAgente.Descrizione = args.ItemData.Descrizione ?? "";

                // Looks the article up again in ArrayArticoli by ID to read the unit, price and
                // VAT fields. An ID missing from the list yields an empty Articolo.
                Articolo articolo = ArrayArticoli.Where(a => a.ID == args.ItemData.ID).FirstOrDefault() ?? new Articolo();

                CurrentRigaDocumentoAgente.IDUm = articolo.IDUm1 ?? string.Empty;
                CurrentRigaDocumentoAgente.Aggiuntiva = articolo.Aggiuntiva;

                ArrayUM.Clear();
                CodiceDescrizione um = new()
                {
                    Codice = articolo.IDUm1 ?? "",
                    Descrizione = articolo.IDUm1 ?? "",
                };
                CodiceDescrizione um1 = new()
                {
                    Codice = articolo.IDUm2 ?? "",
                    Descrizione = articolo.IDUm2 ?? "",
                };
                ArrayUM.Add(um);
                ArrayUM.Add(um1);
                CurrentRigaDocumentoAgente.TipoRiga = "I";
                CurrentRigaDocumentoAgente.Prezzo = double.Parse(articolo.CostoBase.ToString());
                CurrentRigaDocumentoAgente.Sc1 = double.Parse(articolo.ScontoBase1.ToString());
                CurrentRigaDocumentoAgente.Sc2 = double.Parse(articolo.ScontoBase2.ToString());
                CurrentRigaDocumentoAgente.Sc3 = double.Parse(articolo.ScontoBase3.ToString());
                CurrentRigaDocumentoAgente.AliquotaIVA = double.Parse(articolo.IDTipoIVA ?? "0");
                await txtQta.FocusAsync();
                await InvokeAsync(StateHasChanged);
            }
        }
        /// <summary>
        /// Silent validation of the row. On failure nothing changes and no message appears, so the
        /// dialog just stays as it is.
        /// </summary>
        private async void OnRigaDocumentoAgenteBtnOKClick()
        {
            Boolean isvalid = true;

            // "D" rows need only a description. Every other type, "O" included, also needs code,
            // unit, a nonzero quantity, a price above zero and a VAT rate of at least zero.
            if (CurrentRigaDocumentoAgente.TipoRiga == "D")
            {
                if (CurrentRigaDocumentoAgente.Descrizione == string.Empty)
                {
                    isvalid = false;
                }
            }
            else 
            {
                if (CurrentRigaDocumentoAgente.IDArticolo == string.Empty)
                {
                    isvalid = false;
                }

                if (CurrentRigaDocumentoAgente.IDUm == string.Empty)
                {
                    isvalid = false;
                }

                if (CurrentRigaDocumentoAgente.Descrizione == string.Empty)
                {
                    isvalid = false;
                }
                // Only zero is rejected, so negative quantities pass.
                if (CurrentRigaDocumentoAgente.Quantita == 0)
                {
                    isvalid = false;
                }
                if (CurrentRigaDocumentoAgente.Prezzo <= 0)
                {
                    isvalid = false;
                }
                if (CurrentRigaDocumentoAgente.AliquotaIVA < 0)
                {
                    isvalid = false;
                }
            }

                if (isvalid == true)
            {
                // Add mode appends this very object, then InitializeCurrentRiga replaces
                // CurrentRigaDocumentoAgente. The appended row is no longer touched by the dialog,
                // which stays open on a blank row for the next entry.
                if (nAddEditRigaDocumentoAgente == 1)
                {
                    SelectedRK.Righe.Add(CurrentRigaDocumentoAgente);
                    InitializeCurrentRiga();
                }
                else
                {
                    // Edit mode finds the row by NumeroRiga and copies the edited fields back onto
                    // it. NumeroRiga, Anno, Numero and IDMagazzino are left as they were. If no
                    // row has that number, nothing changes.
                    var currentrow = SelectedRK.Righe.FirstOrDefault(r => r.NumeroRiga == CurrentRigaDocumentoAgente.NumeroRiga);
                    if (currentrow is not null)
                    {
                        currentrow.TipoRiga = CurrentRigaDocumentoAgente.TipoRiga;
                        currentrow.IDArticolo = CurrentRigaDocumentoAgente.IDArticolo;
                        currentrow.Descrizione  = CurrentRigaDocumentoAgente.Descrizione;
                        currentrow.Aggiuntiva = CurrentRigaDocumentoAgente.Aggiuntiva;
                        currentrow.IDUm = CurrentRigaDocumentoAgente.IDUm;
                        currentrow.Quantita = CurrentRigaDocumentoAgente.Quantita;
                        currentrow.Prezzo = CurrentRigaDocumentoAgente.Prezzo;
                        currentrow.AliquotaIVA = CurrentRigaDocumentoAgente.AliquotaIVA;
                        currentrow.Sc1 = CurrentRigaDocumentoAgente.Sc1;
                        currentrow.Sc2 = CurrentRigaDocumentoAgente.Sc2;
                        currentrow.Sc3 = CurrentRigaDocumentoAgente.Sc3;
                        currentrow.fAdAltroAgente = CurrentRigaDocumentoAgente.fAdAltroAgente;
                        currentrow.CodiceAltroAgente = CurrentRigaDocumentoAgente.CodiceAltroAgente;
                    }
                }
                // Sorting by NumeroRiga puts a row that got a midpoint number right after the row
                // that was selected when it was created. Refresh redraws the grid after the list
                // changed.
                await GridRigheDocumentoAgente.SortColumnAsync("NumeroRiga", SortDirection.Ascending);
                await GridRigheDocumentoAgente.Refresh();
                await InvokeAsync(StateHasChanged);
            }
        }
        /// <summary>
        /// Hiding the dialog drops the edited copy, so in edit mode the grid row keeps its old
        /// values.
        /// </summary>
        private void OnRigaDocumentoAgenteBtnCancelClick()
        {
            AddEditRigaDocumentoAgenteVisible = false;
        }

        public void RigaDocumentoAgenteDoubleClickHandler(RecordDoubleClickEventArgs<DettaglioDocumentoAgente> args)
        {
            // 2 tells the OK handler to update the existing row instead of appending.
            nAddEditRigaDocumentoAgente = 2;
            // The dialog edits a copy of the grid row, so changes reach the row only through OK.
            CurrentRigaDocumentoAgente = new DettaglioDocumentoAgente();
            MapHelper.CopyPropertiesTo(args.RowData, CurrentRigaDocumentoAgente);
            // The row's article is looked up to rebuild the U.M choices. The row's own IDUm stays
            // as it was copied from the grid.
            SelectedArticolo = ArrayArticoli.Where(a => a.ID == CurrentRigaDocumentoAgente.IDArticolo).FirstOrDefault() ?? new Articolo();

            ArrayUM.Clear();
            CodiceDescrizione um = new()
            {
                Codice = SelectedArticolo.IDUm1 ?? "",
                Descrizione = SelectedArticolo.IDUm1 ?? "",
            };
            CodiceDescrizione um1 = new()
            {
                Codice = SelectedArticolo.IDUm2 ?? "",
                Descrizione = SelectedArticolo.IDUm2 ?? "",
            };
            ArrayUM.Add(um);
            ArrayUM.Add(um1);
            // The header and visibility are set last; the framework re-renders after this handler
            // returns.
            HeaderDialogRigaDocumentoAgente = "Modifica riga Documento Agente";
            AddEditRigaDocumentoAgenteVisible = true;
        }

        /// <summary>
        /// A new row copies CodiceAgente, Anno and Numero from the header in InitializeCurrentRiga,
        /// so agent and number must be set before any row is added.
        /// </summary>
        private async void onAddClick(Microsoft.AspNetCore.Components.Web.MouseEventArgs args)
        {
            //Verifico se Codice documento e agente sono settati
            if (string.IsNullOrEmpty(SelectedRK.CodiceAgente) || SelectedRK.Numero == string.Empty)
            {
                MsgError = "Selezionare un Agente / N. Doc. prima di aggiungere righe al Documento";
                ErrorDialogVisibility = true;
                InvokeAsync(StateHasChanged);
                return;
            }

            // Add mode, with a fresh row numbered by InitializeCurrentRiga, then the dialog opens.
            nAddEditRigaDocumentoAgente = 1;
            InitializeCurrentRiga();
            AddEditRigaDocumentoAgenteVisible = true;

        }

        /// <summary>
        /// Row numbers step by 1000. With a grid selection, the new row goes after the first
        /// selected record, halfway to the next higher number. Without a selection it goes after
        /// the current highest number. The header's agent, year and number are copied onto the row.
        /// </summary>
        private void InitializeCurrentRiga()
        {
            CurrentRigaDocumentoAgente = new DettaglioDocumentoAgente();
            HeaderDialogRigaDocumentoAgente = "Nuova riga Documento Agente";
            SelectedArticolo = new Articolo();

            if (GridRigheDocumentoAgente.SelectedRecords.Count > 0)
            {
                // The loop leaves numriganext at the smallest NumeroRiga above the selected one.
                // For example, with rows 1000, 2000 and 3000 and 1000 selected, it ends at 2000,
                // so the new row gets 1500.
                var numrigaselezionata = GridRigheDocumentoAgente.SelectedRecords[0].NumeroRiga;
                var numriganext = numrigaselezionata;
                foreach (var riga in SelectedRK.Righe)
                {

                    if (riga.NumeroRiga > numrigaselezionata)
                    {
                        if (numriganext == numrigaselezionata)
                        {
                            numriganext = riga.NumeroRiga;
                        }
                        else if (numriganext > riga.NumeroRiga)
                        {
                            numriganext = riga.NumeroRiga;
                        }
                    }
                }
                // No higher number exists, meaning the selected row is the last, so the new row
                // gets the selected number plus 1000. For example, with 3000 selected the new row
                // gets 4000.
                if (numriganext == numrigaselezionata)
                {
                    CurrentRigaDocumentoAgente.NumeroRiga = numrigaselezionata + 1000;
                }
                else
                {
                    // Otherwise use the midpoint. For example, between 2000 and 3000 the new row
                    // gets 2500. With no free number in between, the row goes after the last one.
                    Double riga_rid = (numriganext - numrigaselezionata) / 2;
                    if (riga_rid == 0)
                        CurrentRigaDocumentoAgente.NumeroRiga = SelectedRK.Righe.Max(x => x.NumeroRiga) + 1000;
                    else
                        CurrentRigaDocumentoAgente.NumeroRiga = numrigaselezionata + (int)riga_rid;
                }
            }
            else
            {
                //Assegnamento numero di riga, provo a vedere se ci sono righe e prendo l'ultimo numero di riga
                int n_righe = 0;

                try
                {
                    // Without a selection the new row follows the highest number. For example,
                    // rows 1000 and 2500 give 3500, and an empty list gives 1000.
                    if (SelectedRK.Righe.Count > 0)
                    {
                        n_righe = SelectedRK.Righe.Max(x => x.NumeroRiga);
                    }
                }
                catch (Exception ex)
                {
                    var messaggio = ex.InnerException.Message;
                }

                CurrentRigaDocumentoAgente.NumeroRiga = n_righe + 1000;
            }

            // Every new row starts as type "I" with empty texts. IDMagazzino receives the header's
            // agent code, and Anno and Numero tie the row to the document.
            CurrentRigaDocumentoAgente.TipoRiga = "I";
            CurrentRigaDocumentoAgente.IDArticolo = "";
            CurrentRigaDocumentoAgente.Descrizione = "";
            CurrentRigaDocumentoAgente.Aggiuntiva = "";
            CurrentRigaDocumentoAgente.IDMagazzino = SelectedRK.CodiceAgente;
            CurrentRigaDocumentoAgente.Anno = SelectedRK.Anno;
            CurrentRigaDocumentoAgente.Numero = SelectedRK.Numero;
        }
        private async void onRemoveClick(Microsoft.AspNetCore.Components.Web.MouseEventArgs args)
        {
            // The selection is read from the grid. With nothing selected the click does nothing;
            // otherwise the confirmation dialog opens.
            SelectedRows = await GridRigheDocumentoAgente.GetSelectedRecordsAsync();
            if (SelectedRows.Count > 0)
            {
                RemoveDialogVisibility = true;
                await InvokeAsync(StateHasChanged);
            }

         }
        /// <summary>
        /// Closes the dialog and removes each previously selected row from SelectedRK.Righe. It
        /// then sorts and refreshes the grid so the remaining rows show in NumeroRiga order.
        /// </summary>
        private async void RemoveRigheDlgSiButtonClick(Microsoft.AspNetCore.Components.Web.MouseEventArgs args)
        {
            RemoveDialogVisibility = false;
            MsgError = "";

            if (SelectedRows != null)
            {
                if (SelectedRows.Count > 0)
                {
                    foreach (var row in SelectedRows)
                    {
                        SelectedRK.Righe.Remove(row);
                    }
                    await GridRigheDocumentoAgente.SortColumnAsync("NumeroRiga", SortDirection.Ascending);
                    await GridRigheDocumentoAgente.Refresh();

                    await InvokeAsync(StateHasChanged);
                }
            }
       }
        /// <summary>
        /// Declining keeps every row but clears the checkboxes, so a later delete starts with no
        /// selection.
        /// </summary>
        private async void RemoveRigheDlgNoButtonClick()
        {
           
            await GridRigheDocumentoAgente.ClearSelectionAsync();
            RemoveDialogVisibility = false;
            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Clears every default header on the HttpClient, then sets a bearer token from
        /// MauiProgram.UserToken. It also copies the user's code, name and role into this page's
        /// properties. It must run before any request in OnInitializedAsync.
        /// </summary>
        protected void SetHttpTokenAndDb()
        {
            Http.DefaultRequestHeaders.Clear();
            Http.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("bearer", MauiProgram.UserToken);
            CodiceUtente = MauiProgram.Codice;
            UserName = MauiProgram.UserName;
            UserRole = MauiProgram.UserRole;
        }

        /// <summary>
        /// Returns to the list with the same date range, without saving.
        /// </summary>
        private void onBackPageClick(Microsoft.AspNetCore.Components.Web.MouseEventArgs args)
        {
            NavManager.NavigateTo("documentiagenti/" + IntervalloDateFilter, false);
        }
        /// <summary>
        /// Left empty: when a rule fails, the form's validation messages are the only feedback.
        /// </summary>
        public void OnInvalidSubmitHandler()
        {
        }
        /// <summary>
        /// A new document is POSTed whole, rows included. An existing one is PUT to the address
        /// built from Anno and Numero. A non-success status or any exception sets MsgError.
        /// </summary>
        public async void onValidSubmitHandler()
        {
            MsgError = "";
            if (fAddRecord)
            {
                try
                {
                    HttpResponseMessage result = await Http.PostAsJsonAsync($"api/DocumentiAgenti", SelectedRK);
                    if (!result.IsSuccessStatusCode)
                        MsgError = "Errore immissione Documento Agente";
                }
                catch (Exception)
                {
                    MsgError = "Errore immissione Documento Agente";
                }
            }
            else
            {
                try
                {
                    HttpResponseMessage result = await Http.PutAsJsonAsync($"api/DocumentiAgenti/{SelectedRK.Anno}/{SelectedRK.Numero}", SelectedRK);
                    if (!result.IsSuccessStatusCode)
                        MsgError = "Errore aggiornamento Documento Agente";
                }
                catch (Exception)
                {
                    MsgError = "Errore aggiornamento Documento Agente";
                }
            }

            // On failure the page stays and shows the error dialog; on success it returns to the
            // list with the saved date range.
            if (MsgError != "")
            {
                ErrorDialogVisibility = true;
                await InvokeAsync(StateHasChanged);
            }
            else {
                NavManager.NavigateTo("documentiagenti/" + IntervalloDateFilter, false);
            }

        }
        public async void OnDDLAgentiValueChange(Syncfusion.Blazor.DropDowns.ChangeEventArgs<string, Agente> args)
        {
            // A null value, as when the selection is cleared, is ignored here. Otherwise both the
            // code and the selected Agente object are written to SelectedRK.
            if(args.Value != null)
            {
                SelectedRK.CodiceAgente = args.Value;
                SelectedRK.Agente = args.ItemData;
                await InvokeAsync(StateHasChanged);
            }
        }

        private void ErrorDlgOKButtonClick()
        {
            // Only hides the dialog. MsgError keeps its text until the next save attempt or row
            // deletion resets it.
            ErrorDialogVisibility = false;
        }

        /// <summary>
        /// Header rules checked on submit: agent code, date, number and at least one row. Data is
        /// a DateTime, so NotEmpty rejects only its default value.
        /// </summary>
        public class DocumentoAgenteValidator : AbstractValidator<DocumentoAgente>
        {
            public DocumentoAgenteValidator()
            {
                // These rules run through FluentValidationValidator when the header form is
                // submitted, and any failure blocks onValidSubmitHandler. Righe fails NotEmpty
                // when null or empty, so a document can be saved only after at least one row was
                // added through the dialog.
                RuleFor(documento => documento.CodiceAgente).NotEmpty().WithMessage("Deve essere selezionato un Agente");
                RuleFor(documento => documento.Data).NotEmpty().WithMessage("Deve essere Impostata una Data Documento");
                RuleFor(documento => documento.Numero).NotEmpty().WithMessage("Deve essere Impostato una Numero Documento");
                RuleFor(documento => documento.Righe).NotEmpty().WithMessage("Deve esistere almeno una riga nel Documento");
            }
        }

    }

}
