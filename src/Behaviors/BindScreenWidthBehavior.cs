/*
 * Writes the attached element's rendered width into a public, writable instance property of its
 * binding context, using the property name given in ViewModelTargetProperty and looking it up by
 * reflection. Attaching subscribes to size and binding-context changes and tries one write
 * straight away. Each size change tries again. A binding-context change only records the new
 * context and writes nothing.
 */
using System.Reflection;

namespace TicketVerifierApp.Behaviors;

public class BindScreenWidthBehavior : Behavior<VisualElement>
{
    public static readonly BindableProperty ViewModelTargetPropertyProperty =
        BindableProperty.Create(nameof(ViewModelTargetProperty), typeof(string), typeof(BindScreenWidthBehavior));

    public string ViewModelTargetProperty
    {
        get => (string)GetValue(ViewModelTargetPropertyProperty);
        set => SetValue(ViewModelTargetPropertyProperty, value);
    }
    public VisualElement? AssociatedObject { get; private set; }
    public object BindingContext { get; private set; }

    protected override void OnAttachedTo(VisualElement bindable)
    {
        base.OnAttachedTo(bindable);
        AssociatedObject = bindable;
        bindable.SizeChanged += OnSizeChanged;
        bindable.BindingContextChanged += OnBindingContextChanged;
        TryUpdateWidth();
    }

    private void TryUpdateWidth()
    {
        var vm = AssociatedObject?.BindingContext;

        if (vm != null && !string.IsNullOrWhiteSpace(ViewModelTargetProperty))
        {
            // A width that is not positive, as before the first layout pass, is skipped, so the
            // value is only written by a later SizeChanged.
            if (AssociatedObject.Width > 0)
            {
                var prop = vm.GetType().GetProperty(ViewModelTargetProperty, BindingFlags.Public | BindingFlags.Instance);
                if (prop != null && prop.CanWrite)
                {
                    // The target property must accept a double, because PropertyInfo.SetValue
                    // throws for a type it cannot take.
                    prop.SetValue(vm, AssociatedObject.Width); // 反射設定寬度到 VM
                }
            }
        }
    }

    protected override void OnDetachingFrom(VisualElement bindable)
    {
        base.OnDetachingFrom(bindable);
        bindable.SizeChanged -= OnSizeChanged;
        bindable.BindingContextChanged -= OnBindingContextChanged;
    }

    private void OnSizeChanged(object sender, EventArgs e)
    {
        TryUpdateWidth();
    }

    private void OnBindingContextChanged(object sender, EventArgs e)
    {
        BindingContext = AssociatedObject?.BindingContext;
    }
}
