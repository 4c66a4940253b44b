/*
 * Read-only wrapper that exposes a consumable's Product. With no parameterless constructor, an
 * instance always wraps an existing entity, for instance through New when EggGraderEquipmentModel
 * syncs its consumables.
 */
using Shared.Common.Entities;

namespace Shared.Common.Models;

public class EggGraderEquipmentConsumableModel : BaseEntityModel<EggGraderEquipmentConsumable, EggGraderEquipmentConsumableModel>, IFactory<EggGraderEquipmentConsumable, EggGraderEquipmentConsumableModel>
{
    public EggGraderEquipmentConsumableModel(EggGraderEquipmentConsumable eggGraderEquipmentConsumable) : base(eggGraderEquipmentConsumable) { }

    public static EggGraderEquipmentConsumableModel New(EggGraderEquipmentConsumable e) => new(e);

    public Product Product => _entity.Product;
}
