/*
 * Thrown when a production run cannot be found, with a fixed message.
 */
namespace Shared.Common.Exceptions;

public class ProductionRunNotFoundException : Exception
{
    public ProductionRunNotFoundException()
        : base("Produção não encontrada.")
    {
    }
}
