// Stands in for the app's web API server (POST Token and the api/ controllers that src/Models call)
// and for the places search service (maps/api/place/autocomplete/json and details/json), rebuilt
// small: state in memory, seeded at start from seed.json beside the program (or --seed PATH), every
// answer computed from that state and the request. With --state PATH the state is kept in that
// file: written after each change, and read at start instead of the seed when it was written the
// same day. Listens on http://127.0.0.1:5080 unless --urls, ASPNETCORE_URLS or PRIDAREX_API_PORT
// say otherwise; it refuses any address that is not loopback.
//
// Rules of this stand-in:
// - A token comes from POST Token and names its driver; every api/ call but SignUpConductorApi and
//   RecoverPasswordApi (the app sends them signed out) needs it, else 401.
// - Route days are dated relative to the day the server starts (seed "Dia": days after it). A
//   driver may have one started route day at a time. Finished route days stay in the route list.
// - Route day 0, in every call that names a route day (idRutaDia), is the calling driver's started
//   route day; with none started the answer is "No hay una ruta iniciada.".
// - PasajerosApi at stop S: a passenger not yet reported leaving whose leaving stop is S or before
//   it is listed under the leaving stop with Sube false; otherwise a passenger not yet reported
//   boarding whose boarding stop is S or before it is listed under the boarding stop with Sube true.
//   Everyone else (later stops, on board between stops, done) is left out.
// - When a route day's last stop is left, all its passengers become ratings pending until rated.
using System.Globalization;
using System.Security.Cryptography;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;
using Api;

var builder = WebApplication.CreateBuilder(args);
builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
var urls = builder.Configuration["urls"];
if (string.IsNullOrWhiteSpace(urls))
    builder.WebHost.UseUrls($"http://127.0.0.1:{Environment.GetEnvironmentVariable("PRIDAREX_API_PORT") ?? "5080"}");
else if (urls.Split(';', StringSplitOptions.RemoveEmptyEntries).Any(u => !Uri.TryCreate(u, UriKind.Absolute, out var uri) || !uri.IsLoopback))
{
    Console.Error.WriteLine($"Only loopback addresses are allowed: {urls}");
    return 1;
}

var json = new JsonSerializerOptions
{
    PropertyNamingPolicy = null,
    PropertyNameCaseInsensitive = true,
    DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
    NumberHandling = JsonNumberHandling.AllowReadingFromString,
    Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
    Converters = { new FechaLocal() },
    IncludeFields = true,
};
var seedPath = builder.Configuration["seed"] ?? Path.Combine(AppContext.BaseDirectory, "seed.json");
var hoy = DateTime.SpecifyKind(DateTime.Today, DateTimeKind.Unspecified);
var estadoPath = builder.Configuration["state"];
var estado = estadoPath != null && File.Exists(estadoPath) ? JsonSerializer.Deserialize<Estado>(File.ReadAllText(estadoPath), json) : null;
if (estado?.Hoy != hoy)
    estado = new Estado { Hoy = hoy, Datos = JsonSerializer.Deserialize<Seed>(File.ReadAllText(seedPath), json) };
var (datos, calificaciones, subeBaja) = (estado.Datos, estado.Calificaciones, estado.SubeBaja);
if (datos.RutasDia.Any(r => r.Paradas.Count < 2))
    throw new InvalidDataException("Every route day needs two stops or more.");
var tokens = new Dictionary<string, (long Conductor, DateTime Expira)>();
var candado = new object();

var app = builder.Build();

RootObject Ok(object result, int paginas = 0) => new(false, null, null, result, paginas);
RootObject Err(string es, string en) => new(true, es, en, null);
IResult J(object o, int status = 200) => Results.Json(o, json, statusCode: status);
string Q(HttpContext c, string k) => c.Request.Query[k].ToString();
long L(HttpContext c, string k) => long.TryParse(Q(c, k), NumberStyles.Integer, CultureInfo.InvariantCulture, out var v) ? v : 0;
bool Num(string s, out double v) =>
    double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out v) || double.TryParse(s, NumberStyles.Float, CultureInfo.CurrentCulture, out v)
    || double.TryParse(s?.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out v);
