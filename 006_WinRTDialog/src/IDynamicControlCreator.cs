/*
 * Contract for control builders: CanCreate tests a property and its attribute, and Create returns
 * the bound control.
 */
using System;
using System.Reflection;
using Windows.UI.Xaml;

namespace WinRT.Dialog
{
    public interface IDynamicControlCreator
    {
        Boolean CanCreate(PropertyInfo property, EntryAttribute attribute);
        UIElement Create(PropertyInfo property, EntryAttribute attribute, Object model);
    }
}
