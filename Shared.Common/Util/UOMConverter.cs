namespace Shared.Common.Util;

/// <summary>
/// Utilitário para conversão de unidades de medida (UOM).
/// </summary>
public static class UOMConverter
{
    // -------------------------------------------------------------------------
    // Conversão entre duas unidades relativas a uma referência comum
    // -------------------------------------------------------------------------

    /// <summary>
    /// Converte uma quantidade de uma unidade de origem para uma unidade de destino,
    /// sendo ambas relativas a uma mesma unidade de referência.
    /// Antes de converter, normaliza a quantidade para a unidade de referência (sourceFactor)
    /// e depois reconverte para a unidade de destino (targetFactor).
    /// </summary>
    /// <param name="quantity">Quantidade a converter, expressa na unidade de origem.</param>
    /// <param name="sourceFactor">Fator de conversão da unidade de origem em relação à referência.</param>
    /// <param name="targetFactor">Fator de conversão da unidade de destino em relação à referência.</param>
    /// <param name="decimals">Casas decimais arredondadas.</param>
    /// <returns>Quantidade convertida para a unidade de destino.</returns>
    public static decimal Convert(
        decimal quantity,
        decimal sourceFactor,
        decimal targetFactor,
        int decimals = 2)
    {
        // These three arguments bind to the unrounded overload, because C# prefers a candidate
        // that needs no default arguments, so this does not recurse. decimal.Round with no mode
        // rounds half to even: 2.345 gives 2.34 and 2.355 gives 2.36. For example, 10 with
        // sourceFactor 4 and targetFactor 3 gives 10 / 4 * 3 = 7.5. A zero sourceFactor throws
        // DivideByZeroException.
        return decimal.Round(Convert(quantity, sourceFactor, targetFactor), decimals);
    }

    /// <summary>
    /// Converte uma quantidade de uma unidade de origem para uma unidade de destino,
    /// sendo ambas relativas a uma mesma unidade de referência.
    /// Antes de converter, normaliza a quantidade para a unidade de referência (sourceFactor)
    /// e depois reconverte para a unidade de destino (targetFactor).
    /// </summary>
    /// <param name="quantity">Quantidade a converter, expressa na unidade de origem.</param>
    /// <param name="sourceFactor">Fator de conversão da unidade de origem em relação à referência.</param>
    /// <param name="targetFactor">Fator de conversão da unidade de destino em relação à referência.</param>
    /// <returns>Quantidade convertida para a unidade de destino.</returns>
    public static decimal Convert(
        decimal quantity,
        decimal sourceFactor,
        decimal targetFactor)
    {
        // 1. Normalizar: converter a quantidade de origem para a unidade de referência comum
        decimal quantityInBaseUnit = quantity / sourceFactor;

        // 2. Converter: de unidade de referência para unidade de destino
        return quantityInBaseUnit * targetFactor;
    }
}
