/*
 * Minimal wrapper for a BOM that exposes only Id, with New serving as the factory SyncCollection
 * calls.
 */
using Shared.Common.Entities;

namespace Shared.Common.Models;

public class BOMModel : BaseEntityModel<BOM, BOMModel>, IFactory<BOM, BOMModel>
{
    public BOMModel() : this(new BOM()) { }

    public BOMModel(BOM bom) : base(bom) { }

    public static BOMModel New(BOM e) => new(e);

    public Guid? Id => _entity.Id;
}
