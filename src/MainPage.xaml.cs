/*
 * Page for scanning, bound to the single shared MainViewModel.
 */
using TicketVerifierApp.ViewModels;

namespace TicketVerifierApp;

public partial class MainPage : ContentPage
{
    public MainPage(MainViewModel vm)
    {
        InitializeComponent();
        BindingContext = vm;
    }
}
