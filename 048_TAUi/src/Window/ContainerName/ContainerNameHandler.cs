/*
 * Prompts the user for a container name in a modal dialog that starts out holding the previous
 * name. It returns the entered name when the success button was pressed, otherwise null.
 */
using Avalonia.Threading;
using System.Threading.Tasks;
using TA.Ui.Interfaces.ContainerNameRequest;
using TA.Ui.Support;

namespace TA.Ui.Window.ContainerName;
public class ContainerNameHandler : IContainerNameHandler
{
    public string ReceiveContainerName(string previousContainerName)
    {
        // Runs the dialog on the UI thread and blocks this caller until the dialog closes.
        return Dispatcher.UIThread.InvokeAsync(CreateInputContainerNamerWindowTask).GetAwaiter().GetResult();

        async Task<string> CreateInputContainerNamerWindowTask()
        {
           var viewModel = new ViewModel.InputContainerName
            {
                ResultName = previousContainerName
            };

            var window = new View.InputContainerName
            {
                DataContext = viewModel,
            };

            window.AddCloseEvent();
            await window.ShowDialog();

            return viewModel.UserSuccessButtonPress
                ? viewModel.ResultName
                : null;
        }
    }
}
