/*
 * Minimal wrapper for a pack spec product that exposes only Id; the parameterless constructor
 * wraps a new entity, and New acts as the IFactory method.
 */
using Shared.Common.Entities;

namespace Shared.Common.Models;

public class PackSpecProductModel : BaseEntityModel<PackSpecProduct, PackSpecProductModel>, IFactory<PackSpecProduct, PackSpecProductModel>
{
    public PackSpecProductModel() : this(new PackSpecProduct()) { }

    public PackSpecProductModel(PackSpecProduct packSpecProduct) : base(packSpecProduct) { }

    public static PackSpecProductModel New(PackSpecProduct e) => new(e);

    public Guid? Id => _entity.Id;
}
