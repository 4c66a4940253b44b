/*
 * Bindable wrapper around a user entity; each editable field reads from the entity and writes
 * through SetProperty, while Id stays read-only.
 */
using Shared.Common.Entities;
using System;

namespace Shared.Common.Models
{
    public class UserModel : BaseEntityModel<User, UserModel>,
         IFactory<User, UserModel>
    {

        /// <summary>
        /// Wraps a new, empty User so a user can be created through the same model that edits
        /// existing ones.
        /// </summary>
        public UserModel() : this(new User())
        {
        }

        public UserModel(User user) : base(user)
        {
        }
        /// <summary>
        /// IFactory member that wraps an existing User entity.
        /// </summary>
        public static UserModel New(User e) => new(e);

        public Guid? Id => _entity.Id;
        public string Username { get => _entity.Username; set => SetProperty(_entity.Username, value, _entity, (u, n) => u.Username = n); }
        public string Name { get => _entity.Name; set => SetProperty(_entity.Name, value, _entity, (u, n) => u.Name = n); }

        public string Email { get => _entity.Email; set => SetProperty(_entity.Email, value, _entity, (u, n) => u.Email = n); }
        /// <summary>
        /// The given string is written to the entity exactly as received.
        /// </summary>
        public string Password { get => _entity.Password; set => SetProperty(_entity.Password, value, _entity, (u, n) => u.Password = n); }
        public string PinCode { get => _entity.PinCode; set => SetProperty(_entity.PinCode, value, _entity, (u, n) => u.PinCode = n); }
        public bool Active { get => _entity.Active; set => SetProperty(_entity.Active, value, _entity, (u, n) => u.Active = n); }
 
    }
}
