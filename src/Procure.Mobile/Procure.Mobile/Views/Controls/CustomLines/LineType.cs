/*
 * Line orientation; Horizontal is 0 and so is the default.
 */
namespace Procure.Views
{
    public enum LineType
    {
        Horizontal,
        Vertical
    }
}
