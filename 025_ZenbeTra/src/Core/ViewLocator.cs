using System;
using ZenbeTra.Core.ViewModel;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using ReactiveUI;

namespace ZenbeTra.Core
{
    public class ViewLocator : IDataTemplate, ITemplate<object, Control>
    {
        /// <summary>
        /// Returns a view for a viewmodel<br/>
        /// <c>TextMessageBoxViewModel</c>    ->   <c>TextMessageBoxView</c>
        /// </summary>
        /// <param name="data">the viewmodel</param>
        /// <exception cref="Exception">thrown if the view was not found</exception>
        public Control Build(object data)
        {
            // Every "ViewModel" in the full name is replaced, namespace included:
            // ZenbeTra.Core.ViewModel.TextMessageBoxViewModel becomes
            // ZenbeTra.Core.View.TextMessageBoxView.
            string name = data.GetType().FullName!.Replace("ViewModel", "View");
            // The view is looked up only in the ZenbeTra assembly and must have a public
            // parameterless constructor.
            Type? type = Type.GetType(name + ",ZenbeTra");

            if (type is not null)
            {
                return (Control) Activator.CreateInstance(type)!;
            }

            throw new Exception("View '" + name + "' could not be found.");
        }

        /// <summary>
        /// matches ViewModelBase
        /// </summary>
        /// <param name="data">a ViewModelBase object</param>
        public bool Match(object data) => data is ViewModelBase;

        public bool SupportsRecycling => false;
    }
}
