/*
 * Fetches the signed-in student's events from a web service each time the page appears and turns
 * them into rows for the ListMisEventos list. OnAppearing awaits GetEventos, which reads
 * Matricula, IdCiclo and IdCarrera from the application properties, sends them as the Id, Id1 and
 * Id2 parameters of a GET request, and deserializes the JSON reply into EventosCarnet items. Each
 * item becomes one EventosList row, and only the first row of each run of equal Mes values shows
 * the month name. An empty result, or any exception inside GetEventos, yields a single row
 * carrying only a message.
 */
using RestSharp;
using System;
using System.Collections.Generic;
using System.Globalization;
using ValvaFen.Modelo;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValvaFen.Vistas
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MisEventosPage : ContentPage
    {
        public MisEventosPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// async void returns to the caller at the await, so ItemsSource and base.OnAppearing are
        /// set only after the request finishes.
        /// </summary>
        protected override async void OnAppearing()
        {
            List<EventosList> lista = await GetEventos();
            ListMisEventos.ItemsSource = lista;
            base.OnAppearing();
        }

        async System.Threading.Tasks.Task<List<EventosList>> GetEventos()
        {
            try
            {
                List<EventosList> listaEventos = new List<EventosList>();
                var cliente = new RestClient("https://services.example/servicios/GetEventosAlumnoCarnet");
                var request = new RestRequest(Method.GET);
                // A missing key makes the properties indexer throw, which the catch below turns
                // into the service-unavailable row.
                request.AddParameter("Id", Xamarin.Forms.Application.Current.Properties["Matricula"].ToString());
                request.AddParameter("Id1", Xamarin.Forms.Application.Current.Properties["IdCiclo"].ToString());
                request.AddParameter("Id2", Xamarin.Forms.Application.Current.Properties["IdCarrera"].ToString());
                IRestResponse response = await cliente.ExecuteAsync(request);
                var content = response.Content;
                var eventos = Newtonsoft.Json.JsonConvert.DeserializeObject<List<EventosCarnet>>(content);

                if (eventos.Count > 0)
                {

                    // mes keeps the previous item's month so rows can be grouped; row counts the
                    // items handled.
                    string mes = ""; int row = 0;

                    foreach (var item in eventos)
                    {
                        EventosList eventosList = new EventosList();

                        // Detalle holds check-in and check-out separated by '|'; dias[1] must
                        // exist, or the resulting exception replaces the whole list with the error
                        // row.
                        var dias = item.Detalle.Split('|');

                        // The first row always gets the month header.
                        if (row == 0)
                        {
                            eventosList.Color = "#34495e";
                            // Mes is parsed as a month number, so "3" becomes "MARZO" under the
                            // es-MX culture.
                            string mesName = CultureInfo.GetCultureInfo("es-MX").DateTimeFormat.GetMonthName(Int32.Parse(item.Mes)).ToUpper();
                            eventosList.MesTxt = mesName;
                            eventosList.EventoDia = item.Dia;
                            eventosList.NombreEvento = item.Evento;
                            // The first ten characters of each date string are its date part, so
                            // these strings need at least ten characters.
                            eventosList.HorarioEvento = "Del " + item.FechaIn.Substring(0, 10) + " " + item.HoraIn + " Al " + item.FechaFn.Substring(0, 10) + " " + item.HoraFn;
                            // A check-out equal to the sentinel date is shown as "No checo"
                            // instead of the raw value.
                            eventosList.DescripcionText = "CheckIn:" + dias[0] + " CheckOut:" + (dias[1].Substring(0, 10) == "01/01/1900" ? "No checo" : dias[1])+" Asistencia:"+item.IsAsistencia;
                            mes = item.Mes;
                        }
                        else
                        {
                            // A month equal to the previous row's is shown as "-" on a transparent
                            // band, so only its first row shows the month name.
                            if (mes == item.Mes)
                            {
                                eventosList.Color = "Transparent";
                                eventosList.MesTxt = "-";
                                eventosList.EventoDia = item.Dia;
                                eventosList.NombreEvento = item.Evento;
                                eventosList.HorarioEvento = "Del " + item.FechaIn.Substring(0, 10) + " " + item.HoraIn + " Al " + item.FechaFn.Substring(0, 10) + " " + item.HoraFn;
                                eventosList.DescripcionText = "CheckIn:" + dias[0] + " CheckOut:" + (dias[1].Substring(0, 10) == "01/01/1900" ? "No checo" : dias[1]) + " Asistencia:" + item.IsAsistencia;
                                mes = item.Mes;
                            }
                            else
                            {
                                eventosList.Color = "#34495e";
                                string mesName = CultureInfo.GetCultureInfo("es-MX").DateTimeFormat.GetMonthName(Int32.Parse(item.Mes));
                                mesName = mesName.ToUpper();
                                eventosList.MesTxt = mesName;
                                eventosList.EventoDia = item.Dia;
                                eventosList.NombreEvento = item.Evento;
                                eventosList.HorarioEvento = "Del " + item.FechaIn.Substring(0, 10) + " " + item.HoraIn + " Al " + item.FechaFn.Substring(0, 10) + " " + item.HoraFn;
                                eventosList.DescripcionText = "CheckIn:" + dias[0] + " CheckOut:" + (dias[1].Substring(0, 10) == "01/01/1900" ? "No checo" : dias[1]) + " Asistencia:" + item.IsAsistencia;
                                mes = item.Mes;
                            }
                            // mes is updated in both branches, so the next item is compared with
                            // this one.
                            mes = item.Mes;
                        }
                        row++;
                        listaEventos.Add(eventosList);
                    }

                }
                else { EventosList eventosList = new EventosList(); eventosList.DescripcionText = "\n\n¡No hay eventos disponibles"; listaEventos.Add(eventosList); }

                return listaEventos;

            }
            catch
            {
                // A fresh list is built here, so rows made before the failure are dropped.
                List<EventosList> eventoList = new List<EventosList>();
                EventosList eventosList = new EventosList();
                eventosList.DescripcionText = "\n\n¡De momento el servicio no esta disponible!";
                eventoList.Add(eventosList);
                return eventoList;
            }
        }
    }
}
