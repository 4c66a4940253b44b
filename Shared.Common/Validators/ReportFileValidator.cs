/*
 * Checks a report file name: it must not be blank, must start with a letter or digit, and may
 * contain only letters, digits, '-' and '_'.
 */
namespace Shared.Common.Validators;

public class ReportFileValidator
{
    public ValidationResult Validate(string name)
    {
        if (string.IsNullOrWhiteSpace(name))
        {
            return ValidationResult.Fail("Nome inválido ou vazio");
        }

        // char.IsLetterOrDigit accepts any Unicode letter or digit, not just ASCII, so a name such
        // as "relatório" passes, while spaces are rejected.
        if (!char.IsLetterOrDigit(name[0]))
        {
            return ValidationResult.Fail("Nome tem que começar com uma letra/numero");
        }
        
        foreach (var c in name)
        {
            if (!char.IsLetterOrDigit(c) && c != '-' && c != '_')
            {
                return ValidationResult.Fail("Nome só pode conter letras, números, '-' e '_'");
            }
        }
        
        return ValidationResult.Success();
    }
}
