/*
 * Contract that exchanges a username and password for a LoginResponse.
 */
using TicketVerifierApp.Models;

namespace TicketVerifierApp.Services
{
    public interface IAuthService
    {
        Task<LoginResponse> LoginAsync(string username, string password);
    }
}
