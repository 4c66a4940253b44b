/*
 * Login contract offering username-and-password or PIN-code sign-in, each yielding an
 * AuthLoginResult.
 */
namespace Shared.Interfaces {
public interface IAuthService {
	Task<AuthLoginResult> Login (string username, string password);

	Task<AuthLoginResult> LoginWithPinCode (string pinCode);
}
}
