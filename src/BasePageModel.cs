using PropertyChanged;
using System.ComponentModel;

namespace Mellavio
{
    /// <summary>
    /// Fody adds change notification to every property setter, including Title.
    /// </summary>
    [AddINotifyPropertyChangedInterface]
    public class BasePageModel : INotifyPropertyChanged
    {
        public string Title { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
