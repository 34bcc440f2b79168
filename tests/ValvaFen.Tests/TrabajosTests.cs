/*
 * Walks each feature of the app end to end through Sesion. Most tests log in with Sesion.Entrar,
 * send tap, set, select, scan, tab and back commands, and check the page stack, control lines,
 * list rows, alerts and BROWSER lines that come back. Addresses opened in the browser are split
 * with Sesion.Navegador and Sesion.Parametro, and their Id and Id1 parameters are decrypted with
 * Util.Decrypt. Some tests reach past the commands into static state, the default HTTP proxy and
 * Application.Current.Properties, to make a call fail, and put it back before going on. That
 * shared state is why tests run one at a time.
 */
using System.Net;
using ValvaFen.Modelo;
using ValvaFen.Vistas;
using Xamarin.Forms;
using Xunit;

namespace ValvaFen.Tests
{
    /// <summary>
    /// One test for each thing the app does, from the login to the attendance scan.
    /// </summary>
    public class TrabajosTests
    {
        /// <summary>
        /// Carla's family includes Diego, 20240102, whom the picker test switches to, and her card
        /// is the two-tab one.
        /// </summary>
        const string Ana = "20230001", Bruno = "20230002", Carla = "20240101";

        [Fact]
        public void StartShowsTheLoginPage()
        {
            // A Sesion with no path gets a new temporary properties file, so nothing saved earlier
            // logs the app in.
            using var sesion = new Sesion();
            Assert.Contains("== MainPage", sesion.Inicio);
            Assert.Contains("Button entrarButton: Entrar", sesion.Inicio);
        }

        [Fact]
        public void LogInOpensTheMenu()
        {
            using var sesion = new Sesion();
            var pantalla = sesion.Ejecutar("set matriculaEntry " + Ana, "set passwordEntry ana2025", "tap entrarButton");
            Assert.Contains("== MenuPage", pantalla);
            // The trailing newline pins that the success button has no "(oculto)" mark for Ana,
            // unlike for Carla in ReglasTests.
            Assert.Contains("ImageButton successButton: msuccess.png\n", pantalla);
        }

        [Fact]
        public void TheSavedMatriculaLogsInAgainAtTheNextStart()
        {
            using var sesion = Sesion.Entrar(Ana, "ana2025");
            // quit saves the properties, and the second Sesion starts from the same file and lands
            // on MenuPage without a login. Disposal runs in reverse order: otra quits and deletes
            // the file first, then sesion, already ended, skips its quit and deletes a file that
            // is already gone.
            sesion.Ejecutar("quit");
            using var otra = new Sesion(sesion.Propiedades);
            Assert.Contains("== MenuPage", otra.Inicio);
        }

        [Fact]
        public void AvisoDePrivacidadOpensItsPdf()
        {
            using var sesion = new Sesion();
            // The privacy notice is tapped by its text on the login page, and the browser call
            // prints a BROWSER line.
            var pantalla = sesion.Ejecutar("tap Aviso de Privacidad");
            Assert.Contains("BROWSER https://servicios.example/servicesapp/Aviso_de_privacidad.pdf", pantalla);
        }

        [Fact]
        public void CerrarSesionClearsTheSessionAndQuits()
        {
            using var sesion = Sesion.Entrar(Ana, "ana2025");
            var pantalla = sesion.Ejecutar("tap CerrarButton");
            Assert.Contains("== la app terminó", pantalla);
            // Closing the session leaves an empty JSON object in the properties file, so the next
            // start shows the login page.
            Assert.Equal("{}", File.ReadAllText(sesion.Propiedades));
            using var otra = new Sesion(sesion.Propiedades);
            Assert.Contains("== MainPage", otra.Inicio);
        }

