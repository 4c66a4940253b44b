/*
 * Wraps grader equipment with its zone and a collection of consumable models built through the
 * IFactory overload of SyncCollection; no handlers are attached, so consumable edits do not bubble
 * up.
 */
using Shared.Common.Entities;
using System.Collections.ObjectModel;

namespace Shared.Common.Models;

public class EggGraderEquipmentModel : BaseEntityModel<EggGraderEquipment, EggGraderEquipmentModel>, IFactory<EggGraderEquipment, EggGraderEquipmentModel>
{
    public EggGraderEquipmentModel(EggGraderEquipment eggGraderEquipment) : base(eggGraderEquipment)
    {
        // A null consumable list is replaced by a new list that is not stored on the entity. The
        // collection is already initialised here even though it is declared below.
        SyncCollection(eggGraderEquipment.EggGraderEquipmentConsumables ?? [], EggGraderEquipmentConsumables);
    }

    public static EggGraderEquipmentModel New(EggGraderEquipment e) => new(e);

    public ObservableCollection<EggGraderEquipmentConsumableModel> EggGraderEquipmentConsumables { get; } = [];

    public int EggGraderZone => _entity.EggGraderZone;
}
