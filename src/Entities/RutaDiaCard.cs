/*
 * Display data for the route list. There is one card per route day or corporate service, with its
 * origin, destination and stops as points. Each point carries an address, coordinates, a time, a
 * photo and boarding and alighting counts. A list subclass adds a Heading so cards can be shown
 * grouped.
 */
using System;
using System.Collections.Generic;

namespace PridaRex.Entities
{
    /// <summary>
    /// Tarjeta de una ruta del día (IdRutaDia &gt; 0) o de un servicio corporativo (IdRutaDia 0).
    /// </summary>
    public class RutaDiaCard
    {
        public long IdRutaDia { get; set; }
        public long IdServicioCorporativoTransporte { get; set; }
        public string Nombre { get; set; }
        public DateTime Fecha { get; set; }
        public string FechaString { get; set; }
        public string HoraInicioString { get; set; }
        public string HoraInicioAmPm { get; set; }
        public string InicioString { get; set; }
        public string FinString { get; set; }
        public RutaDiaCardPunto Origen { get; set; }
        public RutaDiaCardPunto Destino { get; set; }
        /// <summary>
        /// Starts as an empty list rather than null, so a card with no stops can be enumerated
        /// without a null check.
        /// </summary>
        public List<RutaDiaCardPunto> Paradas { get; set; } = new List<RutaDiaCardPunto>();
        public string Path { get; set; }
    }

    public class RutaDiaCardPunto
    {
        public long IdRutaDiaPunto { get; set; }
        public string Nombre { get; set; }
        public string Direccion { get; set; }
        public double Latitud { get; set; }
        public double Longitud { get; set; }
        public TimeSpan Hora { get; set; }
        public string HoraString { get; set; }
        public string Foto { get; set; }
        /// <summary>
        /// Counts of passengers boarding and alighting at this point, for display on the card.
        /// </summary>
        public int Suben { get; set; }
        public int Bajan { get; set; }
    }

    public class RutaDiaCardGroup : List<RutaDiaCard>
    {
        public string Heading { get; set; }

        /// <summary>
        /// The base List constructor copies the given cards into the group, so later changes to the
        /// source list do not affect it. A null list throws ArgumentNullException.
        /// </summary>
        public RutaDiaCardGroup(List<RutaDiaCard> rutas) : base(rutas)
        {
        }
    }
}
