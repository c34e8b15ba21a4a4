/*
 * Two data shapes for corporate transport. TransporteServicio describes an assigned service with
 * its client and driver phone numbers and a destination. ServicioCorporativoViaje records a trip,
 * with the chosen address and the device position side by side and a passenger count.
 */
namespace PridaRex.Entities
{
    public class TransporteServicio
    {
        public long IdServicioCorporativoTransporte { get; set; }
        public long IdTransporte { get; set; }
        public long IdServicioCorporativo { get; set; }
        public string NombreServicio { get; set; }
        public string InicioString { get; set; }
        public string FinString { get; set; }
        public string Tag { get; set; }
        public string NombreCliente { get; set; }
        public string TelefonoCliente { get; set; }
        public string TelefonoConductor { get; set; }
        public string DestinoDireccion { get; set; }
        /// <summary>
        /// Nullable, so a service can have a destination address without coordinates.
        /// </summary>
        public double? DestinoLatitud { get; set; }
        public double? DestinoLongitud { get; set; }
    }

    public class ServicioCorporativoViaje
    {
        public long IdServicioCorporativoTransporte { get; set; }
        public string Direccion { get; set; }
        /// <summary>
        /// Decimal coordinates here, unlike the double coordinates in TransporteServicio.
        /// </summary>
        public decimal DireccionLatitud { get; set; }
        public decimal DireccionLongitud { get; set; }
        public decimal DispositivoLatitud { get; set; }
        public decimal DispositivoLongitud { get; set; }
        public int NumeroPasajeros { get; set; }
    }
}
