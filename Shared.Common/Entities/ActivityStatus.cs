/*
 * Status entity whose only own member is the fixed Guid ActiveId.
 */
using Shared.Common.Generics;

namespace Shared.Common.Entities
{
    public class ActivityStatus : BaseDbEntity
    {
        public static readonly Guid ActiveId = new Guid("0B6C3A51-52E8-4E0B-9E0F-5A4C2B7D91A3");
    }
}
