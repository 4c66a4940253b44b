/*
 * Carries either a successful value or a list of coded errors, each optionally tied to a field, so
 * failures are reported without throwing.
 */
namespace Shared.Interfaces
{
    public sealed record ResultError(string Code, string Message, string? Field = null);

    public sealed class Result<T>
    {
        public bool Ok { get; init; }
        public T? Value { get; init; }
        public List<ResultError>? Errors { get; init; }

        public static Result<T> Success(T value) => new() { Ok = true, Value = value };
        /// <summary>
        /// Errors are copied into a new list; calling Fail with no arguments gives Ok false and an
        /// empty list.
        /// </summary>
        public static Result<T> Fail(params ResultError[] errors) => new() { Ok = false, Errors = [..errors] };
    }
}
