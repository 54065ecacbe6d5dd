// Stand-in for the popups of CommunityToolkit.Maui, which no registry here serves: only what the app calls.
// A popup is the view registered for its view model, wrapped in a page and pushed modally on the shell.
using CommunityToolkit.Maui.Views;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/dotnet/2022/maui/toolkit", "CommunityToolkit.Maui.Views")]

namespace CommunityToolkit.Maui
{
    public interface IPopupResult
    {
        bool WasDismissedByTappingOutsideOfPopup { get; }
    }

    public class PopupOptions
    {
        public bool CanBeDismissedByTappingOutsideOfPopup { get; set; } = true;
    }

    public interface IPopupService
    {
        Task<IPopupResult> ShowPopupAsync<TViewModel>(Shell shell, PopupOptions? options = null);
        Task ClosePopupAsync(Shell shell);
    }

    public class PopupService(IServiceProvider services) : IPopupService
    {
        internal static readonly Dictionary<Type, Type> Views = new();

        public async Task<IPopupResult> ShowPopupAsync<TViewModel>(Shell shell, PopupOptions? options = null)
        {
            var page = new PopupPage((View)services.GetRequiredService(Views[typeof(TViewModel)]),
                options?.CanBeDismissedByTappingOutsideOfPopup ?? true, shell.Navigation);
            await shell.Navigation.PushModalAsync(page, false);
            return await page.Result.Task;
        }

        public Task ClosePopupAsync(Shell shell) =>
            shell.Navigation.ModalStack.LastOrDefault() is PopupPage page ? page.CloseAsync(false) : Task.CompletedTask;
    }

    /// <summary>The page a shown popup lives in; the device taps outside it through TapOutsideAsync.</summary>
    public class PopupPage : ContentPage
    {
        internal readonly TaskCompletionSource<IPopupResult> Result = new();
        readonly INavigation _navigation;
        readonly bool _canBeDismissed;

        public PopupPage(View view, bool canBeDismissed, INavigation navigation)
        {
            Content = view;
            _canBeDismissed = canBeDismissed;
            _navigation = navigation;
        }

        public Task TapOutsideAsync() => _canBeDismissed ? CloseAsync(true) : Task.CompletedTask;

        internal async Task CloseAsync(bool dismissed)
        {
            await _navigation.PopModalAsync(false);
            Result.TrySetResult(new PopupResult(dismissed));
        }

        record PopupResult(bool WasDismissedByTappingOutsideOfPopup) : IPopupResult;
    }
}

namespace CommunityToolkit.Maui.Views
{
    /// <summary>
    /// In this stub Popup adds nothing to ContentView, unlike the toolkit's Popup, which has its
    /// own closing members.
    /// </summary>
    public class Popup : ContentView
    {
    }
}

namespace CommunityToolkit.Maui.Extensions
{
    public static class PopupExtensions
    {
        /// <summary>
        /// Registers only the popup service in this stub, unlike the toolkit's
        /// UseMauiCommunityToolkit, which also sets up its handlers and other services.
        /// </summary>
        public static MauiAppBuilder UseMauiCommunityToolkit(this MauiAppBuilder builder)
        {
            builder.Services.AddSingleton<IPopupService, PopupService>();
            return builder;
        }

        public static IServiceCollection AddTransientPopup<TView, TViewModel>(this IServiceCollection services)
            where TView : View where TViewModel : class
        {
            PopupService.Views[typeof(TViewModel)] = typeof(TView);
            return services.AddTransient<TView>().AddTransient<TViewModel>();
        }
    }
}