        [Fact]
        public void PickingAFamilyMemberSwitchesTheSession()
        {
            using var sesion = Sesion.Entrar(Carla, "carla2025");
            // The services can't be reached: the session stays Carla's.
            var proxy = HttpClient.DefaultProxy;
            // Nothing in these tests listens on port 9 of localhost, so requests sent through this
            // process-wide proxy fail. It is restored right after the one command, before the
            // asserts.
            HttpClient.DefaultProxy = new WebProxy("http://localhost:9");
            var caido = sesion.Ejecutar("set IntegrantesPicker 1");
            HttpClient.DefaultProxy = proxy;
            Assert.Contains("ALERT Advertencia: El servicio no se encuentra disponible", caido);
            // The failed switch leaves the Matricula saved in Application.Current.Properties on
            // Carla.
            Assert.Equal(Carla, Application.Current.Properties["Matricula"]);
            // After the switch to index 1, Diego's card shows his matricula and photo and hides
            // his name, each following his record's flags.
            var pantalla = sesion.Ejecutar("set IntegrantesPicker 0", "set IntegrantesPicker 1", "tap credencialButton");
            Assert.Contains("Picker IntegrantesPicker: [20240101 - Carla Méndez Soto | 20240102 - Diego Méndez Soto] seleccionado 1", pantalla);
            Assert.Contains("Label MatriculaLabel: 20240102", pantalla);
            Assert.Contains("Image FotoImage: https://fotos.campus.example/20240102.jpg\n", pantalla);
            Assert.Contains("Label NombreLabel: Diego Méndez Soto (oculto)", pantalla);
        }

        [Fact]
        public void CredencialShowsTheStudent()
        {
            using var sesion = Sesion.Entrar(Ana, "ana2025");
            var pantalla = sesion.Ejecutar("tap credencialButton");
            Assert.Contains("== CredencialPage", pantalla);
            Assert.Contains("Image FotoImage: https://fotos.campus.example/20230001.jpg\n", pantalla);
            Assert.Contains("Label NombreLabel: Ana López Pérez\n", pantalla);
            Assert.Contains("Label CarreraLabel: Licenciatura en Administración", pantalla);
            // Ana's header color differs from Bruno's red one in ReglasTests.
            Assert.Contains("BoxView EncabezadoBox: #FF041A3A", pantalla);
        }

        [Fact]
        public void CredencialOfCareer4IsTwoTabs()
        {
            using var sesion = Sesion.Entrar(Carla, "carla2025");
            var adelante = sesion.Ejecutar("tap credencialButton");
            // For this career the card opens as a tab page whose first tab holds the front inside
            // its own navigation page. The command tab 1 moves to the back, which prints as a "--"
            // line.
            Assert.Contains("== CredenciaUISTab > NavigationPage > CredencialFrontUis", adelante);
            Assert.Contains("Label MatriculaLabel: 20240101", adelante);
            var atras = sesion.Ejecutar("tab 1");
            Assert.Contains("-- CredencialAtrasUis", atras);
            Assert.Contains("Label CicloEscolarLabel: 2026-2027", atras);
        }

        [Fact]
        public void WelcomeOpensTheServicesAddress()
        {
            using var sesion = Sesion.Entrar(Ana, "ana2025");
            // This address comes from the service's GetUrlWelcome. The Welcome page itself holds a
            // different, fixed http address, checked in the last test.
            Assert.Contains("BROWSER https://www.campus.example/welcome", sesion.Ejecutar("tap welcomeButton"));
        }

