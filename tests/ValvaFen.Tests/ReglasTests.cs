/*
 * Drives the app through Sesion, which sends commands to the running app and returns what they
 * printed, and checks the alerts and rows that each rule produces for the students held by the
 * services. Each test gets its own session with a new properties file, mostly logged in through
 * Sesion.Entrar. State kept outside the app still carries over between tests: the service's
 * in-memory registrations and check-ins, and the process-wide location setting. Util's encryption
 * is checked directly.
 */
using ValvaFen.Modelo;
using Xunit;

namespace ValvaFen.Tests
{
    /// <summary>
    /// The rules that the pages rest on: their branches and error paths.
    /// </summary>
    public class ReglasTests
    {
        [Fact]
        public void LoginRefusesAnEmptyFieldAndAWrongPassword()
        {
            // A new Sesion starts at the login page, so the matricula set here is the only field
            // filled, and the empty password trips the first alert.
            using var sesion = new Sesion();
            var vacio = sesion.Ejecutar("set matriculaEntry 20230001", "tap entrarButton");
            Assert.Contains("ALERT Advertencia: Favor de introducir sus datos", vacio);
            // The matricula set before stays in its entry, so this taps entrar with Ana's
            // matricula and Bruno's password. The service compares the password with the record's
            // and answers an empty list, and the page stays on MainPage.
            var mala = sesion.Ejecutar("set passwordEntry bruno2025", "tap entrarButton");
            Assert.Contains("ALERT Advertencia: Tu acceso no es correcto, verifica tu matricula y contraseña", mala);
            Assert.Contains("== MainPage", mala);
        }

        [Fact]
        public void UtilDecryptsWhatItEncryptedAndNothingElse()
        {
            var cifrado = Util.Encrypt("Trayectoria/constancias/Constancias Main.aspx?año=1");
            // The cipher text goes into Id and Id1 query parameters, where +, /, = and & each
            // carry meaning, so none of them may appear.
            Assert.DoesNotContain(cifrado, c => "+/=&".Contains(c));
            Assert.Equal("Trayectoria/constancias/Constancias Main.aspx?año=1", Util.Decrypt(cifrado));
            // Decrypt answers an empty string, not an exception, both for text that was never
            // encrypted and for cipher text with its first character cut off.
            Assert.Equal("", Util.Decrypt("108"));
            Assert.Equal("", Util.Decrypt(Util.Encrypt("108").Substring(1)));
        }

        [Fact]
        public void AttendanceRefusesAnEndedEventAQrOfNoEventAndAGpsThatIsOff()
        {
            using var sesion = Sesion.Entrar("20230001", "ana2025");
            // Menu item 3 of the carnet menu is the attendance page.
            sesion.Ejecutar("tap successButton", "tap citizenButton", "select ListMenu 3");
            // Event 101 gets the out-of-dates message, not the no-event one.
            var terminado = sesion.Ejecutar("scan " + Util.Encrypt("101"), "tap ScanButton");
            Assert.Contains("ALERT Mensaje: El evento  aún no comienza o ya finalizó", terminado);
            // A code that does not decrypt names no event, and tapping again with no new scan
            // gives the same alert.
            Assert.Contains("ALERT Advertencia: No existe un evento con ese QR", sesion.Ejecutar("scan EVENTO-108", "tap ScanButton"));
            Assert.Contains("ALERT Advertencia: No existe un evento con ese QR", sesion.Ejecutar("tap ScanButton"));
            // With the setting cleared, Geolocation throws FeatureNotEnabledException. The next
            // Sesion constructor sets it again, and tests never run in parallel, so no other test
            // sees it cleared.
            Environment.SetEnvironmentVariable("UNIAPP_UBICACION", null);
            var sinGps = sesion.Ejecutar("scan " + Util.Encrypt("108"), "tap ScanButton");
            Assert.Contains("ALERT Advertencia: El Gps del dispositivo no esta habilitado:", sinGps);
            Assert.Contains("Label CheckInLabel: \n", sinGps);
            Assert.Contains("ALERT Información: No otorgo Permiso gps o no esta encendido", sesion.Ejecutar("tap GpsImg"));
        }

        [Fact]
        public void OnlyTheOldestUnpaidChargeCanBePaid()
        {
            using var sesion = Sesion.Entrar("20230001", "ana2025");
            // Row 2 is refused because row 1, older and still unpaid, must be paid first. The
            // service orders the charges by due date, and row 1 opens the payment page in
            // TrabajosTests.
            var pantalla = sesion.Ejecutar("tap finanzasButton", "tap EstadoCuentaButton", "tap ListaEstadoCuenta 2 PagarButton");
            Assert.Contains("ALERT Advertencia: Debe comenzar por realizar el pago pendiente más antiguo!", pantalla);
            Assert.DoesNotContain("PagoViewPage", pantalla);
        }

        [Fact]
        public void EventListsHeadEachMonthOnce()
        {
            using var sesion = Sesion.Entrar("20230001", "ana2025");
            // Row 1, Concierto de otoño on October 10, heads October. Row 2 falls in the same
            // month, so it shows a transparent color and a dash instead of a month name, and row 3
            // starts November and gets its header back.
            var cultural = sesion.Ejecutar("tap successButton", "tap citizenButton", "select ListMenu 0");
            Assert.Contains("[0] Color=#34495e; MesTxt=Enero; EventoDia=12; NombreEvento=Exposición permanente", cultural);
            Assert.Contains("[2] Color=Transparent; MesTxt=-; EventoDia=24; NombreEvento=La vida es sueño", cultural);
            Assert.Contains("[3] Color=#34495e; MesTxt=Noviembre; EventoDia=20", cultural);
        }