string TokenDe(HttpContext c)
{
    var h = c.Request.Headers.Authorization.ToString();
    return h.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? h[7..].Trim() : "";
}
async Task<T> Cuerpo<T>(HttpContext c)
{
    try { return await JsonSerializer.DeserializeAsync<T>(c.Request.Body, json); }
    catch (JsonException) { return default; }
}

// Writes the state file, if there is one, after a call that may change the state (under the lock).
RootObject Guardado(HttpContext c, RootObject r)
{
    if (estadoPath != null && !HttpMethods.IsGet(c.Request.Method))
    {
        File.WriteAllText(estadoPath + ".tmp", JsonSerializer.Serialize(estado, json));
        File.Move(estadoPath + ".tmp", estadoPath, true);
    }
    return r;
}

// Runs f for the driver that the bearer token names, under the state lock; 401 without a valid token.
IResult Api(HttpContext c, Func<Conductor, RootObject> f)
{
    lock (candado)
    {
        var d = tokens.TryGetValue(TokenDe(c), out var s) && s.Expira > DateTime.UtcNow ? datos.Conductores.FirstOrDefault(x => x.Id == s.Conductor) : null;
        if (d == null)
            return J(Err("Sesión no válida, inicie sesión de nuevo.", "Invalid session, please sign in again."), 401);
        return J(Guardado(c, f(d)));
    }
}
IResult Publico(HttpContext c, Func<RootObject> f) { lock (candado) return J(Guardado(c, f())); }

// The driver's route day that the request's idRutaDia names; 0 names the driver's started one.
RutaDia Ruta(Conductor d, HttpContext c)
{
    var id = L(c, "idRutaDia");
    return datos.RutasDia.FirstOrDefault(r => r.IdConductor == d.Id && (id == 0 ? r.Estatus == Estatus.Iniciada : r.IdRutaDia == id));
}
RootObject SinRuta(HttpContext c) =>
    L(c, "idRutaDia") == 0 ? Err("No hay una ruta iniciada.", "There is no started route.") : Err("La ruta no existe.", "The route does not exist.");
string Hora(TimeSpan h) { var (hh, ampm) = Formato.Hora12(h); return $"{hh} {ampm}"; }
RutaDiaCardPunto Punto(RutaDia r, Parada p) => new(p.IdRutaDiaPunto, p.Nombre, p.Direccion, p.Latitud, p.Longitud, p.Hora, Hora(p.Hora), p.Foto,
    r.Pasajeros.Count(x => x.Sube == p.IdRutaDiaPunto), r.Pasajeros.Count(x => x.Baja == p.IdRutaDiaPunto));
RutaDiaCard Tarjeta(RutaDia r)
{
    var paradas = r.Paradas.Select(p => Punto(r, p)).ToList();
    var fecha = hoy.AddDays(r.Dia).Add(r.Paradas[0].Hora);
    var (hora, ampm) = Formato.Hora12(r.Paradas[0].Hora);
    return new(r.IdRutaDia, 0, r.Nombre, fecha, Formato.Fecha(fecha), hora, ampm, Hora(r.Paradas[0].Hora), Hora(r.Paradas[^1].Hora),
        paradas[0], paradas[^1], paradas, Formato.Polyline(r.Paradas.Select(p => (p.Latitud, p.Longitud))));
}
RutaDiaCard TarjetaServicio(Servicio s)
{
    var fecha = hoy.AddDays(s.Dia).Add(s.Inicio);
    var (hora, ampm) = Formato.Hora12(s.Inicio);
    return new(0, s.IdServicioCorporativoTransporte, s.NombreServicio, fecha, Formato.Fecha(fecha), hora, ampm, Hora(s.Inicio), Hora(s.Fin), null, null, new(), null);
}
IEnumerable<CalificacionPendiente> Pendientes(Conductor d) =>
    from r in datos.RutasDia where r.IdConductor == d.Id && r.Estatus == Estatus.Finalizada
    from p in r.Pasajeros where !calificaciones.Any(c => c.IdRutaCliente == p.IdRutaCliente)
    select new CalificacionPendiente(p.IdRutaCliente, p.Nombre, p.Foto, r.Paradas.First(x => x.IdRutaDiaPunto == p.Sube).Nombre,
        r.Paradas.First(x => x.IdRutaDiaPunto == p.Baja).Nombre);

