/*
 * Popup view for editing the API address, bound to the ApiConfigViewModel it is given.
 */
using CommunityToolkit.Maui.Views;
using TicketVerifierApp.ViewModels;

namespace TicketVerifierApp.Views;

public partial class ApiConfigPage : Popup
{
    public ApiConfigPage(ApiConfigViewModel vm)
    {
        InitializeComponent();
        BindingContext = vm;
    }
}
