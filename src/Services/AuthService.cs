/*
 * Posts the username and password as a JSON body to api/auth/login through IApiClient and returns
 * the token response.
 */
using TicketVerifierApp.Models;

namespace TicketVerifierApp.Services
{
    public class AuthService : IAuthService
    {
        readonly IApiClient _apiClient;

        public AuthService(IApiClient apiClient)
        {
            _apiClient = apiClient;
        }

        public Task<LoginResponse> LoginAsync(string username, string password) =>
            _apiClient.PostAsync<LoginResponse>("api/auth/login", new { username, password });
    }
}
