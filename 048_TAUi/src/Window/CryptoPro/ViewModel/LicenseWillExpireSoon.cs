/*
 * View model warning that the CryptoPro license will expire soon; the constructor turns the expiry
 * date into a relative phrase once, and the support text then embeds that phrase.
 */
using System;
using TA.Constants;
using TA.Ui.Support;
using TA.Ui.Window.Base.Model;

namespace TA.Ui.Window.CryptoPro.ViewModel;

public class LicenseWillExpireSoon : BaseLicenseExpiration
{
    public LicenseWillExpireSoon(DateTime expirationDate)
    {
        // Computed once, so the phrase does not change while the window stays open.
        _expiration = GenerateExpirationText(expirationDate);
    }

    public override BaseMessageOverlayIcon OverlayIcon => BaseMessageOverlayIcon.ExclamationTriangleWarn;
    public override string InstructionUrl => Links.UserHelps.CpLicenseWillExpireSoonInstruction;
    public override string ContentTitle => $"Лицензия КриптоПро скоро истечёт";

    public string SupportText => $"Лицензия истечёт {_expiration}. Введите актуальный серийный номер лицензии КриптоПро, полученный" +
                                 $" по договору отчетности с Garnetix, либо приобретите новую лицензию.";

    private readonly string _expiration;
    private static string GenerateExpirationText(DateTime expirationDate)
    {
        var difference = expirationDate - DateTime.Now;
        // An expiry at or before the current moment makes the constructor throw.
        if(difference.TotalMilliseconds <= 0.0)
        {
            throw new ArgumentException("Дата истечения лицензии не может быть в прошлом");
        }

        if(difference.TotalHours < 12)
        {
            return "через несколько часов";
        }

        if(difference.TotalHours < 24)
        {
            return "менее чем через сутки";
        }

        // Partial days round up, so 2.3 days left gives 3, worded with the matching Russian
        // declension of the word for day.
        var days = (int)Math.Ceiling(difference.TotalDays);
        return $"через {days} {WordsDeclensionMaker.GenerateWordDay(days)}";
    }
}
