using BrisaLio.TPS.Common.Configuration;

namespace BrisaLio.TPS.Common
{
    public static class UnitsHelper
    {
        public static UnitsMethods WithDpi(this Units unit, decimal dpi)
        {
            return new UnitsMethods(unit, dpi);
        }
    }

    public class UnitsMethods
    {
        private Units unit;
        private decimal dpi;

        public UnitsMethods(Units unit, decimal dpi)
        {
            this.unit = unit;
            this.dpi = dpi;
        }

        public int ToDots(decimal value)
        {
            return ConvertToDots(unit, value, dpi);
        }

        private int ConvertToDots(Units valueUnits, decimal value, decimal dpi)
        {
            switch (valueUnits)
            {
                case Units.inches:
                    return InchesToDots(value, dpi);
                case Units.mm:
                    // For example, 10 mm at 203 dpi is 10*203/25.4 = 79.92, which rounds to 80
                    // dots.
                    return MMToDots(value, dpi);
                default:
                    // Units.dots and any other value are rounded as given, so 2.5 gives 2 and 3.5
                    // gives 4.
                    return (int)decimal.Round(value);
            }
        }

        private int InchesToDots(decimal inches, decimal dpi)
        {
            // For example, 1.5 inches at 300 dpi gives 450 dots.
            return (int)decimal.Round(dpi * inches);
        }

        private int MMToDots(decimal mm, decimal dpi)
        {
            return (int)decimal.Round(mm * dpi / 25.4M);
        }
    }
}
