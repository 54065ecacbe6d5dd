/*
 * Hosts the shell menu actions: choosing a gate, changing the API address and logging out, each of
 * which opens a popup through the popup service. A shared busy flag causes taps to be ignored
 * while any of these actions is still running. Each handler shows its own failure as an alert
 * instead of letting it escape the async void method. Changing the API and logging in repeat their
 * popup until the settings service reports a non-blank address or token.
 */
using CommunityToolkit.Maui;
using CommunityToolkit.Maui.Extensions;
using CommunityToolkit.Maui.Views;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using CommunityToolkit.Mvvm.Input;
using System.Threading.Tasks;
using TicketVerifierApp.Services;
using TicketVerifierApp.ViewModels;
using TicketVerifierApp.Views;
using Microsoft.Maui.Controls;
using System;
using Microsoft.Maui.Storage;

namespace TicketVerifierApp
{
    public partial class AppShell : Shell
    {
        readonly IPopupService _popupService;
        readonly ISettingsService _settingsService;

        /// <summary>
        /// Set at the start of each handler and cleared in its finally block, so a tap during a
        /// running action returns immediately.
        /// </summary>
        bool _isBusy;

        public AppShell(IPopupService popupService,
            ISettingsService settingsService)
        {
            _settingsService = settingsService;
            _popupService = popupService;

            InitializeComponent();

            // Names the pages as routes so other code can navigate to them by these strings.
            Routing.RegisterRoute("MainPage", typeof(MainPage));
            Routing.RegisterRoute("HistoryPage", typeof(HistoryPage));
        }

        private async void OnGateSelectionClicked(object? sender, EventArgs e)
        {
            if (_isBusy)
                return;

            try
            {
                _isBusy = true;

                // service injection for gate selection with _popupService
                await _popupService.ShowPopupAsync<GateSelectionViewModel>(Shell.Current);
            }
            catch (Exception ex)
            {
                await Shell.Current.DisplayAlert("Błąd", "Wystąpił błąd podczas wyboru bramki: " + ex.Message, "OK");
            }
            finally
            {
                _isBusy = false;
            }
        }

        private async void OnChangeApiClicked(object? sender, EventArgs e)
        {
            if (_isBusy)
                return;

            try
            {
                _isBusy = true;

                await ChangeApi();
            }
            catch (Exception ex)
            {
                await Shell.Current.DisplayAlert("Błąd", "Wystąpił błąd podczas zmiany API: " + ex.Message, "OK");
            }
            finally
            {
                _isBusy = false;
            }
        }

        private async Task ChangeApi()
        {
            // Settings are reloaded before every attempt. Each retry recurses, so repeated blank
            // entries keep reopening the popup with no limit on attempts.
            await _settingsService.LoadAsync();

            await _popupService.ShowPopupAsync<ApiConfigViewModel>(Shell.Current);

            if (string.IsNullOrWhiteSpace(_settingsService.ApiUrl)) // Jeżeli jednak nie wpisano to jeszcze raz!
                await ChangeApi();
        }

        private async void OnLogoutClicked(object? sender, EventArgs e)
        {
            if (_isBusy)
                return;

            try
            {
                _isBusy = true;

                // Order matters: settings are cleared first, then the user is sent back to
                // MainPage, and only then asked to log in again.
                await _settingsService.ClearAllAsync();
                await Shell.Current.GoToAsync("//MainPage");
                await Login();
            }
            catch (Exception ex)
            {
                await Shell.Current.DisplayAlert("Błąd", "Wystąpił błąd podczas wylogowywania: " + ex.Message, "OK");
            }
            finally
            {
                _isBusy = false;
            }
        }

        private async Task Login()
        {
            // Keeps the menu handlers blocked for the whole retry loop; clearing the flag is left
            // to the calling handler's finally block.
            _isBusy = true;

            await _settingsService.LoadAsync();

            await _popupService.ShowPopupAsync<LoginViewModel>(Shell.Current, new PopupOptions
            {
                CanBeDismissedByTappingOutsideOfPopup = false
            });

            if (string.IsNullOrWhiteSpace(_settingsService.JwtToken)) // Jeżeli jednak nie zalogowano to jeszcze raz!
                await Login();
        }
    }
}
