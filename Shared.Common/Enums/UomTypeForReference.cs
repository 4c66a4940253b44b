using Data.Entities.Enums;

namespace Shared.Common.Enums;

/// <summary>O tipo das unidades de referência de uma categoria (fator sobre a referência, sem unidade base).</summary>
public static class UomTypeForReference
{
    /// <summary>
    /// A const enum value is copied into callers at compile time, so changing it needs dependent
    /// assemblies rebuilt.
    /// </summary>
    public const UomType Reference = UomType.Global;
}
