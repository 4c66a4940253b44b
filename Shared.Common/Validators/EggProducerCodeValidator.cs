using System.Text.RegularExpressions;

namespace Shared.Common.Validators;

/// <summary>
/// Código de produtor de ovos (UE): modo de produção (0 a 3), país (2 letras) e número do estabelecimento, ex.: "3PT1234567".
/// </summary>
public partial class EggProducerCodeValidator
{
    /// <summary>
    /// Only uppercase letters match, and at least one character must follow the country.
    /// </summary>
    [GeneratedRegex("^[0-3][A-Z]{2}[0-9A-Z]+$")]
    private static partial Regex EggProducerCodeRegex();

    public bool Validate(string? eggProducerCode) =>
        !string.IsNullOrWhiteSpace(eggProducerCode) && EggProducerCodeRegex().IsMatch(eggProducerCode);
}
