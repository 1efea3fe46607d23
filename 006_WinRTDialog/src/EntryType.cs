/*
 * Entry kinds the creators branch on; Auto, the zero value, is what an unset Type yields.
 */
namespace WinRT.Dialog
{
    public enum EntryType
    {
        Auto = 0,
        EditableSingle = 1,
        EditablePassword = 2,
        EditableMulti = 3,

        Label = 4,

        SelectableCheck = 5,
        SelectableRadio = 6,
        SelectableToggle = 7,

        PickerDate = 8,
        PickerTime = 9
    }
}
