/*
 * Empty base view model whose properties the PropertyChanged weaver makes notifying.
 */
using PropertyChanged;

namespace Mellavio.Base
{
    [AddINotifyPropertyChangedInterface]
    public class BaseViewModel
    {
    }
}
