/*
 * Bindable wrapper around a unit-of-measure entity: getters read the entity directly and setters
 * send the new value through SetProperty onto it. Ids can be set alone, while the BaseUom and
 * Category setters keep each reference and its id in step.
 */
using Data.Entities.Enums;
using Shared.Common.Entities;
using System;

namespace Shared.Common.Models
{
    public class UOMModel : BaseEntityModel<UOM, UOMModel>,
         IFactory<UOM, UOMModel>
    {

        /// <summary>
        /// Starts from a new UOM entity when none is supplied.
        /// </summary>
        public UOMModel() : this(new UOM())
        {
        }

        public UOMModel(UOM uom) : base(uom)
        {
        }
        public static UOMModel New(UOM e) => new(e);

        public Guid? Id => _entity.Id;
        public UomType UomType { get => _entity.UomType; set => SetProperty(_entity.UomType, value, _entity, (u, n) => u.UomType = n); }


        public string Name { get => _entity.Name; set => SetProperty(_entity.Name, value, _entity, (u, n) => u.Name = n); }
        public string Abbreviation { get => _entity.Abbreviation; set => SetProperty(_entity.Abbreviation, value, _entity, (u, n) => u.Abbreviation = n); }
        /// <summary>
        /// Setting only the id leaves BaseUom holding whatever object it held before.
        /// </summary>
        public Guid? BaseUomId { get => _entity.BaseUomId; set => SetProperty(_entity.BaseUomId, value, _entity, (u, n) => u.BaseUomId = n); }
        public Guid? CategoryId { get => _entity.CategoryId; set => SetProperty(_entity.CategoryId, value, _entity, (u, n) => u.CategoryId = n); }
        public decimal Factor { get => _entity.Factor; set => SetProperty(_entity.Factor, value, _entity, (u, n) => u.Factor = n); }
        public bool IsReferenceUnit { get => _entity.IsReferenceUnit; set => SetProperty(_entity.IsReferenceUnit, value, _entity, (u, n) => u.IsReferenceUnit = n); }
        public bool Active { get => _entity.Active; set => SetProperty(_entity.Active, value, _entity, (u, n) => u.Active = n); }
        public bool IsSystemBaseUnit { get => _entity.IsSystemBaseUnit; set => SetProperty(_entity.IsSystemBaseUnit, value, _entity, (u, n) => u.IsSystemBaseUnit = n); }

        public UOM BaseUom { get =>_entity.BaseUom; 
            set {
                // Reference first, then id; assigning null clears both, because value?.Id yields
                // null.
                SetProperty(_entity.BaseUom, value, _entity, (u, n) => u.BaseUom = n);
                SetProperty(_entity.BaseUomId, value?.Id, _entity, (u, n) => u.BaseUomId = n);
            } 
        }
        public UOMCategory Category
        { get => _entity.Category;
            set
            {
                // Same pairing as BaseUom: the category object and CategoryId are written
                // together, so after this setter they always agree.
                SetProperty(_entity.Category, value, _entity, (u, n) => u.Category = n);
                SetProperty(_entity.CategoryId, value?.Id, _entity, (u, n) => u.CategoryId = n);
            }
        }

      
    }
   
 
}
