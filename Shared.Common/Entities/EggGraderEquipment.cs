/*
 * Equipment item on an EggGrader, placed in a numbered zone and listing its consumable products.
 */
using Shared.Common.Generics;

namespace Shared.Common.Entities
{
    public class EggGraderEquipment : BaseDbEntity
    {
        public Guid? EggGraderId { get; set; }
        public string Name { get; set; } = string.Empty;
        public int EggGraderZone { get; set; }

        public List<EggGraderEquipmentConsumable> EggGraderEquipmentConsumables { get; set; }
    }
}
