/*
 * Scan direction, carried in JSON as the name IN or OUT rather than as a number.
 */
using System.Text.Json.Serialization;
namespace TicketVerifierApp.Models
{
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public enum InputType
    {
        IN,
        OUT
    }
}
