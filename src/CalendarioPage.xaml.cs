/*
 * Each time the page appears it fetches calendar entries from a web service, turns each entry into
 * a display row and binds the rows to ListaCalendario. GetCalendario handles the request, the
 * deserialization and the row building, and it returns a single message row rather than throwing
 * when the result is empty or any step fails. The rows depend on input order: an entry gets a
 * month label only when its month differs from the previous entry's. The home button replaces the
 * application's main page with MenuServicios.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using RestSharp;
using Xamarin.Forms.Xaml;
using ValvaFen.Modelo;
using Newtonsoft.Json;

namespace ValvaFen.Vistas
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CalendarioPage : ContentPage
    {
        public CalendarioPage()
        {
            InitializeComponent();
        }

        protected override async void OnAppearing()
        {
            // The fetch runs on every appearance, so coming back to the page reloads the list, and
            // base.OnAppearing only runs after the request completes.
            var lista = await GetCalendario();
            ListaCalendario.ItemsSource = lista;
            base.OnAppearing();

        }
        private void HomeButton_Clicked(object sender, EventArgs e)
        {
            // Assigning MainPage replaces the root page outright instead of pushing a new page
            // onto this one.
            Application.Current.MainPage = new MenuServicios();
        }

        private async System.Threading.Tasks.Task<List<CalendarioList>> GetCalendario()
        {

            try
            {

                var client = new RestClient("https://paginas.campus.example/servicesuni/servicios/GetCalendario");

                var request = new RestRequest(Method.GET);
                // Any exception up to the return, including a body that does not deserialize to a
                // list, shows the unavailable message.
                IRestResponse response = await client.ExecuteAsync(request);

                var data = JsonConvert.DeserializeObject<List<Calendario>>(response.Content);
                List<CalendarioList> lista = new List<CalendarioList>();

                if (data.Count > 0)
                {
                    // mes holds the previous entry's month, so grouping only works when the
                    // service returns entries ordered by month; for example, months A, A, B give
                    // the labels "A", blank and "B", with images siguientee, inicioe and
                    // siguientee.
                    string mes = "";
                    int contador = 0;
                    foreach (var item in data)
                    {
                        CalendarioList calendario = new CalendarioList();


                        // The first entry has no previous month to compare against, so it always
                        // starts a group.
                        if (contador == 0)
                        {
                            calendario.MesText = "\n\n" + item.Mes;
                            calendario.Imagen = "siguientee.png";
                            calendario.DiaText = "\n\n" + item.Dia;
                            calendario.DescripcionText = "\n\n" + item.DescripcionEvento;

                            mes = item.Mes;
                        }
                        else {

                            if (mes == item.Mes)
                            {
                                // The month is blanked for rows that continue the same month,
                                // while the leading newlines match the other fields.
                                calendario.MesText = "\n\n      ";
                                calendario.Imagen = "inicioe.png";
                                calendario.DiaText = "\n\n" + item.Dia;
                                calendario.DescripcionText = "\n\n" + item.DescripcionEvento;
                            }
                            else
                            {
                                calendario.MesText = "\n\n" + item.Mes + " ";
                                calendario.Imagen = "siguientee.png";
                                calendario.DiaText = "\n\n" + item.Dia;
                                calendario.DescripcionText = "\n\n" +  item.DescripcionEvento ;
                            }

                            // The previous month is updated only after the comparison, so the next
                            // entry is compared with this one.
                            mes = item.Mes;
                        }


                        contador++;
                        lista.Add(calendario);
                       
                    }
                }
                else {
                    // Only the description is set here, and the other row properties keep their
                    // defaults.
                    CalendarioList item = new CalendarioList();
      
                    item.DescripcionText = "\n\n¡No hay eventos disponibles";

                    lista.Add(item);
                }
              
                
                return lista;
            }
            catch
            {
                // The try block's list is out of scope here, so a new single-row list carries the
                // unavailable message.
                List<CalendarioList> lista = new List<CalendarioList>();
                CalendarioList item = new CalendarioList();
                item.DescripcionText = "\n\n¡De momento el servicio no esta disponible!";

                lista.Add(item);
                return lista;
            }
            

        }
    }
}
