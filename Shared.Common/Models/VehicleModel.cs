/*
 * Bindable wrapper around a vehicle entity: each property reads the matching entity field, and its
 * setter routes the new value through SetProperty onto the entity, while Id stays read-only.
 */
using Shared.Common.Entities;
using System;

namespace Shared.Common.Models
{
    public class VehicleModel : BaseEntityModel<Vehicle, VehicleModel>,
         IFactory<Vehicle, VehicleModel>
    {

        /// <summary>
        /// Wraps a new Vehicle so a vehicle can be created through this model.
        /// </summary>
        public VehicleModel() : this(new Vehicle())
        {
        }

        public VehicleModel(Vehicle vehicle) : base(vehicle)
        {
        }
        public static VehicleModel New(Vehicle e) => new(e);

        public Guid? Id => _entity.Id;
        public string LicensePlate { get => _entity.LicensePlate; set => SetProperty(_entity.LicensePlate, value, _entity, (u, n) => u.LicensePlate = n); }
        public string Model { get => _entity.Model; set => SetProperty(_entity.Model, value, _entity, (u, n) => u.Model = n); }
        /// <summary>
        /// Both dates are nullable, so a vehicle may lack either.
        /// </summary>
        public DateTime? RegistrationDate { get => _entity.RegistrationDate; set => SetProperty(_entity.RegistrationDate, value, _entity, (u, n) => u.RegistrationDate = n); }
        /// <summary>
        /// The model year is held as a full DateTime, not as a bare year number.
        /// </summary>
        public DateTime? ModelYear { get => _entity.ModelYear; set => SetProperty(_entity.ModelYear, value, _entity, (u, n) => u.ModelYear = n); }
        public string Color { get => _entity.Color; set => SetProperty(_entity.Color, value, _entity, (u, n) => u.Color = n); }
        /// <summary>
        /// No range check happens here, so zero or negative counts reach the entity unchanged.
        /// </summary>
        public int NumberOfSeats { get => _entity.NumberOfSeats; set => SetProperty(_entity.NumberOfSeats, value, _entity, (u, n) => u.NumberOfSeats = n); }
        public int NumberOfDoors { get => _entity.NumberOfDoors; set => SetProperty(_entity.NumberOfDoors, value, _entity, (u, n) => u.NumberOfDoors = n); }
        public bool Active { get => _entity.Active; set => SetProperty(_entity.Active, value, _entity, (u, n) => u.Active = n); }

    }
   
 
}
