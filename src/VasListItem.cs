/*
 * One row of an item list: label, text, optional link, source item and template kind.
 */
using Mellavio.Model;

namespace Mellavio
{
    public class VasListItem
    {
        public string Title { get; set; }
        public string Value { get; set; }
        public string Link { get; set; }
        public VasItem Item { get; set; }
        public ViewListItem Type { get; set; }
    }
}
