// Stand-in for the commercial data form components (SfDataForm, FormValidator, FormItems,
// FormItem, Template, FormButtons), written for this project's pages: an EditForm over Model
// with one editor per FormItem, laid out on ColumnCount columns.
using System.Globalization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;

namespace Syncfusion.Blazor.DataForm;

public enum FormButtonsAlignment { Left, Center, Right }

/// <summary>
/// This stub knows only these three editor types, while Syncfusion's FormEditorType has more, such
/// as TextArea.
/// </summary>
public enum FormEditorType { TextBox, Password, Switch }

public class SfDataForm : ComponentBase
{
    [Parameter] public object Model { get; set; }
    [Parameter] public int ColumnCount { get; set; } = 1;
    [Parameter] public string ColumnSpacing { get; set; }
    [Parameter] public FormButtonsAlignment ButtonsAlignment { get; set; }
    [Parameter] public EventCallback<EditContext> OnValidSubmit { get; set; }
    [Parameter] public EventCallback<EditContext> OnInvalidSubmit { get; set; }
    [Parameter] public RenderFragment ChildContent { get; set; }

    /// <summary>
    /// The items, each showing its field with its messages. They show the model's current values:
    /// a page that changes the model in place and renders again updates them.
    /// </summary>
    internal readonly HashSet<FormItem> Items = [];

    protected override void OnParametersSet()
    {
        foreach (var item in Items) item.Refresh();
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<EditForm>(0);
        builder.AddComponentParameter(1, "Model", Model);
        builder.AddComponentParameter(2, "OnValidSubmit", OnValidSubmit);
        builder.AddComponentParameter(3, "OnInvalidSubmit", OnInvalidSubmit);
        builder.AddAttribute(4, "class", "e-data-form");
        builder.AddComponentParameter(5, "ChildContent", (RenderFragment<EditContext>)(context => form =>
        {
            form.OpenComponent<CascadingValue<SfDataForm>>(0);
            form.AddComponentParameter(1, "Value", this);
            form.AddComponentParameter(2, "IsFixed", true);
            form.AddComponentParameter(3, "ChildContent", ChildContent);
            form.CloseComponent();
            form.OpenComponent<OtherMessages>(4);
            form.AddComponentParameter(5, "Form", this);
            form.CloseComponent();
        }));
        builder.CloseComponent();
    }
}

/// <summary>The validation messages of model members that no FormItem shows (e.g. a rule on a list of rows).</summary>
public class OtherMessages : ComponentBase, IDisposable
{
    [CascadingParameter] public EditContext EditContext { get; set; }
    [Parameter] public SfDataForm Form { get; set; }

    protected override void OnInitialized() => EditContext.OnValidationStateChanged += Changed;

    private void Changed(object sender, ValidationStateChangedEventArgs e) => InvokeAsync(StateHasChanged);

    public void Dispose() => EditContext.OnValidationStateChanged -= Changed;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        foreach (var message in EditContext.GetValidationMessages().Except(Form.Items.Where(i => i.Field != null).SelectMany(i => EditContext.GetValidationMessages(new FieldIdentifier(EditContext.Model, i.Field)))))
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "validation-message text-danger");
            builder.AddContent(2, message);
            builder.CloseElement();
        }
    }
}

/// <summary>Holds the validator component; the EditForm's EditContext reaches it by cascade.</summary>
public class FormValidator : ComponentBase
{
    [Parameter] public RenderFragment ChildContent { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder) => builder.AddContent(0, ChildContent);
}

public class FormItems : ComponentBase
{
    [CascadingParameter] public SfDataForm Form { get; set; }
    [Parameter] public RenderFragment ChildContent { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "e-form-layout");
        builder.AddAttribute(2, "style", $"display:grid;grid-template-columns:repeat({Math.Max(1, Form?.ColumnCount ?? 1)},minmax(0,1fr));column-gap:{Form?.ColumnSpacing ?? "0"};row-gap:.5rem");
        builder.AddContent(3, ChildContent);
        builder.CloseElement();
    }
}

/// <summary>Renders its ChildContent (a Template) in place of the generated editor.</summary>
public class Template : ComponentBase
{
    [Parameter] public RenderFragment ChildContent { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder) => builder.AddContent(0, ChildContent);
}

public class FormItem : ComponentBase, IDisposable
{
    [CascadingParameter] public EditContext EditContext { get; set; }
    [CascadingParameter] public SfDataForm Form { get; set; }
    [Parameter] public string Field { get; set; }
    [Parameter] public string LabelText { get; set; }
    [Parameter] public int? ColumnSpan { get; set; }
    [Parameter] public string CssClass { get; set; }
    [Parameter] public FormEditorType EditorType { get; set; }
    [Parameter] public bool IsEnabled { get; set; } = true;
    [Parameter] public RenderFragment ChildContent { get; set; }