app.MapGet("/", () => J(new { Servicio = "PridaRex API stand-in", Estado = "OK", Hoy = hoy }));

// ---- Session ----
app.MapPost("Token", async (HttpContext c) =>
{
    IResult Falla(string error, string texto) => J(new Dictionary<string, string> { ["error"] = error, ["error_description"] = texto }, 400);
    if (!c.Request.HasFormContentType)
        return Falla("invalid_request", "Se esperaba un formulario.");
    var f = await c.Request.ReadFormAsync();
    if (f["grant_type"] != "password")
        return Falla("unsupported_grant_type", "grant_type debe ser password.");
    lock (candado)
    {
        var d = datos.Conductores.FirstOrDefault(x => string.Equals(x.Correo, f["username"], StringComparison.OrdinalIgnoreCase) && x.Password == f["password"]);
        if (d == null)
            return Falla("invalid_grant", "El usuario o la contraseña son incorrectos.");
        var token = Convert.ToHexString(RandomNumberGenerator.GetBytes(32));
        var ahora = DateTime.UtcNow;
        tokens[token] = (d.Id, ahora.AddDays(14));
        return J(new Dictionary<string, object>
        {
            ["access_token"] = token, ["token_type"] = "bearer", ["expires_in"] = (int)TimeSpan.FromDays(14).TotalSeconds,
            ["userName"] = d.Correo, [".issued"] = ahora.ToString("o"), [".expires"] = ahora.AddDays(14).ToString("o"),
        });
    }
});

app.MapPost("api/LogOutApi", (HttpContext c) => Api(c, d => Ok(tokens.Remove(TokenDe(c)))));

app.MapPost("api/SignUpConductorApi", async (HttpContext c) =>
{
    var u = await Cuerpo<SignUpUser>(c);
    return Publico(c, () =>
    {
        if (u == null || string.IsNullOrWhiteSpace(u.Correo) || string.IsNullOrWhiteSpace(u.Password) || string.IsNullOrWhiteSpace(u.Nombres))
            return Err("El nombre, el correo y la contraseña son obligatorios.", "The name, e-mail and password are required.");
        if (datos.Conductores.Any(x => string.Equals(x.Correo, u.Correo.Trim(), StringComparison.OrdinalIgnoreCase)))
            return Err("El correo ya está registrado.", "The e-mail is already registered.");
        var d = new Conductor
        {
            Id = datos.Conductores.Max(x => x.Id) + 1, Correo = u.Correo.Trim(), Password = u.Password, Nombres = u.Nombres, ApellidoPaterno = u.ApellidoPaterno,
            ApellidoMaterno = u.ApellidoMaterno, TelefonoMovil = u.TelefonoMovil, FechaNacimiento = u.FechaNacimiento ?? default, Direccion = u.Direccion, Foto = u.Foto,
        };
        datos.Conductores.Add(d);
        return Ok((int)d.Id);
    });
});

app.MapPost("api/RecoverPasswordApi", (HttpContext c) => Publico(c, () =>
    datos.Conductores.Any(x => string.Equals(x.Correo, Q(c, "correo").Trim(), StringComparison.OrdinalIgnoreCase))
        ? Ok(true) : Err("No existe un conductor con ese correo.", "There is no driver with that e-mail.")));

// The new password comes as the JSON body (a string), never in the URL.
app.MapPost("api/ChangePasswordApi", async (HttpContext c) =>
{
    var password = await Cuerpo<string>(c);
    return Api(c, d =>
    {
        if (string.IsNullOrWhiteSpace(password))
            return Err("La contraseña no puede quedar vacía.", "The password cannot be empty.");
        d.Password = password;
        return Ok(true);
    });
});

app.MapGet("api/ProfileApi", (HttpContext c) => Api(c, d =>
    Ok(new ProfileUser(d.Nombres, d.ApellidoPaterno, d.ApellidoMaterno, d.Correo, d.TelefonoMovil, d.FechaNacimiento, d.Direccion, d.Foto))));

