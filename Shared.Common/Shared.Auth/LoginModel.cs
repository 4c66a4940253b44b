/*
 * Holds the username and password entered at login, each marked required for data-annotation
 * validation.
 */
#nullable disable
using System.ComponentModel.DataAnnotations;
using System.Security.Cryptography;

namespace Shared.Auth;

public class LoginModel
{
    [Required(ErrorMessage = "Username required")]
    public required string Username { get; set; }

    [Required(ErrorMessage = "Password required")]
    public required string Password { get; set; }

}
