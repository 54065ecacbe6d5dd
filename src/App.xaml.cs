/*
 * Starts the app by resolving the shell from the static service provider, then loading settings
 * and steering the user to API setup, login or the main page, depending on which saved values are
 * blank. The shell field is shared by window creation, the startup sequence and the
 * unauthorized-message handler, which all use it as the popup host. Startup is fire-and-forget
 * from CreateWindow, so the window appears before settings finish loading. Startup failures that
 * cannot be recovered show an alert and then end the process.
 */
using CommunityToolkit.Maui;
using System;
using TicketVerifierApp.Services;

namespace TicketVerifierApp
{
    public partial class App : Application
    {
        readonly IPopupService _popupService;

        AppShell shell;

        /// <summary>
        /// Must be assigned before CreateWindow runs, because CreateWindow reads it without a null
        /// check; the null! default only suppresses nullable warnings.
        /// </summary>
        public static IServiceProvider ServiceProvider { get; set; } = null!;

        public App(IPopupService popupService)
        {
            _popupService = popupService;

            InitializeComponent();

            // Any ApiClient that sends "Unauthorized" brings the user back to MainPage and the login
            // popup, which tapping outside cannot close. Navigation is moved to the main thread
            // because the message may come from a background continuation.
            MessagingCenter.Subscribe<ApiClient>(this, "Unauthorized", async (sender) =>
            {
                await MainThread.InvokeOnMainThreadAsync(async () =>
                {
                    await Shell.Current.GoToAsync("//MainPage");
                    await _popupService.ShowPopupAsync<ViewModels.LoginViewModel>(shell, new PopupOptions { CanBeDismissedByTappingOutsideOfPopup = false });
                });
            });
        }

        protected override Window CreateWindow(IActivationState? activationState)
        {
            var splashPage = new ContentPage
            {
                Content = new ActivityIndicator
                {
                    IsRunning = true,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center,
                }
            };

            // Kept in a field because the unauthorized handler and the startup popups use it as
            // their host page.
            shell = ServiceProvider.GetRequiredService<AppShell>();
            var window = new Window(shell);

            // Not awaited: the window is returned at once while the startup sequence continues on
            // its own and handles its own exceptions.
            InitializeAppAsync(window);

            return window;
        }

        public async void InitializeAppAsync(Window window)
        {
            try
            {
                // Null here means either no provider or no registered settings service, and both
                // cases end the app through ShowFatalErrorAsync.
                var settings = ServiceProvider?.GetService<ISettingsService>();
                if (settings is null)
                {
                    await ShowFatalErrorAsync("Błąd inicjalizacji", "Nie można załadować ustawień.");
                    return;
                }
                await settings.LoadAsync();

                // Points both the window and the application at the shell when either has no page,
                // before any popup or navigation needs one.
                if (window?.Page is null || MainPage is null)
                {
                    window.Page = shell;
                    MainPage = shell;
                }

                // Popups and navigation go through the dispatcher so they run on the UI thread
                // once the settings load has finished.
                await Application.Current!.Dispatcher.DispatchAsync(async () =>
                {
                    if (string.IsNullOrWhiteSpace(settings.ApiUrl))
                    {
                        await _popupService.ShowPopupAsync<ViewModels.ApiConfigViewModel>(shell, new PopupOptions
                        {
                            CanBeDismissedByTappingOutsideOfPopup = false
                        });

                        // Once the popup is closed, the whole sequence runs again, starting with
                        // reloading settings, so the token check follows the saved address.
                        InitializeAppAsync(window);
                    }
                    else if (string.IsNullOrWhiteSpace(settings.JwtToken))
                    {
                        var result = await _popupService.ShowPopupAsync<ViewModels.LoginViewModel>(shell, new PopupOptions
                        {
                            CanBeDismissedByTappingOutsideOfPopup = false
                        });

                        // Restarts the sequence only when the result reports a tap-outside
                        // dismissal; any other close ends startup here without navigating.
                        if (result.WasDismissedByTappingOutsideOfPopup)
                        {
                            InitializeAppAsync(window);
                        }
                    }
                    else
                    {
                        await Shell.Current.GoToAsync("//MainPage");
                    }
                });
            }
            catch (Exception ex)
            {
                // Any exception from loading, popups or navigation ends in the same fatal path.
                await ShowFatalErrorAsync("Błąd krytyczny", $"Nie można uruchomić aplikacji: {ex.Message}");
            }
        }

        /// <summary>
        /// Waits until the user closes the alert, then kills the current process, so no caller
        /// continues after it.
        /// </summary>
        private async Task ShowFatalErrorAsync(string title, string message)
        {
            await (MainPage ?? shell).DisplayAlert(title, message, "Zamknij");
            System.Diagnostics.Process.GetCurrentProcess().Kill();
        }
    }
}
