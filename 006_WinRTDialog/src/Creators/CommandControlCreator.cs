/*
 * Turns any property whose type implements ICommand into a Button, labelled with the attribute
 * content or the property name, whose Command is bound one-way from the model.
 */
using System;
using System.Reflection;
using System.Windows.Input;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Data;

namespace WinRT.Dialog.Creators
{
    public sealed class CommandControlCreator : IDynamicControlCreator
    {
        public bool CanCreate(PropertyInfo property, EntryAttribute attribute)
        {
            return typeof(ICommand).GetTypeInfo().IsAssignableFrom(property.PropertyType.GetTypeInfo());
        }

        public UIElement Create(PropertyInfo property, EntryAttribute attribute, Object model)
        {
            var control = new Button()
            {
                Content = attribute.Content ?? property.Name
            };

            // One-way is enough because the button only reads the command; the model never
            // receives a value back.
            control.SetBinding(Button.CommandProperty, new Binding()
            {
                Path = new PropertyPath(property.Name),
                Source = model,
                Mode = BindingMode.OneWay
            });

            return control;
        }
    }
}
