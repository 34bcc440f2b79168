/*
 * Loads club entries from a web service each time the page appears and binds them to ListUniClubs;
 * on failure or an empty result the list shows a single message row instead. Each row's buttons
 * pass a value through CommandParameter: one opens a link in the system browser, the other posts a
 * registration and shows the service's reply.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using ValvaFen.Modelo;
using RestSharp;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValvaFen.Vistas
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ClubsPage : ContentPage
    {
        public ClubsPage()
        {
            InitializeComponent();
        }
        protected override async void OnAppearing()
        {
            // The list is fetched again on every appearance, so returning to the page reloads it.
            ListUniClubs.ItemsSource = await GetClubs();

            base.OnAppearing();
        }
        /// <summary>
        /// Copies each service record into a ClubsList row; any exception while fetching, parsing
        /// or mapping falls to the catch, which returns a single row holding only the notice text.
        /// </summary>
        async System.Threading.Tasks.Task<List<ClubsList>> GetClubs()
        {
            try
            {
                List<ClubsList> Clubs = new List<ClubsList>();

                var client = new RestClient("https://services.example/servicesuni/servicios/GetUniClubs");
                
                var request = new RestRequest(Method.GET);
                IRestResponse response = await client.ExecuteAsync(request);
                List<ValvaFen.Modelo.Clubs> listClubs = JsonConvert.DeserializeObject<List<ValvaFen.Modelo.Clubs>>(response.Content);
                // With zero clubs, one placeholder row with no IdClub or Nombre is returned.
                if (listClubs.Count > 0)
                {
                    foreach (var item in listClubs)
                    {
                        ClubsList nuevo = new ClubsList();
                        nuevo.IdClub = item.IdClub;
                        nuevo.Nombre = item.Nombre;
                        nuevo.Horario = item.Horario;
                        nuevo.DescripcionText = item.Descripcion;

                        // IsEnlace is true only when UrlInfo is non-empty; otherwise Url stays
                        // unset.
                        if (!string.IsNullOrEmpty(item.UrlInfo))
                        {
                            nuevo.IsEnlace = true;
                            nuevo.Url = item.UrlInfo;
                        }
                        else
                        {
                            nuevo.IsEnlace = false;
                        }
                        Clubs.Add(nuevo);
                    }
                }
                else 
                {
                    ClubsList nuevo = new ClubsList();
                    // The two leading newlines push the notice down inside the row.
                    nuevo.DescripcionText = "\n\n" + "¡No hay clubs disponibles";
                    Clubs.Add(nuevo);
                }
                return Clubs;
            }
            catch 
            {
                List<ClubsList> Clubs = new List<ClubsList>();
                ClubsList nuevo = new ClubsList();
                nuevo.DescripcionText = "\n\n" + "¡De momento el servicio no esta disponible!";
                Clubs.Add(nuevo);
                return Clubs;
            }
        }

        /// <summary>
        /// Sends the club id as "Id" and the stored "Matricula" value as "Id1". On success it
        /// returns the raw body, which the caller compares with "OK"; thrown exceptions come back
        /// as their message text.
        /// </summary>
        public async System.Threading.Tasks.Task<string> InscripcionUniClub(string IdClub)
        {
            try
            {
                var client = new RestClient("https://services.example/servicesuni/servicios/UniClubRegistro");

                var request = new RestRequest(Method.POST);

                request.AddParameter("Id", IdClub);
                // Reading a missing "Matricula" key throws and ends up in the catch.
                request.AddParameter("Id1", Application.Current.Properties["Matricula"].ToString());

                IRestResponse response = await client.ExecuteAsync(request);

                // A request that failed or an error status gives the same notice as the caller's.
                return response.IsSuccessful ? response.Content : "De momento el servicio no esta disponible! " + response.ErrorMessage;
            }
            catch (Exception e) 
            {
                return e.Message;
            }
        }

        async void EnlaceButton_Clicked(object sender, EventArgs e)
        {


            try
            {
                // CommandParameter carries the URL; a null value or a malformed URI throws and
                // leads to the error alert.
                var url = ((Button)sender).CommandParameter;



                Uri uri = new Uri(url.ToString());

                await Xamarin.Essentials.Browser.OpenAsync(uri, Xamarin.Essentials.BrowserLaunchMode.SystemPreferred);
            }
            catch
            {
                await DisplayAlert("Error", "No ha sido posible abrir el enlace, intente más tarde", "Ok");
            }
        }

        /// <summary>
        /// Shows the loader while the request runs and hides it once a reply string comes back.
        /// </summary>
        async void RegistrarButton_Clicked(object sender, EventArgs e)
        {
            try
            {
                loader.IsRunning = true;
                loader.IsVisible = true;
                var IdClub = ((Button)sender).CommandParameter;

                string resp = await this.InscripcionUniClub(IdClub.ToString());
                loader.IsRunning = false;
                loader.IsVisible = false;
                // Only an exact "OK" body counts as success; any other text, including error
                // messages, is shown verbatim.
                if (resp == "OK")
                {
                    this.DisplayAlert("Inscripción", "Tu inscripción al UniClub se ha registrado correctamente", "ok");

                }
                else 
                {
                   this.DisplayAlert("Inscripción", resp, "ok");
                }

            }
            catch (Exception ex) 
            {
                this.DisplayAlert("Información", "De momento el servicio no esta disponible! "+ex.Message,"Ok");
            }
        }
    }
}
