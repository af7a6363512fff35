/*
 * Choices a custom dialog can report; Ok is 0, the default value.
 */
namespace Procure.Controls.CustomDialogs.Core
{
    public enum DialogAction
    {
        Ok,
        Yes,
        No,
        TryAgain,
        Cancel
    }
}
