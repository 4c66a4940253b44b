/*
 * Selects which identifier scheme a handling unit uses: Lpn or Sscc.
 */
namespace Shared.Common.Enums;

public enum HandlingUnitIdentifierScheme
{
    Lpn,
    Sscc
}
