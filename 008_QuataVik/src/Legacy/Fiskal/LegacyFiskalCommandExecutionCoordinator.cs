using System;
using System.Globalization;
using QuataVik.Services.Logging;

namespace QuataVik.Legacy.Fiskal
{
    internal sealed class LegacyFiskalCommandExecutionCoordinator
    {
        private readonly FastLog _logger;

        internal LegacyFiskalCommandExecutionCoordinator(FastLog logger)
        {
            _logger = logger;
        }

        internal byte[] ExecuteCommand(CommandHolder command, string commandText, LegacyFiskalCommandExecutionContext context)
        {
            context.SendCommand(commandText, command.ShouldLog, command.IsLast, command.Timeout);
            return context.GetResponseData(command.ShouldLog, command.IsLast) ?? Array.Empty<byte>();
        }

        /// <summary>
        /// Sends FRINFO and reads the VAT rates from the lines at indexes 6 to 9. Rate slots are
        /// numbered 1 to 4 in that order.
        /// </summary>
        internal void LoadVatRates(LegacyFiskalCommandExecutionContext context)
        {
            context.SendCommand("FRINFO", true, false, 5000);
            context.GetResponseData(true, false);
            var lines = context.GetResponseText().Split('\n');

            // Needs at least 10 lines so that index 9 exists. With fewer lines the map is left as
            // it was and no 0% entry is added.
            if (lines.Length < 10)
            {
                _logger.Error("stage=fiskal_vat code=INVALID_SETTINGS_LENGTH len={Length}", lines.Length);
                return;
            }

            for (var i = 0; i < 4; i++)
            {
                if (decimal.TryParse(lines[i + 6].Trim(), NumberStyles.Any, CultureInfo.InvariantCulture, out var vatRate))
                {
                    // Zero and negative rates are skipped. If the same rate appears twice, the
                    // first slot wins.
                    if (vatRate <= 0m)
                    {
                        continue;
                    }

                    if (!context.VatRatesMap.ContainsKey(vatRate))
                    {
                        context.VatRatesMap.Add(vatRate, i + 1);
                    }
                }
            }

            // Zero percent always maps to slot 5 unless one of the parsed lines already supplied
            // it.
            if (!context.VatRatesMap.ContainsKey(0.00m))
            {
                context.VatRatesMap.Add(0.00m, 5);
            }
        }
    }
}
