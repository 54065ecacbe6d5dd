/*
 * Community Toolkit popup whose XAML bindings resolve against the view model passed to its
 * constructor.
 */
using CommunityToolkit.Maui.Views;
using TicketVerifierApp.ViewModels;

namespace TicketVerifierApp.Views;

public partial class GateSelectionPage : Popup
{
    public GateSelectionPage(GateSelectionViewModel vm)
    {
        InitializeComponent();
        BindingContext = vm;
    }
}