app.MapPost("api/ProfileApi", async (HttpContext c) =>
{
    var u = await Cuerpo<ProfileUser>(c);
    return Api(c, d =>
    {
        if (u == null || string.IsNullOrWhiteSpace(u.Nombres) || string.IsNullOrWhiteSpace(u.Correo))
            return Err("El nombre y el correo son obligatorios.", "The name and e-mail are required.");
        if (datos.Conductores.Any(x => x != d && string.Equals(x.Correo, u.Correo.Trim(), StringComparison.OrdinalIgnoreCase)))
            return Err("El correo ya está registrado.", "The e-mail is already registered.");
        (d.Nombres, d.ApellidoPaterno, d.ApellidoMaterno, d.Correo, d.TelefonoMovil, d.FechaNacimiento, d.Direccion, d.Foto) =
            (u.Nombres, u.ApellidoPaterno, u.ApellidoMaterno, u.Correo.Trim(), u.TelefonoMovil, u.FechaNacimiento, u.Direccion, u.Foto);
        return Ok(d.Id);
    });
});

// ---- Routes and stops ----
app.MapPost("api/RutasConductorApi", (HttpContext c) => Api(c, d =>
    Ok(datos.RutasDia.Where(r => r.IdConductor == d.Id).Select(Tarjeta)
        .Concat(datos.Servicios.Where(s => s.IdConductor == d.Id).Select(TarjetaServicio)).OrderBy(x => x.Fecha).ToList())));

app.MapPut("api/RutaApi", (HttpContext c) => Api(c, d =>
{
    var r = Ruta(d, c);
    if (r == null) return SinRuta(c);
    if (L(c, "idEstatus") != 215) return Err("Estatus no válido.", "Invalid status.");
    if (r.Estatus == Estatus.Finalizada) return Err("La ruta ya finalizó.", "The route has already finished.");
    var otra = datos.RutasDia.FirstOrDefault(x => x.IdConductor == d.Id && x.Estatus == Estatus.Iniciada && x != r);
    if (otra != null) return Err($"Ya hay una ruta iniciada: {otra.Nombre}.", $"There is a route already started: {otra.Nombre}.");
    if (r.Estatus == Estatus.Pendiente) (r.Estatus, r.Actual) = (Estatus.Iniciada, 0);
    return Ok(215);
}));

app.MapGet("api/ParadaConductorApi", (HttpContext c) => Api(c, d =>
{
    var r = Ruta(d, c);
    if (r == null) return SinRuta(c);
    return r.Estatus switch
    {
        Estatus.Pendiente => Err("La ruta no ha sido iniciada.", "The route has not been started."),
        Estatus.Finalizada => Err("FINALIZADO", "FINALIZADO"),
        _ => Ok(Punto(r, r.Paradas[r.Actual])),
    };
}));

app.MapPut("api/ParadaConductorApi", (HttpContext c) => Api(c, d =>
{
    var id = L(c, "idRutaDiaPunto");
    var r = datos.RutasDia.FirstOrDefault(x => x.IdConductor == d.Id && x.Estatus == Estatus.Iniciada && x.Paradas[x.Actual].IdRutaDiaPunto == id);
    if (r == null)
        return Err("La parada no es la parada actual de una ruta iniciada.", "The stop is not the current stop of a started route.");
    if (++r.Actual < r.Paradas.Count)
        return Ok((int)r.Paradas[r.Actual].IdRutaDiaPunto);
    r.Estatus = Estatus.Finalizada;
    return Ok(0);
}));

app.MapGet("api/PasajerosApi", (HttpContext c) => Api(c, d =>
{
    var r = Ruta(d, c);
    if (r == null) return SinRuta(c);
    int I(long idPunto) => r.Paradas.FindIndex(p => p.IdRutaDiaPunto == idPunto);
    var actual = I(L(c, "idRutaDiaPuntoActual"));
    if (actual < 0) return Err("La parada no pertenece a la ruta.", "The stop does not belong to the route.");
    var lista = new List<Pasajero>();
    foreach (var p in r.Pasajeros.Where(x => !x.Bajo))
    {
        var (punto, sube) = I(p.Baja) <= actual ? (p.Baja, false) : !p.Subio && I(p.Sube) <= actual ? (p.Sube, true) : (0L, false);
        if (punto != 0) lista.Add(new Pasajero(p.IdRutaCliente, punto, r.Paradas[I(punto)].Nombre, p.Nombre, sube));
    }
    // In the order the passengers were booked, not by stop: the app groups them.
    return Ok(lista);
}));

