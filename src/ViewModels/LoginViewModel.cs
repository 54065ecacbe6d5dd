/*
 * Signs the user in from a popup. Login checks both fields, asks the server for a token, then
 * stores the token and user name, saves them and closes the popup. Any failure shows its message
 * instead. ChangeApi opens the API address popup on top, so a wrong server address can be fixed
 * before trying again.
 */
using CommunityToolkit.Maui;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using TicketVerifierApp.Services;

namespace TicketVerifierApp.ViewModels;

public partial class LoginViewModel : ObservableObject
{
    readonly IAuthService _authService;
    readonly ISettingsService _settings;
    readonly IPopupService _popupService;

    [ObservableProperty]
    string? username;

    [ObservableProperty]
    string? password;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasError))]
    string? errorMessage;

    /// <summary>
    /// True whenever ErrorMessage holds text; the attribute above raises it again on each message
    /// change.
    /// </summary>
    public bool HasError => !string.IsNullOrEmpty(ErrorMessage);

    public LoginViewModel(IAuthService authService, ISettingsService settings, IPopupService popupService)
    {
        _authService = authService;
        _settings = settings;
        _popupService = popupService;
    }

    [RelayCommand]
    async Task Login()
    {
        // Whitespace-only input counts as missing, and no request is sent.
        if (string.IsNullOrWhiteSpace(Username) || string.IsNullOrWhiteSpace(Password))
        {
            ErrorMessage = "Podaj nazwę użytkownika i hasło.";
            return;
        }

        try
        {
            var response = await _authService.LoginAsync(Username, Password);
            _settings.JwtToken = response.Token;
            _settings.LoggedInUserName = Username;
            // The popup closes only after the save succeeds; a failing save goes to the catch and
            // leaves the popup open with its message.
            await _settings.SaveAsync();
            await _popupService.ClosePopupAsync(Shell.Current);
        }
        catch (Exception ex)
        {
            ErrorMessage = ex.Message;
        }
    }

    [RelayCommand]
    Task ChangeApi() => _popupService.ShowPopupAsync<ApiConfigViewModel>(Shell.Current);
}
