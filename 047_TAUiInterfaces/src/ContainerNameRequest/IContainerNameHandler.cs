/*
 * Contract for obtaining a container name, given the previously used one.
 */
namespace TA.Ui.Interfaces.ContainerNameRequest;

public interface IContainerNameHandler
{
    string ReceiveContainerName(string previousContainerName);
}
