/*
 * Contract for publishing scanned text through Raise to OnNewScan subscribers, alongside a
 * settable LastResult.
 */
namespace TicketVerifierApp.Services
{
    public interface IScanResultStore
    {
        event Action<string>? OnNewScan;
        string? LastResult { get; set; }
        void Raise(string data);
    }
}