        [Fact]
        public void AcademicoShowsTheStudentsRecords()
        {
            using var sesion = Sesion.Entrar(Ana, "ana2025");
            // Each page of the academic menu is opened, read, and left with back to MenuAcademico.
            var horario = sesion.Ejecutar("tap academicoButton", "tap HorarioButon");
            Assert.Contains("[1] HorarioText=\\n09:00 - 10:30  Aula:A-204\\nContabilidad Financiera\\nMtra. Laura Ríos", horario);
            // The service filters classes by day number, and Ana has none on Tuesday.
            Assert.Contains("¡No se ha asignado horario para el día indicado!", sesion.Ejecutar("tap MartesButton"));
            var calificaciones = sesion.Ejecutar("back", "tap CalificacionesButton", "tap Parcial3Button");
            Assert.Contains("[0] ValorText=\\nMercadotecnia\\nCalificación: 7\\nFaltas: 3", calificaciones);
            // The stepper value is sent as the semester S, and the label follows it.
            var historial = sesion.Ejecutar("back", "tap historialButton", "set SemestreStep 2");
            Assert.Contains("Label Semestre: Semestre: 2", historial);
            Assert.Contains("[0] ValorText=\\nEstadística\\nCalificación: 10", historial);
            var documentos = sesion.Ejecutar("back", "tap documentosButton");
            Assert.Contains("Proceso=Proceso:Titulación; ValorText=Documento:\\nConstancia de servicio social", documentos);
            var idiomas = sesion.Ejecutar("back", "tap estatusinglesButton");
            // The service works out the status from Ana's language record: 1 when accredited
            // levels reach those required, 0 when one more level in course would reach them, and
            // -1 otherwise. For example, 2 accredited, 3 required and one in course gives 2 + 1 >=
            // 3, so 0.
            Assert.Contains("Label EstatusLabel: En proceso", idiomas);
            Assert.Contains("Label AsignaturaLabel: Inglés 3", idiomas);
            // The egresados link puts the encrypted matricula in Id and the encrypted page path in
            // Id1.
            var egresados = Sesion.Navegador(sesion.Ejecutar("back", "tap egresadoschekButton"));
            Assert.Equal(Ana, Util.Decrypt(Sesion.Parametro(egresados, "Id")));
            Assert.Equal("egreso/estatusegreso.aspx", Util.Decrypt(Sesion.Parametro(egresados, "Id1")));
        }

        [Fact]
        public void EstadoDeCuentaPaysTheOldestUnpaidCharge()
        {
            using var sesion = Sesion.Entrar(Ana, "ana2025");
            var cuenta = sesion.Ejecutar("tap finanzasButton", "tap EstadoCuentaButton");
            Assert.Contains("== NavigationPage > EstadoCuentaPage", cuenta);
            // Row 0 is paid in full, with cargo and abono both 4500.00, and shows IsPago=False.
            Assert.Contains("[0] Mes=Colegiatura\\nOctubre; Fecha=Fecha Limite\\n10-10-2026; Pago=Cargo:$4500.00|Abono:$4500.00; IsPago=False", cuenta);
            var pago = sesion.Ejecutar("tap ListaEstadoCuenta 1 PagarButton");
            Assert.Contains("== PagoViewPage", pago);
            // The payment page loads the bank address built from the charge's reference and
            // amount. The assert stops before the due date.
            Assert.Contains("WebView PagoWebView: https://pagos.banco.example/liga?referencia=REF2023000111&importe=3000.00&vencimiento=", pago);
        }

        [Fact]
        public void ServiciosMenuOpensCalendarAndLinks()
        {
            using var sesion = Sesion.Entrar(Ana, "ana2025");
            var calendario = sesion.Ejecutar("tap serviciosButton", "tap EventosButton");
            // The service sends the calendar ordered by date with a Spanish month name, so row 0
            // is the earliest date.
            Assert.Contains("[0] MesText=\\n\\nAgosto; Imagen=siguientee.png; DiaText=\\n\\n17; DescripcionText=\\n\\nInicio de clases", calendario);
            sesion.Ejecutar("back");
            var impresiones = Sesion.Navegador(sesion.Ejecutar("tap PrintButton"));
            // Impresiones puts the encrypted page path in Id1, as the egresados link does.
            Assert.Equal("Trayectoria/InformacionAdministrativa/impresiones.aspx", Util.Decrypt(Sesion.Parametro(impresiones, "Id1")));
            var constancias = Sesion.Navegador(sesion.Ejecutar("tap eAcademicButton"));
            Assert.Equal(Ana, Util.Decrypt(Sesion.Parametro(constancias, "Id")));
            Assert.Contains("BROWSER https://www.campus.example/Circulares-documentos/ManualTutoria.pdf", sesion.Ejecutar("tap ManualeButton"));
            Assert.Contains("BROWSER https://www.campus.example/cafeteria/menu.pdf", sesion.Ejecutar("tap CafeeButton"));
        }

