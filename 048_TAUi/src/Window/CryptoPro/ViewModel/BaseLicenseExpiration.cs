/*
 * Supplies the instruction link caption shared by the CryptoPro license expiry view models.
 */
using TA.Constants;
using TA.Ui.Window.Common.ViewModel;

namespace TA.Ui.Window.CryptoPro.ViewModel;

public abstract class BaseLicenseExpiration : BaseInstruction
{
    public override string LinkText => $"Инструкция: как ввести или приобрести серийный номер";

    protected BaseLicenseExpiration()
    {
    }
}
