/*
 * Groups the products held in a handling unit with its packaging materials, both as lists of
 * Product.
 */
using Shared.Common.Entities;
using System.Collections.Generic;

namespace Shared.Common.ValueObjects
{
    public class HandlingUnitContent
    {
        public required List<Product> Products { get; set; }
        public required List<Product> PackagingMaterials { get; set; }
    }
}
