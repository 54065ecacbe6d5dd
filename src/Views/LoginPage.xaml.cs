/*
 * Shows the login view, bound to a LoginViewModel handed in by whoever creates it.
 */
using TicketVerifierApp.ViewModels;

namespace TicketVerifierApp.Views;

public partial class LoginPage : ContentView
{
    public LoginPage(LoginViewModel vm)
    {
        InitializeComponent();
        BindingContext = vm;
    }
}
