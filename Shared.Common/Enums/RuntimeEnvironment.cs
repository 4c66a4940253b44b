namespace Shared.Common.Enums;

/// <summary>
/// Specifies the deployment environment for the application.
/// </summary>
public enum RuntimeEnvironment
{
    /// <summary>
    /// Development is the first member, so it is the default value.
    /// </summary>
    Development,
    Production
}
