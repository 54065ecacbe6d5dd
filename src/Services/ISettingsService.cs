/*
 * Contract for app settings held as nullable properties: API address, JWT token, selected gate
 * number and name, and user name. They are persisted through SaveAsync, LoadAsync and
 * ClearAllAsync.
 */
namespace TicketVerifierApp.Services
{
    public interface ISettingsService
    {
        string? ApiUrl { get; set; }
        string? JwtToken { get; set; }
        string? SelectedGateNumber { get; set; }
        string? SelectedGateName { get; set; }
        string? LoggedInUserName { get; set; }
        Task SaveAsync();
        Task LoadAsync();
        Task ClearAllAsync();
    }
}
