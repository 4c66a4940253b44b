using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.Logging;
using Shared.Client.Hubs;
using Shared.Client.Interfaces;
using Shared.Interfaces;
using System.Reflection;

namespace Shared.Client.ApiClients;

/// <summary>
/// The SignalR connection to the API server's hub. <see cref="Hub"/> turns each <see cref="IApiHub"/> call into a hub
/// invocation of the same name; every <see cref="IApiHubClientAutoGen"/> method of the hub client is registered as a
/// client handler, those that return a value as client results.
/// </summary>
public class SignalRApiClient : IApiClient, IAsyncDisposable
{
    private readonly HubConnection _connection;
    private readonly ILogger<SignalRApiClient> _logger;

    public SignalRApiClient(Uri hubUrl, Guid terminalId, ILogger<SignalRApiClient> logger)
    {
        _logger = logger;
        _connection = new HubConnectionBuilder()
            .WithUrl(new UriBuilder(hubUrl) { Query = $"terminalId={terminalId}" }.Uri)
            .WithAutomaticReconnect()
            .Build();

        Hub = HubProxy.Create(_connection);
    }

    public bool IsConnected => _connection.State == HubConnectionState.Connected;

    public IApiHub Hub { get; }

    public IAsyncEnumerable<T> StreamAsync<T>(string methodName, CancellationToken cancellationToken, params object?[] args) =>
        _connection.StreamAsyncCore<T>(methodName, args, cancellationToken);

    /// <summary>Connects, trying again every <paramref name="retryDelay"/> until connected or cancelled.</summary>
    public async Task ConnectAsync(TimeSpan retryDelay, CancellationToken cancellationToken)
    {
        while (true)
        {
            try
            {
                await _connection.StartAsync(cancellationToken);
                _logger.LogInformation("Ligado ao servidor API");
                return;
            }
            catch (Exception ex) when (!cancellationToken.IsCancellationRequested)
            {
                _logger.LogWarning("Sem ligação ao servidor API ({Message}); nova tentativa em {Delay}", ex.Message, retryDelay);
                await Task.Delay(retryDelay, cancellationToken);
            }
        }
    }

    public ValueTask DisposeAsync() => _connection.DisposeAsync();

    /// <summary>Hands the API server's calls to <paramref name="hubClient"/>; call it before connecting.</summary>
    public void RegisterHubClient(BaseApiHubClient hubClient)
    {
        foreach (var method in typeof(IApiHubClientAutoGen).GetMethods())
        {
            var parameterTypes = method.GetParameters().Select(p => p.ParameterType).ToArray();
            if (method.ReturnType == typeof(Task))
            {
                _connection.On(method.Name, parameterTypes, args => (Task)method.Invoke(hubClient, args)!);
            }
            else
            {
                var resultProperty = method.ReturnType.GetProperty(nameof(Task<object>.Result))!;
                _connection.On(method.Name, parameterTypes, async (args, _) =>
                {
                    var task = (Task)method.Invoke(hubClient, args)!;
                    await task;
                    return resultProperty.GetValue(task);
                }, hubClient);
            }
        }
    }

    /// <summary>The <see cref="IApiHub"/> whose every call is the hub invocation of the same name.</summary>
    public class HubProxy : DispatchProxy
    {
        private static readonly MethodInfo InvokeTypedMethod = typeof(HubProxy).GetMethod(nameof(InvokeTyped), BindingFlags.NonPublic | BindingFlags.Instance)!;

        private HubConnection _connection = null!;

        public static IApiHub Create(HubConnection connection)
        {
            var proxy = Create<IApiHub, HubProxy>();
            ((HubProxy)(object)proxy)._connection = connection;
            return proxy;
        }

        protected override object? Invoke(MethodInfo? targetMethod, object?[]? args)
        {
            var method = targetMethod!;
            if (method.ReturnType == typeof(Task))
                return _connection.InvokeCoreAsync(method.Name, args ?? []);

            var resultType = method.ReturnType.GetGenericArguments()[0];
            return InvokeTypedMethod.MakeGenericMethod(resultType).Invoke(this, [method.Name, args ?? []]);
        }

        private async Task<T> InvokeTyped<T>(string methodName, object?[] args) =>
            (T)(await _connection.InvokeCoreAsync(methodName, typeof(T), args))!;
    }
}
