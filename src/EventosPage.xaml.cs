/*
 * Shows a list of events of one type, fetched from a web service each time the page appears.
 * GetEventos downloads all events, keeps those whose type matches IdTipoEvento and turns them into
 * display rows in which a month label appears only where the month changes. When nothing matches
 * or the fetch fails, the list gets a single row carrying a message instead. Row buttons open an
 * event's document in the browser or switch the app to a fresh navigation stack for attendance
 * registration.
 */
using RestSharp;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using System.Linq;
using Newtonsoft.Json;
using Xamarin.Essentials;
using ValvaFen.Modelo;

namespace ValvaFen.Vistas
{
    public partial class EventosPage : ContentPage
    {
        /// <summary>
        /// Filter key for GetEventos; the parameterless constructor leaves it null, so only events
        /// whose type compares equal to null would be shown.
        /// </summary>
        public string IdTipoEvento { get; set; }
        public EventosPage()
        {
            InitializeComponent();
        }
        public EventosPage(string Id)
        {
            InitializeComponent();
            
            IdTipoEvento = Id;
        }
        /// <summary>
        /// Runs on every appearance, so coming back to this page fetches the events again. The list
        /// is bound only after the fetch completes, and base.OnAppearing runs after that.
        /// </summary>
        protected override async void OnAppearing()
        {
            var list = await GetEventos();
            ListEventos.ItemsSource = list;

            base.OnAppearing();
        }

        /// <summary>
        /// Never throws to its caller: any exception, including a failed deserialization, is turned
        /// into a one-row message list.
        /// </summary>
        private async System.Threading.Tasks.Task<List<EventosList>> GetEventos()
        {
            try
            {
                List<EventosList> lists = new List<EventosList>();

                var client = new RestClient("https://events.example/services/servicios/GetEventosCarnet"); // GET
                var request = new RestRequest(Method.GET);

                // Empty or null content leaves nothing usable to count, so it throws and lands in
                // the catch.
                var listeventos = JsonConvert.DeserializeObject<List<EventosCarnet>>((await client.ExecuteAsync(request)).Content);


                // Only events of this page's type count, so a response with none of them gives the
                // no-events message.
                if (listeventos.Where(x => x.IdTipoEvento == IdTipoEvento).Count() > 0)
                {
                    // Month of the previous row, used to tell whether the current row starts a new
                    // month.
                    string mestmp = "";
                    // Count of rows built so far; only the first row (zero) is treated specially.
                    int i = 0;

                    foreach (EventosCarnet eventos in listeventos.Where(x => x.IdTipoEvento == IdTipoEvento))
                    {
                        var obj = new EventosList();

                        // The first row always shows its month as a header.
                        if (i == 0)
                        {
                            obj.Color = "#34495e";
                            obj.MesTxt = eventos.Mes;
                            obj.EventoDia = eventos.Dia;
                            obj.NombreEvento = eventos.Evento;
                            obj.HorarioEvento = eventos.Detalle;
                            obj.DescripcionText = eventos.Descripcion;
                            // IsEnlace marks rows that have a document URL; Url is only set when
                            // one exists.
                            if (!String.IsNullOrEmpty(eventos.UrlDocumento))
                            {
                                obj.IsEnlace = true;
                                obj.Url = eventos.UrlDocumento;
                            }
                            else
                            {
                                obj.IsEnlace = false;
                            }
                            mestmp = eventos.Mes;
                        }
                        else
                        {
                            // Only the previous row's month is compared. For months A, A, B the
                            // rows come out as "A" dark, "-" transparent, then "B" dark. A month
                            // that shows up again later, as in A, B, A, gets a second header.
                            if(mestmp == eventos.Mes)
                            {
                                obj.Color = "Transparent";
                                obj.MesTxt = "-";
                                obj.EventoDia = eventos.Dia;
                                obj.NombreEvento = eventos.Evento;
                                obj.HorarioEvento = eventos.Detalle;
                                obj.DescripcionText = eventos.Descripcion;
                                if (!String.IsNullOrEmpty(eventos.UrlDocumento))
                                {
                                    obj.IsEnlace = true;
                                    obj.Url = eventos.UrlDocumento;
                                }
                                else
                                {
                                    obj.IsEnlace = false;
                                }

                                mestmp = eventos.Mes;
                            }
                            else
                            {
                                obj.Color = "#34495e";
                                obj.MesTxt = eventos.Mes;
                                obj.EventoDia = eventos.Dia;
                                obj.NombreEvento = eventos.Evento;
                                obj.HorarioEvento = eventos.Detalle;
                                obj.DescripcionText = eventos.Descripcion;
                                if (!String.IsNullOrEmpty(eventos.UrlDocumento))
                                {
                                    obj.IsEnlace = true;
                                    obj.Url = eventos.UrlDocumento;
                                }
                                else
                                {
                                    obj.IsEnlace = false;
                                }
                                mestmp = eventos.Mes;
                            }
                            mestmp = eventos.Mes;
                        }
                        i++;
                        lists.Add(obj);
                    }

                }
                else
                {
                    // Only DescripcionText is set, so the message row carries no color, month or
                    // link.
                    var obj = new EventosList();
                    obj.DescripcionText = "¡No hay eventos disponibles!";
                    lists.Add(obj);
                }

                return lists;
            }
            catch
            {
                List<EventosList> lists = new List<EventosList>();
                var obj = new EventosList();
                obj.DescripcionText = "¡De momento el servicio no esta disponible!";
                lists.Add(obj);

                return lists;
            }
        }

        /// <summary>
        /// The button's CommandParameter holds the row's URL. A missing or malformed value makes
        /// the Uri constructor throw, and the user then sees the alert.
        /// </summary>
        private async void EnlaceButton_Clicked(object sender, EventArgs e)
        {
            try
            {
                Uri uri = new Uri($"{((Button)sender).CommandParameter}");
                await Browser.OpenAsync(uri, BrowserLaunchMode.SystemPreferred);
            }
            catch
            {
                await DisplayAlert("Error", "No ha sido posible abrir el enlace, intente más tarde", "Ok");
            }
        }

        /// <summary>
        /// Replaces the whole main page rather than pushing onto the current stack, so this page
        /// and its history are dropped.
        /// </summary>
        private void RegistrarButton_Clicked(object sender, EventArgs e)
        {
            var navPage = new NavigationPage(new MasterCarnet());
            Application.Current.MainPage = navPage;

            // Pushed after the new stack is installed, so the attendance page sits above
            // MasterCarnet and going back leads there. The push is not awaited.
            navPage.PushAsync(new EventoAsistenciaPage());
        }
    }
}
