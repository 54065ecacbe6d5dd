/*
 * Contract that checks a QR code for a gate number and scan direction, returning a
 * VerifyTicketResponse.
 */
using TicketVerifierApp.Models;

namespace TicketVerifierApp.Services
{
    public interface ITicketService
    {
        Task<VerifyTicketResponse> VerifyTicketAsync(string qrCode, string gateNumber, InputType inputType);
    }
}