app.MapPost("api/ViajeConductorApi", async (HttpContext c) =>
{
    var lista = await Cuerpo<List<PasajeroSubeBaja>>(c) ?? new();
    return Api(c, d =>
    {
        var guardados = new List<long>();
        foreach (var x in lista.Where(x => x != null))
        {
            var p = datos.RutasDia.Where(r => r.IdConductor == d.Id).SelectMany(r => r.Pasajeros).FirstOrDefault(p => p.IdRutaCliente == x.IdRutaCliente);
            if (p == null) continue;
            if (x.Subio) p.Subio = true; else p.Subio = p.Bajo = true;
            subeBaja.Add(x);
            if (!guardados.Contains(x.IdRutaCliente)) guardados.Add(x.IdRutaCliente);
        }
        return Ok(guardados);
    });
});

app.MapGet("api/NecesidadesApi", (HttpContext c) => Api(c, d =>
{
    var r = Ruta(d, c);
    if (r == null) return SinRuta(c);
    if (string.IsNullOrWhiteSpace(Q(c, "idRutaDiaPunto")))
        return Ok(r.Necesidades ?? "Sin necesidades registradas.");
    var p = r.Paradas.FirstOrDefault(x => x.IdRutaDiaPunto == L(c, "idRutaDiaPunto"));
    return p == null ? Err("La parada no pertenece a la ruta.", "The stop does not belong to the route.") : Ok(p.Necesidades ?? "Sin necesidades registradas.");
}));

// ---- Ratings ----
app.MapGet("api/CalificacionConductorApi", (HttpContext c) => Api(c, d => Ok(Pendientes(d).ToList())));

app.MapPost("api/CalificacionConductorApi", (HttpContext c) => Api(c, d =>
{
    var id = L(c, "idRutaCliente");
    if (!Pendientes(d).Any(x => x.IdRutaCliente == id))
        return Err("No hay una calificación pendiente para ese pasajero.", "There is no rating pending for that passenger.");
    var valor = (int)L(c, "calificacion");
    if (valor < 1 || valor > 5)
        return Err("La calificación debe ser de 1 a 5.", "The rating must be from 1 to 5.");
    var cal = new Calificacion(calificaciones.Count + 1, id, valor, Q(c, "comentarios"), DateTime.Now);
    calificaciones.Add(cal);
    return Ok(cal.Id);
}));

// ---- Notifications ----
app.MapGet("api/NotificacionesApi", (HttpContext c) => Api(c, d =>
{
    var todas = datos.Notificaciones.OrderBy(n => n.DiasAtras).ThenByDescending(n => n.IdNotificacion)
        .Select(n => new Notificacion(n.IdNotificacion, n.Titulo, n.Mensaje, hoy.AddDays(-n.DiasAtras).AddHours(9), n.Video)).ToList();
    if (c.Request.Query.ContainsKey("idNotificacion"))
    {
        var n = todas.FirstOrDefault(x => x.IdNotificacion == L(c, "idNotificacion"));
        return n == null ? Err("La notificación no existe.", "The notification does not exist.") : Ok(n);
    }
    int pagina = (int)L(c, "page"), tamano = (int)L(c, "pageSize");
    if (pagina < 0 || tamano < 1)
        return Err("Página no válida.", "Invalid page.");
    return Ok(todas.Skip(pagina * tamano).Take(tamano).Select(n => new Notificaciones(n.IdNotificacion, n.Titulo, n.Fecha)).ToList(),
        (todas.Count + tamano - 1) / tamano);
}));

