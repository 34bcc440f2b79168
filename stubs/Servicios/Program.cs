// Stand-in for the university's web services, which can't be had here: it answers every address
// that the app calls, computing each answer from the request's parameters and datos.json, and
// keeps club registrations and event check-ins in memory. It listens on 127.0.0.1:443 with the
// certificate that run.sh makes for the service hosts (--Certificado and --Clave, PEM files).
using System.Collections.Concurrent;
using System.Globalization;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Text.Json;

// Loads datos.json once at start and answers every mapped address from it and from two in-memory
// dictionaries. Most student routes look the matricula up with Buscar and also compare the career
// id, and on any mismatch they answer an empty JSON list rather than an error. Month names and
// a.m./p.m. times go out in es-MX text. Formats given without a culture use the invariant culture
// set as the thread default. Check-ins start from the Asistencias seeded in the data and move, for
// each event and matricula, from none to entrada to salida, each record locked while it changes. A
// missing salida is sent as the fixed 1900 text.
var builder = WebApplication.CreateBuilder(args);
builder.WebHost.ConfigureKestrel(kestrel => kestrel.Listen(IPAddress.Loopback, 443, escucha =>
    escucha.UseHttps(X509Certificate2.CreateFromPemFile(builder.Configuration["Certificado"], builder.Configuration["Clave"]))));
builder.Services.ConfigureHttpJsonOptions(opciones => opciones.SerializerOptions.PropertyNamingPolicy = null);
var app = builder.Build();

var datos = JsonSerializer.Deserialize<Datos>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "datos.json")));
var esMx = new CultureInfo("es-MX");
CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
const string SinSalida = "01/01/1900 12:00:00 a. m.";
var inscripciones = new ConcurrentDictionary<(string Club, string Matricula), bool>();
var asistencias = new ConcurrentDictionary<(string Evento, string Matricula), Asistencia>(
    datos.Asistencias.ToDictionary(a => (a.IdEvento, a.Matricula)));

Alumno Buscar(string matricula) => datos.Alumnos.FirstOrDefault(a => a.Matricula == matricula);
object Sesion(Alumno a) => new
{
    a.Matricula, a.Nombre, a.IdCiclo, a.IdCarrera, a.NombreCarrera, a.CicloEscolar, a.DescripcionCiclo,
    a.UrLPath, a.IsVisibleFoto, a.IsVisibleNombre, a.IsCredencialRoja
};
object[] ComoLista(Alumno a) => a == null ? [] : [Sesion(a)];
string NombreMes(DateTime fecha) => esMx.TextInfo.ToTitleCase(esMx.DateTimeFormat.GetMonthName(fecha.Month));
string Hora(DateTime fecha) => fecha.ToString("dd/MM/yyyy hh:mm:ss tt", esMx);
string Salida(Asistencia a) => a.CheckOut == null ? SinSalida : Hora(a.CheckOut.Value);
EventoCarnet BuscarEvento(string id) => datos.Eventos.FirstOrDefault(e => e.Id == id);
IEnumerable<EventoCarnet> EventosEnOrden() => datos.Eventos.OrderBy(e => e.Inicio);
string Parametro(HttpRequest request, string nombre) =>
    request.HasFormContentType && request.Form.ContainsKey(nombre) ? request.Form[nombre].ToString() : request.Query[nombre].ToString();

app.MapPost("/servicesapp/Servicios/ValidateAuthenticationPost", (HttpRequest r) =>
{
    var alumno = Buscar(Parametro(r, "m"));
    return ComoLista(alumno != null && alumno.Contrasena == Parametro(r, "p") ? alumno : null);
});
app.MapPost("/servicesapp/Servicios/GetDataAppAlumnoPost", (HttpRequest r) => ComoLista(Buscar(Parametro(r, "m"))));

