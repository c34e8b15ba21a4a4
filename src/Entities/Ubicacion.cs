namespace PridaRex.Entities
{
    /// <summary>
    /// Dirección elegida en la búsqueda, con sus coordenadas.
    /// </summary>
    public class Ubicacion
    {
        public string Direccion { get; set; }
        public double Latitud { get; set; }
        public double Longitud { get; set; }
    }

    /// <summary>
    /// Posición del teléfono que la app envía con el mensaje "UbicacionChanged".
    /// </summary>
    public class Punto
    {
        public double Latitud { get; set; }
        public double Longitud { get; set; }
    }
}
