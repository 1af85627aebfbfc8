/*
 * Routing effect resolved by the ID Mellavio.SafeAreaPaddingEffect against the platform effect
 * registered under that name.
 */
using Xamarin.Forms;

namespace Mellavio
{
    public class SafeAreaPaddingEffect : RoutingEffect
    {
        public SafeAreaPaddingEffect() : base("Mellavio.SafeAreaPaddingEffect")
        {
        }
    }
}
