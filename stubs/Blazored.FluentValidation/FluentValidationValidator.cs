// Stand-in for the FluentValidationValidator component of the Blazored.FluentValidation package,
// written for this project's pages: runs a FluentValidation validator against the form's EditContext.
using FluentValidation;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;

namespace Blazored.FluentValidation;

public class FluentValidationValidator : ComponentBase, IDisposable
{
    [CascadingParameter] public EditContext EditContext { get; set; }

    /// <summary>When null, the validator of the model's type is looked up among the loaded assemblies.</summary>
    [Parameter] public IValidator Validator { get; set; }

    private ValidationMessageStore messages;
    private IValidator found;
    private EditContext subscribed;

    protected override void OnParametersSet()
    {
        if (subscribed == EditContext) return;
        Dispose();
        subscribed = EditContext ?? throw new InvalidOperationException($"{nameof(FluentValidationValidator)} must be inside a form.");
        messages = new ValidationMessageStore(subscribed);
        subscribed.OnValidationRequested += ValidateModel;
        subscribed.OnFieldChanged += ValidateField;
    }

    private void ValidateModel(object sender, ValidationRequestedEventArgs e)
    {
        messages.Clear();
        // This stub files each failure under the form's root model, using the failure's property
        // name as the field name. A nested path such as Address.Street therefore never reaches the
        // nested object's field. Blazored.FluentValidation instead follows the path down to the
        // nested model.
        foreach (var error in Validate())
            messages.Add(subscribed.Field(error.PropertyName), error.ErrorMessage);
        subscribed.NotifyValidationStateChanged();
    }

    private void ValidateField(object sender, FieldChangedEventArgs e)
    {
        var field = e.FieldIdentifier;
        if (field.Model != subscribed.Model) return;
        messages.Clear(field);
        foreach (var error in Validate().Where(error => error.PropertyName == field.FieldName))
            messages.Add(field, error.ErrorMessage);
        subscribed.NotifyValidationStateChanged();
    }

    private IEnumerable<global::FluentValidation.Results.ValidationFailure> Validate()
    {
        var model = subscribed.Model;
        var validator = Validator ?? (found ??= FindValidator(model.GetType()));
        return validator?.Validate(new ValidationContext<object>(model)).Errors ?? Enumerable.Empty<global::FluentValidation.Results.ValidationFailure>();
    }

    private static IValidator FindValidator(Type modelType)
    {
        var wanted = typeof(IValidator<>).MakeGenericType(modelType);
        var type = AppDomain.CurrentDomain.GetAssemblies()
            .Where(assembly => !assembly.IsDynamic)
            .SelectMany(assembly => { try { return assembly.GetTypes(); } catch (System.Reflection.ReflectionTypeLoadException ex) { return ex.Types.OfType<Type>().ToArray(); } })
            .FirstOrDefault(t => !t.IsAbstract && wanted.IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null);
        return type == null ? null : (IValidator)Activator.CreateInstance(type);
    }

    public void Dispose()
    {
        if (subscribed == null) return;
        subscribed.OnValidationRequested -= ValidateModel;
        subscribed.OnFieldChanged -= ValidateField;
        messages?.Clear();
    }
}
