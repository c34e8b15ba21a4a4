// Part of the stand-in for the app's web API server and the places search service: the data it
// keeps in memory (read from seed.json or the state file at start) and the records it answers
// with, whose property names are those of the app's src/Entities.
using System.Text;

namespace Api;

public class Conductor
{
    public long Id { get; set; }
    public string Correo { get; set; }
    public string Password { get; set; }
    public string Nombres { get; set; }
    public string ApellidoPaterno { get; set; }
    public string ApellidoMaterno { get; set; }
    public string TelefonoMovil { get; set; }
    public DateTime FechaNacimiento { get; set; }
    public string Direccion { get; set; }
    public byte[] Foto { get; set; }
}

public class Parada
{
    public long IdRutaDiaPunto { get; set; }
    public string Nombre { get; set; }
    public string Direccion { get; set; }
    public double Latitud { get; set; }
    public double Longitud { get; set; }
    public TimeSpan Hora { get; set; }
    public string Foto { get; set; }
    public string Necesidades { get; set; }
}

/// <summary>Pasajero de una ruta del día: sube en la parada Sube y baja en la parada Baja.</summary>
public class PasajeroRuta
{
    public long IdRutaCliente { get; set; }
    public string Nombre { get; set; }
    public string Foto { get; set; }
    public long Sube { get; set; }
    public long Baja { get; set; }
    public bool Subio;
    public bool Bajo;
}

public enum Estatus { Pendiente, Iniciada, Finalizada }

public class RutaDia
{
    public long IdRutaDia { get; set; }
    public long IdConductor { get; set; }
    public string Nombre { get; set; }
    /// <summary>Días después del día en que arrancó el servidor.</summary>
    public int Dia { get; set; }
    public string Necesidades { get; set; }
    public List<Parada> Paradas { get; set; } = new();
    public List<PasajeroRuta> Pasajeros { get; set; } = new();
    public Estatus Estatus;
    /// <summary>Índice en Paradas de la parada actual mientras la ruta está iniciada.</summary>
    public int Actual;
}

public class Servicio
{
    public long IdServicioCorporativoTransporte { get; set; }
    public long IdConductor { get; set; }
    public long IdTransporte { get; set; }
    public long IdServicioCorporativo { get; set; }
    public string NombreServicio { get; set; }
    public int Dia { get; set; }
    public TimeSpan Inicio { get; set; }
    public TimeSpan Fin { get; set; }
    public string Tag { get; set; }
    public string NombreCliente { get; set; }
    public string TelefonoCliente { get; set; }
    public string TelefonoConductor { get; set; }
    public string DestinoDireccion { get; set; }
    public double? DestinoLatitud { get; set; }
    public double? DestinoLongitud { get; set; }
    public List<(int Id, ServicioCorporativoViaje Viaje)> Viajes = new();
}

public class NotificacionSeed
{
    public long IdNotificacion { get; set; }
    public int DiasAtras { get; set; }
    public string Titulo { get; set; }
    public string Mensaje { get; set; }
    public string Video { get; set; }
}

public class Lugar
{
    public string PlaceId { get; set; }
    public string Nombre { get; set; }
    public string Colonia { get; set; }
    public string Ciudad { get; set; }
    public double Latitud { get; set; }
    public double Longitud { get; set; }
    public string Descripcion => $"{Nombre}, {Colonia}, {Ciudad}";
}

public class Seed
{
    public List<Conductor> Conductores { get; set; } = new();
    public List<RutaDia> RutasDia { get; set; } = new();
    public List<Servicio> Servicios { get; set; } = new();
    public List<NotificacionSeed> Notificaciones { get; set; } = new();
    public List<Lugar> Lugares { get; set; } = new();
}

/// <summary>What the state file holds: the day the server started, its data and what it recorded since.</summary>
public class Estado
{
    public DateTime Hoy { get; set; }
    public Seed Datos { get; set; }
    public List<Calificacion> Calificaciones { get; set; } = new();
    public List<PasajeroSubeBaja> SubeBaja { get; set; } = new();
}

// What the app sends and reads (src/Entities).
public record RootObject(bool Error, string ErrorDescription, string ErrorDescriptionEn, object Result, int TotalPages = 0);
public record RutaDiaCardPunto(long IdRutaDiaPunto, string Nombre, string Direccion, double Latitud, double Longitud, TimeSpan Hora, string HoraString, string Foto, int Suben, int Bajan);
public record RutaDiaCard(long IdRutaDia, long IdServicioCorporativoTransporte, string Nombre, DateTime Fecha, string FechaString, string HoraInicioString,
    string HoraInicioAmPm, string InicioString, string FinString, RutaDiaCardPunto Origen, RutaDiaCardPunto Destino, List<RutaDiaCardPunto> Paradas, string Path);
