using System;

namespace PridaRex.Entities
{
    /// <summary>
    /// Renglón de la lista de notificaciones.
    /// </summary>
    public class Notificaciones
    {
        public long IdNotificacion { get; set; }
        public string Titulo { get; set; }
        public DateTime Fecha { get; set; }
    }

    /// <summary>
    /// Una notificación completa, cargada por su id; Video es la dirección de un video, si lo tiene.
    /// </summary>
    public class Notificacion
    {
        public long IdNotificacion { get; set; }
        public string Titulo { get; set; }
        public string Mensaje { get; set; }
        public DateTime Fecha { get; set; }
        public string Video { get; set; }
    }
}
