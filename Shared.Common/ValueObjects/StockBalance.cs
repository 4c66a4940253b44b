/*
 * Declares an empty class that holds no data and no behaviour.
 */
namespace Shared.Common.ValueObjects
{
    public class StockBalance
    {
    }
}