public record Pasajero(long IdRutaCliente, long IdRutaDiaPunto, string NombreEstacion, string Nombre, bool Sube);
public record CalificacionPendiente(long IdRutaCliente, string Nombre, string Foto, string EstacionOrigen, string EstacionDestino);
public record Notificaciones(long IdNotificacion, string Titulo, DateTime Fecha);
public record Notificacion(long IdNotificacion, string Titulo, string Mensaje, DateTime Fecha, string Video);
public record TransporteServicio(long IdServicioCorporativoTransporte, long IdTransporte, long IdServicioCorporativo, string NombreServicio, string InicioString,
    string FinString, string Tag, string NombreCliente, string TelefonoCliente, string TelefonoConductor, string DestinoDireccion, double? DestinoLatitud, double? DestinoLongitud);
public record ProfileUser(string Nombres, string ApellidoPaterno, string ApellidoMaterno, string Correo, string TelefonoMovil, DateTime FechaNacimiento, string Direccion, byte[] Foto);
public record SignUpUser(int IdCliente, string Nombres, string ApellidoPaterno, string ApellidoMaterno, string Correo, string Password, string TelefonoMovil,
    DateTime? FechaNacimiento, string Direccion, byte[] Foto);
public record PasajeroSubeBaja(long IdRutaCliente, long IdRutaDiaPunto, DateTime Fecha, bool Subio, decimal Latitud, decimal Longitud);
public record ServicioCorporativoViaje(long IdServicioCorporativoTransporte, string Direccion, decimal DireccionLatitud, decimal DireccionLongitud,
    decimal DispositivoLatitud, decimal DispositivoLongitud, int NumeroPasajeros);
public record Calificacion(int Id, long IdRutaCliente, int Valor, string Comentarios, DateTime Fecha);

/// <summary>
/// Dates go and come as wall-clock ISO 8601 ("2026-12-13T07:00:00"): an offset sent by the app is
/// dropped, not converted, so a date saved reads back as the same day and time.
/// </summary>
public class FechaLocal : System.Text.Json.Serialization.JsonConverter<DateTime>
{
    public override DateTime Read(ref System.Text.Json.Utf8JsonReader r, Type t, System.Text.Json.JsonSerializerOptions o) =>
        DateTimeOffset.Parse(r.GetString(), System.Globalization.CultureInfo.InvariantCulture).DateTime;
    public override void Write(System.Text.Json.Utf8JsonWriter w, DateTime v, System.Text.Json.JsonSerializerOptions o) =>
        w.WriteStringValue(v.ToString("yyyy-MM-ddTHH:mm:ss.FFFFFFF", System.Globalization.CultureInfo.InvariantCulture));
}

public static class Formato
{
    static readonly string[] Dias = { "domingo", "lunes", "martes", "miércoles", "jueves", "viernes", "sábado" };
    static readonly string[] Meses = { "enero", "febrero", "marzo", "abril", "mayo", "junio", "julio", "agosto", "septiembre", "octubre", "noviembre", "diciembre" };

    /// <summary>"domingo 13 de diciembre": la clave con que la app agrupa las tarjetas por día.</summary>
    public static string Fecha(DateTime f) => $"{Dias[(int)f.DayOfWeek]} {f.Day} de {Meses[f.Month - 1]}";

    /// <summary>Hora en 12 horas ("07:30") y su "AM"/"PM".</summary>
    public static (string Hora, string AmPm) Hora12(TimeSpan h)
    {
        int hh = h.Hours % 12 == 0 ? 12 : h.Hours % 12;
        return ($"{hh:00}:{h.Minutes:00}", h.Hours < 12 ? "AM" : "PM");
    }

    /// <summary>Google's encoded polyline algorithm (precision 1e5) over the given points.</summary>
    public static string Polyline(IEnumerable<(double Lat, double Lng)> puntos)
    {
        var sb = new StringBuilder();
        long pLat = 0, pLng = 0;
        foreach (var (lat, lng) in puntos)
        {
            long eLat = (long)Math.Round(lat * 1e5), eLng = (long)Math.Round(lng * 1e5);
            Valor(eLat - pLat, sb);
            Valor(eLng - pLng, sb);
            pLat = eLat;
            pLng = eLng;
        }
        return sb.ToString();
    }

    static void Valor(long v, StringBuilder sb)
    {
        v = v < 0 ? ~(v << 1) : v << 1;
        while (v >= 0x20)
        {
            sb.Append((char)((0x20 | (v & 0x1f)) + 63));
            v >>= 5;
        }
        sb.Append((char)(v + 63));
    }

    /// <summary>Minúsculas y sin acentos, para buscar lugares sin importar mayúsculas ni acentos.</summary>
    public static string Plano(string s)
    {
        var sb = new StringBuilder();
        foreach (var c in (s ?? "").ToLowerInvariant())
            sb.Append(c switch { 'á' or 'à' or 'ä' => 'a', 'é' or 'è' or 'ë' => 'e', 'í' or 'ì' or 'ï' => 'i', 'ó' or 'ò' or 'ö' => 'o', 'ú' or 'ù' or 'ü' => 'u', 'ñ' => 'n', _ => c });
        return sb.ToString();
    }
}
