/*
 * Names the two categories of unit of measure: Global and Product.
 */
namespace Data.Entities.Enums;

public enum UomType
{
    Global,
    Product
}
