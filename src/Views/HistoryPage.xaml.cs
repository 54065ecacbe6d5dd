/*
 * Code-behind for a MAUI page whose content comes entirely from its XAML.
 */
using Microsoft.Maui.Controls;
using TicketVerifierApp.ViewModels;

namespace TicketVerifierApp.Views
{
    public partial class HistoryPage : ContentPage
    {
        public HistoryPage()
        {
            // Builds the controls declared in the page's XAML.
            InitializeComponent();
        }
    }
}
