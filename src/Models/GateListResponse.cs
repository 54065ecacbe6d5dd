namespace TicketVerifierApp.Models
{
    public class GateListResponse
    {
        public string GateNumber { get; set; } = "";
        public string Name { get; set; } = "";

        /// <summary>
        /// The gate selection Picker shows this text.
        /// </summary>
        public override string ToString() => $"{GateNumber} - {Name}";
    }
}
