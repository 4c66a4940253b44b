/*
 * Checks a Document in a fixed order and returns the first failure as a ValidationResult with a
 * Portuguese message, or success when every check passes. A type or a series counts as present if
 * either the navigation object or its id is set, while the status needs the DocumentStatus object
 * itself. Lines and allocations are checked only for negative quantities, so zero passes.
 */
using Shared.Common.Entities;

namespace Shared.Common.Validators;

public class DocumentValidator
{
    public ValidationResult Validate(Document document)
    {
        // Accepts dates from the start of 2000 up to two days after the current local time, so a
        // document dated tomorrow passes.
        if (document.Date < new DateTime(2000, 1, 1) || document.Date > DateTime.Now.AddDays(2))
        {
            return ValidationResult.Fail("Data inválida");
        }

        if (document.DocumentType == null && !document.DocumentTypeId.HasValue)
        {
            return ValidationResult.Fail("Tipo de documento inválido ou vazio");
        }

        if (document.DocumentStatus == null)
        {
            return ValidationResult.Fail("Estado inválido ou vazio");
        }

        if (document.Series == null && !document.SeriesId.HasValue)
        {
            return ValidationResult.Fail("Série inválida ou vazia");
        }

        // Null line or allocation collections count as empty; failure messages name the line by
        // its LineNumber.
        foreach (var documentLine in document.DocumentLines ?? [])
        {
            if (documentLine.Quantity < 0)
            {
                return ValidationResult.Fail($"Linha {documentLine.LineNumber} - Quantidade inválida");
            }

            foreach (var documentLineAllocation in documentLine.DocumentLineAllocations ?? [])
            {
                if (documentLineAllocation.Quantity < 0)
                {
                    return ValidationResult.Fail($"Linha {documentLine.LineNumber} - Quantidade alocada inválida");
                }
            }
        }

        return ValidationResult.Success();
    }
}
