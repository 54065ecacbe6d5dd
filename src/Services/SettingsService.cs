/*
 * Holds the app's five settings in memory and writes them to disk only when asked. Setters change
 * memory alone, so callers set the properties and then await SaveAsync, as the view models do.
 * LoadAsync replaces every value, setting all of them to null when no file exists. ClearAllAsync
 * wipes memory and the file together.
 */
using System.Text.Json;
using CommunityToolkit.Mvvm.Messaging;
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace TicketVerifierApp.Services
{
    /// <summary>
    /// Keeps the settings in a JSON file under the local application data folder. Each load, save
    /// and clear is announced on the messenger, so views showing settings can refresh.
    /// </summary>
    public class SettingsService : ISettingsService
    {
        /// <summary>
        /// The path is resolved once per instance; SpecialFolderOption.Create makes the base folder
        /// exist, and the app subfolder is made in SaveAsync.
        /// </summary>
        readonly string _path = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create),
            "TicketVerifierApp", "settings.json");

        public string? ApiUrl { get; set; }
        public string? JwtToken { get; set; }
        public string? SelectedGateNumber { get; set; }
        public string? SelectedGateName { get; set; }
        public string? LoggedInUserName { get; set; }

        public async Task LoadAsync()
        {
            // A missing file gives null, so every property below becomes null instead of keeping
            // an earlier value.
            var saved = File.Exists(_path)
                ? JsonSerializer.Deserialize<Settings>(await File.ReadAllTextAsync(_path))
                : null;
            ApiUrl = saved?.ApiUrl;
            JwtToken = saved?.JwtToken;
            SelectedGateNumber = saved?.SelectedGateNumber;
            SelectedGateName = saved?.SelectedGateName;
            LoggedInUserName = saved?.LoggedInUserName;
            Announce();
        }

        public async Task SaveAsync()
        {
            // The subfolder may not exist before the first save; CreateDirectory does nothing when
            // it already does.
            Directory.CreateDirectory(Path.GetDirectoryName(_path)!);
            await File.WriteAllTextAsync(_path, JsonSerializer.Serialize(
                new Settings(ApiUrl, JwtToken, SelectedGateNumber, SelectedGateName, LoggedInUserName)));
            Announce();
        }

        public Task ClearAllAsync()
        {
            ApiUrl = JwtToken = SelectedGateNumber = SelectedGateName = LoggedInUserName = null;
            if (File.Exists(_path))
                File.Delete(_path);
            Announce();
            return Task.CompletedTask;
        }

        void Announce() => WeakReferenceMessenger.Default.Send(new ValueChangedMessage<ISettingsService>(this));

        /// <summary>
        /// A private snapshot type, so the JSON file holds just these five values.
        /// </summary>
        record Settings(string? ApiUrl, string? JwtToken, string? SelectedGateNumber, string? SelectedGateName, string? LoggedInUserName);
    }
}
