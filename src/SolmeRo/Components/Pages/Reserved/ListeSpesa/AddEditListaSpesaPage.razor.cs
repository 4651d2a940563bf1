/*
 * Blazor page for creating or editing a shopping list (ListaSpesa) and its detail rows, with all
 * markup emitted in BuildRenderTree. OnInitializedAsync sets the bearer header and user fields
 * from MauiProgram, loads the article catalogue and the agents, then picks add or edit mode from
 * ParameterID and assigns SelectedRK; while that stays null only a spinner shows. Rows are entered
 * in a modal dialog on CurrentRigaListaSpesa and merged into SelectedRK.Righe, after which the
 * captured grid is sorted and refreshed. Submitting the data form posts or puts the whole list and
 * returns to the list page, or opens the error dialog on failure.
 */
using Blazored.FluentValidation;
using FluentValidation;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Models;
using Syncfusion.Blazor.DataForm;
using Syncfusion.Blazor.DropDowns;
using Syncfusion.Blazor.Grids;
using Syncfusion.Blazor.Inputs;
using Syncfusion.Blazor.Navigations;
using Syncfusion.Blazor.Popups;
using System.Linq.Expressions;
using System.Net.Http.Json;
using System.Net.Http.Headers;
using System.Security.Claims;
using System.Diagnostics;
using SolmeRo;

namespace SolmeRo.Components.Pages.Reserved.ListeSpesa
{
    /// <summary>
    /// The catch-all {*ParameterID} segment lets the parameter take the whole rest of the path,
    /// including the '|' separator that OnInitializedAsync splits on.
    /// </summary>
    [Microsoft.AspNetCore.Components.Layout(typeof(SolmeRo.Components.Layout.OrdiniLayout))]
    [Route("/addeditlistaspesa/{*ParameterID}")]
    public class AddEditListaSpesaPage : ComponentBase
    {
        [Inject]
        IJSRuntime JS { get; set; } = default!;

        [Inject]
        private NavigationManager NavManager { get; set; }

        /// <summary>
        /// Shared client for every API call on this page; SetHttpTokenAndDb clears all of its
        /// default headers before adding the bearer token, so any header set earlier on the same
        /// instance is dropped when this page initializes.
        /// </summary>
        [Inject] private HttpClient Http { get; set; } = default!;

        /// <summary>
        /// Read once in OnInitializedAsync: a first '|'-separated part equal to NEW forces add
        /// mode; any other first part makes the second part, with single quotes removed, the code
        /// of the list to load.
        /// </summary>
        [Parameter] public string ParameterID { get; set; } = string.Empty;

        /// <summary>
        /// The list being edited and the model of the data form. It stays null until
        /// OnInitializedAsync finishes, and BuildRenderTree tests it to choose between the spinner
        /// and the full page.
        /// </summary>
        protected ListaSpesa SelectedRK { get; set; }

        private DialogEffect animationEffect = DialogEffect.None;

        /// <summary>
        /// One validator instance, handed to FluentValidationValidator on every render; its rules
        /// are defined in ListaSpesaValidator at the end of the class.
        /// </summary>
        private ListaSpesaValidator ListaSpesaValidation = new ListaSpesaValidator();

        /// <summary>
        /// Each of these flags drives the Visible parameter of one SfDialog and is written back
        /// through VisibleChanged, so closing a dialog from its own UI keeps the flag in step with
        /// what is on screen.
        /// </summary>
        public bool RemoveDialogVisibility = false;

        public bool GoBackDialogVisibility = false;

        public bool ErrorDialogVisibility = false;

        /// <summary>
        /// Replaced by the rendered grid through AddComponentReferenceCapture; the instance created
        /// here is never rendered, so reading SelectedRecords or calling SortColumnAsync and
        /// Refresh is only meaningful after the grid has rendered, which in turn needs SelectedRK
        /// to be set.
        /// </summary>
        private SfGrid<DettaglioListaSpesa> GridRigheListaSpesa = new SfGrid<DettaglioListaSpesa>();

        /// <summary>
        /// Copied from MauiProgram by SetHttpTokenAndDb. UserRole "A" enables the row buttons and
        /// saving; "U" loads every agent, while other roles load only the agent whose code is
        /// CodiceUtente.
        /// </summary>
        public string UserRole { get; set; } = string.Empty;
        public string UserName { get; set; } = string.Empty;
        public string CodiceUtente { get; set; } = string.Empty;


        /// <summary>
        /// Captured reference to the Pezzi box, so IDArticoloChanged can move focus there once a
        /// typed article code is recognised.
        /// </summary>
        private SfNumericTextBox<double> txtQta = new SfNumericTextBox<double>();

        /// <summary>
        /// Empty means no error. onValidSubmitHandler fills it on a failed save, and the error
        /// dialog shows its text.
        /// </summary>
        private string MsgError = "";

        /// <summary>
        /// Visibility of the row dialog. Adding a row leaves it open for the next entry; editing a
        /// row closes it on OK.
        /// </summary>
        private bool AddEditRigaListaSpesaVisible = false;

        public string DataBaseId { get; set; } = string.Empty;

        /// <summary>
        /// Full article catalogue, loaded once at start. It feeds the description autocomplete and
        /// both lookups that fill code, variant, description and unit on the current row.
        /// </summary>
        private List<ArticoloSpesa> ArrayArticoli { get; set; } = new List<ArticoloSpesa>();

        /// <summary>
        /// Model of the row dialog. In add mode this same object is appended to Righe on OK and
        /// then replaced by a new one, so further typing in the dialog never changes a row already
        /// in the list.
        /// </summary>
        protected DettaglioListaSpesa CurrentRigaListaSpesa { get; set; } = new DettaglioListaSpesa();

        /// <summary>
        /// Grid selection captured by onRemoveClick and consumed by the Si button of the remove
        /// dialog, so the rows removed are those checked when the trash button was pressed.
        /// </summary>
        protected List<DettaglioListaSpesa> SelectedRows { get; set; } = new List<DettaglioListaSpesa>();

        protected string HeaderDialogRigaListaSpesa = "";
        /// <summary>
        /// Data source of the agent dropdown. In add mode its element at index 0 becomes
        /// SelectedRK.Agente, so that indexing needs at least one agent loaded.
        /// </summary>
        protected List<Agente> ListaAgenti = new List<Agente>();

        public int ActiveTab = 0;

        /// <summary>
        /// True makes submit POST a new list, false makes it PUT the loaded one; it also selects
        /// the heading shown at the top of the page.
        /// </summary>
        public bool fAddRecord = true;

        /// <summary>
        /// 1 when the row dialog adds a row, 2 when it edits the double-clicked one;
        /// OnRigaListaSpesaBtnOKClick branches on this value.
        /// </summary>
        public int nAddEditRigaListaSpesa = 1;

        /// <summary>
        /// Sequence numbers are fixed literals tied to each call site so the renderer's diff can
        /// match frames between renders, and each branch of an if uses its own range. The four
        /// dialogs are emitted after the SelectedRK check, so they exist in every state, loading
        /// included.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(b2 => b2.AddContent(2, "Lista Spesa")));
            builder.CloseComponent();

