/*
 * Egg grade with a Name and the fixed Guid AId for one grade.
 */
using Shared.Common.Generics;

namespace Shared.Common.Entities
{
    public class EggGrade : BaseDbEntity
    {
        public string Name { get; set; } = string.Empty;

        public static readonly Guid AId = new Guid("6E1F4B2A-8C3D-4F5E-9A7B-1C2D3E4F5A6B");
    }
}