// ---- Corporate services ----
TransporteServicio Transporte(Servicio s) => new(s.IdServicioCorporativoTransporte, s.IdTransporte, s.IdServicioCorporativo, s.NombreServicio, Hora(s.Inicio), Hora(s.Fin),
    s.Tag, s.NombreCliente, s.TelefonoCliente, s.TelefonoConductor, s.DestinoDireccion, s.DestinoLatitud, s.DestinoLongitud);
RootObject SinServicio() => Err("El servicio corporativo no existe.", "The corporate service does not exist.");

app.MapGet("api/ServicioCorporativoTransporteApi", (HttpContext c) => Api(c, d =>
{
    var s = datos.Servicios.FirstOrDefault(x => x.IdConductor == d.Id && x.IdServicioCorporativoTransporte == L(c, "idServicioCorporativoTransporte"));
    return s == null ? SinServicio() : Ok(Transporte(s));
}));

app.MapPost("api/ServicioCorporativoApi", (HttpContext c) => Api(c, d =>
{
    var s = datos.Servicios.FirstOrDefault(x => x.IdConductor == d.Id && x.IdTransporte == L(c, "idTransporte") && x.IdServicioCorporativo == L(c, "idServicio"));
    if (s == null) return SinServicio();
    if (!Num(Q(c, "latitud"), out var lat) || !Num(Q(c, "longitud"), out var lon) || Math.Abs(lat) > 90 || Math.Abs(lon) > 180)
        return Err("Coordenadas no válidas.", "Invalid coordinates.");
    if (string.IsNullOrWhiteSpace(Q(c, "direccion")))
        return Err("La dirección es obligatoria.", "The address is required.");
    (s.DestinoDireccion, s.DestinoLatitud, s.DestinoLongitud) = (Q(c, "direccion"), lat, lon);
    return Ok(true);
}));

app.MapPost("api/ServicioCorporativoViajeApi", async (HttpContext c) =>
{
    var v = await Cuerpo<ServicioCorporativoViaje>(c);
    return Api(c, d =>
    {
        var s = v == null ? null : datos.Servicios.FirstOrDefault(x => x.IdConductor == d.Id && x.IdServicioCorporativoTransporte == v.IdServicioCorporativoTransporte);
        if (s == null) return SinServicio();
        if (v.NumeroPasajeros < 1) return Err("El número de pasajeros debe ser mayor que cero.", "The number of passengers must be greater than zero.");
        var id = datos.Servicios.Sum(x => x.Viajes.Count) + 1;
        s.Viajes.Add((id, v));
        return Ok(id);
    });
});

// ---- Places search, in the places web service's own JSON shape ----
app.MapGet("maps/api/place/autocomplete/json", (HttpContext c) =>
{
    var texto = Formato.Plano(Q(c, "input")).Trim();
    if (texto.Length == 0)
        return J(new { status = "INVALID_REQUEST", predictions = Array.Empty<object>() });
    // All seeded places are in Mexico: a components filter for another country finds nothing.
    var pais = Q(c, "components").Split('|').Select(x => x.Split(':')).FirstOrDefault(x => x.Length == 2 && x[0] == "country")?[1];
    var lugares = datos.Lugares.Where(l => (pais == null || pais.Equals("mx", StringComparison.OrdinalIgnoreCase)) && Formato.Plano(l.Descripcion).Contains(texto))
        .Select(l => new { description = l.Descripcion, place_id = l.PlaceId, reference = l.PlaceId }).ToList();
    return J(new { status = lugares.Count > 0 ? "OK" : "ZERO_RESULTS", predictions = lugares });
});

app.MapGet("maps/api/place/details/json", (HttpContext c) =>
{
    // Details needs no key here and ignores any fields or language parameter. It answers only
    // place_id, name, formatted_address and the location, without the address components and the
    // other fields the service returns.
    var id = c.Request.Query.ContainsKey("placeid") ? Q(c, "placeid") : Q(c, "place_id");
    var l = datos.Lugares.FirstOrDefault(x => x.PlaceId == id);
    return l == null ? J(new { status = "NOT_FOUND" })
        : J(new { status = "OK", result = new { place_id = l.PlaceId, name = l.Nombre, formatted_address = l.Descripcion, geometry = new { location = new { lat = l.Latitud, lng = l.Longitud } } } });
});

app.Run();
return 0;
