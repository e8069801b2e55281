using ReactiveUI;

namespace ZenbeTra.Core.ViewModel
{
    /// <summary>
    /// Base of the view models; ViewLocator finds the view of any ViewModelBase by its name.
    /// </summary>
    public class ViewModelBase : ReactiveObject
    {
    }
}