        [Fact]
        public void TutoriaOpensDiagnosticoAndProtocolo()
        {
            using var sesion = Sesion.Entrar(Ana, "ana2025");
            // The diagnostic link has the two parameters the other way round from the egresados
            // and impresiones links: Id holds the page path and Id1 the matricula.
            var diagnostico = Sesion.Navegador(sesion.Ejecutar("tap tutoriaButton", "tap ManualButon"));
            Assert.StartsWith("https://portal.campus.example/alumno/Login.aspx?Id=", diagnostico.AbsoluteUri);
            Assert.Equal("Tutoria/Diagnostico.aspx", Util.Decrypt(Sesion.Parametro(diagnostico, "Id")));
            Assert.Equal(Ana, Util.Decrypt(Sesion.Parametro(diagnostico, "Id1")));
            Assert.Contains("BROWSER https://www.campus.example/tutoria/protocolo.pdf", sesion.Ejecutar("tap ProcoloButton"));
        }

        [Fact]
        public void SuccessMenuOpensItsPages()
        {
            using var sesion = Sesion.Entrar(Ana, "ana2025");
            Assert.Contains("== NavigationPage > ConstruccionPage", sesion.Ejecutar("tap successButton", "tap SkillsButon"));
            var universal = sesion.Ejecutar("back", "tap UniversalButton");
            // The estancias rows come straight from Ana's record in the service.
            Assert.Contains("[0] Universidad=Universidad de Salamanca; Convenio=Intercambio semestral", universal);
            var community = Sesion.Navegador(sesion.Ejecutar("back", "tap communityButton"));
            Assert.Equal("Trayectoria/Practicasprofesionales/MainPracticas.aspx", Util.Decrypt(Sesion.Parametro(community, "Id1")));
            Assert.Contains("== NavigationPage > MasterCarnet > ContentPage > NavigationPage > Carnet", sesion.Ejecutar("tap citizenButton"));
        }

        [Fact]
        public void MasterCarnetMenuOpensEachSection()
        {
            using var sesion = Sesion.Entrar(Ana, "ana2025");
            // Tapping the conduct code text in the carnet menu opens its PDF.
            var carnet = sesion.Ejecutar("tap successButton", "tap citizenButton", "tap Código de conducta en el Teatro");
            Assert.Contains("BROWSER https://docs.campus.example/uploads/documentos/PROT-60.1.pdf", carnet);
            // select ListMenu n picks carnet menu item n. Items 0 to 2 are event lists, 3 is
            // attendance, 4 clubs, 5 the student's own events, and 6 goes back to MenuSuccess.
            var cultural = sesion.Ejecutar("select ListMenu 0");
            Assert.Contains("[1] Color=#34495e; MesTxt=Octubre; EventoDia=10; NombreEvento=Concierto de otoño", cultural);
            Assert.Contains("BROWSER https://www.campus.example/eventos/concierto.pdf", sesion.Ejecutar("tap ListEventos 1 EnlaceButton"));
            Assert.Contains("NombreEvento=Carrera 5K", sesion.Ejecutar("select ListMenu 1"));
            Assert.Contains("NombreEvento=Colecta de víveres", sesion.Ejecutar("select ListMenu 2"));
            Assert.Contains("-- EventoAsistenciaPage", sesion.Ejecutar("select ListMenu 3"));
            var clubs = sesion.Ejecutar("select ListMenu 4");
            // Rows count from 0, so row 2 is IdClub 3.
            Assert.Contains("[2] IdClub=3; Nombre=Club de Fotografía", clubs);
            // Ana's registration stays in the service's memory for as long as it runs, like
            // Bruno's in ReglasTests.
            Assert.Contains("ALERT Inscripción: Tu inscripción al UniClub se ha registrado correctamente", sesion.Ejecutar("tap ListUniClubs 2 RegistrarButton"));
            Assert.Contains("BROWSER https://www.campus.example/clubs/ajedrez", sesion.Ejecutar("tap ListUniClubs 0 EnlaceButton"));
            // Item 5 lists only events with a check-in for Ana, from the service's seeded
            // attendance.
            Assert.Contains("NombreEvento=Concierto de otoño", sesion.Ejecutar("select ListMenu 5"));
            Assert.Contains("NavigationPage > MenuSuccess", sesion.Ejecutar("select ListMenu 6"));
        }

