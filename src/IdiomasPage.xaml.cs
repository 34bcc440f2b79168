/*
 * Shows the current student's language-requirement status. Each time the page appears, it sends
 * the student's stored identifiers to a remote service and reads back a JSON list of status
 * records. From those records it sets a traffic-light image, a colored status label and the
 * subject name. Any exception in that path ends in one alert rather than propagating. A home
 * button replaces the app's main page with the academic menu.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using RestSharp;
using ValvaFen.Modelo;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValvaFen.Vistas
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class IdiomasPage : ContentPage
    {
        public IdiomasPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs on every appearance, so coming back to the page fetches the status again.
        /// </summary>
        protected override void OnAppearing()
        {
            GetIdiomaEstatus();
        }
        private async void GetIdiomaEstatus()
        {
            try
            {
                var client = new RestClient("https://paginas.example/servicesuni/servicios/GetIdiomaEstatus");
                var request = new RestRequest(Method.GET);
                // All three keys must already be in the application properties; a missing key
                // throws and lands in the catch below.
                request.AddParameter("M", Application.Current.Properties["Matricula"].ToString());
                request.AddParameter("IdC", Application.Current.Properties["IdCiclo"].ToString());
                request.AddParameter("IdCa", Application.Current.Properties["IdCarrera"].ToString());
                IRestResponse response = await client.ExecuteAsync(request);
                var content = response.Content;
                List<IdiomaEstatus> data = JsonConvert.DeserializeObject<List<IdiomaEstatus>>(content);

                if (data.Count > 0)
                {
                    // Every record writes to the same three controls, so with several records the
                    // last one decides what is shown.
                    foreach (var item in data)
                    {
                        switch (item.Estatus)
                        {
                            case -1:
                                EstatusImg.Source = "semaforomal.png";
                                EstatusLabel.Text = "Atrasado";
                                EstatusLabel.TextColor = Color.Red;
                                break;
                            case 0:
                                EstatusImg.Source = "semaforoenproceso.png";
                                EstatusLabel.Text = "En proceso";
                                EstatusLabel.TextColor = Color.Orange;
                                break;
                            case 1:
                                EstatusImg.Source = "semaforobien.png";
                                EstatusLabel.Text = "Óptimo";
                                EstatusLabel.TextColor = Color.Green;
                                break;
                            // An unrecognized code leaves the image and status label as they were,
                            // but the subject name is still updated.
                            default:
                                break;
                        }
                        AsignaturaLabel.Text = item.Asignatura;

                    }
                }
                else
                {
                    // Only the label changes here; the image keeps whatever it already showed.
                    EstatusLabel.Text = "¡No se ha asignado estatus de idiomas!";
                }
            }
            catch
            {
                // Any exception in the block, from a missing property to content that cannot be
                // parsed, ends here with the same generic message.
                await DisplayAlert("Información", "¡De momento el servicio no esta disponible!", "Ok");
            }
        }
        private void HomeButton_Clicked(object sender, EventArgs e)
        {
            // Sets a new root page instead of using navigation, so this page is not popped but
            // replaced.
            Application.Current.MainPage = new MenuAcademico();
        }
    }
}
