/*
 * Asks DynamicPage to insert an empty Border above or below a property's control; Medium sets its
 * height to 9.5 and Large sets it to 19.
 */
using System;

namespace WinRT.Dialog
{
    [AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
    public sealed class SpacingAttribute : Attribute
    {
        private readonly SpacingMode mode;

        /// <summary>
        /// Custom leaves Value at zero, so its height must be set through the Value property.
        /// </summary>
        public SpacingAttribute(SpacingMode Mode)
        {
            mode = Mode;
            if (mode == SpacingMode.Medium)
                Value = 9.5;
            else if (mode == SpacingMode.Large)
                Value = 19;
        }

        public SpacingMode Mode { get { return mode; } }
        public SpacingPosition Position { get; set; }
        public Double Value { get; set; }
    }

    public enum SpacingMode
    {
        Medium, Large, Custom
    }

    public enum SpacingPosition
    {
        /// <summary>
        /// Bottom is zero, so an unset Position puts the spacer below the control.
        /// </summary>
        Top = 1, Bottom = 0
    }
}
