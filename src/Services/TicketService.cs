/*
 * Posts a scanned code, the chosen gate number and the entry or exit direction to
 * api/tickets/verify and returns the server's verdict.
 */
using TicketVerifierApp.Models;

namespace TicketVerifierApp.Services
{
    public class TicketService : ITicketService
    {
        readonly IApiClient _apiClient;

        public TicketService(IApiClient apiClient)
        {
            _apiClient = apiClient;
        }

        public Task<VerifyTicketResponse> VerifyTicketAsync(string qrCode, string gateNumber, InputType inputType) =>
            _apiClient.PostAsync<VerifyTicketResponse>("api/tickets/verify", new { qrCode, gateNumber, inputType });
    }
}