app.MapGet("/servicesapp/servicios/GetUrlWelcome", () => Results.Json(datos.Direcciones.Welcome));
app.MapGet("/servicesuniapp/servicios/GetUrlCafe", () => Results.Json(datos.Direcciones.Cafe));
app.MapGet("/campusservices/servicios/GetUrlProtocolo", () => Results.Json(datos.Direcciones.Protocolo));
app.MapGet("/campusservices/servicios/GetUrlDiagnostico", () => Results.Json(datos.Direcciones.Diagnostico));

app.MapGet("/servicesapp/servicios/GetIntegrantes", (string Id) =>
{
    var alumno = Buscar(Id);
    var familia = alumno == null ? [] : string.IsNullOrEmpty(alumno.Familia) ? [alumno]
        : datos.Alumnos.Where(a => a.Familia == alumno.Familia).ToList();
    return familia.Select(a => new { a.Matricula, Nombre = a.Matricula + " - " + a.Nombre });
});

app.MapGet("/servicesuni/servicios/GetCalendario", () => datos.Calendario.OrderBy(c => c.Fecha)
    .Select(c => new { Mes = NombreMes(c.Fecha), Dia = c.Fecha.Day.ToString(), c.DescripcionEvento }));

app.MapGet("/servicios/GetHorario", (string Matricula, string IdC, string IdCa, int D) =>
    Buscar(Matricula) is { } a && a.IdCarrera == IdCa
        ? a.Clases.Where(c => c.IdCiclo == IdC && c.Dia == D).OrderBy(c => c.Hora)
            .Select(c => new { c.Hora, c.Aula, Bloque = c.Bloque ?? "", c.Asignatura, c.NombreDocente })
        : []);

app.MapGet("/servicios/GetCalificaciones", (string M, string IdC, string IdCa, string P) =>
    Buscar(M) is { } a && a.IdCarrera == IdCa
        ? a.Calificaciones.Where(c => c.IdCiclo == IdC && c.Periodo == P).Select(c => new { c.Asignatura, c.Valor, c.Falta })
        : []);

app.MapGet("/services/Servicios/GetHistorial", (string M, string IdCa, int S) =>
    Buscar(M) is { } a && a.IdCarrera == IdCa
        ? a.Historial.Where(h => h.Semestre == S).Select(h => new { h.Asignatura, h.Valor })
        : []);

app.MapGet("/servicesuni/servicios/GetDocumentos", (string IdC, string m) =>
    Buscar(m) is { } a && a.IdCarrera == IdC
        ? a.Documentos.GroupBy(d => d.Proceso).SelectMany(g => g)
        : []);

app.MapGet("/servicesuni/servicios/GetIdiomaEstatus", (string M, string IdC, string IdCa) =>
{
    if (Buscar(M) is not { } a || a.IdCarrera != IdCa || a.IdCiclo != IdC)
        return [];
    var i = a.Idioma;
    var estatus = i.Acreditados >= i.Requeridos ? 1 : i.Acreditados + (i.Cursando ? 1 : 0) >= i.Requeridos ? 0 : -1;
    return new object[] { new { Estatus = estatus, Asignatura = i.UltimoNivel } };
});

app.MapGet("/serviciosuni/servicios/GetEstadoCuenta", (string m) =>
    (Buscar(m)?.Cargos ?? []).OrderBy(c => c.Vencimiento).Select(c => new
    {
        c.concepto, c.mesconcepto,
        dia = c.Vencimiento.Day.ToString(), mes = c.Vencimiento.Month.ToString(), year = c.Vencimiento.Year.ToString(),
        pago = c.Cargo.ToString("0.00", CultureInfo.InvariantCulture),
        supago = c.Abono.ToString("0.00", CultureInfo.InvariantCulture),
        SaldoTotal = (c.Cargo - c.Abono).ToString("0.00", CultureInfo.InvariantCulture),
        c.Referencia
    }));

