/*
 * Links one EggGraderEquipment to a consumable Product by their keys.
 */
using Shared.Common.Generics;

namespace Shared.Common.Entities
{
    public class EggGraderEquipmentConsumable : BaseDbEntity
    {
        public Guid? EggGraderEquipmentId { get; set; }
        public Guid? ProductId { get; set; }

        public Product Product { get; set; }
    }
}
