/*
 * Marks a view-model property for DynamicPage and carries the settings the creators read: label
 * texts, entry type, binding mode, collection path, input scope and an optional creator type.
 */
using System;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Input;

namespace WinRT.Dialog
{
    [AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
    public class EntryAttribute : Attribute
    {
        public BindingMode BindingMode { get; set; }
        public String Header { get; set; }
        public String Placeholder { get; set; }
        public String Content { get; set; }
        public String AssociatedCollection { get; set; }
        public String DisplayMemberPath { get; set; }
        public EntryType Type { get; set; }
        public Type CreatorType { get; set; }
        public InputScopeNameValue InputScope { get; set; }
    }
}