        [Fact]
        public void ScanningAnEventChecksInThenOut()
        {
            using var sesion = Sesion.Entrar(Bruno, "bruno2025");
            var qr = Util.Encrypt("108");
            // An event row's register button also opens the attendance page. The QR for event 108,
            // Exposición permanente, checks Bruno in, and no check-out is shown yet.
            var entrada = sesion.Ejecutar("tap successButton", "tap citizenButton", "select ListMenu 0", "tap ListEventos 0 RegistrarButton", "scan " + qr, "tap ScanButton");
            Assert.Contains("== NavigationPage > EventoAsistenciaPage", entrada);
            Assert.Contains("Label NombreEventoLabel: Evento:Exposición permanente", entrada);
            Assert.Contains("Label CheckOutLabel: CheckOut: Aún no se registra", entrada);
            // A post that fails is said, and nothing is shown as registered.
            var dispositivo = Application.Current.Properties["Dispositivo"];
            // Removing the saved Dispositivo value is what makes the post fail, and it is put back
            // right after so the next scan posts normally.
            Application.Current.Properties.Remove("Dispositivo");
            Assert.Contains("ALERT Advertencia: No fue posible registrar la asistencia", sesion.Ejecutar("scan " + qr, "tap ScanButton"));
            Application.Current.Properties["Dispositivo"] = dispositivo;
            var salida = sesion.Ejecutar("scan " + qr, "tap ScanButton");
            // With the check-in already stored, this scan records the check-out, shown as a date.
            // A further scan would get the service's already-registered answer.
            Assert.Matches(@"Label CheckOutLabel: CheckOut: \d\d/\d\d/\d{4} ", salida);
            Assert.Contains("ALERT Información: Permiso camara se ha otorgado", sesion.Ejecutar("tap CameraImg"));
            // The GPS reads as on because the Sesion constructor set UNIAPP_UBICACION.
            Assert.Contains("ALERT Información: Permiso gps se ha otorgado y esta encendido", sesion.Ejecutar("tap GpsImg"));
        }

        [Fact]
        public void HomeArrowsLeadBack()
        {
            using var sesion = Sesion.Entrar(Ana, "ana2025");
            // From a page inside a section, Home returns to that section's menu, and from a
            // section menu it returns to MenuPage.
            Assert.Contains("== MenuAcademico", sesion.Ejecutar("tap academicoButton", "tap HorarioButon", "tap HomeButton"));
            Assert.Contains("== MenuPage", sesion.Ejecutar("tap HomeButton"));
            Assert.Contains("== MenuServicios", sesion.Ejecutar("tap serviciosButton", "tap EventosButton", "tap HomeButton"));
            Assert.Contains("== MenuPage", sesion.Ejecutar("tap HomeButton"));
            Assert.Contains("== MenuAdministrativo", sesion.Ejecutar("tap finanzasButton", "tap EstadoCuentaButton", "tap HomeButton"));
            Assert.Contains("== MenuPage", sesion.Ejecutar("tap HomeButton"));
            // From the tutoria and success menus, Home goes straight to MenuPage.
            Assert.Contains("== MenuPage", sesion.Ejecutar("tap tutoriaButton", "tap HomeButton"));
            Assert.Contains("== MenuPage", sesion.Ejecutar("tap successButton", "tap HomeButton"));
        }

        [Fact]
        public void MapaAndWelcomeHoldTheirAddresses()
        {
            using var sesion = new Sesion();
            // These pages are built directly, outside any command, while the started session keeps
            // the app running. The map page's address is fixed in the page.
            var mapa = (WebView)new MapaPage().Content;
            Assert.Equal("https://www.university.example/tour/pensador/_html5/pano1.html", ((UrlWebViewSource)mapa.Source).Url);
            var welcome = (WebView)new Welcome().Content;
            // Welcome's own address is plain http and differs from the https address that
            // welcomeButton opens.
            Assert.Equal("http://www.campus.example/welcome", ((UrlWebViewSource)welcome.Source).Url);
        }
    }
}
