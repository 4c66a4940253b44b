/*
 * Declares a ProductQuantity class that has no members or behaviour.
 */
namespace Shared.Common.ValueObjects
{
    public class ProductQuantity
    {
    }
}
