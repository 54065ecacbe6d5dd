/*
 * Binds the status bar view to a StatusBarViewModel taken from the app's service provider.
 */
using Microsoft.Extensions.DependencyInjection;
using TicketVerifierApp.ViewModels;

namespace TicketVerifierApp.Views;

public partial class StatusBarView : ContentView
{
    public StatusBarView()
    {
        InitializeComponent();
        // GetRequiredService throws if no StatusBarViewModel is registered.
        BindingContext = App.ServiceProvider.GetRequiredService<StatusBarViewModel>();
    }
}
