/*
 * Awaits a task and logs any exception it throws under the given context label, swallowing it
 * instead of rethrowing.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;

namespace Shared.Client.Wpf.ViewModels;

internal static class ProductionRunViewModelTaskExtensions
{
    public static async Task LogExceptions(this Task task, ILogger logger, string context)
    {
        try
        {
            await task;
        }
        catch (Exception ex)
        {
            // Cancellation exceptions are caught here too and logged as errors.
            logger.LogError(ex, "Unhandled exception in {Context}", context);
        }
    }
}
