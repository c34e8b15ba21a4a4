/*
 * Holds one pending entry keyed by IdRutaCliente, with a person's name and photo and the origin
 * and destination station names.
 */
namespace PridaRex.Entities
{
    public class CalificacionPendiente
    {
        public long IdRutaCliente { get; set; }
        public string Nombre { get; set; }
        public string Foto { get; set; }
        public string EstacionOrigen { get; set; }
        public string EstacionDestino { get; set; }
    }
}
