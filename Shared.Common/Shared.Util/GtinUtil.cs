namespace Shared.Util;

public static class GtinUtil
{
    /// <summary>
    /// Valida um GTIN-8, GTIN-12, GTIN-13 ou GTIN-14: só dígitos e dígito de controlo GS1 correto.
    /// </summary>
    public static bool Validate(string? gtin)
    {
        if (string.IsNullOrWhiteSpace(gtin) || gtin.Length is not (8 or 12 or 13 or 14) || !gtin.All(char.IsAsciiDigit))
            return false;

        int sum = 0;
        // Weights alternate 3 and 1 leftward from the digit before the check digit, so every
        // length lines up; a sum of 57 needs check digit 3.
        for (int i = gtin.Length - 2, weight = 3; i >= 0; i--, weight = 4 - weight)
            sum += (gtin[i] - '0') * weight;

        return (10 - sum % 10) % 10 == gtin[^1] - '0';
    }
}
