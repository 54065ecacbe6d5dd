using System.Net;
using System.Net.Http.Json;
using System.Text.Json;

namespace TicketVerifierApp.Services
{
    /// <summary>
    /// Builds each address from the saved API address at call time and reads JSON with web defaults.
    /// A 401 that gets past AuthHandler is announced as "Unauthorized".
    /// </summary>
    public class ApiClient : IApiClient
    {
        readonly HttpClient _httpClient;
        readonly ISettingsService _settings;

        public ApiClient(HttpClient httpClient, ISettingsService settings)
        {
            _httpClient = httpClient;
            _settings = settings;
        }

        public async Task<T> GetAsync<T>(string uri) =>
            await ReadAsync<T>(await _httpClient.GetAsync(Address(uri)));

        public async Task<T> PostAsync<T>(string uri, object data) =>
            await ReadAsync<T>(await _httpClient.PostAsJsonAsync(Address(uri), data, JsonSerializerOptions.Web));

        Uri Address(string uri) => string.IsNullOrWhiteSpace(_settings.ApiUrl)
            ? throw new InvalidOperationException("Nie ustawiono adresu API.")
            : new(new Uri(_settings.ApiUrl.TrimEnd('/') + "/"), uri);

        async Task<T> ReadAsync<T>(HttpResponseMessage response)
        {
            if (response.StatusCode == HttpStatusCode.Unauthorized)
            {
                MessagingCenter.Send(this, "Unauthorized");
                throw new UnauthorizedAccessException("Sesja wygasła, zaloguj się ponownie.");
            }

            if (!response.IsSuccessStatusCode)
            {
                var error = await response.Content.ReadAsStringAsync();
                string? message = null;
                try
                {
                    message = JsonDocument.Parse(error).RootElement.GetProperty("message").GetString();
                }
                catch (Exception)
                {
                    // Not the server's error body: the status code tells what went wrong.
                }
                throw new HttpRequestException(message ?? $"Błąd serwera ({(int)response.StatusCode}).");
            }

            return (await response.Content.ReadFromJsonAsync<T>(JsonSerializerOptions.Web))!;
        }
    }
}
