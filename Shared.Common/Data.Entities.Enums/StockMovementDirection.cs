/*
 * Names the two directions a stock movement can take: In or Out.
 */
namespace Data.Entities.Enums;

public enum StockMovementDirection
{
    In,
    Out
}
