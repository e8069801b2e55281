/*
 * View model for the message shown when the CryptoPro license is missing, expired or not yet
 * valid, pairing a cross error icon and its instruction link with a fixed explanatory text.
 */
using TA.Constants;
using TA.Ui.Window.Base.Model;

namespace TA.Ui.Window.CryptoPro.ViewModel;

public class LicenseExpired : BaseLicenseExpiration
{
    public override BaseMessageOverlayIcon OverlayIcon => BaseMessageOverlayIcon.CrossError;
    public override string InstructionUrl => Links.UserHelps.CpLicenseExpiredInstruction;
    public override string ContentTitle => $"КриптоПро не активирована";

    public string SupportText { get; } = $"Лицензия КриптоПро не была введена, либо ее срок истек или не наступил." +
                                 $" Введите актуальный серийный номер лицензии КриптоПро, полученный по договору" +
                                 $" отчетности с Garnetix, либо приобретите новую лицензию.";

    public LicenseExpired()
    {
    }
}
