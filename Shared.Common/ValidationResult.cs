/*
 * Reports whether a check passed, with the reason used when it fails.
 */
namespace Shared.Common
{
    public record ValidationResult(bool IsValid, string Reason)
    {
        public static ValidationResult Success() => new(true, string.Empty);
        public static ValidationResult Fail(string reason) => new(false, reason);
    }
}
