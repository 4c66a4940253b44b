/*
 * Bindable wrapper around a unit-of-measure category entity, with Id read-only and Name writes
 * sent through SetProperty to the entity.
 */
using Shared.Common.Entities;
using System;

namespace Shared.Common.Models
{
    public class UOMCategoryModel : BaseEntityModel<UOMCategory, UOMCategoryModel>,
         IFactory<UOMCategory, UOMCategoryModel>
    {

        /// <summary>
        /// Wraps a new, empty category entity.
        /// </summary>
        public UOMCategoryModel() : this(new UOMCategory())
        {
        }

        public UOMCategoryModel(UOMCategory uomCategory) : base(uomCategory)
        {
        }
        public static UOMCategoryModel New(UOMCategory e) => new(e);

        public Guid? Id => _entity.Id;
        public string Name { get => _entity.Name; set => SetProperty(_entity.Name, value, _entity, (u, n) => u.Name = n); }
    }
   
 
}
