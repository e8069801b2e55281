/*
 * Carries the outcome of the provider check: a status code, an optional message, and whether keys
 * are kept in memory.
 */
namespace Processor.Processors.Support.TestMethod.Models;

public class CheckCpResult
{
    public CheckCpStatus CheckCpCode { get; set; }

    /// <summary>
    /// Backing field for CheckCpMessage; a null or empty value means the getter builds a message
    /// from CheckCpCode.
    /// </summary>
    private string _checkCpMessage;
    public string CheckCpMessage
    {
        get => GetMessage();
        set => _checkCpMessage = value;
    }

    public bool? StoreKeyInMemory { get; set; }

    private string GetMessage()
    {
        // The built message is stored in the field. Once it has been read, later changes to
        // CheckCpCode no longer change it unless the message is set again.
        if (!string.IsNullOrEmpty(_checkCpMessage)) return _checkCpMessage;

        switch (CheckCpCode)
        {
            case CheckCpStatus.Unknown:
                _checkCpMessage = "При работе сервиса произошла ошибка. Проверка завершилась не удачным статусом.";
                break;
            case CheckCpStatus.Ok:
                _checkCpMessage = "Работа Крипто-Про проверена успешно!";
                break;
            case CheckCpStatus.ServiceError:
                _checkCpMessage = "Ошибка при проверке служб Крипто-Про.";
                break;
            case CheckCpStatus.IntServiceCheckError:
                _checkCpMessage = "Внутренняя ошибка при проверке сервисов.";
                break;
            case CheckCpStatus.NeedRestart:
                _checkCpMessage = "Необходима перезагрузка машины.";
                break;
            case CheckCpStatus.IntServiceError:
                _checkCpMessage = "Внутренняя ошибка при работе сервисов.";
                break;
            default:
                // Unlisted codes show both the numeric value and the enum name.
                _checkCpMessage = $"Не опознанный статус проверки Крипто-Про [{(int)CheckCpCode}/{CheckCpCode}]!";
                break;
        }

        return _checkCpMessage;
    }
}
