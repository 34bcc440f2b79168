// Stand-in for the phone's Xamarin.Forms platform, which no renderer serves on this machine: it
// starts App, shows its pages as text and feeds a user's typed commands into them, as a renderer
// turns taps into events. The console program and the tests drive the app through this class.
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.Reflection;
using Newtonsoft.Json;
using ValvaFen;
using ValvaFen.Services;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Plataforma
{
    public class Conductor
    {
        static Conductor actual;
        static int peticionesHttp;

        readonly HiloPrincipal hilo = new HiloPrincipal();
        readonly string archivoPropiedades;
        List<Page> mostradas = new List<Page>();
        string siguienteScan;
        Application app;

        public bool Terminada { get; private set; }

        /// <param name="archivoPropiedades">Where Application.Properties are kept between runs.</param>
        public Conductor(string archivoPropiedades)
        {
            this.archivoPropiedades = archivoPropiedades;
            PrepararXamarinForms();
            actual = this;
            SynchronizationContext.SetSynchronizationContext(hilo);
        }

        /// <summary>
        /// Starts the app as the phone does and shows its first page.
        /// </summary>
        public void Arrancar()
        {
            app = new App();
            app.SendStart();
            Terminar();
        }

        /// <summary>
        /// One typed command; then the app's pending work runs and the visible page is shown.
        /// </summary>
        public void Ejecutar(string linea)
        {
            Console.WriteLine("> " + linea);
            var partes = linea.Trim().Split(' ', 2);
            var resto = partes.Length > 1 ? partes[1].Trim() : "";
            switch (partes[0])
            {
                case "set": Poner(resto); break;
                case "tap": Tocar(resto); break;
                case "select": Seleccionar(resto); break;
                case "tab": Pestana(resto); break;
                case "back": Atras(); break;
                case "scan": siguienteScan = resto; break;
                case "quit": Terminada = true; break;
                default: Console.WriteLine("? comandos: set, tap, select, tab, back, scan, quit"); break;
            }
            Terminar();
        }

        void Terminar()
        {
            hilo.Drenar();
            if (Terminada)
            {
                app.SendSleep();
                hilo.Drenar();
                Console.WriteLine("== la app terminó");
                return;
            }
            Refrescar();
            Mostrar();
        }

        // ---- What a renderer does: pages that become visible are enabled and appear.

        IEnumerable<Page> Visibles()
        {
            var modales = app.MainPage.Navigation.ModalStack;
            return Cadena(modales.Count > 0 ? modales[modales.Count - 1] : app.MainPage);
        }

        static IEnumerable<Page> Cadena(Page pagina)
        {
            yield return pagina;
            IEnumerable<Page> hijas = pagina switch
            {
                NavigationPage n => new[] { n.CurrentPage },
                MasterDetailPage m => new[] { m.Master, m.Detail },
                TabbedPage t => new[] { t.CurrentPage },
                _ => Array.Empty<Page>()
            };
            foreach (var hija in hijas.Where(h => h != null))
                foreach (var p in Cadena(hija))
                    yield return p;
        }

        void Refrescar()
        {
            for (var vuelta = 0; vuelta < 20 && !Terminada; vuelta++)
            {
                var visibles = Visibles().ToList();
                foreach (var ida in mostradas.Except(visibles))
                    ida.SendDisappearing();
                var nuevas = visibles.Except(mostradas).ToList();
                mostradas = visibles;
                if (nuevas.Count == 0)
                    return;
                foreach (var pagina in nuevas)
                {
                    pagina.IsPlatformEnabled = true;
                    pagina.SendAppearing();
                }
                hilo.Drenar();
            }
        }

        // ---- The visible page as text.

        Dictionary<Element, string> Nombres()
        {
            var nombres = new Dictionary<Element, string>();
            foreach (var pagina in mostradas)
                for (var tipo = pagina.GetType(); tipo != typeof(Page) && tipo != null; tipo = tipo.BaseType)
                    foreach (var campo in tipo.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly))
                        if (typeof(Element).IsAssignableFrom(campo.FieldType) && campo.GetValue(pagina) is Element e)
                            nombres.TryAdd(e, campo.Name);
            return nombres;
        }

        void Mostrar()
        {
            var nombres = Nombres();
            Console.WriteLine("== " + string.Join(" > ", mostradas.Select(p => p.GetType().Name)));
            foreach (var pagina in mostradas.OfType<ContentPage>())
            {
                Console.WriteLine("-- " + pagina.GetType().Name + (string.IsNullOrEmpty(pagina.Title) ? "" : " \"" + pagina.Title + "\""));
                MostrarVista(pagina.Content, nombres, "  ");
            }
        }

        void MostrarVista(Element vista, Dictionary<Element, string> nombres, string sangria)
        {
            if (vista == null)
                return;
            nombres.TryGetValue(vista, out var nombre);
            var oculta = vista is VisualElement v && !v.IsVisible;
            string estado = vista switch
            {
                Label l => Texto(l.Text),
                Button b => Texto(b.Text),
                ImageButton ib => Fuente(ib.Source),
                Image i => Fuente(i.Source),
                Entry en => Texto(en.Text) ?? "",
                Picker pk => "[" + string.Join(" | ", pk.Items) + "] seleccionado " + pk.SelectedIndex,
                Stepper st => st.Value.ToString(CultureInfo.InvariantCulture),
                WebView w => (w.Source as UrlWebViewSource)?.Url,
                BoxView bx when nombre != null => bx.Color.ToHex(),
                ActivityIndicator ai when nombre != null => ai.IsRunning ? "activo" : "detenido",
                ListView lv => (lv.ItemsSource?.Cast<object>().Count() ?? 0) + " filas",
                _ => null
            };
            if (estado != null)
                Console.WriteLine(sangria + vista.GetType().Name + (nombre == null ? "" : " " + nombre) + ": " + estado + (oculta ? " (oculto)" : ""));
            if (oculta)
                return;
            if (vista is ListView lista)
            {
                var fila = 0;
                foreach (var item in lista.ItemsSource?.Cast<object>() ?? Enumerable.Empty<object>())
                    Console.WriteLine(sangria + "  [" + fila++ + "] " + Valores(item));
                return;
            }
            foreach (var hija in ((IElementController)vista).LogicalChildren)
                MostrarVista(hija, nombres, sangria);
        }

        static string Valores(object item) => string.Join("; ", item.GetType().GetProperties()
            .Select(p => (p.Name, Valor: p.GetValue(item)))
            .Where(p => p.Valor != null && !(p.Valor is string s && s.Length == 0))
            .Select(p => p.Name + "=" + (p.Valor switch
            {
                string s => Texto(s),
                ImageSource i => Fuente(i),
                Page pg => pg.GetType().Name,
                var otro => Convert.ToString(otro, CultureInfo.InvariantCulture)
            })));

        static string Texto(string texto) => texto?.Replace("\n", "\\n");

        static string Fuente(ImageSource fuente) => fuente switch
        {
            FileImageSource f => f.File,
            UriImageSource u => u.Uri?.ToString(),
            _ => null
        };

        // ---- The commands.

        T Buscar<T>(string nombre) where T : Element
        {
            var nombres = Nombres();
            return nombres.Where(n => n.Value == nombre).Select(n => n.Key).OfType<T>().FirstOrDefault()
                ?? mostradas.OfType<ContentPage>().SelectMany(p => Descendientes(p.Content)).OfType<Button>()
                    .FirstOrDefault(b => b.Text == nombre) as T;
        }

        static IEnumerable<Element> Descendientes(Element e)
        {
            if (e == null)
                yield break;
            yield return e;
            foreach (var hija in ((IElementController)e).LogicalChildren)
                foreach (var d in Descendientes(hija))
                    yield return d;
        }

        static bool Visible(Element e)
        {
            for (; e != null; e = e.Parent)
                if (e is VisualElement v && !v.IsVisible)
                    return false;
            return true;
        }

        void Poner(string resto)
        {
            var partes = resto.Split(' ', 2);
            var valor = partes.Length > 1 ? partes[1] : "";
            switch (Buscar<Element>(partes[0]))
            {
                case Entry entrada: entrada.Text = valor; break;
                case Stepper paso when double.TryParse(valor, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out var numero): paso.Value = numero; break;
                case Picker lista when int.TryParse(valor, out var indice): lista.SelectedIndex = indice; break;
                case Stepper or Picker: Console.WriteLine("? " + valor + " no es un número"); break;
                default: Console.WriteLine("? no hay Entry, Stepper ni Picker " + partes[0]); break;
            }
        }

        void Tocar(string resto)
        {
            var partes = resto.Split(' ', 3);
            Element boton;
            if (partes.Length == 3 && Buscar<ListView>(partes[0]) is { } lista && int.TryParse(partes[1], out var fila))
            {
                var item = lista.ItemsSource?.Cast<object>().ElementAtOrDefault(fila);
                if (item == null)
                {
                    Console.WriteLine("? " + partes[0] + " no tiene la fila " + fila);
                    return;
                }
                // A row's button is looked up in a new cell built from the template and bound to
                // the row's item, not in a rendered row as it would be on a phone.
                var celda = (Cell)lista.ItemTemplate.CreateContent();
                celda.BindingContext = item;
                celda.Parent = lista;
                boton = celda.FindByName<Element>(partes[2]);
            }
            else
            {
                boton = Buscar<Element>(resto);
            }
            if (!(boton is IButtonController controlador))
                Console.WriteLine("? no hay botón " + resto);
            else if (!Visible(boton) || !((VisualElement)boton).IsEnabled)
                Console.WriteLine("? el botón " + resto + " no se ve");
            else
                controlador.SendClicked();
        }

        void Seleccionar(string resto)
        {
            var partes = resto.Split(' ', 2);
            var numero = partes.Length > 1 ? partes[1] : "";
            var lista = Buscar<ListView>(partes[0]);
            if (lista == null)
                Console.WriteLine("? no hay lista " + partes[0]);
            else if (!int.TryParse(numero, out var fila))
                Console.WriteLine("? " + numero + " no es un número");
            else if (lista.ItemsSource?.Cast<object>().ElementAtOrDefault(fila) is { } item)
                lista.SelectedItem = item;
            else
                Console.WriteLine("? " + partes[0] + " no tiene la fila " + fila);
        }

        void Pestana(string resto)
        {
            var pestanas = mostradas.OfType<TabbedPage>().FirstOrDefault();
            if (pestanas == null)
                Console.WriteLine("? no hay pestañas");
            else if (!int.TryParse(resto, out var numero))
                Console.WriteLine("? " + resto + " no es un número");
            else if (pestanas.Children.ElementAtOrDefault(numero) is { } pestana)
                pestanas.CurrentPage = pestana;
            else
                Console.WriteLine("? " + pestanas.GetType().Name + " no tiene la pestaña " + numero);
        }

        void Atras()
        {
            var navegacion = app.MainPage.Navigation;
            if (navegacion.ModalStack.Count > 0)
                navegacion.PopModalAsync();
            else if (!app.MainPage.SendBackButtonPressed())
                Console.WriteLine("(la página no atendió el botón atrás)");
        }

        // ---- Xamarin.Forms set up as the platform does it, once for the process.

        static bool preparado;

        static void PrepararXamarinForms()
        {
            if (preparado)
                return;
            preparado = true;
            Device.PlatformServices = new ServiciosDePlataforma();
            Device.Info = new Pantalla();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.RegisterSingleton<ISystemResourcesProvider>(new RecursosDelSistema());
            DependencyService.RegisterSingleton<IDeserializer>(new Propiedades());
            DependencyService.RegisterSingleton<IQrScanService>(new Camara());
            // Each alert is printed and answered at once with true, as if its accept button were
            // tapped. A real platform shows a dialog and waits for the user's choice.
            MessagingCenter.Subscribe<Page, AlertArguments>(typeof(Conductor), Page.AlertSignalName, (pagina, alerta) =>
            {
                Console.WriteLine("ALERT " + alerta.Title + ": " + alerta.Message);
                alerta.SetResult(true);
            });
            DiagnosticListener.AllListeners.Subscribe(new Observador<DiagnosticListener>(escucha =>
            {
                if (escucha.Name == "HttpHandlerDiagnosticListener")
                    escucha.Subscribe(new Observador<KeyValuePair<string, object>>(evento =>
                    {
                        if (evento.Key == "System.Net.Http.HttpRequestOut.Start")
                            Interlocked.Increment(ref peticionesHttp);
                        else if (evento.Key == "System.Net.Http.HttpRequestOut.Stop")
                            Interlocked.Decrement(ref peticionesHttp);
                    }));
            }));
        }

        class Observador<T> : IObserver<T>
        {
            readonly Action<T> alLlegar;
            public Observador(Action<T> alLlegar) => this.alLlegar = alLlegar;
            public void OnNext(T valor) => alLlegar(valor);
            public void OnCompleted() { }
            public void OnError(Exception error) { }
        }

        /// <summary>
        /// The phone's main thread: a queue that the program runs. Async void handlers report
        /// their start and end, so the queue knows when the app's work is over.
        /// </summary>
        class HiloPrincipal : SynchronizationContext
        {
            readonly BlockingCollection<(SendOrPostCallback Accion, object Estado)> cola = new();
            readonly Thread hilo = Thread.CurrentThread;
            int operaciones;

            public bool EsOtroHilo => Thread.CurrentThread != hilo;

            public override void Post(SendOrPostCallback accion, object estado) => cola.Add((accion, estado));

            public override void Send(SendOrPostCallback accion, object estado)
            {
                if (!EsOtroHilo)
                {
                    accion(estado);
                    return;
                }
                using var hecho = new ManualResetEventSlim();
                Post(_ => { accion(estado); hecho.Set(); }, null);
                hecho.Wait();
            }

            public override void OperationStarted() => Interlocked.Increment(ref operaciones);

            public override void OperationCompleted() => Interlocked.Decrement(ref operaciones);

            /// <summary>
            /// Runs the queued work until none is left, no handler is still going and no HTTP
            /// call is on its way, then waits a short quiet time for the answers of calls that
            /// nothing awaits.
            /// </summary>
            public void Drenar()
            {
                var limite = Stopwatch.StartNew();
                while (limite.Elapsed < TimeSpan.FromSeconds(60))
                {
                    if (cola.TryTake(out var trabajo, 150))
                        trabajo.Accion(trabajo.Estado);
                    else if (operaciones == 0 && peticionesHttp == 0)
                        return;
                }
                Console.WriteLine("(la app sigue ocupada)");
            }
        }

        class ServiciosDePlataforma : IPlatformServices
        {
            public bool IsInvokeRequired => actual.hilo.EsOtroHilo;
            /// <summary>
            /// The theme is always Light in this stub, while a real platform reports the phone's
            /// current light or dark setting.
            /// </summary>
            public OSAppTheme RequestedTheme => OSAppTheme.Light;
            public string RuntimePlatform => "Plataforma";

            public void BeginInvokeOnMainThread(Action accion) => actual.hilo.Post(_ => accion(), null);

            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

            /// <summary>
            /// The named sizes are fixed numbers in this stub, while a real platform derives them
            /// from the device's font settings.
            /// </summary>
            public double GetNamedSize(NamedSize tamano, Type tipo, bool tamanosViejos) => tamano switch
            {
                NamedSize.Micro => 10,
                NamedSize.Small => 12,
                NamedSize.Medium => 16,
                NamedSize.Large => 20,
                _ => 14
            };

            /// <summary>
            /// Every name gives Color.Default in this stub, while a real platform resolves its
            /// system color names.
            /// </summary>
            public Color GetNamedColor(string nombre) => Color.Default;

            public void StartTimer(TimeSpan intervalo, Func<bool> alVencer) =>
                Task.Delay(intervalo).ContinueWith(_ => BeginInvokeOnMainThread(() =>
                {
                    if (alVencer())
                        StartTimer(intervalo, alVencer);
                }));

            public void QuitApplication() => actual.Terminada = true;

            /// <summary>
            /// These members throw in this stub. A real platform implements each of them, for
            /// instance driving animations with its ticker, downloading the content in
            /// GetStreamAsync and opening the address in OpenUriAction.
            /// </summary>
            public Ticker CreateTicker() => throw new NotSupportedException();
            public string GetHash(string texto) => throw new NotSupportedException();
            public string GetMD5Hash(string texto) => throw new NotSupportedException();
            public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancelacion) => throw new NotSupportedException();
            public IIsolatedStorageFile GetUserStoreForApplication() => new Almacen();
            public void OpenUriAction(Uri uri) => throw new NotSupportedException();
            public SizeRequest GetNativeSize(VisualElement vista, double ancho, double alto) => throw new NotSupportedException();
        }

        /// <summary>
        /// A phone's screen, upright.
        /// </summary>
        class Pantalla : Xamarin.Forms.Internals.DeviceInfo
        {
            /// <summary>
            /// The screen size and scale are fixed in this stub; a real platform reads them from
            /// the device.
            /// </summary>
            public override Size PixelScreenSize => new Size(1080, 1920);
            public override Size ScaledScreenSize => new Size(360, 640);
            public override double ScalingFactor => 3;
        }

        /// <summary>
        /// The app's own storage, where image sources keep their downloads: a folder of this
        /// machine's temporary files.
        /// </summary>
        class Almacen : IIsolatedStorageFile
        {
            /// <summary>
            /// Storage is one folder under the machine's temporary path, shared by every run and
            /// every Conductor. A real platform gives each app its own private storage.
            /// </summary>
            static readonly string raiz = Path.Combine(Path.GetTempPath(), "uniapp-almacen");

            static string Ruta(string ruta) => Path.Combine(raiz, ruta);

            public Task CreateDirectoryAsync(string ruta) => Task.FromResult(Directory.CreateDirectory(Ruta(ruta)));
            public Task<bool> GetDirectoryExistsAsync(string ruta) => Task.FromResult(Directory.Exists(Ruta(ruta)));
            public Task<bool> GetFileExistsAsync(string ruta) => Task.FromResult(File.Exists(Ruta(ruta)));
            public Task<DateTimeOffset> GetLastWriteTimeAsync(string ruta) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTime(Ruta(ruta))));
            public Task<Stream> OpenFileAsync(string ruta, FileMode modo, FileAccess acceso) => OpenFileAsync(ruta, modo, acceso, FileShare.Read);
            public Task<Stream> OpenFileAsync(string ruta, FileMode modo, FileAccess acceso, FileShare compartir) =>
                Task.FromResult<Stream>(new FileStream(Ruta(ruta), modo, acceso, compartir));
        }

        class RecursosDelSistema : ISystemResourcesProvider
        {
            /// <summary>
            /// This stub returns an empty dictionary, while a real platform fills it with its
            /// system styles, such as the ones behind Device.Styles.
            /// </summary>
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }

        /// <summary>
        /// Application.Properties, kept in a JSON file as a phone keeps them on its storage.
        /// </summary>
        class Propiedades : IDeserializer
        {
            /// <summary>
            /// The properties round-trip through JSON in this stub, so after a restart whole
            /// numbers come back as long and other non-primitive values come back as JSON objects.
            /// A real platform's serializer restores the stored types.
            /// </summary>
            public Task<IDictionary<string, object>> DeserializePropertiesAsync()
            {
                var archivo = actual.archivoPropiedades;
                IDictionary<string, object> propiedades = File.Exists(archivo)
                    ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(archivo))
                    : new Dictionary<string, object>();
                return Task.FromResult(propiedades);
            }

            public Task SerializePropertiesAsync(IDictionary<string, object> propiedades)
            {
                var archivo = actual.archivoPropiedades;
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(archivo)));
                File.WriteAllText(archivo, JsonConvert.SerializeObject(propiedades));
                return Task.CompletedTask;
            }
        }

        /// <summary>
        /// The camera: a scan reads the text of the last `scan` command once; with none waiting,
        /// the scan is cancelled (null).
        /// </summary>
        class Camara : IQrScanService
        {
            public Task<string> ScanAsync()
            {
                var texto = actual.siguienteScan;
                actual.siguienteScan = null;
                return Task.FromResult(texto);
            }
        }
    }
}
