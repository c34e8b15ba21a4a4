using System;
using System.Collections.Generic;
using GalaSoft.MvvmLight;

namespace PridaRex.Entities
{
    /// <summary>
    /// Pasajero de una ruta del día: Sube es verdadero si aborda en la parada actual y falso si baja en ella.
    /// </summary>
    public class Pasajero : ObservableObject
    {
        private bool _selected;

        public long IdRutaCliente { get; set; }
        public long IdRutaDiaPunto { get; set; }
        public string NombreEstacion { get; set; }
        public string Nombre { get; set; }
        public bool Sube { get; set; }

        public bool Selected
        {
            get => _selected;
            set => Set(ref _selected, value);
        }
    }

    public class PasajerosEstacionGroup : List<Pasajero>
    {
        public long IdRutaDiaPunto { get; set; }
        public string NombreEstacion { get; set; }

        public PasajerosEstacionGroup(List<Pasajero> pasajeros) : base(pasajeros)
        {
        }
    }

    /// <summary>
    /// Registro de un pasajero que sube o baja, guardado en la cola hasta que el API lo acepta.
    /// </summary>
    public class PasajeroSubeBaja
    {
        public long IdRutaCliente { get; set; }
        public long IdRutaDiaPunto { get; set; }
        public DateTime Fecha { get; set; }
        public bool Subio { get; set; }
        public decimal Latitud { get; set; }
        public decimal Longitud { get; set; }
    }
}
