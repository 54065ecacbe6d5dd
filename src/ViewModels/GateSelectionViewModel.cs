/*
 * Lets the user pick a gate in a popup. The list is fetched when the view model is constructed.
 * Confirm writes the chosen gate's number and name to settings, saves them and closes the popup.
 */
using CommunityToolkit.Maui;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using TicketVerifierApp.Models;
using TicketVerifierApp.Services;

namespace TicketVerifierApp.ViewModels;

public partial class GateSelectionViewModel : ObservableObject
{
    readonly IGateService _gateService;
    readonly ISettingsService _settings;
    readonly IPopupService _popupService;

    [ObservableProperty]
    List<GateListResponse> gates = new();

    [ObservableProperty]
    GateListResponse? selectedGate;

    [ObservableProperty]
    bool isBusy;

    public GateSelectionViewModel(IGateService gateService, ISettingsService settings, IPopupService popupService)
    {
        _gateService = gateService;
        _settings = settings;
        _popupService = popupService;
        // The list loads as soon as the popup opens.
        RefreshCommand.Execute(null);
    }

    [RelayCommand]
    async Task Refresh()
    {
        // IsBusy stays true for the whole fetch and is reset in finally even when the call throws.
        IsBusy = true;
        try
        {
            Gates = await _gateService.GetOwnGatesAsync();
        }
        catch (Exception)
        {
            // A failed load leaves the list empty; "Odśwież listę" tries again.
            Gates = new();
        }
        finally
        {
            IsBusy = false;
        }
    }

    [RelayCommand]
    async Task Confirm()
    {
        // With nothing selected, Confirm does nothing and the popup stays open.
        if (SelectedGate is null)
            return;

        _settings.SelectedGateNumber = SelectedGate.GateNumber;
        _settings.SelectedGateName = SelectedGate.Name;
        // Saving also announces the change, so the status bar shows the new gate and turns green
        // once a user is also signed in.
        await _settings.SaveAsync();
        await _popupService.ClosePopupAsync(Shell.Current);
    }
}
