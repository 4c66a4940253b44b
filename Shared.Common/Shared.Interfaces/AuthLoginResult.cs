/*
 * Pairs the signed-in user with the token issued at login.
 */
using Shared.Common.Entities;

namespace Shared.Interfaces
{
    public sealed record AuthLoginResult(User User, string Token);
}
