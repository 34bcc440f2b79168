using Plataforma;
using Xunit;

// Xamarin.Forms keeps static state (Application.Current, MessagingCenter): one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ValvaFen.Tests
{
    /// <summary>
    /// The app started as stubs/Plataforma starts it, against stubs/Servicios; each command
    /// answers what it printed: alerts, browser lines and the visible page.
    /// </summary>
    sealed class Sesion : IDisposable
    {
        readonly StringWriter salida = new StringWriter();
        readonly TextWriter consola = Console.Out;
        public readonly string Propiedades;
        public readonly Conductor Conductor;
        public readonly string Inicio;

        public Sesion(string propiedades = null)
        {
            Propiedades = propiedades ?? Path.Combine(Path.GetTempPath(), "uniapp-" + Guid.NewGuid() + ".json");
            Environment.SetEnvironmentVariable("UNIAPP_UBICACION", "19.43,-99.13");
            Console.SetOut(salida);
            Conductor = new Conductor(Propiedades);
            Conductor.Arrancar();
            Inicio = salida.ToString();
        }

        public static Sesion Entrar(string matricula, string contrasena)
        {
            var sesion = new Sesion();
            sesion.Ejecutar("set matriculaEntry " + matricula, "set passwordEntry " + contrasena, "tap entrarButton");
            return sesion;
        }

        public string Ejecutar(params string[] comandos)
        {
            var desde = salida.GetStringBuilder().Length;
            foreach (var comando in comandos)
                Conductor.Ejecutar(comando);
            return salida.ToString().Substring(desde);
        }

        /// <summary>
        /// The address that the last BROWSER line of a command's output opened.
        /// </summary>
        public static Uri Navegador(string texto) =>
            new Uri(texto.Split('\n').Last(l => l.StartsWith("BROWSER ")).Substring(8).Trim());

        public static string Parametro(Uri uri, string nombre) =>
            uri.Query.TrimStart('?').Split('&').Select(p => p.Split('=', 2)).First(p => p[0] == nombre)[1];

        public void Dispose()
        {
            if (!Conductor.Terminada)
                Conductor.Ejecutar("quit");
            Console.SetOut(consola);
            File.Delete(Propiedades);
        }
    }
}
