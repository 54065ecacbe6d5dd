/*
 * The server's verdict on one scanned code, shown by MainViewModel.
 */
namespace TicketVerifierApp.Models
{
    public class VerifyTicketResponse
    {
        public bool IsVerified { get; set; }
        public string Message { get; set; } = "";
    }
}
