/*
 * Contract for fetching from a URI, or posting an object to one, with the reply returned typed as
 * T.
 */
namespace TicketVerifierApp.Services
{
    public interface IApiClient
    {
        Task<T> GetAsync<T>(string uri);
        Task<T> PostAsync<T>(string uri, object data);
    }
}