            // Until OnInitializedAsync assigns SelectedRK, only the title, the spinner and the
            // hidden dialogs render, so nothing in the else branch dereferences a null list.
            if (SelectedRK == null)
            {
                // Loading spinner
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
                // Header
                if (fAddRecord)
                {
                    // Add mode always shows the new-list heading; both headers carry the same back
                    // button, which only opens the go-back confirmation.
                    builder.OpenElement(15, "div");
                    builder.AddAttribute(16, "class", "row");
                    builder.OpenElement(17, "div");
                    builder.AddAttribute(18, "class", "col-2");
                    builder.OpenComponent<Syncfusion.Blazor.Buttons.SfButton>(19);
                    builder.AddComponentParameter(20, "title", "Back");
                    builder.AddComponentParameter(21, "IconCss", "fa fa-arrow-left");
                    builder.AddComponentParameter(22, "CssClass", "e-small e-round mb-2");
                    builder.AddComponentParameter(23, "IsPrimary", true);
                    builder.AddComponentParameter(24, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onBackPageClick));
                    builder.CloseComponent();
                    builder.CloseElement();
                    builder.AddMarkupContent(26, "<div class=\"col-10 d-flex justify-content-center \"><h2>Aggiungi nuova Lista Spesa</h2></div>");
                    builder.CloseElement();
                }
                else
                {
                    builder.OpenElement(27, "div");
                    builder.AddAttribute(28, "class", "row");
                    builder.OpenElement(29, "div");
                    builder.AddAttribute(30, "class", "col-2");
                    builder.OpenComponent<Syncfusion.Blazor.Buttons.SfButton>(31);
                    builder.AddComponentParameter(32, "title", "Back");
                    builder.AddComponentParameter(33, "IconCss", "fa fa-arrow-left");
                    builder.AddComponentParameter(34, "CssClass", "e-small e-round mb-2");
                    builder.AddComponentParameter(35, "IsPrimary", true);
                    builder.AddComponentParameter(36, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onBackPageClick));
                    builder.CloseComponent();
                    builder.CloseElement();
                    // Only role A gets the edit heading; other roles see the list as content,
                    // matching the row buttons hidden for them and a submit that only navigates
                    // back.
                    if (UserRole == "A")
                    {
                        builder.AddMarkupContent(37, "<div class=\"col-10 d-flex justify-content-center \"><h2>Modifica Lista Spesa</h2></div>");
                    }
                    else
                    {
                        builder.AddMarkupContent(38, "<div class=\"col-10 d-flex justify-content-center \"><h2>Contenuto Lista Spesa</h2></div>");
                    }
                    builder.CloseElement();
                }

                builder.OpenElement(39, "div");
                builder.AddAttribute(40, "class", "row");
                builder.OpenElement(41, "div");
                builder.AddAttribute(42, "class", "col-md-12");

