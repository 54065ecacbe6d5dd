namespace TicketVerifierApp.Services
{
    /// <summary>
    /// One for the app: the scanner hands each code to Raise.
    /// </summary>
    public class ScanResultStore : IScanResultStore
    {
        public event Action<string>? OnNewScan;
        public string? LastResult { get; set; }

        public void Raise(string data)
        {
            LastResult = data;
            OnNewScan?.Invoke(data);
        }
    }
}
