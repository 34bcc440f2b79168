/*
 * Records a user's attendance at an event. A scanned QR code is decrypted into an event id and the
 * event's schedule is fetched from a web service. If the current time falls inside that schedule,
 * the device location is read and a check is posted, then the attendance record is reloaded and
 * shown in the page's labels. The field coordenadas carries the location from
 * GetCordenadasLocation to CheckEvento, so a location read must come before each post. Whether
 * attendance entries already exist for this event and Matricula decides which time rule the post
 * must pass. Two image buttons run the scanner and the location read on their own, so the user can
 * grant camera and GPS access before scanning.
 */
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValvaFen.Vistas
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EventoAsistenciaPage : ContentPage
    {
        /// <summary>
        /// Last location text read by GetCordenadasLocation. "0" means the read failed or gave no
        /// location. It stays null until the first read.
        /// </summary>
        string coordenadas;
        public EventoAsistenciaPage()
        {
            InitializeComponent();
        }

        private async void ScanButton_Clicked(object sender, System.EventArgs e)
        {
            // The loader covers the whole scan flow and is hidden again once
            // RegistrarAsistenciaAsync returns, since it catches its own exceptions.
            loader.IsRunning = true;
            loader.IsVisible = true;
            await RegistrarAsistenciaAsync();
            loader.IsRunning = false;
            loader.IsVisible = false;
          
            
        }
        /// <summary>
        /// Returns "" when the flow ends normally, including every path that only shows a message.
        /// It returns CheckEvento's text when the post fails, and the scan-failure text plus the
        /// exception message on any exception. Exceptions such as a missing "Matricula" property, a
        /// null deserialized list or an unparsable date all end in the same alert.
        /// ScanButton_Clicked ignores the returned value.
        /// </summary>
        private async Task<string> RegistrarAsistenciaAsync()
        {
            try
            {
                var scanner = DependencyService.Get<Services.IQrScanService>();
                var result = await scanner.ScanAsync();
               
                if (result != null)
                { 
                    // A null scan result and a decrypted value that is null or empty both end in
                    // the same "no event" alert.
                    string IdEvent = Modelo.Util.Decrypt(result);
                    if(!string.IsNullOrEmpty(IdEvent))
                    {
                        //Get Información Evento---------------------------
                        var client = new RestSharp.RestClient("https://eventos.example/servicios/GetEventoCarnet");
                        var request = new RestSharp.RestRequest();
                        request.AddParameter("Id", IdEvent);
                        var response = await client.ExecuteAsync(request);
                        // A body of "null" or an empty body yields a null list, and the Count test
                        // below then throws into the catch at the end of this method.
                        var Listado = Newtonsoft.Json.JsonConvert.DeserializeObject<System.Collections.Generic.List<Modelo.EventosCarnet>>(response.Content);
                      
                        // An empty list ends the flow with no message and no attendance change.
                        if (Listado.Count > 0)
                        {
                            // Both start values are replaced on the loop's first pass, since the
                            // list has at least one row here.
                            System.DateTime DiaEvento = System.DateTime.Parse("01/01/1900");
                            System.DateTime DiaEventoFn = System.DateTime.Parse("01/01/1900");

                           
                           
                            System.DateTime HoraIn, HoraFn, CheckIn, CheckOut,CheckInMod=System.DateTime.Parse("01/01/1900");
                            string EventoContinuo=string.Empty;
                            // The es-MX culture reads dates day first, so the first ten characters
                            // of FechaIn and FechaFn are taken as day/month/year.
                            System.Globalization.CultureInfo Culture = new System.Globalization.CultureInfo("es-Mx");

                            // Each row overwrites every value, so with several rows only the last
                            // row's dates, times and IsContinuo decide the checks below.
                            foreach (var DatosEvento in Listado)
                            {
                                // Only the date part is kept here, at midnight; the times from
                                // HoraIn and HoraFn are added further down.
                                DiaEvento = System.Convert.ToDateTime(DatosEvento.FechaIn.Substring(0, 10),Culture);
                                DiaEventoFn = System.Convert.ToDateTime(DatosEvento.FechaFn.Substring(0, 10),Culture);

                                
                                // A failed TryParse leaves the value at DateTime.MinValue, whose
                                // time is 00:00:00, so a missing or unreadable hour leaves the day
                                // at midnight.
                                System.DateTime.TryParse(DatosEvento.HoraIn, out HoraIn);
                   
                                System.DateTime.TryParse(DatosEvento.HoraFn, out HoraFn);
                  
                                System.DateTime.TryParse(DatosEvento.CheckIn, out CheckIn);
                                System.DateTime.TryParse(DatosEvento.CheckOut, out CheckOut);
                                // CheckInMod is the deadline for a first registration: the start
                                // day plus the time of day from CheckIn, with CheckIn's own date
                                // dropped. For a CheckIn of 10:15:00 this gives 10:15 on the start
                                // day.
                                CheckInMod=DiaEvento.AddHours(CheckIn.Hour);
                                CheckInMod = CheckInMod.AddMinutes(CheckIn.Minute);
                                CheckInMod = CheckInMod.AddSeconds(CheckIn.Second);
                                //Hora de Inicio Evento
                                DiaEvento = DiaEvento.AddHours(HoraIn.Hour);
                                DiaEvento = DiaEvento.AddMinutes(HoraIn.Minute);
                                DiaEvento = DiaEvento.AddSeconds(HoraIn.Second);
                                //Hora Fin
                                DiaEventoFn = DiaEventoFn.AddHours(HoraFn.Hour);
                                DiaEventoFn = DiaEventoFn.AddMinutes(HoraFn.Minute);
                                DiaEventoFn = DiaEventoFn.AddSeconds(HoraFn.Second);
                                // IsContinuo stays as text and is parsed only when the check-in
                                // deadline has passed. A value other than True or False, in any
                                // case, then throws into the catch.
                                EventoContinuo = DatosEvento.IsContinuo;

                            

                            } //Fin For

                            // Both ends are inclusive and use the device's local time. For
                            // example, a start of 09:00 and an end of 18:00 on one day accept a
                            // scan at 18:00 but not one at 18:00:01.
                            if ((System.DateTime.Now >= DiaEvento && System.DateTime.Now <= DiaEventoFn) )
                            {
                                //Obtener Asistencias Evento
                                var AsistenciaEvento = await GetAsistenciaEvento(IdEvent);
                                // This branch applies only the event window and no check-in
                                // deadline, whereas a user with no entry yet must pass the
                                // deadline test in the else branch.
                                if(AsistenciaEvento.Count>0)//Check Out
                                {
                                   
                                    // GetCordenadasLocation shows its own alert on failure, so
                                    // after a failed read the user sees that alert first and then
                                    // the one in the else branch below.
                                    await GetCordenadasLocation();
                                    // "0" marks a failed read; the empty test covers the field's
                                    // initial null before any read has finished.
                                    if (coordenadas != "0" && !string.IsNullOrEmpty(coordenadas))
                                    {
                                            //Check In
                                            string Check = await CheckEvento(IdEvent, Application.Current.Properties["Matricula"].ToString());
                                            if (Check != "")
                                            {
                                                await this.DisplayAlert("Advertencia", "No fue posible registrar la asistencia: " + Check, "OK");
                                                return (Check);
                                            }
                                            // The list is read again so the labels show the entry
                                            // as the service stored it after the post.
                                            AsistenciaEvento = await GetAsistenciaEvento(IdEvent);
                                            if (AsistenciaEvento.Count > 0)
                                            {
                                                EncabezadoLabel.Text = "Scan Code";
                                                // With several entries, each one overwrites the
                                                // labels, so the last entry is what stays on screen.
                                                foreach (var RespAsistencia in AsistenciaEvento)
                                                {
                                                    NombreEventoLabel.Text = "Evento:" + RespAsistencia.NombreEvento;
                                                    CheckInLabel.Text = "CheckIn: " + RespAsistencia.FechaIn;
                                                    // A FechaFn equal to this exact placeholder text
                                                    // means no check-out is stored yet. The comparison
                                                    // is by text, so the same value in another format
                                                    // would be shown as a check-out.
                                                    if (RespAsistencia.FechaFn != "01/01/1900 12:00:00 a. m.")
                                                    {
                                                        CheckOutLabel.Text = "CheckOut: " + RespAsistencia.FechaFn;
                                                    }
                                                    else
                                                    {
                                                        CheckOutLabel.Text = "CheckOut: Aún no se registra";
                                                    }
                                                }

                                            }
                                            else
                                            {
                                                NombreEventoLabel.Text = "";
                                                CheckInLabel.Text = "";
                                                CheckOutLabel.Text = "";
                                                await this.DisplayAlert("Advertencia", "No existe un evento con ese QR", "OK");
                                            }
                                        
                                    }
                                    else
                                    {
                                        await this.DisplayAlert("Mensaje", "No fue posible obtener coordenadas de ubicación, es necesario intente nuevamente ", "Ok");
                                        return ("");

                                    }
                                }
                                else //Evento Continuo
                                {
                                   
                                    // A first registration is accepted from the start time up to
                                    // CheckInMod, or at any time inside the event window when
                                    // IsContinuo is true. For example, a start of 09:00 and a
                                    // CheckIn of 09:30 accept a scan at 09:20 but reject one at
                                    // 09:45 unless the event is continuous. Boolean.Parse runs
                                    // only when the time test fails.
                                    if ((System.DateTime.Now >= DiaEvento && System.DateTime.Now <= CheckInMod) || System.Boolean.Parse( EventoContinuo))
                                    {
                                      
                                        await GetCordenadasLocation();
                                        // A failed read has no else here, so the alert from
                                        // GetCordenadasLocation is the only message the user sees.
                                        if (coordenadas != "0" && !string.IsNullOrEmpty(coordenadas))
                                        {
                                                //Cambiar Check In
                                                string Check = await CheckEvento(IdEvent, Application.Current.Properties["Matricula"].ToString());
                                                if (Check != "")
                                                {
                                                    await this.DisplayAlert("Advertencia", "No fue posible registrar la asistencia: " + Check, "OK");
                                                    return (Check);
                                                }
                                                AsistenciaEvento = await GetAsistenciaEvento(IdEvent);
                                                if (AsistenciaEvento.Count > 0)
                                                {
                                                    EncabezadoLabel.Text = "Scan Code";
                                                    foreach (var RespAsistencia in AsistenciaEvento)
                                                    {
                                                        NombreEventoLabel.Text = "Evento:" + RespAsistencia.NombreEvento;
                                                        CheckInLabel.Text = "CheckIn: " + RespAsistencia.FechaIn;
                                                        if (RespAsistencia.FechaFn != "01/01/1900 12:00:00 a. m.")
                                                        {
                                                            CheckOutLabel.Text = "CheckOut: " + RespAsistencia.FechaFn;
                                                        }
                                                        else
                                                        {
                                                            CheckOutLabel.Text = "CheckOut: Aún no se registra";
                                                        }
                                                    }

                                                }
                                                else
                                                {
                                                    NombreEventoLabel.Text = "";
                                                    CheckInLabel.Text = "";
                                                    CheckOutLabel.Text = "";
                                                    await this.DisplayAlert("Advertencia", "No existe un evento con ese QR", "OK");
                                                }
                                            
                                        }
                                    }
                                    else
                                    {
                                        await this.DisplayAlert("Mensaje", "La fecha y hora para realizar el registro de inicio ya concluyo", "Ok");
                                    }
                                } //Fin Evento Continuo

                            }
                            else
                            {
                                await this.DisplayAlert("Mensaje", "El evento  aún no comienza o ya finalizó, revise la lista de eventos para más información", "Ok");
                            }
                        }
                    }
                    else
                    {
                        await this.DisplayAlert("Advertencia", "No existe un evento con ese QR", "OK");
                    }
                    //Fin get Info Evento
                    
                }
                else
                {
                    await this.DisplayAlert("Advertencia", "No existe un evento con ese QR", "OK");
                }
            }
            catch (System.Exception ex)
            {
                // The alert text is the same for every failure in this flow, including network,
                // JSON and date errors, not only scanner errors.
                await this.DisplayAlert("Advertencia", "No fue posible realizar un scan de un código QR", "OK");
                return ("No fue posible realizar un scan de un código QR" + ex.Message);
            }
            return ("");
        }
        public void DisplayAsistencia()
        { }
        //Get Todas las Asitencias del Evento, validando la Matricula
        public async Task<System.Collections.Generic.List<Modelo.AsistenciaEvento>> GetAsistenciaEvento(string IdEvent)
        {
            // Sends the event id and the stored Matricula and deserializes the body. There is no
            // catch here, so a missing Matricula or a malformed body throws to the caller, and a
            // "null" or empty body returns null. Both callers in this page read Count inside the
            // scan flow's try block.
            var client = new RestSharp.RestClient("https://eventos.example/servicios/GetAsistenciaEvento");
            var request = new RestSharp.RestRequest();
            request.AddParameter("Id", IdEvent);
            request.AddParameter("Id1", Application.Current.Properties["Matricula"].ToString());
            var response = await client.ExecuteAsync(request);
            var Listado = Newtonsoft.Json.JsonConvert.DeserializeObject<System.Collections.Generic.List<Modelo.AsistenciaEvento>>(response.Content);
            return (Listado);
        }

        //Check In Evento
        public async Task<string> CheckEvento(string IdEvento, string Matricula)
        {
            try
            {
                // Posts the event, Matricula, device id and coordinates, sending "0" when there
                // are none. Returns "" once the service took the post, else why it failed: the
                // request's error, an error status's body, or the exception text when a property
                // such as "Dispositivo" is missing.
                var client = new RestSharp.RestClient("https://eventos.example/servicios/EventoCheck");
                var request = new RestSharp.RestRequest();
                request.Method = RestSharp.Method.POST;
                request.AddParameter("Id", IdEvento);
                request.AddParameter("Id1", Matricula);
                request.AddParameter("Id2", Application.Current.Properties["Dispositivo"].ToString());
                request.AddParameter("Id3", string.IsNullOrEmpty(coordenadas) ? "0" : coordenadas);
                var response = await client.ExecuteAsync(request);

                return (response.IsSuccessful ? "" : response.ErrorMessage ?? response.Content);
            }
            catch (System.Exception ex)
            {
                return ex.Message;
            }
        }
        //Get Coordenadas de lOcation 
        public async Task<string> GetCordenadasLocation()
        {
            try
            {
                // Asks for one fix at medium accuracy. A null location falls through to the end of
                // the method and is treated as a failed read.
                var location = await Geolocation.GetLocationAsync(new GeolocationRequest(GeolocationAccuracy.Medium));
                if (location != null)
                {
                    // This text is what CheckEvento posts as Id3. Altitude is nullable and prints
                    // as empty when the device reports none.
                    coordenadas = $"Latitude: {location.Latitude}, Longitude: {location.Longitude}, Altitude: {location.Altitude}";
                    return (coordenadas);
                }
            }
            catch (FeatureNotSupportedException)
            {
                // Handle not supported on device exception
                // Callers test coordenadas for "0" instead of the return value.
                coordenadas = "0";
                await this.DisplayAlert("Advertencia", "El Gps del dispositivo presenta problemas:", "OK");
            }
            catch (FeatureNotEnabledException)
            {
                // Handle not enabled on device exception
                coordenadas = "0";
                await this.DisplayAlert("Advertencia", "El Gps del dispositivo no esta habilitado:", "OK");
            }
            catch (PermissionException)
            {
                // Handle permission exception
                coordenadas = "0";
                await this.DisplayAlert("Advertencia", "No ha otorgado permisos para que la app acceda a la plataforma:", "OK");
            }
            catch (System.Exception ex)
            {
                // Unable to get location
                coordenadas = "0";
                // Any other error shows its own exception message.
                await this.DisplayAlert("Advertencia", ex.Message, "OK");
            }
            // Reached on failure or a null location, both "0". Callers read coordenadas rather
            // than this value.
            coordenadas = "0";
            return ("");
        }


        //Permiso a la camara al momento de presionar el imageButton
        private async void CameraImg_Clicked(object sender, System.EventArgs e)
        {
            try
            {
                var scanner = DependencyService.Get<Services.IQrScanService>();
                // A full scan is run only to trigger the camera permission, and its result is
                // discarded. The message appears whenever ScanAsync returns, and an exception
                // shows that the camera could not be used.
                await scanner.ScanAsync();
                await this.DisplayAlert("Información", "Permiso camara se ha otorgado", "OK");
            }
            catch
            {
                await this.DisplayAlert("Información", "No otorgo Permiso camara o no esta disponible", "OK");
            }
        }
        //Permiso o verificacion de Gps
        private async void GpsImg_Clicked(object sender, System.EventArgs e)
        {
            try
            {
                // Runs the same read and test as the scan flow, so a failed read shows
                // GetCordenadasLocation's alert first and then the message below.
                await GetCordenadasLocation();
                if (coordenadas != "0" && !string.IsNullOrEmpty(coordenadas))
                { 
                    await this.DisplayAlert("Información", "Permiso gps se ha otorgado y esta encendido", "OK");
                    
                }
                else
                {
                    await this.DisplayAlert("Información", "No otorgo Permiso gps o no esta encendido", "OK");
                
                }
            }
            catch
            { }
        }
    }
}