app.MapGet("/servicesuni/servicios/GetUniClubs", () => datos.Clubs.Select(c => new { c.IdClub, c.Nombre, c.Horario, c.Descripcion, UrlInfo = c.UrlInfo ?? "" }));
app.MapPost("/servicesuni/servicios/UniClubRegistro", (HttpRequest r) =>
{
    var club = datos.Clubs.FirstOrDefault(c => c.IdClub == Parametro(r, "Id"));
    if (club == null)
        return "El club que elegiste no existe.";
    return inscripciones.TryAdd((club.IdClub, Parametro(r, "Id1")), true) ? "OK" : "Ya estás inscrito en el " + club.Nombre + ".";
});

object EventoEnLista(EventoCarnet e) => new
{
    e.Id, e.IdTipoEvento, Mes = NombreMes(e.Inicio), Dia = e.Inicio.Day.ToString(), e.Evento,
    Detalle = "Del " + e.Inicio.ToString("dd/MM/yyyy HH:mm") + " al " + e.Fin.ToString("dd/MM/yyyy HH:mm"),
    e.Descripcion, UrlDocumento = e.UrlDocumento ?? "", Anio = e.Inicio.Year
};
app.MapGet("/services/servicios/GetEventosCarnet", () => EventosEnOrden().Select(EventoEnLista));
app.MapGet("/servicios/GetEventosCarnet", () => EventosEnOrden().Select(EventoEnLista));

app.MapGet("/servicios/GetEventoCarnet", (string Id) => BuscarEvento(Id) is { } e
    ? new object[] { new
    {
        e.Id, e.IdTipoEvento, Mes = NombreMes(e.Inicio), Dia = e.Inicio.Day.ToString(), e.Evento, e.Descripcion,
        FechaIn = e.Inicio.ToString("dd/MM/yyyy HH:mm:ss"), FechaFn = e.Fin.ToString("dd/MM/yyyy HH:mm:ss"),
        HoraIn = e.Inicio.ToString("HH:mm:ss"), HoraFn = e.Fin.ToString("HH:mm:ss"),
        e.CheckIn, e.CheckOut, IsContinuo = e.IsContinuo ? "true" : "false"
    } }
    : []);

app.MapPost("/servicios/EventoCheck", (HttpRequest r) =>
{
    var evento = BuscarEvento(Parametro(r, "Id"));
    if (evento == null)
        return "No existe el evento.";
    var clave = (evento.Id, Parametro(r, "Id1"));
    var registro = asistencias.GetOrAdd(clave, _ => new Asistencia { IdEvento = evento.Id, Matricula = clave.Item2 });
    lock (registro)
    {
        if (registro.CheckIn == null)
        {
            registro.CheckIn = DateTime.Now;
            return "Entrada registrada.";
        }
        if (registro.CheckOut == null)
        {
            registro.CheckOut = DateTime.Now;
            return "Salida registrada.";
        }
        return "Ya registraste la entrada y la salida de este evento.";
    }
});

app.MapGet("/servicios/GetAsistenciaEvento", (string Id, string Id1) =>
    asistencias.TryGetValue((Id, Id1), out var a) && a.CheckIn != null
        ? new object[] { new
        {
            NombreEvento = BuscarEvento(Id).Evento, FechaIn = Hora(a.CheckIn.Value),
            FechaFn = Salida(a)
        } }
        : []);

app.MapGet("/servicios/GetEventosAlumnoCarnet", (string Id) =>
    EventosEnOrden().Select(e => (e, a: asistencias.GetValueOrDefault((e.Id, Id)))).Where(x => x.a?.CheckIn != null).Select(x =>
    {
        var (e, a) = x;
        return new
        {
            Mes = e.Inicio.Month.ToString(), Dia = e.Inicio.Day.ToString(), e.Evento,
            FechaIn = e.Inicio.ToString("dd/MM/yyyy HH:mm:ss"), FechaFn = e.Fin.ToString("dd/MM/yyyy HH:mm:ss"),
            HoraIn = e.Inicio.ToString("HH:mm:ss"), HoraFn = e.Fin.ToString("HH:mm:ss"),
            Detalle = Hora(a.CheckIn.Value) + "|" + Salida(a),
            IsAsistencia = a.CheckOut == null ? "No" : "Sí"
        };
    }));