        [Fact]
        public void MisEventosSaysNoChecoWithoutACheckOut()
        {
            using var sesion = Sesion.Entrar("20230001", "ana2025");
            // These rows come from the attendance seeded in the service's data, not from a scan in
            // this session.
            var pantalla = sesion.Ejecutar("tap successButton", "tap citizenButton", "select ListMenu 5");
            // This list writes the month in capitals, although the service sends it as a number
            // for this route.
            Assert.Contains("[0] Color=#34495e; MesTxt=SEPTIEMBRE; EventoDia=20; NombreEvento=Carrera 5K; HorarioEvento=Del 20/09/2026 08:00:00 Al 20/09/2026 11:00:00; DescripcionText=CheckIn:20/09/2026 08:02:00 a.", pantalla);
            // With no check-out, the service sends the fixed 1900 time and IsAsistencia "No".
            Assert.Contains("CheckOut:No checo Asistencia:No", pantalla);
            // The dot between "p." and "m." in the regex accepts any one character, so the spacing
            // inside the es-MX afternoon marker is not pinned.
            Assert.Matches(@"\[1\] .*CheckOut:10/10/2026 08:50:00 p\..m\. Asistencia:Sí", pantalla);
        }

        [Fact]
        public void HorarioShowsTheBloqueLineOnlyForAClassWithABloque()
        {
            using var sesion = Sesion.Entrar("20230001", "ana2025");
            // Class 0 has a bloque and shows it on its own line. Class 1 has none, which the
            // service sends as an empty string, and the line is dropped.
            var pantalla = sesion.Ejecutar("tap academicoButton", "tap HorarioButon");
            Assert.Contains("[0] HorarioText=\\n07:00 - 08:30  Aula:A-101\\nBloque: B1\\nMatemáticas Financieras", pantalla);
            Assert.Contains("[1] HorarioText=\\n09:00 - 10:30  Aula:A-204\\nContabilidad Financiera", pantalla);
        }

        [Fact]
        public void DocumentosSaysSiForADeliveredDocumentAndNoOtherwise()
        {
            using var sesion = Sesion.Entrar("20230001", "ana2025");
            var pantalla = sesion.Ejecutar("tap academicoButton", "tap documentosButton");
            // Entregado is a number in the service's record, and the page shows it as SI or NO.
            Assert.Contains("[0] Imagen=siguientee.png; Proceso=Proceso:Inscripción; ValorText=Documento:\\nActa de nacimiento\\nEntregado:SI", pantalla);
            Assert.Contains("[1] ValorText=Documento:\\nCertificado de bachillerato\\nEntregado:NO", pantalla);
        }

        [Fact]
        public void AClubRefusesASecondRegistration()
        {
            // Registrations live in the running service's memory, so the first tap succeeds only
            // while it holds none for Bruno in that club. The second tap is refused because the
            // service's add fails on the same club and matricula.
            using var sesion = Sesion.Entrar("20230002", "bruno2025");
            sesion.Ejecutar("tap successButton", "tap citizenButton", "select ListMenu 4");
            Assert.Contains("se ha registrado correctamente", sesion.Ejecutar("tap ListUniClubs 0 RegistrarButton"));
            Assert.Contains("ALERT Inscripción: Ya estás inscrito en el Club de Ajedrez.", sesion.Ejecutar("tap ListUniClubs 0 RegistrarButton"));
        }

        [Fact]
        public void CredencialFollowsItsFlags()
        {
            using var sesion = Sesion.Entrar("20230002", "bruno2025");
            // Bruno's header is red where Ana's is #FF041A3A. His photo is hidden and his name
            // shown, each following a flag of his record.
            var pantalla = sesion.Ejecutar("tap credencialButton");
            Assert.Contains("BoxView EncabezadoBox: #FFFF0000", pantalla);
            Assert.Contains("Image FotoImage: https://fotos.campus.example/20230002.jpg (oculto)", pantalla);
            Assert.Contains("Label NombreLabel: Bruno Díaz Ruiz\n", pantalla);
        }

        [Fact]
        public void Careers4758SeeOnlyHorarioAndCalificaciones()
        {
            using var sesion = new Sesion();
            // Logging in through the page, not Sesion.Entrar, keeps the menu printed by the login
            // in this output.
            var menu = sesion.Ejecutar("set matriculaEntry 20240101", "set passwordEntry carla2025", "tap entrarButton");
            Assert.Contains("ImageButton successButton: msuccess.png (oculto)", menu);
            var academico = sesion.Ejecutar("tap academicoButton");
            // The newline right after the image name pins that this button has no "(oculto)" mark.
            Assert.Contains("ImageButton CalificacionesButton: calificaciones1.png\n", academico);
            Assert.Contains("ImageButton historialButton: historial1.png (oculto)", academico);
            Assert.Contains("ImageButton egresadoschekButton: checkegresados1.png (oculto)", academico);
        }
    }
}
