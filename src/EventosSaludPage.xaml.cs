/*
 * Shows a list of events: each time the page appears it downloads event records from a web
 * service, keeps those whose IdTipoEvento is "581", and maps them to EventosList rows bound to
 * ListEventosSalud. Rows are grouped by month: the first row of each run of equal Mes values shows
 * the month and a dark colour, and later rows in the run show "-" on a transparent background. If
 * nothing matches or anything throws, a single notice row is shown instead. Row buttons either
 * open a document link in the browser or reset the main page and push the attendance page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RestSharp;
using Newtonsoft.Json;
using ValvaFen.Modelo;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValvaFen.Vistas
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EventosSaludPage : ContentPage {

        public EventosSaludPage() {
            InitializeComponent();
        }

        /// <summary>
        /// The list is fetched again each time the page appears.
        /// </summary>
        protected override async void OnAppearing() {
            // The fetch is awaited before base.OnAppearing runs, and GetEventos catches every
            // exception, so the list always receives at least one row.
            List<EventosList> source = await GetEventos();
            ListEventosSalud.ItemsSource = source;
            base.OnAppearing();
        }

        private async System.Threading.Tasks.Task<List<EventosList>> GetEventos()
        {
            try
            {
                List<EventosList> list = new List<EventosList>();
                RestClient restClient = new RestClient("https://eventos.example/services/servicios/GetEventosCarnet");
                RestRequest request = new RestRequest();
                // The whole response body is deserialized into EventosCarnet records, and any
                // exception here or later, such as from a body that cannot be parsed, ends in the
                // catch block.
                List<EventosCarnet> eventosCarnet = JsonConvert.DeserializeObject<List<EventosCarnet>>((await restClient.ExecuteAsync(request)).Content);
                // If no record has IdTipoEvento "581", the loop is skipped and the method falls
                // through to the single no-events notice.
                if (eventosCarnet.Where(x => x.IdTipoEvento == "581").Count() > 0)
                {
                    // mes holds the month of the previously emitted row, so each record can be
                    // compared with the one before it.
                    string mes = "";
                    int i = 0;
                    foreach (EventosCarnet item in eventosCarnet.Where(x => x.IdTipoEvento == "581"))
                    {
                        EventosList eventosList = new EventosList();
                        // The first record always opens a group. For example, Mes values Enero,
                        // Enero, Febrero give MesTxt Enero, -, Febrero and colours #34495e,
                        // Transparent, #34495e.
                        if (i == 0)
                        {
                            eventosList.Color = "#34495e";
                            eventosList.MesTxt = item.Mes;
                            eventosList.EventoDia = item.Dia;
                            eventosList.NombreEvento = item.Evento;
                            eventosList.HorarioEvento = item.Detalle;
                            eventosList.DescripcionText = item.Descripcion;
                            // IsEnlace records whether the row has a document address, and Url is
                            // left unset when there is none.
                            if (!string.IsNullOrEmpty(item.UrlDocumento))
                            {
                                eventosList.IsEnlace = true;
                                eventosList.Url = item.UrlDocumento;
                            }
                            else
                            {
                                eventosList.IsEnlace = false;
                            }
                            mes = item.Mes;
                        }
                        else if (mes == item.Mes)
                        {
                            // A record in the same month as the previous one hides its month label
                            // behind "-" and a transparent colour.
                            eventosList.Color = "Transparent";
                            eventosList.MesTxt = "-";
                            eventosList.EventoDia = item.Dia;
                            eventosList.NombreEvento = item.Evento;
                            eventosList.HorarioEvento = item.Detalle;
                            eventosList.DescripcionText = item.Descripcion;
                            if (!string.IsNullOrEmpty(item.UrlDocumento))
                            {
                                eventosList.IsEnlace = true;
                                eventosList.Url = item.UrlDocumento;
                            }
                            else
                            {
                                eventosList.IsEnlace = false;
                            }
                            mes = item.Mes;
                        }
                        else
                        {
                            // A change of month starts a new group, formatted the same way as the
                            // first row.
                            eventosList.Color = "#34495e";
                            eventosList.MesTxt = item.Mes;
                            eventosList.EventoDia = item.Dia;
                            eventosList.NombreEvento = item.Evento;
                            eventosList.HorarioEvento = item.Detalle;
                            eventosList.DescripcionText = item.Descripcion;
                            if (!string.IsNullOrEmpty(item.UrlDocumento))
                            {
                                eventosList.IsEnlace = true;
                                eventosList.Url = item.UrlDocumento;
                            }
                            else
                            {
                                eventosList.IsEnlace = false;
                            }
                            mes = item.Mes;
                        }
                        mes = item.Mes;
                        i++;
                        list.Add(eventosList);
                    }
                    return list;
                }
                // This notice row sets only DescripcionText, so its other fields keep their
                // default values.
                EventosList aviso = new EventosList();
                aviso.DescripcionText = "¡No hay eventos disponibles!";
                list.Add(aviso);
                return list;
            }
            catch
            {
                // Any failure in fetching, parsing or mapping becomes a single notice row, so the
                // page shows a message instead of an error.
                List<EventosList> list = new List<EventosList>();
                EventosList aviso = new EventosList();
                aviso.DescripcionText = "¡De momento el servicio no esta disponible!";
                list.Add(aviso);
                return list;
            }
        }

        private async void EnlaceButton_Clicked(object sender, EventArgs e) {
            // The link address is read from the clicked button's CommandParameter, turned into a
            // Uri and opened in the system browser through Xamarin.Essentials.
            await Xamarin.Essentials.Browser.OpenAsync(new Uri((sender as Button).CommandParameter.ToString()));
        }
        private void RegistrarButton_Clicked(object sender, EventArgs e)
        {
            // Replacing MainPage with a new NavigationPage rooted at MasterCarnet drops the
            // current navigation stack. EventoAsistenciaPage is then pushed on top, so going back
            // returns to MasterCarnet.
            NavigationPage navigationPage = new NavigationPage(new MasterCarnet());
            Application.Current.MainPage = navigationPage;
            navigationPage.PushAsync(new EventoAsistenciaPage());
        }
    }
}
