/*
 * Fetches the gate list from api/gates/own through IApiClient; GateSelectionViewModel shows it.
 */
using TicketVerifierApp.Models;

namespace TicketVerifierApp.Services
{
    public class GateService : IGateService
    {
        readonly IApiClient _apiClient;

        public GateService(IApiClient apiClient)
        {
            _apiClient = apiClient;
        }

        public Task<List<GateListResponse>> GetOwnGatesAsync() =>
            _apiClient.GetAsync<List<GateListResponse>>("api/gates/own");
    }
}
