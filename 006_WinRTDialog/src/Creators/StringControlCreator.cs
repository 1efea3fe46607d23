/*
 * Builds the control for a string property from its entry type: Label gives a TextBlock,
 * EditablePassword a PasswordBox, and every other type a TextBox that becomes multi-line for
 * EditableMulti. Editors are bound two-way and take the attribute's header and placeholder, empty
 * when unset. The label has no header and uses the attribute's binding mode.
 */
using System;
using System.Reflection;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Input;

namespace WinRT.Dialog.Creators
{
    public sealed class StringControlCreator : IDynamicControlCreator
    {
        public bool CanCreate(PropertyInfo property, EntryAttribute attribute)
        {
            return property.PropertyType == typeof(String);
        }

        public UIElement Create(PropertyInfo property, EntryAttribute attribute, Object model)
        {
            if (attribute.Type == EntryType.Label)
            {
                var lblControl = new TextBlock();
                // A label only displays the value, so the attribute's mode decides whether it
                // follows model changes.
                lblControl.SetBinding(TextBlock.TextProperty, new Binding()
                {
                    Path = new PropertyPath(property.Name),
                    Source = model,
                    Mode = attribute.BindingMode
                });

                return lblControl;
            }
            else if (attribute.Type == EntryType.EditablePassword)
            {
                var passControl = new PasswordBox()
                {
                    Header = attribute.Header ?? String.Empty,
                    PlaceholderText = attribute.Placeholder ?? String.Empty,
                    DataContext = model
                };
                passControl.SetBinding(PasswordBox.PasswordProperty, new Binding()
                {
                    Path = new PropertyPath(property.Name),
                    Source = model,
                    Mode = BindingMode.TwoWay
                });
                return passControl;
            }
            else
            {
                // The input scope starts empty so the attribute's scope name can be added to its
                // Names below; it selects the touch keyboard layout.
                var txtControl = new TextBox()
                {
                    Header = attribute.Header ?? String.Empty,
                    PlaceholderText = attribute.Placeholder ?? String.Empty,
                    DataContext = model,
                    InputScope = new InputScope()
                };
                txtControl.InputScope.Names.Add(new InputScopeName()
                {
                    NameValue = attribute.InputScope
                });

                // Multi-line entry wraps text, accepts Enter as a new line and is at least 120
                // units tall.
                if (attribute.Type == EntryType.EditableMulti)
                {
                    txtControl.TextWrapping = TextWrapping.Wrap;
                    txtControl.AcceptsReturn = true;
                    txtControl.MinHeight = 120;
                }

                txtControl.SetBinding(TextBox.TextProperty, new Binding()
                {
                    Path = new PropertyPath(property.Name),
                    Source = model,
                    Mode = BindingMode.TwoWay
                });

                return txtControl;
            }
        }
    }
}
