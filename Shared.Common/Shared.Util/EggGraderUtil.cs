using Shared.Common.Entities;

namespace Shared.Util;

/// <summary>
/// Paths are built with nameof, so renaming a navigation property updates them; a nested path joins
/// each step with a dot.
/// </summary>
public static class EggGraderUtil
{
    /// <summary>What the screens read of an egg grader: its locations, lane groups, laying houses and equipments with their consumables.</summary>
    public static string[] EditIncludes =>
    [
        nameof(EggGrader.PackingCenterLocation),
        nameof(EggGrader.VirtualLocation),
        nameof(EggGrader.LaneGroups),
        nameof(EggGrader.LayingHouses),
        nameof(EggGrader.EggGraderEquipments),
        $"{nameof(EggGrader.EggGraderEquipments)}.{nameof(EggGraderEquipment.EggGraderEquipmentConsumables)}",
        $"{nameof(EggGrader.EggGraderEquipments)}.{nameof(EggGraderEquipment.EggGraderEquipmentConsumables)}.{nameof(EggGraderEquipmentConsumable.Product)}",
    ];
}
