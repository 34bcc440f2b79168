// The host's console: starts the app on the stand-in platform (Conductor) and feeds it the
// commands read from standard input, one a line. See README.md for the commands.
using Plataforma;

var propiedades = Environment.GetEnvironmentVariable("UNIAPP_PROPIEDADES");
if (string.IsNullOrEmpty(propiedades))
    propiedades = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".uniapp", "propiedades.json");

var conductor = new Conductor(propiedades);
conductor.Arrancar();
string linea;
while (!conductor.Terminada && (linea = Console.ReadLine()) != null)
    if (linea.Trim().Length > 0)
        conductor.Ejecutar(linea);
// The end of the input leaves the app as a user leaves it: asleep, its properties saved.
if (!conductor.Terminada)
    conductor.Ejecutar("quit");
