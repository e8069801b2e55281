namespace TA.Ui.Support;

/// <summary>
/// Russian word forms after a number: 1 попытка, 2 попытки, 5 попыток.
/// </summary>
public static class WordsDeclensionMaker
{
    public static string GenerateWordDay(int count)
    {
        return Declension(count, "день", "дня", "дней");
    }

    public static string GenerateWordTry(this int count)
    {
        return Declension(count, "попытка", "попытки", "попыток");
    }

    private static string Declension(int count, string one, string few, string many)
    {
        int n = System.Math.Abs(count) % 100;
        if (n is >= 11 and <= 14)
            return many;

        return (n % 10) switch
        {
            1 => one,
            2 or 3 or 4 => few,
            _ => many
        };
    }
}
