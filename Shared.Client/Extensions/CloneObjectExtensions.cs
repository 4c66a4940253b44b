using CloneExtensions;

namespace Shared.Client.Extensions;

public static class CloneObjectExtensions
{
    /// <summary>A deep copy of the object, e.g. of an entity before it is sent to a service.</summary>
    public static T Clone<T>(this T source) => source.GetClone();
}
