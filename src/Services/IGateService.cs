/*
 * Contract that asynchronously returns gates as a list of GateListResponse items.
 */
using TicketVerifierApp.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TicketVerifierApp.Services
{
    public interface IGateService
    {
        Task<List<GateListResponse>> GetOwnGatesAsync();
    }
}
