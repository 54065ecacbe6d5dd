/*
 * Edits the saved API address in a popup: the field starts from the current setting, and Save
 * trims it, saves it and closes the top popup.
 */
using CommunityToolkit.Maui;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using TicketVerifierApp.Services;

namespace TicketVerifierApp.ViewModels;

public partial class ApiConfigViewModel : ObservableObject
{
    readonly ISettingsService _settings;
    readonly IPopupService _popupService;

    [ObservableProperty]
    string? apiUrl;

    public ApiConfigViewModel(ISettingsService settings, IPopupService popupService)
    {
        _settings = settings;
        _popupService = popupService;
        ApiUrl = settings.ApiUrl;
    }

    [RelayCommand]
    async Task Save()
    {
        // A blank entry is kept as empty text, which ApiClient refuses when it builds an address.
        _settings.ApiUrl = ApiUrl?.Trim();
        await _settings.SaveAsync();
        await _popupService.ClosePopupAsync(Shell.Current);
    }
}
