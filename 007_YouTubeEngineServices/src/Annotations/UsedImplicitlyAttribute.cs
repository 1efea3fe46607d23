using System;

namespace GoogleService.Annotations
{
    /// <summary>
    /// Marks a symbol that is used without a visible reference, so that code inspection keeps it.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public sealed class UsedImplicitlyAttribute : Attribute
    {
    }
}
