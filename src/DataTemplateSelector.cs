using Xamarin.Forms;

namespace Mellavio
{
    public class DataTemplateSelector
    {
        /// <summary>
        /// The base returns no template; subclasses override this to choose one per item.
        /// </summary>
        public virtual DataTemplate SelectTemplate(object item, BindableObject container)
        {
            return null;
        }
    }
}
