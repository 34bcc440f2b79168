/*
 * Loads event records from a remote service and keeps only those whose IdTipoEvento is "583". It
 * turns them into EventosList rows for ListEventos each time the page appears. GetEventos groups
 * consecutive events by month: the first row of each run of equal Mes values shows the month on a
 * colored background, and later rows in that run show "-" on a transparent one. When nothing
 * matches, or when the request or parsing throws, the list gets a single row holding only a
 * message. Row buttons either open the row's link in a browser or replace the app's main page with
 * a new navigation stack.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using RestSharp;
using ValvaFen.Modelo;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValvaFen.Vistas
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SocialPage : ContentPage
    {
        public SocialPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The list is fetched again each time the page appears.
        /// </summary>
        protected override async void OnAppearing()
        {
            // Awaited before ItemsSource is set. GetEventos does not throw, because its catch
            // turns any failure into a one-row message list.
            var eventoslist = await GetEventos();
            ListEventos.ItemsSource = eventoslist;
            base.OnAppearing();
        }

        /// <summary>
        /// Returns a non-empty list on every path: mapped events, a "no events" row, or a "service
        /// unavailable" row.
        /// </summary>
        async System.Threading.Tasks.Task<List<EventosList>> GetEventos()
        {
            try
            {
                var listaEventosCollection = new List<EventosList>();

                var client = new RestClient("https://services.example/servicios/GetEventosCarnet");
                var request = new RestRequest();
                // The response body is deserialized as-is, so a body that is not valid JSON makes
                // DeserializeObject throw and lands in the catch below.
                string jsonEventos = (await client.ExecuteAsync(request)).Content;

                List<EventosCarnet> listEventos = JsonConvert.DeserializeObject<List<EventosCarnet>>(jsonEventos);
                if (listEventos.Where(x => x.IdTipoEvento == "583").Count() > 0)
                {
                    // mesAux holds the Mes of the previous row. i only marks the first row, which
                    // always starts a month group.
                    var mesAux = "";
                    var i = 0;
                    foreach (var evento in listEventos.Where(x => x.IdTipoEvento == "583"))
                    {

                        var eventoItem = new EventosList();
                        if (i == 0)
                        {
                            // Header row: shows the month text on a colored background and records
                            // that month for the next comparison.
                            eventoItem.Color = "#34495e";
                            eventoItem.MesTxt = evento.Mes;

                            eventoItem.EventoDia = evento.Dia;
                            eventoItem.NombreEvento = evento.Evento;
                            eventoItem.HorarioEvento = evento.Detalle;
                            eventoItem.DescripcionText = evento.Descripcion;
                            if (!string.IsNullOrEmpty(evento.UrlDocumento))
                            {
                                eventoItem.IsEnlace = true;
                                eventoItem.Url = evento.UrlDocumento;
                            }
                            else
                            {
                                eventoItem.IsEnlace = false;
                            }
                            mesAux = evento.Mes;

                        }
                        else
                        {
                            // Order comes from the service, not from sorting. Example: months A,
                            // A, B, A give MesTxt A, "-", B, A, so a month that reappears after
                            // another starts a new header.
                            if(mesAux== evento.Mes)
                            {  
                            eventoItem.Color = "Transparent";
                                eventoItem.MesTxt = "-";

                                eventoItem.EventoDia = evento.Dia;
                                eventoItem.NombreEvento = evento.Evento;
                                eventoItem.HorarioEvento = evento.Detalle;
                                eventoItem.DescripcionText = evento.Descripcion;
                                if (!string.IsNullOrEmpty(evento.UrlDocumento))
                                {
                                    eventoItem.IsEnlace = true;
                                    eventoItem.Url = evento.UrlDocumento;
                                }
                                else
                                {
                                    eventoItem.IsEnlace = false;
                                }
                                mesAux = evento.Mes;
                            }else
                            {
                                eventoItem.Color = "#34495e";
                                eventoItem.MesTxt = evento.Mes;

                                eventoItem.EventoDia = evento.Dia;
                                eventoItem.NombreEvento = evento.Evento;
                                eventoItem.HorarioEvento = evento.Detalle;
                                eventoItem.DescripcionText = evento.Descripcion;
                                if (!string.IsNullOrEmpty(evento.UrlDocumento))
                                {
                                    eventoItem.IsEnlace = true;
                                    eventoItem.Url = evento.UrlDocumento;
                                }
                                else
                                {
                                    eventoItem.IsEnlace = false;
                                }
                                mesAux = evento.Mes;
                            }
                            mesAux = evento.Mes;

                        }
                        i++;
                        listaEventosCollection.Add(eventoItem);                       

                    }                    
                }
                else
                {                   
                    // Only DescripcionText is set, so Color, MesTxt and Url stay null and IsEnlace
                    // stays false.
                    listaEventosCollection.Add(new EventosList { DescripcionText = "¡No hay eventos disponibles!"});
                }

                
                
                return listaEventosCollection;   
                   
               

                
            }
            catch
            {
                // Any exception from the request, parsing or mapping ends here, so the page shows
                // one message row instead of failing.
                var listaEventosCollection = new List<EventosList>();
                

                listaEventosCollection.Add(new EventosList { DescripcionText = "¡De momento el servicio no esta disponible!" });
                return listaEventosCollection;
            }

        }

        private async void EnlaceButton_Clicked(object sender, EventArgs e)
        {
            try
            {
                // CommandParameter is expected to carry the row's Url. A null or malformed value
                // throws inside the try and shows the alert instead.
                var url = ((Button)sender).CommandParameter;

                await Browser.OpenAsync(new Uri(url.ToString()));
            }
            catch
            {
                await DisplayAlert("Error", "No ha sido posible abrir el enlace, intente más tarde", "Ok");
            }
        }

        private void RegistrarButton_Clicked(object sender, EventArgs e)
        {
            // Replacing MainPage discards this page. MasterCarnet becomes the navigation root and
            // EventoAsistenciaPage is pushed above it.
            var navigationPage = new NavigationPage(new Vistas.MasterCarnet());
            Application.Current.MainPage = navigationPage;
            navigationPage.PushAsync(new EventoAsistenciaPage());
        }


    }
}