                // Data form
                builder.OpenComponent<SfDataForm>(43);
                // The form binds directly to SelectedRK; OnValidSubmit runs only when the
                // FluentValidation rules pass, so a list without an agent or without rows never
                // reaches the save calls.
                builder.AddComponentParameter(44, "Model", SelectedRK);
                builder.AddComponentParameter(45, "ColumnCount", 12);
                builder.AddComponentParameter(46, "ColumnSpacing", "10px");
                builder.AddComponentParameter(47, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, onValidSubmitHandler));
                builder.AddComponentParameter(48, "OnInvalidSubmit", EventCallback.Factory.Create<EditContext>(this, OnInvalidSubmitHandler));
                builder.AddComponentParameter(49, "ButtonsAlignment", FormButtonsAlignment.Left);
                builder.AddAttribute(50, "ChildContent", (RenderFragment)(b2 =>
                {
                    b2.OpenComponent<FormValidator>(51);
                    b2.AddAttribute(52, "ChildContent", (RenderFragment)(b3 =>
                    {
                        b3.OpenComponent<FluentValidationValidator>(53);
                        b3.AddComponentParameter(54, "Validator", (IValidator)ListaSpesaValidation);
                        b3.CloseComponent();
                    }));
                    b2.CloseComponent();

                    b2.OpenComponent<FormItems>(56);
                    b2.AddAttribute(57, "ChildContent", (RenderFragment)(b3 =>
                    {
                        b3.OpenComponent<FormItem>(58);
                        b3.AddComponentParameter(59, "Field", "CodiceAgente");
                        b3.AddComponentParameter(60, "ColumnSpan", (int?)8);
                        b3.AddAttribute(61, "ChildContent", (RenderFragment)(b4 =>
                        {
                            b4.OpenComponent<Syncfusion.Blazor.DataForm.Template>(62);
                            b4.AddAttribute(63, "ChildContent", (RenderFragment)(b5 =>
                            {
                                b5.AddMarkupContent(64, "<label class=\"e-form-label\">Agente:</label>\r\n                            ");
                                b5.OpenComponent<SfDropDownList<string, Agente>>(65);
                                // The dropdown is disabled, so the agent shown is the one set
                                // during initialization; its ValueChanged binding and the
                                // ValueChange event both write SelectedRK.CodiceAgente.
                                b5.AddComponentParameter(66, "Enabled", false);
                                b5.AddComponentParameter(67, "AllowFiltering", true);
                                b5.AddComponentParameter(68, "FilterType", Syncfusion.Blazor.DropDowns.FilterType.Contains);
                                b5.AddComponentParameter(69, "Placeholder", "Seleziona Agente");
                                b5.AddComponentParameter(70, "DataSource", (IEnumerable<Agente>)ListaAgenti);
                                b5.AddComponentParameter(71, "Value", SelectedRK.CodiceAgente);
                                b5.AddComponentParameter(72, "ValueChanged", EventCallback.Factory.Create<string>(this, value => SelectedRK.CodiceAgente = value));
                                b5.AddComponentParameter(73, "ValueExpression", (Expression<Func<string>>)(() => SelectedRK.CodiceAgente));
                                b5.AddAttribute(74, "ChildContent", (RenderFragment)(b6 =>
                                {
                                    b6.OpenComponent<DropDownListFieldSettings>(75);
                                    // Items are keyed by the agent's Codice and display
                                    // RagioneSociale, so a text appears only when
                                    // SelectedRK.CodiceAgente matches a Codice present in
                                    // ListaAgenti.
                                    b6.AddComponentParameter(76, "Value", "Codice");
                                    b6.AddComponentParameter(77, "Text", "RagioneSociale");
                                    b6.CloseComponent();
                                    b6.OpenComponent<DropDownListEvents<string, Agente>>(79);
                                    b6.AddComponentParameter(80, "ValueChange", EventCallback.Factory.Create<Syncfusion.Blazor.DropDowns.ChangeEventArgs<string, Agente>>(this, OnDDLAgentiValueChange));
                                    b6.CloseComponent();
                                }));
                                b5.CloseComponent();
                            }));
                            b4.CloseComponent();
                        }));
                        b3.CloseComponent();

                        b3.OpenComponent<FormItem>(82);
                        b3.AddComponentParameter(83, "CssClass", "mt-3");
                        b3.AddComponentParameter(84, "EditorType", FormEditorType.Switch);
                        // Switch editor bound by field name to the fDefinitivo property of
                        // SelectedRK, sharing the row with the agent item (8 + 4 of the 12
                        // columns).
                        b3.AddComponentParameter(85, "Field", "fDefinitivo");
                        b3.AddComponentParameter(86, "LabelText", "Lista Definitiva:");
                        b3.AddComponentParameter(87, "ColumnSpan", (int?)4);
                        b3.CloseComponent();
                    }));
                    b2.CloseComponent();

                    b2.OpenComponent<FormButtons>(89);
                    b2.AddAttribute(90, "ChildContent", (RenderFragment)(b3 =>
                    {
                        // Placed in FormButtons, this acts as the data form's submit button, which
                        // runs validation and then one of the two submit handlers.
                        b3.OpenComponent<Syncfusion.Blazor.Buttons.SfButton>(91);
                        b3.AddAttribute(92, "ChildContent", (RenderFragment)(b4 => b4.AddContent(93, "Registra")));
                        b3.CloseComponent();
                    }));
                    b2.CloseComponent();
                }));
                builder.CloseComponent();

                // Row buttons
                if (UserRole == "A")
                {
                    // The add and trash buttons are rendered only for role A.
                    builder.OpenElement(94, "div");
                    builder.AddAttribute(95, "class", "row mt-3");
                    builder.OpenElement(96, "div");
                    builder.AddAttribute(97, "class", "col-xs-1 col-sm-1 col-lg-1 col-md-1");
                    builder.OpenComponent<Syncfusion.Blazor.Buttons.SfButton>(98);
                    builder.AddComponentParameter(99, "title", "Aggiungi Riga");
                    builder.AddComponentParameter(100, "IconCss", "fa fa-add");
                    builder.AddComponentParameter(101, "CssClass", "e-small e-round mb-1");
                    builder.AddComponentParameter(102, "IsPrimary", true);
                    builder.AddComponentParameter(103, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onAddClick));
                    builder.CloseComponent();
                    builder.CloseElement();
                    builder.OpenElement(105, "div");
                    builder.AddAttribute(106, "class", "col-xs-1 col-sm-1 col-lg-1 col-md-1");
                    builder.OpenComponent<Syncfusion.Blazor.Buttons.SfButton>(107);
                    builder.AddComponentParameter(108, "title", "Rimuovi Righe selezionate");
                    builder.AddComponentParameter(109, "IconCss", "fa fa-trash");
                    builder.AddComponentParameter(110, "CssClass", "e-small e-round mb-1");
                    builder.AddComponentParameter(111, "IsPrimary", true);
                    builder.AddComponentParameter(112, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onRemoveClick));
                    builder.CloseComponent();
                    builder.CloseElement();
                    builder.CloseElement();
                }

                // Grid righe
                builder.OpenComponent<SfGrid<DettaglioListaSpesa>>(113);
                // The grid reads SelectedRK.Righe itself; code that adds, edits or removes rows
                // mutates this list and then calls SortColumnAsync and Refresh so the grid shows
                // the change.
                builder.AddComponentParameter(114, "DataSource", SelectedRK.Righe);
                builder.AddComponentParameter(115, "AllowFiltering", true);
                builder.AddComponentParameter(116, "AllowPaging", true);
                builder.AddComponentParameter(117, "AllowSorting", true);
                builder.AddAttribute(118, "ChildContent", (RenderFragment)(b2 =>
                {
                    b2.OpenComponent<GridFilterSettings>(119);
                    b2.AddComponentParameter(120, "Type", Syncfusion.Blazor.Grids.FilterType.Menu);
                    b2.CloseComponent();

                    b2.OpenComponent<GridPageSettings>(122);
                    b2.AddComponentParameter(123, "PageSize", 20);
                    b2.AddComponentParameter(124, "PageSizes", true);
                    b2.CloseComponent();

                    b2.OpenComponent<GridSelectionSettings>(126);
                    b2.AddComponentParameter(127, "CheckboxOnly", true);
                    // Selection changes only through the checkbox column and is kept across
                    // paging, sorting and filtering; InitializeCurrentRiga and onRemoveClick both
                    // read it.
                    b2.AddComponentParameter(128, "PersistSelection", true);
                    b2.AddComponentParameter(129, "Type", Syncfusion.Blazor.Grids.SelectionType.Multiple);
                    b2.CloseComponent();

                    b2.OpenComponent<GridEvents<DettaglioListaSpesa>>(131);
                    // Double-clicking a row opens the row dialog in edit mode on a copy of that
                    // row.
                    b2.AddComponentParameter(132, "OnRecordDoubleClick", EventCallback.Factory.Create<RecordDoubleClickEventArgs<DettaglioListaSpesa>>(this, RigaListaSpesaDoubleClickHandler));
                    b2.CloseComponent();

                    b2.OpenComponent<GridColumns>(134);
                    b2.AddAttribute(135, "ChildContent", (RenderFragment)(b3 =>
                    {
                        b3.OpenComponent<GridColumn>(136);
                        b3.AddComponentParameter(137, "Type", Syncfusion.Blazor.Grids.ColumnType.CheckBox);
                        b3.AddComponentParameter(138, "AllowFiltering", false);
                        b3.AddComponentParameter(139, "AllowSorting", false);
                        b3.AddComponentParameter(140, "Width", "50");
                        b3.CloseComponent();

                        b3.OpenComponent<GridColumn>(142);
                        b3.AddComponentParameter(143, "Field", "IDArticolo");
                        b3.AddComponentParameter(144, "HeaderText", "Codice");
                        b3.AddComponentParameter(145, "TextAlign", Syncfusion.Blazor.Grids.TextAlign.Right);
                        b3.AddComponentParameter(146, "Width", "10%");
                        b3.CloseComponent();

                        b3.OpenComponent<GridColumn>(148);
                        b3.AddComponentParameter(149, "Field", "Descrizione");
                        b3.AddComponentParameter(150, "HeaderText", "Descrizione");
                        b3.AddComponentParameter(151, "TextAlign", Syncfusion.Blazor.Grids.TextAlign.Right);
                        b3.AddComponentParameter(152, "Width", "40%");
                        b3.CloseComponent();

                        b3.OpenComponent<GridColumn>(154);
                        b3.AddComponentParameter(155, "Field", "Variante");
                        b3.AddComponentParameter(156, "HeaderText", "Variante");
                        b3.AddComponentParameter(157, "TextAlign", Syncfusion.Blazor.Grids.TextAlign.Right);
                        b3.AddComponentParameter(158, "Width", "20%");
                        b3.CloseComponent();

                        b3.OpenComponent<GridColumn>(160);
                        b3.AddComponentParameter(161, "Field", "IDUm");
                        b3.AddComponentParameter(162, "HeaderText", "U.M");
                        b3.AddComponentParameter(163, "TextAlign", Syncfusion.Blazor.Grids.TextAlign.Right);
                        b3.AddComponentParameter(164, "Width", "10%");
                        b3.CloseComponent();

                        b3.OpenComponent<GridColumn>(166);
                        b3.AddComponentParameter(167, "Field", "Quantita");
                        b3.AddComponentParameter(168, "HeaderText", "Qta");
                        b3.AddComponentParameter(169, "Type", Syncfusion.Blazor.Grids.ColumnType.Double);
                        b3.AddComponentParameter(170, "TextAlign", Syncfusion.Blazor.Grids.TextAlign.Center);
                        b3.AddComponentParameter(171, "Width", "10%");
                        b3.AddAttribute(172, "Template", (RenderFragment<object>)(context => b4 =>
                        {
                            // Zero renders an empty cell, so a row ordered only in cartons shows a
                            // blank Qta; positive values use the N2 format, so 3 shows as 3.00
                            // with a period decimal separator.
                            DettaglioListaSpesa riga = context as DettaglioListaSpesa ?? new DettaglioListaSpesa();
                            if (riga.Quantita > 0)
                            {
                                b4.OpenElement(173, "span");
                                b4.AddContent(174, riga.Quantita.ToString("N2"));
                                b4.CloseElement();
                            }
                        }));
                        b3.CloseComponent();

                        b3.OpenComponent<GridColumn>(176);
                        b3.AddComponentParameter(177, "Field", "Confezioni");
                        b3.AddComponentParameter(178, "HeaderText", "Confez.");
                        b3.AddComponentParameter(179, "Type", Syncfusion.Blazor.Grids.ColumnType.Double);
                        b3.AddComponentParameter(180, "TextAlign", Syncfusion.Blazor.Grids.TextAlign.Center);
                        b3.AddComponentParameter(181, "Width", "10%");
                        b3.AddAttribute(182, "Template", (RenderFragment<object>)(context => b4 =>
                        {
                            // Same rule as the Qta column: Confezioni of zero leaves the cell
                            // empty.
                            DettaglioListaSpesa riga = context as DettaglioListaSpesa ?? new DettaglioListaSpesa();
                            if (riga.Confezioni > 0)
                            {
                                b4.OpenElement(183, "span");
                                b4.AddContent(184, riga.Confezioni.ToString("N2"));
                                b4.CloseElement();
                            }
                        }));
                        b3.CloseComponent();
                    }));
                    b2.CloseComponent();
                }));
                // Each render reassigns the field with the live grid instance used by the add,
                // edit and remove handlers.
                builder.AddComponentReferenceCapture(185, component => GridRigheListaSpesa = (SfGrid<DettaglioListaSpesa>)component);
                builder.CloseComponent();

                builder.CloseElement();
                builder.CloseElement();
            }

            // Error dialog
            builder.OpenComponent<SfDialog>(186);
            builder.AddComponentParameter(187, "Width", "50%");
            builder.AddComponentParameter(188, "Height", "50%");
            builder.AddComponentParameter(189, "IsModal", true);
            // Opened by onValidSubmitHandler when MsgError is set; its OK button only hides it,
            // leaving the user on the page with the unsaved list.
            builder.AddComponentParameter(190, "Visible", ErrorDialogVisibility);
            builder.AddComponentParameter(191, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => ErrorDialogVisibility = value));
            builder.AddAttribute(192, "ChildContent", (RenderFragment)(b2 =>
            {
                b2.OpenComponent<DialogTemplates>(193);
                b2.AddAttribute(194, "Header", (RenderFragment)(b3 => b3.AddContent(195, " Attenzione ")));
                b2.AddAttribute(196, "Content", (RenderFragment)(b3 =>
                {
                    b3.OpenElement(197, "div");
                    b3.AddContent(198, MsgError);
                    b3.CloseElement();
                }));
                b2.CloseComponent();

                b2.OpenComponent<DialogButtons>(200);
                b2.AddAttribute(201, "ChildContent", (RenderFragment)(b3 =>
                {
                    b3.OpenComponent<DialogButton>(202);
                    b3.AddComponentParameter(203, "Content", "OK");
                    b3.AddComponentParameter(204, "IsPrimary", true);
                    b3.AddComponentParameter(205, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ErrorDlgOKButtonClick));
                    b3.CloseComponent();
                }));
                b2.CloseComponent();

                b2.OpenComponent<DialogAnimationSettings>(207);
                b2.AddComponentParameter(208, "Effect", DialogEffect.None);
                b2.CloseComponent();
            }));
            builder.CloseComponent();

            // Remove rows dialog
            builder.OpenComponent<SfDialog>(210);
            builder.AddComponentParameter(211, "Width", "50%");
            builder.AddComponentParameter(212, "Height", "50%");
            builder.AddComponentParameter(213, "IsModal", true);
            // Shown by onRemoveClick only when at least one row is checked.
            builder.AddComponentParameter(214, "Visible", RemoveDialogVisibility);
            builder.AddComponentParameter(215, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => RemoveDialogVisibility = value));
            builder.AddAttribute(216, "ChildContent", (RenderFragment)(b2 =>
            {
                b2.OpenComponent<DialogTemplates>(217);
                b2.AddAttribute(218, "Header", (RenderFragment)(b3 => b3.AddContent(219, " Attenzione ")));
                b2.AddAttribute(220, "Content", (RenderFragment)(b3 => b3.AddMarkupContent(221, "<p>Confermi la rimozione delle righe selezionate?</p>")));
                b2.CloseComponent();

                b2.OpenComponent<DialogButtons>(223);
                b2.AddAttribute(224, "ChildContent", (RenderFragment)(b3 =>
                {
                    b3.OpenComponent<DialogButton>(225);
                    b3.AddComponentParameter(226, "Content", "No");
                    b3.AddComponentParameter(227, "IsPrimary", true);
                    b3.AddComponentParameter(228, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, RemoveRigheDlgNoButtonClick));
                    b3.CloseComponent();
                    b3.OpenComponent<DialogButton>(230);
                    b3.AddComponentParameter(231, "Content", "Si");
                    b3.AddComponentParameter(232, "IsPrimary", false);
                    b3.AddComponentParameter(233, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, RemoveRigheDlgSiButtonClick));
                    b3.CloseComponent();
                }));
                b2.CloseComponent();

                b2.OpenComponent<DialogAnimationSettings>(235);
                b2.AddComponentParameter(236, "Effect", DialogEffect.None);
                b2.CloseComponent();
            }));
            builder.CloseComponent();

            // Go back dialog
            builder.OpenComponent<SfDialog>(238);
            builder.AddComponentParameter(239, "Width", "50%");
            builder.AddComponentParameter(240, "Height", "50%");
            builder.AddComponentParameter(241, "IsModal", true);
            // Opened by the back button in either header; Si leaves without saving, No just hides
            // the dialog.
            builder.AddComponentParameter(242, "Visible", GoBackDialogVisibility);
            builder.AddComponentParameter(243, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => GoBackDialogVisibility = value));
            builder.AddAttribute(244, "ChildContent", (RenderFragment)(b2 =>
            {
                b2.OpenComponent<DialogTemplates>(245);
                b2.AddAttribute(246, "Header", (RenderFragment)(b3 => b3.AddContent(247, " Attenzione ")));
                b2.AddAttribute(248, "Content", (RenderFragment)(b3 =>
                {
                    b3.AddMarkupContent(249, "<p>Confermi di Uscire dalla Lista Spesa?</p>\r\n            <br>\r\n            ");
                    b3.AddMarkupContent(250, "<p><b>Eventuali modifiche non salvate potrebbero andare perse.</b></p>");
                }));
                b2.CloseComponent();

                b2.OpenComponent<DialogButtons>(252);
                b2.AddAttribute(253, "ChildContent", (RenderFragment)(b3 =>
                {
                    b3.OpenComponent<DialogButton>(254);
                    b3.AddComponentParameter(255, "Content", "No");
                    b3.AddComponentParameter(256, "IsPrimary", true);
                    b3.AddComponentParameter(257, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, GoBackDlgNoButtonClick));
                    b3.CloseComponent();
                    b3.OpenComponent<DialogButton>(259);
                    b3.AddComponentParameter(260, "Content", "Si");
                    b3.AddComponentParameter(261, "IsPrimary", false);
                    b3.AddComponentParameter(262, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, GoBackDlgSiButtonClick));
                    b3.CloseComponent();
                }));
                b2.CloseComponent();

                b2.OpenComponent<DialogAnimationSettings>(264);
                b2.AddComponentParameter(265, "Effect", DialogEffect.None);
                b2.CloseComponent();
            }));
            builder.CloseComponent();

            // Add/Edit row dialog
            builder.OpenComponent<SfDialog>(267);
            builder.AddComponentParameter(268, "Width", "800px");
            builder.AddComponentParameter(269, "Target", "#target");
            builder.AddComponentParameter(270, "IsModal", true);
            builder.AddComponentParameter(271, "ShowCloseIcon", true);
            // Opened by onAddClick and by a row double-click; the header text set on those paths
            // tells add and edit apart.
            builder.AddComponentParameter(272, "Visible", AddEditRigaListaSpesaVisible);
            builder.AddComponentParameter(273, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => AddEditRigaListaSpesaVisible = value));
            builder.AddAttribute(274, "ChildContent", (RenderFragment)(b2 =>
            {
                b2.OpenComponent<DialogTemplates>(275);
                b2.AddAttribute(276, "Header", (RenderFragment)(b3 => b3.AddContent(277, HeaderDialogRigaListaSpesa)));
                b2.AddAttribute(278, "Content", (RenderFragment)(b3 =>
                {
                    b3.OpenComponent<EditForm>(279);
                    // The form and its DataAnnotations messages only flag field errors; the
                    // dialog's OK button sits outside it, and OnRigaListaSpesaBtnOKClick applies
                    // its own checks instead of submitting the form.
                    b3.AddComponentParameter(280, "Model", CurrentRigaListaSpesa);
                    b3.AddAttribute(281, "ChildContent", (RenderFragment<EditContext>)(context => b4 =>
                    {
                        b4.OpenComponent<DataAnnotationsValidator>(282);
                        b4.CloseComponent();

                        b4.OpenElement(284, "div");
                        b4.AddAttribute(285, "class", "row");

                        b4.OpenElement(286, "div");
                        b4.AddAttribute(287, "class", "col-4 ml-3 mb-2");
                        b4.OpenComponent<SfTextBox>(288);
                        // ValueChange fires when the typed code is committed, and
                        // IDArticoloChanged then fills the rest of the row from the catalogue; the
                        // two-way Value binding keeps IDArticolo current in the meantime.
                        b4.AddComponentParameter(289, "ValueChange", EventCallback.Factory.Create<ChangedEventArgs>(this, IDArticoloChanged));
                        b4.AddComponentParameter(290, "FloatLabelType", FloatLabelType.Auto);
                        b4.AddComponentParameter(291, "Placeholder", "Cerca x Codice");
                        b4.AddComponentParameter(292, "Value", CurrentRigaListaSpesa.IDArticolo);
                        b4.AddComponentParameter(293, "ValueChanged", EventCallback.Factory.Create<string>(this, value => CurrentRigaListaSpesa.IDArticolo = value));
                        b4.AddComponentParameter(294, "ValueExpression", (Expression<Func<string>>)(() => CurrentRigaListaSpesa.IDArticolo));
                        b4.CloseComponent();
                        b4.OpenComponent<ValidationMessage<string>>(296);
                        b4.AddComponentParameter(297, "For", (Expression<Func<string>>)(() => CurrentRigaListaSpesa.IDArticolo));
                        b4.CloseComponent();
                        b4.CloseElement();

                        b4.OpenElement(299, "div");
                        b4.AddAttribute(300, "class", "col-8 ml-3 mr-3 mb-2");
                        b4.OpenComponent<SfAutoComplete<string, ArticoloSpesa>>(301);
                        b4.AddComponentParameter(302, "FloatLabelType", FloatLabelType.Auto);
                        // Virtualization keeps the full catalogue usable in the popup; items are
                        // matched on Descrizione, and picking one runs ArticoloValueChangeHandler
                        // to copy code, variant and unit onto the row.
                        b4.AddComponentParameter(303, "EnableVirtualization", true);
                        b4.AddComponentParameter(304, "Placeholder", "Cerca x Descrizione");
                        b4.AddComponentParameter(305, "AllowFiltering", true);
                        b4.AddComponentParameter(306, "DataSource", (IEnumerable<ArticoloSpesa>)ArrayArticoli);
                        b4.AddComponentParameter(307, "Value", CurrentRigaListaSpesa.Descrizione);
                        b4.AddComponentParameter(308, "ValueChanged", EventCallback.Factory.Create<string>(this, value => CurrentRigaListaSpesa.Descrizione = value));
                        b4.AddComponentParameter(309, "ValueExpression", (Expression<Func<string>>)(() => CurrentRigaListaSpesa.Descrizione));
                        b4.AddAttribute(310, "ChildContent", (RenderFragment)(b5 =>
                        {
                            b5.OpenComponent<AutoCompleteFieldSettings>(311);
                            b5.AddComponentParameter(312, "Value", "Descrizione");
                            b5.CloseComponent();
                            b5.OpenComponent<AutoCompleteEvents<string, ArticoloSpesa>>(314);
                            b5.AddComponentParameter(315, "ValueChange", EventCallback.Factory.Create<Syncfusion.Blazor.DropDowns.ChangeEventArgs<string, ArticoloSpesa>>(this, ArticoloValueChangeHandler));
                            b5.CloseComponent();
                        }));
                        b4.CloseComponent();
                        b4.OpenComponent<ValidationMessage<string>>(317);
                        b4.AddComponentParameter(318, "For", (Expression<Func<string>>)(() => CurrentRigaListaSpesa.Descrizione));
                        b4.CloseComponent();
                        b4.CloseElement();

                        b4.CloseElement();

                        b4.OpenElement(320, "div");
                        b4.AddAttribute(321, "class", "row");

                        b4.OpenElement(322, "div");
                        b4.AddAttribute(323, "class", "col-6 ml-3");
                        b4.OpenComponent<SfNumericTextBox<double>>(324);
                        // Min 0 blocks negative pieces here; OK still needs pieces or cartons
                        // above zero, so both boxes at 0 are rejected there.
                        b4.AddComponentParameter(325, "Min", 0d);
                        b4.AddComponentParameter(326, "Placeholder", "Pezzi");
                        b4.AddComponentParameter(327, "FloatLabelType", FloatLabelType.Auto);
                        b4.AddComponentParameter(328, "Value", CurrentRigaListaSpesa.Quantita);
                        b4.AddComponentParameter(329, "ValueChanged", EventCallback.Factory.Create<double>(this, value => CurrentRigaListaSpesa.Quantita = value));
                        b4.AddComponentParameter(330, "ValueExpression", (Expression<Func<double>>)(() => CurrentRigaListaSpesa.Quantita));
                        b4.AddComponentReferenceCapture(331, component => txtQta = (SfNumericTextBox<double>)component);
                        b4.CloseComponent();
                        b4.OpenComponent<ValidationMessage<double>>(333);
                        b4.AddComponentParameter(334, "For", (Expression<Func<double>>)(() => CurrentRigaListaSpesa.Quantita));
                        b4.CloseComponent();
                        b4.CloseElement();

                        b4.OpenElement(336, "div");
                        b4.AddAttribute(337, "class", "col-6 ml-3");
                        b4.OpenComponent<SfNumericTextBox<double>>(338);
                        b4.AddComponentParameter(339, "Min", 0d);
                        b4.AddComponentParameter(340, "Placeholder", "Cartoni");
                        b4.AddComponentParameter(341, "FloatLabelType", FloatLabelType.Auto);
                        b4.AddComponentParameter(342, "Value", CurrentRigaListaSpesa.Confezioni);
                        b4.AddComponentParameter(343, "ValueChanged", EventCallback.Factory.Create<double>(this, value => CurrentRigaListaSpesa.Confezioni = value));
                        b4.AddComponentParameter(344, "ValueExpression", (Expression<Func<double>>)(() => CurrentRigaListaSpesa.Confezioni));
                        b4.CloseComponent();
                        b4.OpenComponent<ValidationMessage<double>>(346);
                        b4.AddComponentParameter(347, "For", (Expression<Func<double>>)(() => CurrentRigaListaSpesa.Confezioni));
                        b4.CloseComponent();
                        b4.CloseElement();

                        b4.CloseElement();
                    }));
                    b3.CloseComponent();
                }));
                b2.CloseComponent();

                b2.OpenComponent<DialogAnimationSettings>(349);
                b2.AddComponentParameter(350, "Effect", animationEffect);
                b2.CloseComponent();

                b2.OpenComponent<DialogEvents>(352);
                b2.CloseComponent();

                b2.OpenComponent<DialogButtons>(354);
                b2.AddAttribute(355, "ChildContent", (RenderFragment)(b3 =>
                {
                    b3.OpenComponent<DialogButton>(356);
                    b3.AddComponentParameter(357, "Content", "OK");
                    b3.AddComponentParameter(358, "IsPrimary", true);
                    b3.AddComponentParameter(359, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnRigaListaSpesaBtnOKClick));
                    b3.CloseComponent();
                    b3.OpenComponent<DialogButton>(361);
                    b3.AddComponentParameter(362, "Content", "Annulla");
                    b3.AddComponentParameter(363, "IsPrimary", false);
                    b3.AddComponentParameter(364, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnRigaListaSpesaBtnCancelClick));
                    b3.CloseComponent();
                }));
                b2.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Order matters: the token and user fields must be set before any request, and the agents
        /// must be loaded before a new list takes ListaAgenti[0] as its agent. Role U fetches every
        /// agent; any other role fetches only the one matching CodiceUtente.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            SetHttpTokenAndDb();

            // Get Arrays and DDLs
            ArrayArticoli = await Http.GetFromJsonAsync<List<ArticoloSpesa>>("api/ArticoliSpesa/GetAll") ?? new List<ArticoloSpesa>();

            if (UserRole == "U")
            {
                // Lista Agenti
                ListaAgenti = await Http.GetFromJsonAsync<List<Agente>>("api/Agenti/GetAll/NO_CHECK") ?? new List<Agente>();
            }
            else
            {
                // Agente
                Agente agente = await Http.GetFromJsonAsync<Agente>("api/Agenti/" + CodiceUtente) ?? new Agente();
                ListaAgenti.Add(agente);
            }

            // A ParameterID of NEW gives a single part and add mode; only the other branch reads
            // array_param[1], which must then exist.
            string[] array_param = ParameterID.Split('|');

            if (array_param[0] != "NEW")
            {
                // Single quotes around the code are stripped, so a second part of '07' requests
                // api/ListeSpesa/07.
                array_param[1] = array_param[1].Replace("'", "");

                ListaSpesa listaspesa = await Http.GetFromJsonAsync<ListaSpesa>("api/ListeSpesa/" + array_param[1]) ?? new ListaSpesa();

                // The list counts as found only when the returned CodiceAgente equals the
                // requested code; any mismatch starts a new list for the current user instead of
                // editing.
                if (listaspesa.CodiceAgente == array_param[1])
                {
                    fAddRecord = false;

                    // Selected Record
                    SelectedRK = new ListaSpesa();
                    // SelectedRK is a new object filled from the loaded list by
                    // MapHelper.CopyPropertiesTo.
                    Helpers.MapHelper.CopyPropertiesTo(listaspesa, SelectedRK);
                }
                else
                {
                    fAddRecord = true;
                    // A new list belongs to the logged-in user's code, takes the first loaded
                    // agent and starts with no rows, which the validator rejects until a row is
                    // added.
                    SelectedRK = new ListaSpesa();
                    SelectedRK.CodiceAgente = CodiceUtente;
                    SelectedRK.Agente = ListaAgenti[0];
                    SelectedRK.Righe = new List<DettaglioListaSpesa>();
                }
            }
            else
            {
                fAddRecord = true;
                SelectedRK = new ListaSpesa();
                SelectedRK.CodiceAgente = CodiceUtente;
                SelectedRK.Agente = ListaAgenti[0];
                SelectedRK.Righe = new List<DettaglioListaSpesa>();
            }

            // Requests a render now that SelectedRK is set, replacing the spinner with the form.
            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Runs when an article is picked in the description autocomplete; a null Value leaves the
        /// row unchanged. Code, variant and description come from the picked item, while the unit
        /// is looked up again in ArrayArticoli by code and variant and falls back to an empty
        /// string, which OnRigaListaSpesaBtnOKClick then refuses.
        /// </summary>
        private async void ArticoloValueChangeHandler(Syncfusion.Blazor.DropDowns.ChangeEventArgs<string, ArticoloSpesa> args)
        {
            if (args.Value != null)
            {
                CurrentRigaListaSpesa.IDArticolo = args.ItemData.IDArticolo;
                CurrentRigaListaSpesa.Variante = args.ItemData.Variante;
                CurrentRigaListaSpesa.Descrizione = args.ItemData.Descrizione;

                ArticoloSpesa articolo = ArrayArticoli.Where(a => a.IDArticolo == args.ItemData.IDArticolo && a.Variante == args.ItemData.Variante).FirstOrDefault() ?? new ArticoloSpesa();
                CurrentRigaListaSpesa.IDUm = articolo.UM ?? string.Empty;

                await InvokeAsync(StateHasChanged);
            }
        }

        /// <summary>
        /// Matches the typed code against the catalogue and takes the first article with that code,
        /// so when several variants share it, the first one in ArrayArticoli wins. The code is
        /// compared again so that an unknown code leaves the row as it was. The row is rendered
        /// before FocusAsync so the filled fields appear before focus moves to the Pezzi box.
        /// </summary>
        private async void IDArticoloChanged(ChangedEventArgs arg)
        {
            if (arg.Value != string.Empty)
            {
                ArticoloSpesa articolo = ArrayArticoli.Where(a => a.IDArticolo == arg.Value).FirstOrDefault() ?? new ArticoloSpesa();
                if (articolo.IDArticolo == arg.Value)
                {
                    CurrentRigaListaSpesa.IDArticolo = articolo.IDArticolo;
                    CurrentRigaListaSpesa.Variante = articolo.Variante;
                    CurrentRigaListaSpesa.Descrizione = articolo.Descrizione;
                    CurrentRigaListaSpesa.IDUm = articolo.UM ?? string.Empty;

                    await InvokeAsync(StateHasChanged);

                    await txtQta.FocusAsync();

                    await InvokeAsync(StateHasChanged);
                }
            }
        }

        /// <summary>
        /// Keeps SelectedRK.CodiceAgente in step with the agent dropdown; a null value is ignored.
        /// </summary>
        public async void OnDDLAgentiValueChange(Syncfusion.Blazor.DropDowns.ChangeEventArgs<string, Agente> args)
        {
            if (args.Value != null)
            {
                SelectedRK.CodiceAgente = args.Value;
                await InvokeAsync(StateHasChanged);
            }
        }

        /// <summary>
        /// Accepts the row only when code, variant and description are not empty strings, pieces or
        /// cartons is above zero and a unit is set; otherwise nothing happens and the dialog stays
        /// open without a message. For example, 0 pieces and 2 cartons passes, while 0 and 0 does
        /// not.
        /// </summary>
        private async void OnRigaListaSpesaBtnOKClick()
        {
            if (CurrentRigaListaSpesa.IDArticolo != "" && CurrentRigaListaSpesa.Variante != "" && CurrentRigaListaSpesa.Descrizione != "")
            {
                if (CurrentRigaListaSpesa.Quantita > 0 || CurrentRigaListaSpesa.Confezioni > 0)
                {
                    if (CurrentRigaListaSpesa.IDUm != "")
                    {
                        if (nAddEditRigaListaSpesa == 1)
                        {
                            // Appends the dialog's object itself, then gives the dialog a fresh
                            // row numbered from the current selection, so the dialog stays open
                            // for the next entry.
                            SelectedRK.Righe.Add(CurrentRigaListaSpesa);
                            InitializeCurrentRiga();
                        }
                        else
                        {
                            AddEditRigaListaSpesaVisible = false;
                            // The list row is found by NumeroRiga, so numbers must stay unique
                            // within Righe; if none matches, nothing is changed but the dialog
                            // still closes.
                            DettaglioListaSpesa rigalistaspesa = SelectedRK.Righe.Where(r => r.NumeroRiga == CurrentRigaListaSpesa.NumeroRiga).FirstOrDefault();
                            if (rigalistaspesa != null)
                            {
                                rigalistaspesa.TipoRiga = "I";
                                rigalistaspesa.IDArticolo = CurrentRigaListaSpesa.IDArticolo;
                                rigalistaspesa.Variante = CurrentRigaListaSpesa.Variante;
                                rigalistaspesa.Descrizione = CurrentRigaListaSpesa.Descrizione;
                                rigalistaspesa.IDUm = CurrentRigaListaSpesa.IDUm;
                                rigalistaspesa.Quantita = CurrentRigaListaSpesa.Quantita;
                                rigalistaspesa.Confezioni = CurrentRigaListaSpesa.Confezioni;
                            }
                        }
                        // Sorting by NumeroRiga places a row numbered inside a gap, such as 1500,
                        // between its neighbours 1000 and 2000; Refresh makes the grid show the
                        // mutated list.
                        await this.GridRigheListaSpesa.SortColumnAsync("NumeroRiga", SortDirection.Ascending);
                        await this.GridRigheListaSpesa.Refresh();
                        await InvokeAsync(StateHasChanged);

                    }
                }
            }
        }

        /// <summary>
        /// Discards the dialog's row: in edit mode the list row was never touched, and in add mode
        /// nothing was appended.
        /// </summary>
        private void OnRigaListaSpesaBtnCancelClick()
        {
            AddEditRigaListaSpesaVisible = false;
        }

        public void RigaListaSpesaDoubleClickHandler(RecordDoubleClickEventArgs<DettaglioListaSpesa> args)
        {
            // Mode 2 makes OK update the row with the same NumeroRiga instead of appending a new
            // one.
            nAddEditRigaListaSpesa = 2;
            // The edit dialog works on a copy of the grid's RowData for the double-clicked row. The list row
            // itself is updated only when OK is pressed.
            CurrentRigaListaSpesa = new DettaglioListaSpesa();
            Helpers.MapHelper.CopyPropertiesTo(args.RowData, CurrentRigaListaSpesa);
            HeaderDialogRigaListaSpesa = "Modifica riga Lista Spesa";
            AddEditRigaListaSpesaVisible = true;
        }

        /// <summary>
        /// Prepares a fresh row in add mode before showing the dialog, so its number is computed
        /// from the grid selection at the moment of the click.
        /// </summary>
        private void onAddClick(MouseEventArgs args)
        {

            InitializeCurrentRiga();
            AddEditRigaListaSpesaVisible = true;
        }

        /// <summary>
        /// Resets the dialog to add mode with an empty row and picks its NumeroRiga. With a checked
        /// row, the new number lands between it and the next higher number in Righe; with none
        /// checked, it goes 1000 after the current maximum, starting at 1000 for an empty list. The
        /// row inherits the list's CodiceAgente.
        /// </summary>
        private void InitializeCurrentRiga()
        {
            nAddEditRigaListaSpesa = 1;

            CurrentRigaListaSpesa = new DettaglioListaSpesa();
            HeaderDialogRigaListaSpesa = "Nuova riga Lista Spesa";

            CurrentRigaListaSpesa.CodiceAgente = SelectedRK.CodiceAgente;

            if (GridRigheListaSpesa.SelectedRecords.Count > 0)
            {
                // Only the first selected record serves as the anchor, even when several rows are
                // checked.
                int nRigaLista = GridRigheListaSpesa.SelectedRecords[0].NumeroRiga;
                int nRigaListaFine = nRigaLista;

                // Finds the smallest NumeroRiga above the anchor, with the anchor value itself
                // meaning none found yet. For rows 1000, 2000 and 3000 with 1000 checked, the loop
                // ends with 2000.
                foreach (DettaglioListaSpesa riga in SelectedRK.Righe)
                {
                    if (riga.NumeroRiga > nRigaLista)
                    {
                        if (nRigaListaFine == nRigaLista)
                        {
                            nRigaListaFine = riga.NumeroRiga;
                        }
                        else if (nRigaListaFine > riga.NumeroRiga)
                        {
                            nRigaListaFine = riga.NumeroRiga;
                        }
                    }
                }

                if (nRigaListaFine == nRigaLista)
                {
                    // No higher number means the anchor is the last row, so the new row goes 1000
                    // after it; for example, 3000 gives 4000.
                    CurrentRigaListaSpesa.NumeroRiga = nRigaLista + 1000;
                }
                else
                {
                    // Integer division halves the gap. For example, 2500 and 2600 give a delta of
                    // 50 and a new row at 2550, so every insert into the same gap halves the
                    // remaining space. With no free number left, the row goes after the last one.
                    int nDelta = (nRigaListaFine - nRigaLista) / 2;
                    if (nDelta == 0)
                        CurrentRigaListaSpesa.NumeroRiga = SelectedRK.Righe.Max(x => x.NumeroRiga) + 1000;
                    else
                        CurrentRigaListaSpesa.NumeroRiga = nRigaLista + nDelta;
                }
            }
            else
            {
                int nNumeroRigaMax = 0;

                try
                {
                    if (SelectedRK.Righe.Count > 0)
                    {
                        nNumeroRigaMax = SelectedRK.Righe.Max(x => x.NumeroRiga);
                    }
                }
                catch (Exception x)
                {
                    string strErrore = x.InnerException.Message;
                }
                // For example, rows numbered up to 4000 give 5000, and an empty list gives 1000.
                CurrentRigaListaSpesa.NumeroRiga = nNumeroRigaMax + 1000;
            }

            // Fields are reset to empty strings and zero, so the OK checks start from an unfilled
            // row.
            CurrentRigaListaSpesa.TipoRiga = "I";
            CurrentRigaListaSpesa.IDArticolo = "";
            CurrentRigaListaSpesa.Variante = "";
            CurrentRigaListaSpesa.Descrizione = "";
            CurrentRigaListaSpesa.Quantita = 0;
            CurrentRigaListaSpesa.Confezioni = 0;


        }

        /// <summary>
        /// Reads the checked rows asynchronously and opens the confirmation only if there is at
        /// least one; with nothing checked, the click shows nothing.
        /// </summary>
        private async void onRemoveClick(MouseEventArgs args)
        {
            SelectedRows = await this.GridRigheListaSpesa.GetSelectedRecordsAsync();

            if (SelectedRows.Count > 0)
                this.RemoveDialogVisibility = true;

            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Each stored row is removed from Righe with List.Remove, which drops the first element
        /// equal to it. The remaining rows keep their NumeroRiga, so later inserts can fall into
        /// the gaps left behind.
        /// </summary>
        private async void RemoveRigheDlgSiButtonClick(MouseEventArgs args)
        {
            this.RemoveDialogVisibility = false;
            MsgError = "";

            if (SelectedRows != null)
            {
                if (SelectedRows.Count > 0)
                {
                    foreach (DettaglioListaSpesa deleterow in SelectedRows)
                    {
                        SelectedRK.Righe.Remove(deleterow);
                    }

                    await this.GridRigheListaSpesa.SortColumnAsync("NumeroRiga", SortDirection.Ascending);
                    await this.GridRigheListaSpesa.Refresh();

                    await InvokeAsync(StateHasChanged);

                }
            }
        }

        /// <summary>
        /// Declining also clears the grid selection, so the next add appends after the highest
        /// number and a later trash click needs a fresh selection.
        /// </summary>
        private async void RemoveRigheDlgNoButtonClick()
        {
            await this.GridRigheListaSpesa.ClearSelectionAsync();
            this.RemoveDialogVisibility = false;
            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Leaves for the list page without saving; changes to SelectedRK are not sent anywhere.
        /// </summary>
        private async void GoBackDlgSiButtonClick()
        {
            GoBackDialogVisibility = false;
            NavManager.NavigateTo("listespesa");
        }

        private async void GoBackDlgNoButtonClick()
        {
            GoBackDialogVisibility = false;
        }

  
        /// <summary>
        /// Clears all default headers on the shared client and sets a bearer token from
        /// MauiProgram.UserToken, then copies the user's code, name and role into the page. It must
        /// run before the first request and before any role check.
        /// </summary>
        protected void SetHttpTokenAndDb()
        {
            Http.DefaultRequestHeaders.Clear();
            Http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("bearer", MauiProgram.UserToken);

            this.CodiceUtente = MauiProgram.Codice;
            this.UserName = MauiProgram.UserName;
            this.UserRole = MauiProgram.UserRole;
        }

        /// <summary>
        /// Never navigates by itself; it only asks for confirmation through the go-back dialog.
        /// </summary>
        private void onBackPageClick(MouseEventArgs args)
        {
            GoBackDialogVisibility = true;
            InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Does nothing, so an invalid submit keeps the user on the form without opening any
        /// dialog.
        /// </summary>
        public void OnInvalidSubmitHandler()
        {
        }

        /// <summary>
        /// Runs only after the validator passes. A role other than A just returns to the list page
        /// without saving. For role A, add mode POSTs to api/ListeSpesa and edit mode PUTs to
        /// api/ListeSpesa/{CodiceAgente}; a non-success status or an exception sets MsgError and
        /// opens the error dialog, while success navigates to listespesa.
        /// </summary>
        public async void onValidSubmitHandler()
        {
            MsgError = "";

            if (UserRole != "A")
            {
                NavManager.NavigateTo("listespesa");
                return;
            }

            if (fAddRecord)
            {
                try
                {
                    var result = await Http.PostAsJsonAsync("api/ListeSpesa", SelectedRK);
                    if (!result.IsSuccessStatusCode)
                    {
                        MsgError = "Errore immissione Lista Spesa";
                    }
                }
                catch (Exception)
                {
                    MsgError = "Errore immissione Lista Spesa";
                }
            }
            else
            {
                try
                {
                    var result = await Http.PutAsJsonAsync("api/ListeSpesa/" + SelectedRK.CodiceAgente, SelectedRK);
                    if (!result.IsSuccessStatusCode)
                    {
                        MsgError = "Errore aggiornamento Lista Spesa";
                    }
                }
                catch (Exception)
                {
                    MsgError = "Errore aggiornamento Lista Spesa";
                }
            }
            // MsgError was cleared at the start, so any text here comes from this save attempt.
            if (MsgError != "")
            {
                ErrorDialogVisibility = true;
                await InvokeAsync(StateHasChanged);
            }
            else
                NavManager.NavigateTo("listespesa");
        }

        private void ErrorDlgOKButtonClick()
        {
            ErrorDialogVisibility = false;
        }


        /// <summary>
        /// Rules the data form checks before onValidSubmitHandler runs: an agent must be set and
        /// Righe must contain at least one row. NotEmpty fails on a null value or an empty
        /// collection, so a new list cannot be saved until a row is added.
        /// </summary>
        public class ListaSpesaValidator : AbstractValidator<ListaSpesa>
        {
            public ListaSpesaValidator()
            {
                RuleFor(ListaSpesa => ListaSpesa.Agente).NotEmpty().WithMessage("Deve essere selezionato un Agente");
                RuleFor(ListaSpesa => ListaSpesa.Righe).NotEmpty().WithMessage("Deve esistere almeno una riga nella Lista");

            }
        }
    }
}
