namespace TA.SW.Abstractions.Models.Software.Driver
{
    public class RutokenInfo
    {
        public string RutokenDriverVersion { get; set; }
    }
}
