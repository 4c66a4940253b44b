using System.Globalization;

namespace Shared.Util;

/// <summary>
/// yyMMdd keeps only two digits of the year, so production dates a century apart give the same
/// code.
/// </summary>
public static class TradeLotUtil
{
    /// <summary>
    /// Código do lote comercial: um por dia de produção e por tipo de produtor, "I" (interno) ou "E" (externo) seguido da data
    /// (ex.: "I250501").
    /// </summary>
    public static string GenerateTradeLotCode(DateTime productionDate, bool isExternal)
        => $"{(isExternal ? "E" : "I")}{productionDate.ToString("yyMMdd", CultureInfo.InvariantCulture)}";
}
