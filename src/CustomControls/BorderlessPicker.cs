/*
 * Empty subclass of the Xamarin.Forms Picker that adds no members or behavior of its own.
 */
using Xamarin.Forms;

namespace Mellavio.CustomControls
{
    public class BorderlessPicker : Picker
    {
    }
}
