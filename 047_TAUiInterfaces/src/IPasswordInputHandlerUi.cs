/*
 * Contract asking the user for a password, passing PIN limits and attempt state.
 */
using Transport.Interfaces.DTO;

namespace TA.Ui.Interfaces;

public interface IPasswordInputHandlerUi
{
    ResultOfInputPin TryGetPasswordFromUser(string tokenType, uint pinMaxLength, int inputTryLeft, int maxTryCount, bool wrongLastInput);
}
