using ReactiveUI;

namespace ZenbeTra.Core.ViewModel
{
    /// <summary>
    /// Base of the view models; ViewLocator finds the view of any ViewModelBase by its name.
    /// </summary>
    public class ViewModelBase : ReactiveObject
    {
        /// <summary>Called when the view opens, with the navigation parameter.</summary>
        public virtual void OnInitialized(object parameter)
        {
        }

        /// <summary>Called when the view has closed.</summary>
        public virtual void OnFinalized()
        {
        }
    }
}
