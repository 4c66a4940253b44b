using System.Reflection;

namespace Shared.Tests.Common;

/// <summary>
/// Fakes a service interface from a few lambdas, by method name; every other member throws <see cref="NotImplementedException"/>.
/// Note: default interface methods are proxied too, so a test of those writes its own small class.
/// </summary>
public class Fake<T> : DispatchProxy where T : class
{
    private Dictionary<string, Func<object?[], object?>> _members = [];

    public static T With(params (string Method, Func<object?[], object?> Body)[] members)
    {
        var fake = DispatchProxy.Create<T, Fake<T>>();
        ((Fake<T>)(object)fake)._members = members.ToDictionary(m => m.Method, m => m.Body);
        return fake;
    }

    protected override object? Invoke(MethodInfo? method, object?[]? args) =>
        _members.TryGetValue(method!.Name, out var body) ? body(args ?? []) : throw new NotImplementedException(method.Name);
}
