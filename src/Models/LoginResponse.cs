/*
 * Body of a successful login; LoginViewModel saves Token as the JWT.
 */
namespace TicketVerifierApp.Models
{
    public class LoginResponse
    {
        public string Token { get; set; } = "";
    }
}
