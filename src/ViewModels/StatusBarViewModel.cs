using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using CommunityToolkit.Mvvm.Messaging.Messages;
using TicketVerifierApp.Services;

namespace TicketVerifierApp.ViewModels;

/// <summary>
/// Shows the signed-in user and the chosen gate; refreshed each time the settings are loaded, saved
/// or cleared. The colour tells whether the device is ready to scan (both are set).
/// </summary>
public partial class StatusBarViewModel : ObservableObject
{
    [ObservableProperty]
    string userDisplayName = "";

    [ObservableProperty]
    string gateDisplayName = "";

    [ObservableProperty]
    Color color = Colors.LightCoral;

    public StatusBarViewModel(ISettingsService settings)
    {
        Refresh(settings);
        WeakReferenceMessenger.Default.Register<StatusBarViewModel, ValueChangedMessage<ISettingsService>>(
            this, (vm, message) => vm.Refresh(message.Value));
    }

    void Refresh(ISettingsService settings)
    {
        UserDisplayName = settings.LoggedInUserName ?? "brak";
        GateDisplayName = settings.SelectedGateName ?? "brak";
        Color = string.IsNullOrWhiteSpace(settings.LoggedInUserName) || string.IsNullOrWhiteSpace(settings.SelectedGateName)
            ? Colors.LightCoral
            : Colors.LightGreen;
    }
}
