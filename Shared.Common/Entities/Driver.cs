/*
 * Driver with a name and optional links to an employee and a vehicle.
 */
using Shared.Common.Generics;

namespace Shared.Common.Entities
{
    public class Driver : BaseDbEntity
    {
        public string Name { get; set; } = string.Empty;
        public Guid? EmployeeId { get; set; }
        public Guid? VehicleId { get; set; }
    }
}
