/*
 * Validates a unit of measure by always checking its name and abbreviation, then the fields that
 * depend on its type.
 */
using Shared.Common.Entities;
using Shared.Common.Enums;

namespace Shared.Common.Validators;

public class UomValidator
{
    public ValidationResult Validate(UOM uom)
    {
        if (string.IsNullOrWhiteSpace(uom.Name))
        {
            return ValidationResult.Fail("Nome inválido ou vazio");
        }
        
        if (string.IsNullOrWhiteSpace(uom.Abbreviation))
        {
            return ValidationResult.Fail("Abreviatura inválida ou vazia");
        }
        
        // A unit of type Reference needs a category and a conversion factor above zero. Any other
        // type needs a base unit instead, and its factor is not checked here.
        if (uom.UomType == UomTypeForReference.Reference)
        {
            if (uom.Category == null)
            {
                return ValidationResult.Fail("Categoria inválida ou vazia");
            }
            
            if (uom.Factor <= 0)
            {
                return ValidationResult.Fail("Fator de Conversão inválido ou vazio");
            }
        }
        else
        {
            if (uom.BaseUom == null)
            {
                return ValidationResult.Fail("Unidade Base inválida ou vazia");
            }
        }


        return ValidationResult.Success();
    }
}
