// Stand-in for the WPF part of Caliburn.Micro (the package "Caliburn.Micro", which no registry here
// serves). This file holds view location and the x:Name conventions that the programs' views rely
// on: a named element whose name is a parameterless public method of the model calls it on the
// element's event (a button's Click), enabled by a "Can" + name property when there is one; any
// other named element binds its convention's property to the model property of its name, "A_B"
// meaning the path A.B. A ContentControl shows the located view of the model it is bound to, and an
// ItemsControl without a template shows each item's located view (or its text when it has none).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace Caliburn.Micro
{
    /// <summary>
    /// For each element type, the property that binds to the model property of the element's name
    /// and the event that calls the model method of that name; a subclass takes the convention of
    /// its nearest registered base.
    /// </summary>
    public static class ConventionManager
    {
        private static readonly Dictionary<Type, (DependencyProperty Property, string EventName)> Conventions =
            new Dictionary<Type, (DependencyProperty Property, string EventName)>();

        static ConventionManager()
        {
            AddElementConvention<FrameworkElement>(UIElement.VisibilityProperty, "DataContext", "Loaded");
            AddElementConvention<ContentControl>(ContentControl.ContentProperty, "DataContext", "Loaded");
            AddElementConvention<ButtonBase>(ContentControl.ContentProperty, "DataContext", "Click");
            AddElementConvention<ToggleButton>(ToggleButton.IsCheckedProperty, "IsChecked", "Click");
            AddElementConvention<TextBox>(TextBox.TextProperty, "Text", "TextChanged");
            AddElementConvention<TextBlock>(TextBlock.TextProperty, "Text", "Loaded");
            AddElementConvention<ItemsControl>(ItemsControl.ItemsSourceProperty, "DataContext", "Loaded");
            AddElementConvention<RangeBase>(RangeBase.ValueProperty, "Value", "ValueChanged");
        }

        /// <summary>
        /// Registers the convention of T. The parameter property names what an action would be
        /// passed; the actions here take no parameter, so it is not kept.
        /// </summary>
        public static void AddElementConvention<T>(DependencyProperty bindableProperty, string parameterProperty, string eventName)
        {
            Conventions[typeof(T)] = (bindableProperty, eventName);
        }

        internal static (DependencyProperty Property, string EventName) GetElementConvention(Type elementType)
        {
            for (var type = elementType; type != null; type = type.BaseType)
            {
                if (Conventions.TryGetValue(type, out var convention))
                {
                    return convention;
                }
            }
            return (null, null);
        }
    }

    internal static class ViewModelBinder
    {
        /// <summary>
        /// Set on a ContentControl, shows the located view of the model that it holds, or a plain
        /// value as it is.
        /// </summary>
        private static readonly DependencyProperty ModelProperty = DependencyProperty.RegisterAttached(
            "Model", typeof(object), typeof(ViewModelBinder), new PropertyMetadata(OnModelChanged));

        private static void OnModelChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            var model = e.NewValue;
            ((ContentControl)target).Content = model == null || IsPlain(model.GetType()) ? model : CreateView(model, null);
        }

        /// <summary>
        /// Creates the view of a model, X.ViewModels.FooViewModel -> X.Views.FooView in the model's
        /// assembly, binds it to the model and attaches it to the model; a model without a view is
        /// shown as its text.
        /// </summary>
        public static UIElement CreateView(object model, object context)
        {
            var modelType = model.GetType();
            var viewName = modelType.FullName.Replace(".ViewModels.", ".Views.");
            if (viewName.EndsWith("ViewModel"))
            {
                viewName = viewName.Substring(0, viewName.Length - "Model".Length);
            }
            var viewType = viewName == modelType.FullName ? null : modelType.Assembly.GetType(viewName);
            if (viewType == null || !typeof(UIElement).IsAssignableFrom(viewType))
            {
                return new TextBlock { Text = model.ToString() };
            }

            var view = (UIElement)Activator.CreateInstance(viewType);
            if (view is FrameworkElement element)
            {
                element.DataContext = model;
                // The names that the view's XAML declares, without those of nested views.
                if (NameScope.GetNameScope(element) is IEnumerable<KeyValuePair<string, object>> names)
                {
                    foreach (var named in names.ToList())
                    {
                        if (named.Value is FrameworkElement namedElement)
                        {
                            ApplyConventions(model, namedElement, named.Key);
                        }
                    }
                }
            }
            (model as IViewAware)?.AttachView(view, context);
            return view;
        }

        private static void ApplyConventions(object model, FrameworkElement element, string name)
        {
            var modelType = model.GetType();
            var convention = ConventionManager.GetElementConvention(element.GetType());

            var method = modelType.GetMethods().FirstOrDefault(x => x.Name == name && !x.IsSpecialName && x.GetParameters().Length == 0);
            if (method != null)
            {
                var trigger = convention.EventName == null ? null : element.GetType().GetEvent(convention.EventName);
                if (trigger == null)
                {
                    return;
                }
                Action<object, EventArgs> invoke = (sender, e) => method.Invoke(model, BindingFlags.DoNotWrapExceptions, null, null, null);
                trigger.AddEventHandler(element, Delegate.CreateDelegate(trigger.EventHandlerType, invoke.Target, invoke.Method));
                // One-way, so that a parent's disabling never writes back into the guard.
                if (GetProperty(modelType, "Can" + name) != null && !BindingOperations.IsDataBound(element, UIElement.IsEnabledProperty))
                {
                    element.SetBinding(UIElement.IsEnabledProperty, new Binding("Can" + name) { Mode = BindingMode.OneWay });
                }
                return;
            }

            var path = name.Replace('_', '.');
            var property = GetProperty(modelType, path);
            if (property == null || convention.Property == null || BindingOperations.IsDataBound(element, convention.Property))
            {
                return;
            }
            var target = convention.Property;
            if (target == ContentControl.ContentProperty && element is ContentControl content
                && content.ContentTemplate == null && content.ContentTemplateSelector == null)
            {
                target = ModelProperty;
            }
            var binding = CreateBinding(path, property);
            if (element is TextBox)
            {
                binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            }
            if (target.PropertyType == typeof(Visibility) && property.PropertyType == typeof(bool))
            {
                binding.Converter = new BooleanToVisibilityConverter();
            }
            element.SetBinding(target, binding);

            if (target == ItemsControl.ItemsSourceProperty && element is ItemsControl items && items.ItemTemplate == null
                && items.ItemTemplateSelector == null && string.IsNullOrEmpty(items.DisplayMemberPath) && !IsPlain(ItemType(property.PropertyType)))
            {
                var itemView = new FrameworkElementFactory(typeof(ContentControl));
                itemView.SetBinding(ModelProperty, new Binding());
                itemView.SetValue(Control.IsTabStopProperty, false);
                items.ItemTemplate = new DataTemplate { VisualTree = itemView };
            }
        }

        /// <summary>
        /// Two-way to a property with a public setter, else one-way; IDataErrorInfo is consulted.
        /// </summary>
        private static Binding CreateBinding(string path, PropertyInfo property)
        {
            return new Binding(path)
            {
                Mode = property.GetSetMethod() != null ? BindingMode.TwoWay : BindingMode.OneWay,
                ValidatesOnDataErrors = true,
            };
        }

        private static PropertyInfo GetProperty(Type type, string path)
        {
            PropertyInfo property = null;
            foreach (var part in path.Split('.'))
            {
                property = type.GetProperties().FirstOrDefault(x => x.Name == part && x.GetIndexParameters().Length == 0);
                if (property == null)
                {
                    return null;
                }
                type = property.PropertyType;
            }
            return property;
        }

        private static Type ItemType(Type collectionType)
        {
            var enumerable = collectionType.GetInterfaces().Append(collectionType)
                .FirstOrDefault(x => x.IsGenericType && x.GetGenericTypeDefinition() == typeof(IEnumerable<>));
            return enumerable?.GetGenericArguments()[0] ?? typeof(object);
        }

        private static bool IsPlain(Type type)
        {
            return type.IsValueType || type == typeof(string);
        }
    }
}
