/*
 * Vehicle record: license plate, model and color text, an optional registration date and model
 * year (both DateTime), seat and door counts, and an Active flag.
 */
using Shared.Common.Generics;

namespace Shared.Common.Entities
{
    public class Vehicle : BaseDbEntity
    {
        public string LicensePlate { get; set; } = string.Empty;
        public string Model { get; set; } = string.Empty;
        public DateTime? RegistrationDate { get; set; }
        public DateTime? ModelYear { get; set; }
        public string Color { get; set; } = string.Empty;
        public int NumberOfSeats { get; set; }
        public int NumberOfDoors { get; set; }
        public bool Active { get; set; }
    }
}
