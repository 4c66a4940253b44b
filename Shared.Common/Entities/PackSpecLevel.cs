/*
 * One level of a PackSpec, holding its list of materials.
 */
using Shared.Common.Generics;

namespace Shared.Common.Entities
{
    public class PackSpecLevel : BaseDbEntity
    {
        public Guid? PackSpecId { get; set; }

        public List<PackSpecMaterial> PackSpecMaterials { get; set; }
    }
}
