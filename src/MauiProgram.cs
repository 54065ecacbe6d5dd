/*
 * Builds the MAUI app and its service container. Settings and the scan store are one instance each
 * for the app, the API services are made anew per request, and pages with their view models are
 * registered last. The built provider is then also put on App.ServiceProvider.
 */
using CommunityToolkit.Maui.Extensions;
using TicketVerifierApp.Handlers;
using TicketVerifierApp.Services;
using TicketVerifierApp.ViewModels;
using TicketVerifierApp.Views;

namespace TicketVerifierApp;

public static class MauiProgram
{
    public static MauiApp CreateMauiApp()
    {
        var builder = MauiApp.CreateBuilder();
        builder
            .UseMauiApp<App>()
            .UseMauiCommunityToolkit();

        builder.Services.AddSingleton<ISettingsService, SettingsService>();
        builder.Services.AddSingleton<IScanResultStore, ScanResultStore>();
        builder.Services.AddTransient<AuthHandler>();
        // AddHttpMessageHandler resolves AuthHandler from the container, which is why the line
        // above registers it, so every ApiClient request passes through it.
        builder.Services.AddHttpClient<IApiClient, ApiClient>().AddHttpMessageHandler<AuthHandler>();
        builder.Services.AddTransient<IAuthService, AuthService>();
        builder.Services.AddTransient<IGateService, GateService>();
        builder.Services.AddTransient<ITicketService, TicketService>();

        builder.Services.AddSingleton<AppShell>();
        builder.Services.AddSingleton<MainPage>();
        builder.Services.AddSingleton<MainViewModel>();
        builder.Services.AddSingleton<StatusBarViewModel>();
        builder.Services.AddTransient<HistoryPage>();
        // Each popup view is tied to its view model here, so IPopupService can open it by
        // view-model type, as LoginViewModel does for ApiConfigViewModel.
        builder.Services.AddTransientPopup<ApiConfigPage, ApiConfigViewModel>();
        builder.Services.AddTransientPopup<LoginPage, LoginViewModel>();
        builder.Services.AddTransientPopup<GateSelectionPage, GateSelectionViewModel>();

        var app = builder.Build();
        // Set before returning, so App.ServiceProvider is filled before the app starts.
        App.ServiceProvider = app.Services;
        return app;
    }
}