app.MapGet("/servicesuni/servicios/GetUniVersal", (string Id) => Buscar(Id)?.Estancias ?? []);

app.Run();

class Datos
{
    public Direcciones Direcciones { get; set; }
    public List<Alumno> Alumnos { get; set; }
    public List<FechaCalendario> Calendario { get; set; }
    public List<Club> Clubs { get; set; }
    public List<EventoCarnet> Eventos { get; set; }
    public List<Asistencia> Asistencias { get; set; }
}

class Direcciones
{
    public string Welcome { get; set; }
    public string Cafe { get; set; }
    public string Protocolo { get; set; }
    public string Diagnostico { get; set; }
}

class Alumno
{
    public string Matricula { get; set; }
    public string Contrasena { get; set; }
    public string Nombre { get; set; }
    public string IdCiclo { get; set; }
    public string IdCarrera { get; set; }
    public string NombreCarrera { get; set; }
    public string CicloEscolar { get; set; }
    public string DescripcionCiclo { get; set; }
    public string UrLPath { get; set; }
    public bool IsVisibleFoto { get; set; }
    public bool IsVisibleNombre { get; set; }
    public bool IsCredencialRoja { get; set; }
    public string Familia { get; set; }
    public List<Clase> Clases { get; set; }
    public List<CalificacionPeriodo> Calificaciones { get; set; }
    public List<CalificacionSemestre> Historial { get; set; }
    public List<Documento> Documentos { get; set; }
    public Idioma Idioma { get; set; }
    public List<CargoAlumno> Cargos { get; set; }
    public List<Estancia> Estancias { get; set; }
}

class Clase
{
    public string IdCiclo { get; set; }
    public int Dia { get; set; }
    public string Hora { get; set; }
    public string Aula { get; set; }
    public string Bloque { get; set; }
    public string Asignatura { get; set; }
    public string NombreDocente { get; set; }
}

class CalificacionPeriodo
{
    public string IdCiclo { get; set; }
    public string Periodo { get; set; }
    public string Asignatura { get; set; }
    public string Valor { get; set; }
    public string Falta { get; set; }
}

class CalificacionSemestre
{
    public int Semestre { get; set; }
    public string Asignatura { get; set; }
    public string Valor { get; set; }
}

class Documento
{
    public string Proceso { get; set; }
    public string NombreDocumento { get; set; }
    public int Entregado { get; set; }
}

class Idioma
{
    public int Requeridos { get; set; }
    public int Acreditados { get; set; }
    public bool Cursando { get; set; }
    public string UltimoNivel { get; set; }
}

class CargoAlumno
{
    public string concepto { get; set; }
    public string mesconcepto { get; set; }
    public DateTime Vencimiento { get; set; }
    public decimal Cargo { get; set; }
    public decimal Abono { get; set; }
    public string Referencia { get; set; }
}

class Estancia
{
    public string Universidad { get; set; }
    public string Convenio { get; set; }
    public string Valor { get; set; }
    public string Comentarios { get; set; }
}

class FechaCalendario
{
    public DateTime Fecha { get; set; }
    public string DescripcionEvento { get; set; }
}

class Club
{
    public string IdClub { get; set; }
    public string Nombre { get; set; }
    public string Horario { get; set; }
    public string Descripcion { get; set; }
    public string UrlInfo { get; set; }
}

class EventoCarnet
{
    public string Id { get; set; }
    public string IdTipoEvento { get; set; }
    public string Evento { get; set; }
    public string Descripcion { get; set; }
    public string UrlDocumento { get; set; }
    public DateTime Inicio { get; set; }
    public DateTime Fin { get; set; }
    public string CheckIn { get; set; }
    public string CheckOut { get; set; }
    public bool IsContinuo { get; set; }
}

class Asistencia
{
    public string IdEvento { get; set; }
    public string Matricula { get; set; }
    public DateTime? CheckIn { get; set; }
    public DateTime? CheckOut { get; set; }
}
