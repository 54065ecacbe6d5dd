/*
 * Every code raised on the shared scan store goes to VerifyAsync. It records the code, checks that
 * a gate is chosen in settings, and asks the ticket service with the current direction. The
 * verdict or the error text fills IsVerified and Message. The gate number is read from settings at
 * each scan, so a new gate choice applies from the next scan on.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using TicketVerifierApp.Models;
using TicketVerifierApp.Services;

namespace TicketVerifierApp.ViewModels;

/// <summary>
/// Verifies each scanned code at the chosen gate, as entry or exit.
/// </summary>
public partial class MainViewModel : ObservableObject
{
    readonly ITicketService _ticketService;
    readonly ISettingsService _settings;

    /// <summary>
    /// Every InputType value in declaration order, to choose InputType from.
    /// </summary>
    public InputType[] InputTypes { get; } = Enum.GetValues<InputType>();

    [ObservableProperty]
    InputType inputType;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasResult))]
    string? scannedCode;

    /// <summary>
    /// False until the first scan, then true, since ScannedCode is only ever set to a scanned code.
    /// </summary>
    public bool HasResult => ScannedCode is not null;

    [ObservableProperty]
    bool isVerified;

    [ObservableProperty]
    string? message;

    [ObservableProperty]
    bool isBusy;

    /// <summary>
    /// Written by BindScreenWidthBehavior; the result icon is sized from it.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IconSize))]
    double screenWidth;

    /// <summary>
    /// A quarter of the screen width: a width of 400 gives 100.
    /// </summary>
    public double IconSize => ScreenWidth / 4;

    public MainViewModel(IScanResultStore scanResultStore, ITicketService ticketService, ISettingsService settings)
    {
        _ticketService = ticketService;
        _settings = settings;
        // Both this view model and the store are singletons, so the handler is subscribed once.
        scanResultStore.OnNewScan += async code => await VerifyAsync(code);
    }

    async Task VerifyAsync(string code)
    {
        // Set before the gate check, so the result shows even when no request is sent.
        ScannedCode = code;
        if (string.IsNullOrWhiteSpace(_settings.SelectedGateNumber))
        {
            IsVerified = false;
            Message = "Najpierw wybierz bramkę.";
            return;
        }

        IsBusy = true;
        try
        {
            // Uses the direction as it stands when the request starts.
            var response = await _ticketService.VerifyTicketAsync(code, _settings.SelectedGateNumber, InputType);
            IsVerified = response.IsVerified;
            Message = response.Message;
        }
        catch (Exception ex)
        {
            IsVerified = false;
            Message = ex.Message;
        }
        finally
        {
            IsBusy = false;
        }
    }

    [RelayCommand]
    Task OpenHistory() => Shell.Current.GoToAsync("HistoryPage");
}
