using Microsoft.Extensions.DependencyInjection;

namespace Shared.DI.Infrastructure;

/// <summary>
/// The program's service provider, for the screens and dialogs that are not built by it. The program sets it once at start.
/// </summary>
public static class ServiceLocator
{
    private static IServiceProvider? _serviceProvider;

    public static void SetServiceProvider(IServiceProvider serviceProvider) => _serviceProvider = serviceProvider;

    public static T GetRequiredService<T>() where T : notnull =>
        (_serviceProvider ?? throw new InvalidOperationException("ServiceLocator: the service provider has not been set.")).GetRequiredService<T>();
}
