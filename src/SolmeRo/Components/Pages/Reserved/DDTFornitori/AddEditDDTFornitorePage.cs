/*
 * Adds or edits one supplier delivery note (DDT) and its lines, with the whole page built by hand
 * through RenderTreeBuilder instead of Razor markup. OnInitializedAsync loads articles and
 * suppliers over HTTP, then reads the route parameter to either load an existing document or start
 * a new one numbered from the server's last number. The header form and the lines grid are both
 * bound to SelectedRK, while a modal dialog edits a separate line object, CurrentRigaDDT, that is
 * merged into SelectedRK.Righe on OK. Every change to the lines re-sorts and refreshes the grid
 * and then recomputes the totals, and the submit button posts or puts the whole document before
 * navigating back to the list. Three bool fields drive the visibility of the error, remove and
 * line dialogs, and nAddEditRigaDDT tells the line dialog whether it is adding or editing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Threading.Tasks;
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
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.Calendars;
using Syncfusion.Blazor.DataForm;
using Syncfusion.Blazor.DropDowns;
using Syncfusion.Blazor.Grids;
using Syncfusion.Blazor.Inputs;
using Syncfusion.Blazor.Popups;
using Syncfusion.Blazor.Spinner;

namespace SolmeRo.Components.Pages.Reserved.DDTFornitori
{
    /// <summary>
    /// The catch-all route segment puts the rest of the path into ParameterID, which
    /// OnInitializedAsync then splits on "|" into its key parts.
    /// </summary>
    [Layout(typeof(DDTLayout))]
    [Route("/addeditddtfornitore/{*ParameterID}")]
    public class AddEditDDTFornitorePage : ComponentBase
    {
        [Inject] private IJSRuntime JS { get; set; } = default!;
        [Inject] private NavigationManager NavManager { get; set; } = default!;
        /// <summary>
        /// The page sends every API call through this client; SetHttpTokenAndDb resets its default
        /// headers before the first request.
        /// </summary>
        [Inject] private HttpClient Http { get; set; } = default!;

        /// <summary>
        /// Renders the page title, then either the spinner or the form, and then the three dialogs.
        /// The two branches use distinct sequence numbers so the diff treats the spinner and the
        /// form as different content. The dialogs sit outside the branch so they exist in every
        /// state; their Visible flags alone decide whether they show.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", new RenderFragment(title => title.AddContent(0, "DDT Fornitore")));
            builder.CloseComponent();

            // The first render happens at the first await in OnInitializedAsync, before SelectedRK
            // is assigned, so this null check is what shows the spinner while the data loads.
            if (SelectedRK == null)
            {
                builder.AddContent(2, new RenderFragment(RenderLoading));
            }
            else
            {
                builder.AddContent(3, new RenderFragment(RenderPageHeader));
                builder.AddContent(4, new RenderFragment(RenderDDTForm));
            }

            // The dialogs are always in the tree and stay hidden until their flags become true.
            builder.AddContent(5, new RenderFragment(RenderErrorDialog));
            builder.AddContent(6, new RenderFragment(RenderRemoveDialog));
            builder.AddContent(7, new RenderFragment(RenderRigaDDTDialog));
        }

        private void RenderLoading(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "row");
            builder.AddAttribute(2, "style", "height:500px");
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "col-sm");
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "spin-row");
            builder.OpenComponent<SfSpinner>(7);
            builder.AddAttribute(8, "Size", "80");
            builder.AddAttribute(9, "Label", "Lettura dati in corso... Attendere");
            builder.AddAttribute(10, "Type", SpinnerType.Bootstrap4);
            builder.AddAttribute(11, "Visible", true);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Builds the back button and the title. The title text depends on fAddRecord, which is
        /// also set to true when a requested document is not found and a new one is prepared
        /// instead.
        /// </summary>
        private void RenderPageHeader(RenderTreeBuilder builder)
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
            if (fAddRecord)
            {
                builder.AddMarkupContent(10, "<div class=\"col-10 d-flex justify-content-center \"><h2>Aggiungi nuovo DDT Fornitore</h2></div>");
            }
            else
            {
                builder.AddMarkupContent(11, "<div class=\"col-10 d-flex justify-content-center \"><h2>Modifica DDT Fornitore</h2></div>");
            }
            builder.CloseElement();
        }

        /// <summary>
        /// Builds the SfDataForm bound to SelectedRK, the two line tool buttons, and the lines
        /// grid. The grid's reference is captured into GridRigheDDT, which the handlers use for
        /// selection, sorting and refreshing.
        /// </summary>
        private void RenderDDTForm(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "row");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "col-md-12");

            builder.OpenComponent<SfDataForm>(4);
            builder.AddAttribute(5, "Model", SelectedRK);
            builder.AddAttribute(6, "ColumnCount", 12);
            builder.AddAttribute(7, "ColumnSpacing", "10px");
            builder.AddAttribute(8, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, onValidSubmitHandler));
            builder.AddAttribute(9, "OnInvalidSubmit", EventCallback.Factory.Create<EditContext>(this, OnInvalidSubmitHandler));
            builder.AddAttribute(10, "ButtonsAlignment", FormButtonsAlignment.Left);
            builder.AddAttribute(11, "ChildContent", new RenderFragment(RenderDataFormContent));
            builder.CloseComponent();

            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "row mt-3");
            RenderToolButton(builder, 14, "Aggiungi Riga", "fa fa-add", EventCallback.Factory.Create<MouseEventArgs>(this, onAddClick));
            RenderToolButton(builder, 15, "Rimuovi Righe selezionate", "fa fa-trash", EventCallback.Factory.Create<MouseEventArgs>(this, onRemoveClick));
            builder.CloseElement();

            builder.OpenComponent<SfGrid<DettaglioDDTFornitore>>(16);
            // The grid shows the same list instance that the handlers add to and remove from.
            // Mutating the list does not notify the grid, which is why every change is followed by
            // SortColumnAsync and Refresh.
            builder.AddAttribute(17, "DataSource", SelectedRK.Righe);
            builder.AddAttribute(18, "AllowFiltering", true);
            builder.AddAttribute(19, "AllowSorting", true);
            builder.AddAttribute(20, "AllowPaging", true);
            builder.AddAttribute(21, "ChildContent", new RenderFragment(RenderGridContent));
            // Replaces the placeholder grid created at field initialisation with the rendered
            // instance once the component exists.
            builder.AddComponentReferenceCapture(22, grid => GridRigheDDT = (SfGrid<DettaglioDDTFornitore>)grid);
            builder.CloseComponent();

            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Fills the DataForm with the FluentValidation validator, the field items and a button
        /// area holding the Registra button. Submitting the form raises OnValidSubmit or
        /// OnInvalidSubmit, depending on whether DDTFornitoreValidation passes.
        /// </summary>
        private void RenderDataFormContent(RenderTreeBuilder builder)
        {
            builder.OpenComponent<FormValidator>(0);
            builder.AddAttribute(1, "ChildContent", new RenderFragment(validator =>
            {
                validator.OpenComponent<FluentValidationValidator>(0);
                // The validator instance is held in a field, so the same rule set is reused on
                // every render rather than rebuilt.
                validator.AddAttribute(1, "Validator", DDTFornitoreValidation);
                validator.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<FormItems>(2);
            builder.AddAttribute(3, "ChildContent", new RenderFragment(RenderFormItems));
            builder.CloseComponent();

            builder.OpenComponent<FormButtons>(4);
            builder.AddAttribute(5, "ChildContent", new RenderFragment(buttons =>
            {
                buttons.OpenComponent<SfButton>(0);
                buttons.AddAttribute(1, "ChildContent", new RenderFragment(text => text.AddContent(0, "Registra")));
                buttons.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Each item is emitted through RenderFormItem with its own region sequence from 0 to 7.
        /// The last four are disabled numeric boxes whose values come only from CalcolaTotali.
        /// </summary>
        private void RenderFormItems(RenderTreeBuilder builder)
        {
            RenderFormItem(builder, 0, "CodiceFornitore", null, 12, "Fornitore:", editor =>
            {
                editor.OpenComponent<SfDropDownList<string, Fornitore>>(0);
                editor.AddAttribute(1, "EnableVirtualization", true);
                editor.AddAttribute(2, "AllowFiltering", true);
                editor.AddAttribute(3, "FilterType", Syncfusion.Blazor.DropDowns.FilterType.Contains);
                editor.AddAttribute(4, "Placeholder", "Seleziona Fornitore");
                editor.AddAttribute(5, "DataSource", ListaFornitori);
                // AddBoundValue takes sequences 6, 7 and 8 (Value, ValueChanged, ValueExpression),
                // which is why ChildContent starts at 9.
                AddBoundValue(editor, 6, SelectedRK.CodiceFornitore, value => SelectedRK.CodiceFornitore = value, () => SelectedRK.CodiceFornitore);
                editor.AddAttribute(9, "ChildContent", new RenderFragment(settings =>
                {
                    settings.OpenComponent<DropDownListFieldSettings>(0);
                    settings.AddAttribute(1, "Value", "Codice");
                    settings.AddAttribute(2, "Text", "RagioneSociale");
                    settings.CloseComponent();
                    settings.OpenComponent<DropDownListEvents<string, Fornitore>>(3);
                    // Besides the two-way binding of CodiceFornitore, this event stores the chosen
                    // supplier object in SelectedRK.Fornitore.
                    settings.AddAttribute(4, "ValueChange", EventCallback.Factory.Create<Syncfusion.Blazor.DropDowns.ChangeEventArgs<string, Models.Fornitore>>(this, OnDDLFornitoriValueChange));
                    settings.CloseComponent();
                }));
                editor.CloseComponent();
            });

            RenderFormItem(builder, 1, "Data", "Data DDT:", 4, "Data DDT:", editor =>
            {
                editor.OpenComponent<SfDatePicker<DateTime>>(0);
                AddBoundValue(editor, 1, SelectedRK.Data, value => SelectedRK.Data = value, () => SelectedRK.Data);
                editor.CloseComponent();
            });

            RenderFormItem(builder, 2, "Numero", "Numero DDT:", 4, "Numero DDT:", editor =>
            {
                editor.OpenComponent<SfTextBox>(0);
                // The number is disabled once an existing document has loaded, because Anno and
                // Numero form the key used in the PUT URL on save.
                editor.AddAttribute(1, "Enabled", NumeroEnabled);
                AddBoundValue(editor, 2, SelectedRK.Numero, value => SelectedRK.Numero = value, () => SelectedRK.Numero);
                editor.CloseComponent();
            });

            RenderFormItem(builder, 3, "RifNumeroDDTFornitore", "Rif. N.DDT Fornitore:", 4, "Rif. N.DDT Fornitore:", editor =>
            {
                editor.OpenComponent<SfTextBox>(0);
                AddBoundValue(editor, 1, SelectedRK.RifNumeroDDTFornitore, value => SelectedRK.RifNumeroDDTFornitore = value, () => SelectedRK.RifNumeroDDTFornitore);
                editor.CloseComponent();
            });

            // The totals are still two-way bound so that validation can find the fields, but they
            // are disabled and CalcolaTotali is the only thing that writes them.
            RenderFormItem(builder, 4, "NumeroRighe", null, 3, "Numero Righe:", editor =>
                RenderReadOnlyNumber(editor, SelectedRK.NumeroRighe, value => SelectedRK.NumeroRighe = value, () => SelectedRK.NumeroRighe));

            RenderFormItem(builder, 5, "TotaleMerce", null, 3, "Totale Merce:", editor =>
                RenderReadOnlyNumber(editor, SelectedRK.TotaleMerce, value => SelectedRK.TotaleMerce = value, () => SelectedRK.TotaleMerce));

            RenderFormItem(builder, 6, "TotaleIVA", null, 3, "Totale IVA:", editor =>
                RenderReadOnlyNumber(editor, SelectedRK.TotaleIVA, value => SelectedRK.TotaleIVA = value, () => SelectedRK.TotaleIVA));

            RenderFormItem(builder, 7, "TotaleDDT", null, 3, "Totale DDT:", editor =>
                RenderReadOnlyNumber(editor, SelectedRK.TotaleDDT, value => SelectedRK.TotaleDDT = value, () => SelectedRK.TotaleDDT));
        }

        /// <summary>
        /// Wraps one DataForm FormItem in its own region so the nested sequence numbers can restart
        /// at 0 in every call. LabelText is added only when it is not null, so items that pass null
        /// get no LabelText attribute. The label string is concatenated into raw markup, so it must
        /// already be valid HTML text.
        /// </summary>
        private void RenderFormItem(RenderTreeBuilder builder, int sequence, string field, string? labelText, int columnSpan, string label, RenderFragment editor)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<FormItem>(0);
            builder.AddAttribute(1, "Field", field);
            if (labelText != null)
            {
                builder.AddAttribute(2, "LabelText", labelText);
            }
            builder.AddAttribute(3, "ColumnSpan", columnSpan);
            builder.AddAttribute(4, "ChildContent", new RenderFragment(item =>
            {
                item.OpenComponent<Syncfusion.Blazor.DataForm.Template>(0);
                item.AddAttribute(1, "ChildContent", new RenderFragment(content =>
                {
                    content.AddMarkupContent(0, "<label class=\"e-form-label\">" + label + "</label>");
                    content.AddContent(1, editor);
                }));
                item.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Emits a disabled SfNumericTextBox of the value's type, bound through AddBoundValue at
        /// sequences 2 to 4.
        /// </summary>
        private void RenderReadOnlyNumber<TValue>(RenderTreeBuilder builder, TValue value, Action<TValue> setValue, Expression<Func<TValue>> valueExpression)
        {
            builder.OpenComponent<SfNumericTextBox<TValue>>(0);
            builder.AddAttribute(1, "Enabled", false);
            AddBoundValue(builder, 2, value, setValue, valueExpression);
            builder.CloseComponent();
        }

        private void AddBoundValue<TValue>(RenderTreeBuilder builder, int sequence, TValue value, Action<TValue> setValue, Expression<Func<TValue>> valueExpression)
        {
            builder.AddAttribute(sequence, "Value", value);
            builder.AddAttribute(sequence + 1, "ValueChanged", EventCallback.Factory.Create(this, setValue));
            builder.AddAttribute(sequence + 2, "ValueExpression", valueExpression);
        }

        /// <summary>
        /// Emits one round icon button in a narrow column. The region lets the two calls share the
        /// inner sequence numbers 0 to 7.
        /// </summary>
        private void RenderToolButton(RenderTreeBuilder builder, int sequence, string title, string iconCss, EventCallback<MouseEventArgs> onClick)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "col-xs-1 col-sm-1 col-lg-1 col-md-1");
            builder.OpenComponent<SfButton>(2);
            builder.AddAttribute(3, "title", title);
            builder.AddAttribute(4, "IconCss", iconCss);
            builder.AddAttribute(5, "CssClass", "e-small e-round mb-1");
            builder.AddAttribute(6, "IsPrimary", true);
            builder.AddAttribute(7, "onclick", onClick);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Configures menu filtering, pages of 20 rows with a page-size picker, and multiple
        /// selection through the checkbox column only. A double-click on a record opens that line
        /// for editing.
        /// </summary>
        private void RenderGridContent(RenderTreeBuilder builder)
        {
            builder.OpenComponent<GridFilterSettings>(0);
            builder.AddAttribute(1, "Type", Syncfusion.Blazor.Grids.FilterType.Menu);
            builder.CloseComponent();

            builder.OpenComponent<GridPageSettings>(2);
            builder.AddAttribute(3, "PageSize", 20);
            builder.AddAttribute(4, "PageSizes", true);
            builder.CloseComponent();

            builder.OpenComponent<GridSelectionSettings>(5);
            builder.AddAttribute(6, "CheckboxOnly", true);
            builder.AddAttribute(7, "PersistSelection", true);
            builder.AddAttribute(8, "Type", Syncfusion.Blazor.Grids.SelectionType.Multiple);
            builder.CloseComponent();

            builder.OpenComponent<GridEvents<DettaglioDDTFornitore>>(9);
            builder.AddAttribute(10, "OnRecordDoubleClick", EventCallback.Factory.Create<RecordDoubleClickEventArgs<DettaglioDDTFornitore>>(this, RigaDDTDoubleClickHandler));
            builder.CloseComponent();

            builder.OpenComponent<GridColumns>(11);
            builder.AddAttribute(12, "ChildContent", new RenderFragment(RenderGridColumns));
            builder.CloseComponent();
        }

        /// <summary>
        /// The first column is the selection checkbox, which cannot be filtered or sorted. The
        /// remaining widths add up to 100% beside its fixed 50 pixels.
        /// </summary>
        private void RenderGridColumns(RenderTreeBuilder builder)
        {
            builder.OpenComponent<GridColumn>(0);
            builder.AddAttribute(1, "Type", Syncfusion.Blazor.Grids.ColumnType.CheckBox);
            builder.AddAttribute(2, "AllowFiltering", false);
            builder.AddAttribute(3, "AllowSorting", false);
            builder.AddAttribute(4, "Width", "50");
            builder.CloseComponent();

            RenderGridColumn(builder, 5, "IDArticolo", "Codice", Syncfusion.Blazor.Grids.TextAlign.Left, "12%");
            RenderGridColumn(builder, 6, "Descrizione", "Descrizione", Syncfusion.Blazor.Grids.TextAlign.Left, "43%");
            RenderGridColumn(builder, 7, "IDUm", "U.M", Syncfusion.Blazor.Grids.TextAlign.Left, "10%");
            // Quantities are shown with two decimals in the current culture, and a zero quantity
            // leaves the cell empty, for example on description-only lines.
            RenderGridColumn(builder, 8, "Quantita", "Qta", Syncfusion.Blazor.Grids.TextAlign.Right, "10%", Syncfusion.Blazor.Grids.ColumnType.Decimal, context => cell =>
            {
                // The template receives an object; if the cast fails, an empty row is used
                // instead, so the template never dereferences null.
                Models.DettaglioDDTFornitore row = context as Models.DettaglioDDTFornitore ?? new Models.DettaglioDDTFornitore();
                if (row.Quantita != 0)
                {
                    cell.OpenElement(0, "span");
                    cell.AddContent(1, row.Quantita.ToString("N2"));
                    cell.CloseElement();
                }
            });
            RenderGridColumn(builder, 9, "Prezzo", "Prezzo", Syncfusion.Blazor.Grids.TextAlign.Right, "10%", Syncfusion.Blazor.Grids.ColumnType.Decimal, context => cell =>
            {
                Models.DettaglioDDTFornitore row = context as Models.DettaglioDDTFornitore ?? new Models.DettaglioDDTFornitore();
                // Only a positive price is printed, formatted as currency in the current culture;
                // zero or negative prices leave the cell blank.
                if (row.Prezzo > 0)
                {
                    cell.OpenElement(0, "span");
                    cell.AddContent(1, row.Prezzo.ToString("C2"));
                    cell.CloseElement();
                }
            });
            RenderGridColumn(builder, 10, "IVA", "IVA", Syncfusion.Blazor.Grids.TextAlign.Center, "10%", Syncfusion.Blazor.Grids.ColumnType.Decimal);
            RenderGridColumn(builder, 11, "TipoRiga", "T.R", Syncfusion.Blazor.Grids.TextAlign.Center, "5%");
        }

        /// <summary>
        /// Adds Type and Template only when the caller supplies them, so columns without them keep
        /// the grid's defaults.
        /// </summary>
        private void RenderGridColumn(RenderTreeBuilder builder, int sequence, string field, string headerText, Syncfusion.Blazor.Grids.TextAlign textAlign, string width, Syncfusion.Blazor.Grids.ColumnType? type = null, RenderFragment<object>? template = null)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<GridColumn>(0);
            builder.AddAttribute(1, "Field", field);
            builder.AddAttribute(2, "HeaderText", headerText);
            if (type != null)
            {
                builder.AddAttribute(3, "Type", type.Value);
            }
            builder.AddAttribute(4, "TextAlign", textAlign);
            builder.AddAttribute(5, "Width", width);
            if (template != null)
            {
                builder.AddAttribute(6, "Template", template);
            }
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Modal dialog that shows MsgError. VisibleChanged writes back into ErrorDialogVisibility,
        /// so closing the dialog by any means keeps the flag in step.
        /// </summary>
        private void RenderErrorDialog(RenderTreeBuilder builder)
        {
            builder.OpenComponent<SfDialog>(0);
            builder.AddAttribute(1, "Width", "50%");
            builder.AddAttribute(2, "Height", "50%");
            builder.AddAttribute(3, "IsModal", true);
            builder.AddAttribute(4, "Visible", ErrorDialogVisibility);
            builder.AddAttribute(5, "VisibleChanged", EventCallback.Factory.Create<bool>(this, visible => { ErrorDialogVisibility = visible; }));
            builder.AddAttribute(6, "ChildContent", new RenderFragment(dialog =>
            {
                dialog.OpenComponent<DialogTemplates>(0);
                dialog.AddAttribute(1, "Header", new RenderFragment(header => header.AddContent(0, " Attenzione ")));
                dialog.AddAttribute(2, "Content", new RenderFragment(content =>
                {
                    content.OpenElement(0, "div");
                    content.AddContent(1, MsgError);
                    content.CloseElement();
                }));
                dialog.CloseComponent();

                dialog.OpenComponent<DialogButtons>(3);
                dialog.AddAttribute(4, "ChildContent", new RenderFragment(buttons =>
                {
                    RenderDialogButton(buttons, 0, "OK", true, EventCallback.Factory.Create<MouseEventArgs>(this, ErrorDlgOKButtonClick));
                }));
                dialog.CloseComponent();

                RenderDialogAnimation(dialog, 5, DialogEffect.Zoom);
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Asks for confirmation before the rows captured in SelectedRows are removed; "No" is the
        /// primary button.
        /// </summary>
        private void RenderRemoveDialog(RenderTreeBuilder builder)
        {
            builder.OpenComponent<SfDialog>(0);
            builder.AddAttribute(1, "Width", "50%");
            builder.AddAttribute(2, "Height", "50%");
            builder.AddAttribute(3, "IsModal", true);
            builder.AddAttribute(4, "Visible", RemoveDialogVisibility);
            builder.AddAttribute(5, "VisibleChanged", EventCallback.Factory.Create<bool>(this, visible => { RemoveDialogVisibility = visible; }));
            builder.AddAttribute(6, "ChildContent", new RenderFragment(dialog =>
            {
                dialog.OpenComponent<DialogTemplates>(0);
                dialog.AddAttribute(1, "Header", new RenderFragment(header => header.AddContent(0, " Attenzione ")));
                dialog.AddAttribute(2, "Content", new RenderFragment(content =>
                {
                    content.AddMarkupContent(0, "<p>Confermi la rimozione delle righe selezionate?</p>");
                }));
                dialog.CloseComponent();

                dialog.OpenComponent<DialogButtons>(3);
                dialog.AddAttribute(4, "ChildContent", new RenderFragment(buttons =>
                {
                    RenderDialogButton(buttons, 0, "No", true, EventCallback.Factory.Create<MouseEventArgs>(this, RemoveRigheDlgNoButtonClick));
                    RenderDialogButton(buttons, 1, "Si", false, EventCallback.Factory.Create<MouseEventArgs>(this, RemoveRigheDlgSiButtonClick));
                }));
                dialog.CloseComponent();

                RenderDialogAnimation(dialog, 5, DialogEffect.Zoom);
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Line editor dialog. Its EditForm is bound to CurrentRigaDDT; when a handler assigns a
        /// new line object, the form receives a new Model on the next render. Its OK and Annulla
        /// buttons call handlers directly rather than submitting the EditForm.
        /// </summary>
        private void RenderRigaDDTDialog(RenderTreeBuilder builder)
        {
            builder.OpenComponent<SfDialog>(0);
            builder.AddAttribute(1, "Width", "800px");
            builder.AddAttribute(2, "Height", "45%");
            builder.AddAttribute(3, "IsModal", true);
            builder.AddAttribute(4, "ShowCloseIcon", true);
            builder.AddAttribute(5, "Visible", AddEditRigaDDTVisible);
            builder.AddAttribute(6, "VisibleChanged", EventCallback.Factory.Create<bool>(this, visible => { AddEditRigaDDTVisible = visible; }));
            builder.AddAttribute(7, "ChildContent", new RenderFragment(dialog =>
            {
                dialog.OpenComponent<DialogTemplates>(0);
                dialog.AddAttribute(1, "Header", new RenderFragment(header => header.AddContent(0, HeaderDialogRigaDDT)));
                dialog.AddAttribute(2, "Content", new RenderFragment(content =>
                {
                    content.OpenComponent<EditForm>(0);
                    content.AddAttribute(1, "Model", CurrentRigaDDT);
                    // The EditContext passed to the fragment is ignored; the fields read
                    // CurrentRigaDDT directly.
                    content.AddAttribute(2, "ChildContent", new RenderFragment<EditContext>(_ => RenderRigaDDTFields));
                    content.CloseComponent();
                }));
                dialog.CloseComponent();

                RenderDialogAnimation(dialog, 3, animationEffect);

                // A DialogEvents component with no handlers attached.
                dialog.OpenComponent<DialogEvents>(4);
                dialog.CloseComponent();

                dialog.OpenComponent<DialogButtons>(5);
                dialog.AddAttribute(6, "ChildContent", new RenderFragment(buttons =>
                {
                    RenderDialogButton(buttons, 0, "OK", true, EventCallback.Factory.Create<MouseEventArgs>(this, OnRigaDDTBtnOKClick));
                    RenderDialogButton(buttons, 1, "Annulla", false, EventCallback.Factory.Create<MouseEventArgs>(this, OnRigaDDTBtnCancelClick));
                }));
                dialog.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// The DataAnnotationsValidator only drives the ValidationMessage components below.
        /// OnRigaDDTBtnOKClick does its own checks before accepting the line.
        /// </summary>
        private void RenderRigaDDTFields(RenderTreeBuilder builder)
        {
            builder.OpenComponent<DataAnnotationsValidator>(0);
            builder.CloseComponent();

            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "class", "row");
            builder.AddAttribute(3, "style", "background-color:lightgray");

            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "col-4 ml-3 mb-2");
            builder.OpenComponent<SfTextBox>(6);
            // ValueChange fires when the typed code is committed, and IDArticoloChanged then fills
            // the rest of the line from the matching article. The binding uses sequences 10 to 12,
            // and the validation message uses 13.
            builder.AddAttribute(7, "ValueChange", EventCallback.Factory.Create<Syncfusion.Blazor.Inputs.ChangedEventArgs>(this, IDArticoloChanged));
            builder.AddAttribute(8, "FloatLabelType", FloatLabelType.Always);
            builder.AddAttribute(9, "Placeholder", "Cerca x Codice");
            AddBoundValue(builder, 10, CurrentRigaDDT.IDArticolo, value => CurrentRigaDDT.IDArticolo = value, () => CurrentRigaDDT.IDArticolo);
            builder.CloseComponent();
            RenderValidationMessage(builder, 13, () => CurrentRigaDDT.IDArticolo);
            builder.CloseElement();

            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "class", "col-8 ml-3 mr-3 mb-2");
            // Autocomplete over the loaded articles, matched on Descrizione. Picking an entry runs
            // ArticoloValueChangeHandler, which fills the code and the other fields.
            builder.OpenComponent<SfAutoComplete<string, Articolo>>(16);
            builder.AddAttribute(17, "FloatLabelType", FloatLabelType.Always);
            builder.AddAttribute(18, "EnableVirtualization", true);
            builder.AddAttribute(19, "Placeholder", "Cerca x Descrizione");
            builder.AddAttribute(20, "AllowFiltering", true);
            builder.AddAttribute(21, "DataSource", ArrayArticoli);
            // Descrizione is bound both here and to the plain text box below, so a free
            // description typed in either one ends up in the same property.
            AddBoundValue(builder, 22, CurrentRigaDDT.Descrizione, value => CurrentRigaDDT.Descrizione = value, () => CurrentRigaDDT.Descrizione);
            builder.AddAttribute(25, "ChildContent", new RenderFragment(settings =>
            {
                settings.OpenComponent<AutoCompleteFieldSettings>(0);
                settings.AddAttribute(1, "Value", "Descrizione");
                settings.CloseComponent();
                settings.OpenComponent<AutoCompleteEvents<string, Articolo>>(2);
                settings.AddAttribute(3, "ValueChange", EventCallback.Factory.Create<Syncfusion.Blazor.DropDowns.ChangeEventArgs<string, Models.Articolo>>(this, ArticoloValueChangeHandler));
                settings.CloseComponent();
            }));
            builder.CloseComponent();
            RenderValidationMessage(builder, 26, () => CurrentRigaDDT.Descrizione);
            builder.CloseElement();

            builder.CloseElement();

            builder.OpenElement(27, "div");
            builder.AddAttribute(28, "class", "row mt-3");

            builder.OpenElement(29, "div");
            builder.AddAttribute(30, "class", "col-9 ml-3");
            builder.OpenComponent<SfTextBox>(31);
            builder.AddAttribute(32, "FloatLabelType", FloatLabelType.Always);
            builder.AddAttribute(33, "Placeholder", "Descrizione");
            AddBoundValue(builder, 34, CurrentRigaDDT.Descrizione, value => CurrentRigaDDT.Descrizione = value, () => CurrentRigaDDT.Descrizione);
            builder.CloseComponent();
            RenderValidationMessage(builder, 37, () => CurrentRigaDDT.Descrizione);
            builder.CloseElement();

            builder.OpenElement(38, "div");
            builder.AddAttribute(39, "class", "col-3 ml-3");
            // Line type picker fed by the three entries built in OnInitializedAsync.
            builder.OpenComponent<SfDropDownList<string, CodiceDescrizione>>(40);
            builder.AddAttribute(41, "EnableVirtualization", true);
            builder.AddAttribute(42, "FloatLabelType", FloatLabelType.Always);
            builder.AddAttribute(43, "Placeholder", "Tipo Riga");
            builder.AddAttribute(44, "DataSource", ArrayTipiRiga);
            AddBoundValue(builder, 45, CurrentRigaDDT.TipoRiga, value => CurrentRigaDDT.TipoRiga = value, () => CurrentRigaDDT.TipoRiga);
            builder.AddAttribute(48, "ChildContent", new RenderFragment(RenderCodiceDescrizioneFields));
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();

            builder.OpenElement(49, "div");
            builder.AddAttribute(50, "class", "row mt-3");
            builder.OpenElement(51, "div");
            builder.AddAttribute(52, "class", "col-12 ml-3");
            builder.OpenComponent<SfTextBox>(53);
            builder.AddAttribute(54, "FloatLabelType", FloatLabelType.Always);
            builder.AddAttribute(55, "Placeholder", "Aggiuntiva");
            AddBoundValue(builder, 56, CurrentRigaDDT.Aggiuntiva, value => CurrentRigaDDT.Aggiuntiva = value, () => CurrentRigaDDT.Aggiuntiva);
            builder.CloseComponent();
            RenderValidationMessage(builder, 59, () => CurrentRigaDDT.Aggiuntiva);
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(60, "div");
            builder.AddAttribute(61, "class", "row mt-3");

            builder.OpenElement(62, "div");
            builder.AddAttribute(63, "class", "col-3 ml-3");
            builder.OpenComponent<SfDropDownList<string, CodiceDescrizione>>(64);
            builder.AddAttribute(65, "FloatLabelType", FloatLabelType.Always);
            builder.AddAttribute(66, "EnableVirtualization", true);
            builder.AddAttribute(67, "Placeholder", "U.M");
            // ArrayUM is rebuilt every time an article is chosen or a line is opened for editing,
            // holding that article's IDUm1 and IDUm2 as the choices.
            builder.AddAttribute(68, "DataSource", ArrayUM);
            AddBoundValue(builder, 69, CurrentRigaDDT.IDUm, value => CurrentRigaDDT.IDUm = value, () => CurrentRigaDDT.IDUm);
            builder.AddAttribute(72, "ChildContent", new RenderFragment(RenderCodiceDescrizioneFields));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(73, "div");
            builder.AddAttribute(74, "class", "col-3 ml-3");
            builder.OpenComponent<SfNumericTextBox<double>>(75);
            builder.AddAttribute(76, "Placeholder", "Quantita");
            builder.AddAttribute(77, "FloatLabelType", FloatLabelType.Always);
            AddBoundValue(builder, 78, CurrentRigaDDT.Quantita, value => CurrentRigaDDT.Quantita = value, () => CurrentRigaDDT.Quantita);
            // The captured reference lets both article handlers move the focus to the quantity box
            // right after filling the line.
            builder.AddComponentReferenceCapture(81, component => txtQta = (SfNumericTextBox<double>)component);
            builder.CloseComponent();
            RenderValidationMessage(builder, 82, () => CurrentRigaDDT.Quantita);
            builder.CloseElement();

            builder.OpenElement(83, "div");
            builder.AddAttribute(84, "class", "col-3 ml-3");
            builder.OpenComponent<SfNumericTextBox<double>>(85);
            // Min 0 keeps the price at zero or above in the editor, and the same is set for IVA
            // below.
            builder.AddAttribute(86, "Min", 0d);
            builder.AddAttribute(87, "Placeholder", "Prezzo");
            builder.AddAttribute(88, "FloatLabelType", FloatLabelType.Always);
            AddBoundValue(builder, 89, CurrentRigaDDT.Prezzo, value => CurrentRigaDDT.Prezzo = value, () => CurrentRigaDDT.Prezzo);
            builder.CloseComponent();
            RenderValidationMessage(builder, 92, () => CurrentRigaDDT.Prezzo);
            builder.CloseElement();

            builder.OpenElement(93, "div");
            builder.AddAttribute(94, "class", "col-3 ml-3");
            builder.OpenComponent<SfNumericTextBox<double>>(95);
            builder.AddAttribute(96, "Min", 0d);
            builder.AddAttribute(97, "Placeholder", "IVA");
            builder.AddAttribute(98, "FloatLabelType", FloatLabelType.Always);
            AddBoundValue(builder, 99, CurrentRigaDDT.IVA, value => CurrentRigaDDT.IVA = value, () => CurrentRigaDDT.IVA);
            builder.CloseComponent();
            RenderValidationMessage(builder, 102, () => CurrentRigaDDT.IVA);
            builder.CloseElement();

            builder.CloseElement();
        }

        /// <summary>
        /// Maps the Codice and Descrizione properties of CodiceDescrizione to the value and the
        /// display text of a dropdown.
        /// </summary>
        private static void RenderCodiceDescrizioneFields(RenderTreeBuilder builder)
        {
            builder.OpenComponent<DropDownListFieldSettings>(0);
            builder.AddAttribute(1, "Value", "Codice");
            builder.AddAttribute(2, "Text", "Descrizione");
            builder.CloseComponent();
        }

        /// <summary>
        /// Emits a ValidationMessage for the given property inside its own region, which uses
        /// sequence 0 and 1.
        /// </summary>
        private static void RenderValidationMessage<TValue>(RenderTreeBuilder builder, int sequence, Expression<Func<TValue>> field)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<ValidationMessage<TValue>>(0);
            builder.AddAttribute(1, "For", field);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// One button for a dialog's button bar, in its own region so that several buttons can
        /// share the inner sequence numbers.
        /// </summary>
        private static void RenderDialogButton(RenderTreeBuilder builder, int sequence, string content, bool isPrimary, EventCallback<MouseEventArgs> onClick)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<DialogButton>(0);
            builder.AddAttribute(1, "Content", content);
            builder.AddAttribute(2, "IsPrimary", isPrimary);
            builder.AddAttribute(3, "OnClick", onClick);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        private static void RenderDialogAnimation(RenderTreeBuilder builder, int sequence, DialogEffect effect)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<DialogAnimationSettings>(0);
            builder.AddAttribute(1, "Effect", effect);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Either "NEW" or a "|"-separated value whose second and third parts are the year and the
        /// document number.
        /// </summary>
        [Parameter] public string ParameterID { get; set; } = string.Empty;
        /// <summary>
        /// Stays null until OnInitializedAsync assigns it; the render tree relies on this to choose
        /// between the spinner and the form.
        /// </summary>
        protected Models.DDTFornitore SelectedRK { get; set; }
        private DialogEffect animationEffect = DialogEffect.Zoom;
        DDTValidator DDTFornitoreValidation = new DDTValidator();

        public string UserRole { get; set; } = string.Empty;
        public string CodiceUtente { get; set; } = string.Empty;
        public string UserName { get; set; } = string.Empty;
        /// <summary>
        /// An empty string means no error; onValidSubmitHandler tests for a non-empty value to
        /// decide whether to show the error dialog or navigate away.
        /// </summary>
        private string MsgError = "";
        public string DataBaseId { get; set; } = string.Empty;
        /// <summary>
        /// Placeholder until the reference capture in RenderRigaDDTFields replaces it with the
        /// rendered box.
        /// </summary>
        private SfNumericTextBox<double> txtQta = new SfNumericTextBox<double>();
        private SfGrid<DettaglioDDTFornitore> GridRigheDDT = new SfGrid<DettaglioDDTFornitore>();

        private List<Models.Articolo> ArrayArticoli { get; set; } = new List<Articolo>();
        private Models.Articolo SelectedArticolo { get; set; } = new Articolo();

        /// <summary>
        /// The line being typed in the dialog. In add mode it is a new object that is appended to
        /// Righe on OK; in edit mode it is a copy whose values are copied back onto the stored
        /// line.
        /// </summary>
        protected DettaglioDDTFornitore CurrentRigaDDT { get; set; } = new DettaglioDDTFornitore();

        /// <summary>
        /// Snapshot of the grid selection taken when the remove button is clicked and used when
        /// removal is confirmed.
        /// </summary>
        protected List<DettaglioDDTFornitore> SelectedRows { get; set; } = new List<DettaglioDDTFornitore>();

        protected string HeaderDialogRigaDDT = "";

        protected List<Agente> ListaAgenti = new List<Agente>();

        protected List<Fornitore> ListaFornitori = new List<Fornitore>();
        protected List<Corriere> ListaCorrieri = new List<Corriere>();

        /// <summary>
        /// Chooses between POST (new document) and PUT (existing document) on submit.
        /// </summary>
        public bool fAddRecord = true;
        /// <summary>
        /// 1 means the line dialog adds a new line, and 2 means it edits the line whose NumeroRiga
        /// matches CurrentRigaDDT.
        /// </summary>
        public int nAddEditRigaDDT = 1;

        public List<CodiceDescrizione> ArrayUM = new List<CodiceDescrizione>();

        public List<CodiceDescrizione> ArrayTipiRiga = new List<CodiceDescrizione>();

        public List<CodiceDescrizione> ListaTrasportoTrasportoACura = new List<CodiceDescrizione>();
        
        /// <summary>
        /// Set to false only when an existing document has been loaded successfully.
        /// </summary>
        private bool NumeroEnabled = true;

        /// <summary>
        /// Loads articles, builds the line types, loads suppliers and then resolves ParameterID.
        /// For a value like "X|'A'|'N'", the quotes are stripped, A is used as the year and N as
        /// the number in the GET URL. If the returned document does not match both A and N, a new
        /// document is prepared for the current year instead. The totals are computed last and a
        /// render is requested.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            // Must run before the first request so that every call carries the bearer token.
            SetHttpTokenAndDb();
            var lstArticoli = await Http.GetFromJsonAsync<List<Models.Articolo>>("api/Articoli/GetAll/**");
            ArrayArticoli = lstArticoli ?? new List<Models.Articolo>();

            // The three line types offered in the dialog; OnRigaDDTBtnOKClick relaxes its checks
            // for type "D", and new lines default to "I".
            var emptyRow = new CodiceDescrizione() { Codice = "I", Descrizione = "Importo" };
            var omaggioRow = new CodiceDescrizione() { Codice = "O", Descrizione = "Omaggio" };
            var testoRow = new CodiceDescrizione() { Codice = "D", Descrizione = "Descrizione" };
            ArrayTipiRiga.Add(emptyRow);
            ArrayTipiRiga.Add(omaggioRow);
            ArrayTipiRiga.Add(testoRow);

            var lstFornitori = await Http.GetFromJsonAsync<List<Models.Fornitore>>("api/Fornitori/GetAll/**");
            ListaFornitori = lstFornitori ?? new List<Fornitore>();

            // StringSplitOptions.None keeps empty parts, so the year and the number stay at
            // indexes 1 and 2.
            string[] array_param = ParameterID.Split("|", StringSplitOptions.None);

            if (array_param[0] != "NEW")
            {
                NumeroEnabled = false;
                array_param[1] = array_param[1].Replace("'", "");
                array_param[2] = array_param[2].Replace("'", "");
                // A null response becomes an empty DDTFornitore, which then fails the key check
                // below and leads to a new document.
                var selRow = (await Http.GetFromJsonAsync<Models.DDTFornitore>("api/DDTFornitori/" + array_param[1] + "/" + array_param[2]) ?? new Models.DDTFornitore())!;
                // The loaded record is accepted only when both its number and its year match the
                // requested key; otherwise the page falls back to creating a new document.
                if (selRow.Numero == array_param[2] && selRow.Anno == int.Parse(array_param[1]))
                {
                    fAddRecord = false;
                    SelectedRK = new Models.DDTFornitore();
                    // The loaded data is copied into a fresh object instead of assigning selRow
                    // directly.
                    MapHelper.CopyPropertiesTo(selRow, SelectedRK);
                }
                else
                {
                    SelectedRK = new Models.DDTFornitore();
                    fAddRecord = true;
                    NumeroEnabled = true;
                    SelectedRK.Data = DateTime.Today;
                    SelectedRK.Anno = DateTime.Today.Year;
                    // The next number is the server's last number for the year plus one; for
                    // example, a last number of 41 gives "42".
                    int maxNumID = await Http.GetFromJsonAsync<int>("api/DDTFornitori/GetLastDDTFornitore/" + SelectedRK.Anno.ToString());
                    SelectedRK.Numero = (maxNumID + 1).ToString();
                    SelectedRK.Righe = new List<Models.DettaglioDDTFornitore>();
                }
            }
            else
            {
                NumeroEnabled = true;
                SelectedRK = new Models.DDTFornitore();
                fAddRecord = true;

                SelectedRK.Data = DateTime.Today;

                SelectedRK.Anno = DateTime.Today.Year;
                int maxNumID = await Http.GetFromJsonAsync<int>("api/DDTFornitori/GetLastDDTFornitore/" + SelectedRK.Anno.ToString());
                SelectedRK.Numero = (maxNumID + 1).ToString();
                SelectedRK.Righe = new List<Models.DettaglioDDTFornitore>();
            }

            // Brings the read-only totals in line with the loaded lines, or sets them to zero for
            // a new document.
            CalcolaTotali();

            // Requests a render after the awaits so that the form replaces the spinner.
            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Recomputes the line count and the totals from SelectedRK.Righe, treating IVA as a
        /// percentage of each line's amount. Example: quantity 3, price 10 and IVA 22 give a line
        /// amount of 30 and IVA of 6.6, so TotaleMerce is 30, TotaleIVA is 6.6 and TotaleDDT is
        /// 36.6. An empty list sets all totals to zero.
        /// </summary>
        private void CalcolaTotali()
        {
            SelectedRK.NumeroRighe = SelectedRK.Righe.Count;
            double totMerce = 0;
            double totIVA = 0;
            foreach(var riga in SelectedRK.Righe)
            {
                double totRiga = riga.Quantita * riga.Prezzo;
                double totRIgaIVA = totRiga * riga.IVA / 100;

                totMerce += totRiga;
                totIVA += totRIgaIVA;
            }
            SelectedRK.TotaleMerce = totMerce;
            SelectedRK.TotaleIVA = totIVA;
            SelectedRK.TotaleDDT = totMerce + totIVA;
        }

        /// <summary>
        /// Fills the current line from the article whose ID equals the typed code: description,
        /// first unit, additional text, type "I", price and cost from CostoBase, and IVA parsed
        /// from IDTipoIVA ("0" when it is null). The unit choices are reset to the article's two
        /// units, and the focus moves to the quantity.
        /// </summary>
        private async void IDArticoloChanged(ChangedEventArgs arg)
        {
            // An empty code is ignored, and the line changes only when the lookup actually
            // returned an article with the typed code.
            if (arg.Value != string.Empty)
            {
                Articolo selArt = ArrayArticoli.Where(a => a.ID == arg.Value).FirstOrDefault() ?? new Articolo();
                if (selArt.ID == arg.Value)
                {
                    CurrentRigaDDT.IDArticolo = selArt.ID;
                    CurrentRigaDDT.Descrizione = selArt.Descrizione;
                    CurrentRigaDDT.IDUm = selArt.IDUm1 ?? string.Empty;
                    CurrentRigaDDT.Aggiuntiva = selArt.Aggiuntiva ?? "";
                    ArrayUM.Clear();
                    var row1 = new CodiceDescrizione() { Codice = selArt.IDUm1 ?? "", Descrizione = selArt.IDUm1 ?? "" };
                    var row2 = new CodiceDescrizione() { Codice = selArt.IDUm2 ?? "", Descrizione = selArt.IDUm2 ?? "" };
                    ArrayUM.Add(row1);
                    ArrayUM.Add(row2);
                    CurrentRigaDDT.TipoRiga = "I";
                    // CostoBase goes through ToString and double.Parse, both in the current
                    // culture, to become the double that Prezzo and Costo need.
                    CurrentRigaDDT.Prezzo = double.Parse(selArt.CostoBase.ToString());
                    CurrentRigaDDT.Costo= double.Parse(selArt.CostoBase.ToString());
                    CurrentRigaDDT.IVA = double.Parse(selArt.IDTipoIVA ?? "0");

                    // The focus moves first, and then the dialog re-renders with the filled
                    // values.
                    await txtQta.FocusAsync();
                    await InvokeAsync(StateHasChanged);
                }
            }
        }

        /// <summary>
        /// Same filling as IDArticoloChanged, but starting from the picked autocomplete item. ID
        /// and Descrizione come from the item itself, and the other fields come from the matching
        /// entry in ArrayArticoli, or from an empty Articolo when none matches.
        /// </summary>
        private async void ArticoloValueChangeHandler(Syncfusion.Blazor.DropDowns.ChangeEventArgs<string, Models.Articolo> args)
        {
            if (args.Value != null && args.ItemData != null)
            {
                CurrentRigaDDT.IDArticolo = args.ItemData.ID;
                CurrentRigaDDT.Descrizione = args.ItemData.Descrizione;

                Articolo selArt = ArrayArticoli.Where(a => a.ID == args.ItemData.ID).FirstOrDefault() ?? new Articolo();
                CurrentRigaDDT.IDUm = selArt.IDUm1 ?? string.Empty;
                CurrentRigaDDT.Aggiuntiva = selArt.Aggiuntiva ?? "";
                ArrayUM.Clear();
                var row1 = new CodiceDescrizione() { Codice = selArt.IDUm1 ?? "", Descrizione = selArt.IDUm1 ?? "" };
                var row2 = new CodiceDescrizione() { Codice = selArt.IDUm2 ?? "", Descrizione = selArt.IDUm2 ?? "" };
                ArrayUM.Add(row1);
                ArrayUM.Add(row2);
                CurrentRigaDDT.TipoRiga = "I";
                CurrentRigaDDT.Prezzo = double.Parse(selArt.CostoBase.ToString());
                CurrentRigaDDT.Costo = double.Parse(selArt.CostoBase.ToString());

                CurrentRigaDDT.IVA = double.Parse(selArt.IDTipoIVA ?? "0");

                await txtQta.FocusAsync();
                await InvokeAsync(StateHasChanged);
            }
        }

        /// <summary>
        /// Checks the current line and then either appends it (add mode) or copies it onto the
        /// stored line (edit mode). Type "D" lines need only a description. Every other type needs
        /// a code, a unit, a description, a quantity and price above zero, and IVA of zero or more.
        /// When a check fails nothing happens and no message is set, so the dialog simply stays
        /// open.
        /// </summary>
        private async void OnRigaDDTBtnOKClick()
        {
            bool validita = true;
            if (CurrentRigaDDT.TipoRiga == "D")
            {
                if (CurrentRigaDDT.Descrizione == string.Empty)
                {
                    validita = false;   
                }
            }
            else
            {
                if (CurrentRigaDDT.IDArticolo == string.Empty)
                {
                    validita = false;
                }
                if (CurrentRigaDDT.IDUm == string.Empty)
                {
                    validita = false;
                }
                if (CurrentRigaDDT.Descrizione == string.Empty)
                {
                    validita = false;
                }
                if (CurrentRigaDDT.Quantita <= 0)
                {
                    validita = false;
                }
                if (CurrentRigaDDT.Prezzo <= 0)
                {
                    validita = false;
                }
                if (CurrentRigaDDT.IVA < 0)
                {
                    validita = false;
                }
            }
            

            if (validita)
            {
                // In add mode the dialog stays open: the line is appended and a fresh line is
                // prepared at once, so several lines can be entered in a row.
                if (nAddEditRigaDDT == 1)
                {
                    SelectedRK.Righe.Add(CurrentRigaDDT);
                    InitializeCurrentRiga();
                }
                else
                {
                    // In edit mode the dialog closes and the stored line is found by NumeroRiga,
                    // so line numbers must be unique within Righe; if no line matches, nothing is
                    // updated.
                    AddEditRigaDDTVisible = false;
                    var row = SelectedRK.Righe.FirstOrDefault(r => r.NumeroRiga == CurrentRigaDDT.NumeroRiga);
                    if (row != null)
                    {
                        row.TipoRiga = CurrentRigaDDT.TipoRiga;
                        row.IDArticolo = CurrentRigaDDT.IDArticolo;
                        row.Descrizione = CurrentRigaDDT.Descrizione;
                        row.Aggiuntiva= CurrentRigaDDT.Aggiuntiva;
                        row.IDUm = CurrentRigaDDT.IDUm;
                        row.Quantita = CurrentRigaDDT.Quantita;
                        row.Prezzo= CurrentRigaDDT.Prezzo;
                        row.Costo = CurrentRigaDDT.Costo;
                        row.IVA = CurrentRigaDDT.IVA;
                    }
                }

                // Sorting by NumeroRiga puts lines numbered between existing ones in their place.
                // Refresh makes the grid pick up the changed list, and the totals are recomputed
                // last.
                await GridRigheDDT.SortColumnAsync("NumeroRiga", SortDirection.Ascending);
                await GridRigheDDT.Refresh(); 
                CalcolaTotali();
                await InvokeAsync(StateHasChanged);
            }
        }

        /// <summary>
        /// Only hides the dialog; the next add or double-click replaces CurrentRigaDDT anyway.
        /// </summary>
        private void OnRigaDDTBtnCancelClick()
        {
            AddEditRigaDDTVisible = false;
        }

        /// <summary>
        /// Opens the line dialog in edit mode on a copy of the double-clicked line, rebuilding the
        /// unit choices from that line's article.
        /// </summary>
        public async void RigaDDTDoubleClickHandler(RecordDoubleClickEventArgs<DettaglioDDTFornitore> args)
        {
            nAddEditRigaDDT = 2;
            // CurrentRigaDDT is a copy of the line held in SelectedRK.Righe, so edits typed in the
            // dialog reach the stored line only on OK, and Annulla discards them.
            CurrentRigaDDT = new DettaglioDDTFornitore();
            MapHelper.CopyPropertiesTo(args.RowData, CurrentRigaDDT);
            // When the line's code matches no loaded article, the empty Articolo leaves two blank
            // unit entries.
            SelectedArticolo = ArrayArticoli.Where(a => a.ID == CurrentRigaDDT.IDArticolo).FirstOrDefault() ?? new Models.Articolo();
            ArrayUM.Clear();
            var row1 = new CodiceDescrizione() { Codice = SelectedArticolo.IDUm1 ?? "", Descrizione = SelectedArticolo.IDUm1 ?? "" };
            var row2 = new CodiceDescrizione() { Codice = SelectedArticolo.IDUm2 ?? "", Descrizione = SelectedArticolo.IDUm2 ?? "" };
            ArrayUM.Add(row1);
            ArrayUM.Add(row2);
            HeaderDialogRigaDDT = "Modifica riga DDT";
            AddEditRigaDDTVisible = true;
        }

        /// <summary>
        /// Opens the line dialog for a new line, but only once a supplier and a number are set,
        /// because new lines copy the document's Anno and Numero. Otherwise the error dialog
        /// explains what is missing.
        /// </summary>
        private async void onAddClick(MouseEventArgs args)
        {
            if ((SelectedRK.CodiceFornitore == string.Empty) || (SelectedRK.Numero == string.Empty))
            {
                MsgError = "Selezionare un  Fornitore / N. DDT. prima di aggiungere righe al DDT";
                ErrorDialogVisibility = true;
                InvokeAsync(StateHasChanged);
            }
            else
            {
                InitializeCurrentRiga();

                AddEditRigaDDTVisible = true;
            }
        }

        /// <summary>
        /// Resets CurrentRigaDDT for a new line and chooses its NumeroRiga. With no grid selection,
        /// the new line goes 1000 after the highest existing number, or becomes 1000 when there are
        /// no lines. With a selection, it is placed after the first selected line, before the next
        /// higher number.
        /// </summary>
        private async void InitializeCurrentRiga()
        {
            nAddEditRigaDDT = 1;
            CurrentRigaDDT = new DettaglioDDTFornitore();
            HeaderDialogRigaDDT = "Nuova riga DDT";

            SelectedArticolo = new Models.Articolo();
            if (GridRigheDDT.SelectedRecords.Count > 0)
            {
                // Only the first selected record sets the insertion point, even when several rows
                // are selected.
                int selRiga = (int)GridRigheDDT.SelectedRecords[0].NumeroRiga;
                int nextRiga = selRiga;
                foreach (var riga in SelectedRK.Righe)
                {
                    if (riga.NumeroRiga > selRiga)
                    {
                        if (nextRiga == selRiga)
                        {
                            nextRiga = riga.NumeroRiga;
                        }
                        else if (nextRiga > riga.NumeroRiga)
                        {
                            nextRiga = riga.NumeroRiga;
                        }
                    }
                }

                if (nextRiga == selRiga)
                {
                    // The selected line is the last one, so the new line goes 1000 after it; for
                    // example, selecting 3000 gives 4000.
                    CurrentRigaDDT.NumeroRiga = selRiga + 1000;
                }
                else
                {
                    // Picks the midpoint between the selected line number and the next higher one,
                    // so the new line sorts between them. Example: selected 1000, next 2000 gives
                    // 1500; with no free number in between, the new line goes after the last one.
                    int delta = (nextRiga - selRiga) / 2;
                    if (delta == 0)
                        CurrentRigaDDT.NumeroRiga = SelectedRK.Righe.Max(x => x.NumeroRiga) + 1000;
                    else
                        CurrentRigaDDT.NumeroRiga = selRiga + delta;
                }
            }
            else
            {
                // No selection: new lines go 1000 after the current maximum.
                int maxNumeroRiga = 0;
                try
                {
                    if (SelectedRK.Righe.Count > 0)
                    {
                        maxNumeroRiga = SelectedRK.Righe.Max(x => x.NumeroRiga);
                    }
                }
                catch (Exception ex)
                {
                    var msgErrore = ex.InnerException.Message;
                }
                CurrentRigaDDT.NumeroRiga = maxNumeroRiga + 1000;
            }
            // New lines default to type "I" with empty texts, IDMagazzino "0", and the document's
            // year and number copied in so that the line carries the document key.
            CurrentRigaDDT.TipoRiga = "I";
            CurrentRigaDDT.IDArticolo = "";
            CurrentRigaDDT.Descrizione = "";
            CurrentRigaDDT.Aggiuntiva = "";
            CurrentRigaDDT.IDMagazzino = "0";
            CurrentRigaDDT.Anno = SelectedRK.Anno;
            CurrentRigaDDT.Numero = SelectedRK.Numero;
        }

        /// <summary>
        /// Takes a snapshot of the selected rows and asks for confirmation only when at least one
        /// row is selected; with none, nothing else happens.
        /// </summary>
        private async void onRemoveClick(MouseEventArgs args)
        {
            SelectedRows = await GridRigheDDT.GetSelectedRecordsAsync();
            if (SelectedRows.Count > 0)
            {
                RemoveDialogVisibility = true;
            }
            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Hides the dialog and removes each snapshotted row from Righe. List.Remove uses the
        /// model's equality, so each record must match an item held in the list. The grid is then
        /// re-sorted and refreshed and the totals are recomputed, all only when rows were selected.
        /// </summary>
        private async void RemoveRigheDlgSiButtonClick(MouseEventArgs args)
        {
            RemoveDialogVisibility = false;
            MsgError = "";

            if (SelectedRows != null && SelectedRows.Count > 0)
            {
                foreach (var riga in SelectedRows)
                {
                    SelectedRK.Righe.Remove(riga);
                }
                await GridRigheDDT.SortColumnAsync("NumeroRiga", SortDirection.Ascending);
                await GridRigheDDT.Refresh();
                CalcolaTotali();
                await InvokeAsync(StateHasChanged);
            }
        }

        /// <summary>
        /// Declining also clears the grid selection, so the rows are not removed by accident on a
        /// later confirmation.
        /// </summary>
        private async void RemoveRigheDlgNoButtonClick()
        {
            await GridRigheDDT.ClearSelectionAsync();
            RemoveDialogVisibility = false;
            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Clears every default header on the injected client and sets a bearer Authorization
        /// header from MauiProgram.UserToken. It also copies the user's code, name and role into
        /// this component's properties.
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
        /// The relative path resolves against the app's base URI, returning to the supplier DDT
        /// list.
        /// </summary>
        private void onBackPageClick(MouseEventArgs args)
                {
            NavManager.NavigateTo("ddtfornitori");
                    }
        /// <summary>
        /// Nothing runs on an invalid submit; the form's validation messages are the only feedback.
        /// </summary>
        public void OnInvalidSubmitHandler()
        {

        }

        /// <summary>
        /// Sends the whole document, lines included: POST to api/DDTFornitori for a new document,
        /// or PUT to api/DDTFornitori/{Anno}/{Numero} for an existing one. A failure status or any
        /// exception sets MsgError, which opens the error dialog and keeps the user on the page. On
        /// success the page navigates back to the list.
        /// </summary>
        public async void onValidSubmitHandler()
        {
            MsgError = "";
            if (fAddRecord)
            {
                try {
                    var addResult = await Http.PostAsJsonAsync("api/DDTFornitori", SelectedRK);
                    if (!addResult.IsSuccessStatusCode)
                    {
                        MsgError = "Errore immissione DDT Fornitore";
                    }
                } catch (Exception ex)
                {
                    MsgError = "Errore immissione DDT Fornitore";
                }
            }
            else
            {
                try
                {
                    var updRes = await Http.PutAsJsonAsync("api/DDTFornitori/" + SelectedRK.Anno.ToString() + "/" + SelectedRK.Numero, SelectedRK);
                    if (!updRes.IsSuccessStatusCode)
                    {
                        MsgError = "Errore aggiornamento DDT Fornitore";
                    }
                } catch (Exception ex)
                {
                    MsgError = "Errore aggiornamento DDT Fornitore";
                }
            }
            // An empty MsgError means both the request and its status succeeded.
            if (MsgError != "")
            {
                ErrorDialogVisibility = true;
                await InvokeAsync(StateHasChanged);
            }
            else
            {
                NavManager.NavigateTo("ddtfornitori");
            }
        }

        /// <summary>
        /// Each of these flags is bound to one dialog's Visible and updated back through
        /// VisibleChanged.
        /// </summary>
        public bool RemoveDialogVisibility = false;
        public bool ErrorDialogVisibility = false;
       

        private bool AddEditRigaDDTVisible = false;

        public int ActiveTab;
       

        private async void OnDetailLottiOKClick(MouseEventArgs args)
        {

        }

        private async void OnDetailLottiCancelClick(MouseEventArgs args)
        {
        }

        /// <summary>
        /// Stores the picked supplier's code and object on the document. A null value leaves both
        /// unchanged.
        /// </summary>
        public async void OnDDLFornitoriValueChange(Syncfusion.Blazor.DropDowns.ChangeEventArgs<string, Models.Fornitore> args)
        {
            if (args.Value != null)
            {
                SelectedRK.CodiceFornitore = args.Value;
                SelectedRK.Fornitore = args.ItemData;
                await InvokeAsync(StateHasChanged);
            }
        }

        #region Error Dialog Management
        private void ErrorDlgOKButtonClick()
        {
            ErrorDialogVisibility = false;
        }
        #endregion

        /// <summary>
        /// Rules applied when the DataForm is submitted: a supplier code, a date, a number and at
        /// least one line are required. NotEmpty fails on default(DateTime), and on a null or empty
        /// Righe list.
        /// </summary>
        public class DDTValidator : AbstractValidator<Models.DDTFornitore>
        {
            public DDTValidator()
            {
                RuleFor(ddt => ddt.CodiceFornitore).NotEmpty().WithMessage("Deve essere selezionato un Fornitore");
                RuleFor(ddt => ddt.Data).NotEmpty().WithMessage("Deve essere Impostata una Data DDT");
                RuleFor(ddt => ddt.Numero).NotEmpty().WithMessage("Deve essere Impostato una Numero DDT");
                RuleFor(ddt => ddt.Righe).NotEmpty().WithMessage("Deve esistere almeno una riga nel DDT");
            }
        }
    }
}
