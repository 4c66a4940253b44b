namespace Shared.Extensions;

/// <summary>
/// EndOfDay keeps the input's Kind. On the last representable day AddDays(1) throws
/// ArgumentOutOfRangeException.
/// </summary>
public static class DateTimeExtensions
{
    /// <summary>Último instante do dia (23:59:59.9999999).</summary>
    public static DateTime EndOfDay(this DateTime dateTime) => dateTime.Date.AddDays(1).AddTicks(-1);
}
