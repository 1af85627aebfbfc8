/*
 * Declares an Entry subtype that adds no members, so it behaves as a plain Entry here.
 */
using Xamarin.Forms;

namespace Mellavio
{
    public class BorderlessEntry : Entry
    {
    }
}