    private EditContext subscribed;

    internal void Refresh() => StateHasChanged();

    protected override void OnParametersSet()
    {
        Form?.Items.Add(this);
        if (subscribed == EditContext) return;
        if (subscribed != null) subscribed.OnValidationStateChanged -= Changed;
        subscribed = EditContext;
        if (subscribed != null) subscribed.OnValidationStateChanged += Changed;
    }

    private void Changed(object sender, ValidationStateChangedEventArgs e) => InvokeAsync(StateHasChanged);

    public void Dispose()
    {
        Form?.Items.Remove(this);
        if (subscribed != null) subscribed.OnValidationStateChanged -= Changed;
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", $"e-form-item {CssClass}".Trim());
        builder.AddAttribute(2, "style", $"grid-column:span {ColumnSpan ?? 1}");
        if (ChildContent != null)
            builder.AddContent(3, ChildContent);
        else
            BuildEditor(builder);
        if (EditContext != null && Field != null)
        {
            foreach (var message in EditContext.GetValidationMessages(new FieldIdentifier(EditContext.Model, Field)))
            {
                builder.OpenElement(20, "div");
                builder.AddAttribute(21, "class", "validation-message text-danger");
                builder.AddContent(22, message);
                builder.CloseElement();
            }
        }
        builder.CloseElement();
    }

    /// <summary>
    /// Syncfusion's SfDataForm generates its own input components for each field, but this stub
    /// writes a plain label and input. It reads the property by reflection and writes it back the
    /// same way. It renders nothing, not even the label, when the model has no public property
    /// named by Field.
    /// </summary>
    private void BuildEditor(RenderTreeBuilder builder)
    {
        var model = EditContext?.Model;
        var property = model?.GetType().GetProperty(Field ?? "");
        if (property == null) return;
        var type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
        var value = property.GetValue(model);
        // The Switch editor type gets the same plain checkbox as a bool property here, whereas
        // Syncfusion shows a toggle switch for it.
        var isBool = type == typeof(bool) || EditorType == FormEditorType.Switch;

        builder.OpenElement(4, "label");
        builder.AddAttribute(5, "class", "e-form-label form-label");
        builder.AddAttribute(6, "for", Field);
        builder.AddContent(7, LabelText ?? Field);
        builder.CloseElement();
        builder.OpenElement(8, "input");
        builder.AddAttribute(9, "id", Field);
        builder.AddAttribute(10, "name", Field);
        builder.AddAttribute(11, "disabled", !IsEnabled);
        if (isBool)
        {
            builder.AddAttribute(12, "type", "checkbox");
            builder.AddAttribute(13, "class", "form-check-input d-block");
            builder.AddAttribute(14, "checked", value is true);
        }
        else
        {
            var number = type != typeof(string) && type.IsPrimitive || type == typeof(decimal);
            builder.AddAttribute(12, "type", EditorType == FormEditorType.Password ? "password" : type == typeof(DateTime) ? "date" : number ? "number" : "text");
            builder.AddAttribute(13, "class", "form-control");
            builder.AddAttribute(14, "value", value is DateTime date ? date.ToString("yyyy-MM-dd") : Convert.ToString(value, CultureInfo.InvariantCulture));
        }
        builder.AddAttribute(15, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e =>
        {
            var text = e.Value?.ToString();
            // A checkbox gives a bool. Empty text on a non-string property gives null, which is
            // only valid for a nullable property. Any other text goes through Convert.ChangeType
            // with the invariant culture, so a DateTime property takes the yyyy-MM-dd text of the
            // date input.
            object converted = isBool ? e.Value is bool b ? b : bool.TryParse(text, out var parsed) && parsed
                : string.IsNullOrEmpty(text) && type != typeof(string) ? null
                : Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
            property.SetValue(model, converted);
            EditContext.NotifyFieldChanged(new FieldIdentifier(model, Field));
        }));
        builder.CloseElement();
    }
}

public class FormButtons : ComponentBase
{
    [CascadingParameter] public SfDataForm Form { get; set; }
    [Parameter] public RenderFragment ChildContent { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        var align = Form?.ButtonsAlignment switch { FormButtonsAlignment.Center => "center", FormButtonsAlignment.Right => "end", _ => "start" };
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", $"e-footer d-flex gap-2 mt-3 justify-content-{align}");
        builder.OpenComponent<CascadingValue<bool>>(2);
        builder.AddComponentParameter(3, "Name", "FormButtons");
        builder.AddComponentParameter(4, "Value", true);
        builder.AddComponentParameter(5, "IsFixed", true);
        builder.AddComponentParameter(6, "ChildContent", ChildContent);
        builder.CloseComponent();
        builder.CloseElement();
    }
}
