/*
 * Runs the main menu for a session whose values live in Application.Current.Properties. The
 * constructor reads IdCarrera to decide which buttons to show, and for some values it fills a
 * picker of group members. Most buttons either open a modal page or replace the application root
 * with a NavigationPage built on a fresh MenuPage and push a submenu onto it. Choosing another
 * member in the picker posts that member's id to a web service, overwrites the session keys with
 * the reply and installs a new MenuPage, whose constructor then runs again against the new values.
 * The close button empties the session and quits.
 */
using RestSharp;
using System;
using System.Collections.Generic;
using System.Net.Http;
using ValvaFen.Modelo;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;

namespace ValvaFen.Vistas
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MenuPage : ContentPage
    {
        public NavigationPage MainPage { get; private set; }

        public MenuPage()
        {
            InitializeComponent();

            try
            {
                // The Properties indexer throws KeyNotFoundException when "IdCarrera" was never
                // set, and the catch below turns that into an alert. The credential handler
                // further down tests only "4", "7" and "58", so for "56" it opens CredencialPage.
                if (Xamarin.Forms.Application.Current.Properties["IdCarrera"].ToString() == "4" || Xamarin.Forms.Application.Current.Properties["IdCarrera"].ToString() == "7" || Xamarin.Forms.Application.Current.Properties["IdCarrera"].ToString() == "58" || Xamarin.Forms.Application.Current.Properties["IdCarrera"].ToString() == "56")
                {
                    successButton.IsVisible = false;
                    welcomeButton.IsVisible = false;
                    // CargarIntegrantes is async void and is not awaited, so the constructor
                    // returns before the picker is filled. Its own exceptions are caught inside
                    // it.
                    CargarIntegrantes();
                }
                else
                {
                    successButton.IsVisible = true;
                    welcomeButton.IsVisible = true;
                }
            }
            catch(Exception ex)
            {
                // The alert is not awaited inside the constructor, and its text includes the
                // exception message.
                DisplayAlert("Información", "Algo va muy lento:" + ex.Message, "Ok");
            }
        }

        private void MapaButton_Clicked(object sender, EventArgs e)
        {
            // PushModalAsync is not awaited, so the loader is shown and hidden within the same
            // synchronous call.
            loader.IsRunning = true;
            loader.IsVisible = true;
            Navigation.PushModalAsync(new MapaPage());
            loader.IsRunning = false;
            loader.IsVisible = false;
        }

        private async void CerrarButton_Clicked(object sender, EventArgs e)
        {
            // Each key is set to an empty string and the dictionary is then cleared, so afterwards
            // none of these keys exist. Any indexer read of them throws until they are set again.
            Xamarin.Forms.Application.Current.Properties["Matricula"] = "";
            Xamarin.Forms.Application.Current.Properties["Nombre"] = "";
            Xamarin.Forms.Application.Current.Properties["IdCiclo"] = "";
            Xamarin.Forms.Application.Current.Properties["IdCarrera"] = "";
            Xamarin.Forms.Application.Current.Properties["NombreCarrera"] = "";
            Xamarin.Forms.Application.Current.Properties["CicloEscolar"] = "";
            Xamarin.Forms.Application.Current.Properties["DescripcionCiclo"] = "";
            Xamarin.Forms.Application.Current.Properties.Clear();
            App.Current.MainPage = new MainPage();
            App.Current.Quit();
        }

        private void CredencialButton_Clicked(object sender, EventArgs e)
        {
            loader.IsRunning = true;
            loader.IsVisible = true;

            // Three values send the user to the tabbed credential page, and every other IdCarrera
            // opens CredencialPage.
            if (Xamarin.Forms.Application.Current.Properties["IdCarrera"].ToString() == "4" || Xamarin.Forms.Application.Current.Properties["IdCarrera"].ToString() == "7" || Xamarin.Forms.Application.Current.Properties["IdCarrera"].ToString() == "58")
            {
                Navigation.PushModalAsync(new CredenciaUISTab());
            }
            else
            {
                Navigation.PushModalAsync(new CredencialPage());
            }                    
            loader.IsRunning = false;
            loader.IsVisible = false;
        }

        private void CarnetButton_Clicked(object sender, EventArgs e)
        {            
            Navigation.PushModalAsync(new Carnet());
        }

        private async void AcademicoButton_Clicked(object sender, EventArgs e)
        {            
            loader.IsRunning = true;
            loader.IsVisible = true;
            // The root is rebuilt as a NavigationPage over a new MenuPage, so going back returns
            // to a menu built from the current Properties. That constructor runs again, including
            // CargarIntegrantes. The loader toggled here belongs to this instance, which is no
            // longer the main page.
            NavigationPage myRootPage = new NavigationPage(new MenuPage());
            Xamarin.Forms.Application.Current.MainPage = myRootPage;
            await myRootPage.PushAsync(new MenuAcademico());
            loader.IsRunning = false;
            loader.IsVisible = false;
        }

        private async void FinanzasButton_Clicked(object sender, EventArgs e)
        {

            loader.IsRunning = true;
            loader.IsVisible = true;
            // Same root rebuild as the academic button, with the administrative submenu pushed on
            // top.
            NavigationPage myRootPage = new NavigationPage(new MenuPage());
            Xamarin.Forms.Application.Current.MainPage = myRootPage;
            await myRootPage.PushAsync(new MenuAdministrativo());
            loader.IsRunning = false;
            loader.IsVisible = false;
        }
        private async void SuccessButton_Clicked(object sender, EventArgs e)
        {

            loader.IsRunning = true;
            loader.IsVisible = true;
            // Same root rebuild, pushing MenuSuccess. The button is hidden for the IdCarrera
            // values listed in the constructor.
            NavigationPage myRootPage = new NavigationPage(new MenuPage());
            Xamarin.Forms.Application.Current.MainPage = myRootPage;
            await myRootPage.PushAsync(new MenuSuccess());
            loader.IsRunning = false;
            loader.IsVisible = false;
        }
        private async void ServiciosButton_Clicked(object sender, EventArgs e)
        {

            loader.IsRunning = true;
            loader.IsVisible = true;
            // Same root rebuild, pushing the services submenu.
            NavigationPage myRootPage = new NavigationPage(new MenuPage());
            Xamarin.Forms.Application.Current.MainPage = myRootPage;
            await myRootPage.PushAsync(new MenuServicios());
            loader.IsRunning = false;
            loader.IsVisible = false;
        }

        private async void TutoriaButton_Clicked(object sender, EventArgs e)
        {
            loader.IsRunning = true;
            loader.IsVisible = true;
            // Same root rebuild, pushing MenuTuroria.
            NavigationPage myRootPage = new NavigationPage(new MenuPage());
            Xamarin.Forms.Application.Current.MainPage = myRootPage;
            await myRootPage.PushAsync(new MenuTuroria());
            loader.IsRunning = false;
            loader.IsVisible = false;
        }

        private async void WelcomeButton_Clicked(object sender, EventArgs e)
        {
            try
            {
                // This GET request sends no parameters. The body is parsed as a single JSON
                // string, so a body that is a quoted URL becomes the plain URL text.
                var client = new RestClient("https://services.campus.example/servicesapp/servicios/GetUrlWelcome");
                IRestRequest restRequest = new RestRequest(Method.GET);
                var RestResponse = await client.ExecuteAsync(restRequest);
                var CargarUrl = JsonConvert.DeserializeObject<string>(RestResponse.Content);


                // A null deserialization result means no browser is opened and no message is
                // shown.
                if ( CargarUrl != null)
                {         
                // new Uri throws on an invalid or relative string, and the catch below shows that
                // message. SystemPreferred uses the platform's in-app browser where one is
                // available.
                await Xamarin.Essentials.Browser.OpenAsync(new Uri(CargarUrl), BrowserLaunchMode.SystemPreferred);
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("Información", ex.Message, "Ok");
            }
        }

        private async void CargarIntegrantes()
        {
            try
            {
                var client = new RestClient("https://services.campus.example/servicesapp/servicios/GetIntegrantes");
                IRestRequest restRequest = new RestRequest(Method.GET);
                // The current Matricula is sent as the "Id" parameter. For a GET request RestSharp
                // places it in the query string.
                restRequest.AddParameter("Id", Xamarin.Forms.Application.Current.Properties["Matricula"].ToString());
                var CargarJson = JsonConvert.DeserializeObject<List<ValvaFen.Modelo.Integrantes>>((await client.ExecuteAsync(restRequest)).Content);
                // The picker is filled only when more than one member comes back. A null result
                // throws on Count and goes to the catch.
                if (CargarJson.Count > 1)
                {
                    int x = 0;
                    foreach (var items in CargarJson)
                    {
                        IntegrantesPicker.Items.Add(items.Nombre);
                        // x keeps the picker index of the signed-in member. For example, with
                        // members A, B and C where B is the current Matricula, x = 1. If no member
                        // matches, x stays 0.
                        if (items.Matricula == Xamarin.Forms.Application.Current.Properties["Matricula"].ToString())
                        {
                            x = IntegrantesPicker.Items.Count - 1;
                        }
                        IntegrantesPicker.IsVisible = true;
                    }
                    if (IntegrantesPicker.Items.Count > 1)
                    {
                        // Setting SelectedIndex raises SelectedIndexChanged. The handler ignores
                        // the entry whose prefix equals the current Matricula, so preselecting the
                        // current member triggers no request.
                        IntegrantesPicker.SelectedIndex = x;
                    }
                }
                else
                {
                    IntegrantesPicker.IsVisible = false;
                }
            }
            catch (Exception ex)
            {
                DisplayAlert("Información", ex.Message, "Ok");
            }
        }

        private async void IntegrantesPicker_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // The picker text is expected to look like "matricula - name". For example, "A123
                // - Ana" splits into "A123 " and " Ana", and TrimEnd yields "A123". Text without a
                // '-' gives one part and nothing happens.
                var value = IntegrantesPicker.SelectedItem.ToString().Split('-');

                if (value.Length > 1 && value[0].TrimEnd() != Xamarin.Forms.Application.Current.Properties["Matricula"].ToString())
                {
                    string matricula = value[0].TrimEnd();
                    string url1 = "https://services.campus.example/servicesapp/Servicios/GetDataAppAlumnoPost";
                    var keyValues = new List<KeyValuePair<string, string>>
                {
                new KeyValuePair<string, string>("m", matricula)
                };
                    // The matricula is posted as form field "m", and the JSON Accept header is set
                    // on this client.
                    var content = new FormUrlEncodedContent(keyValues);
                    var client = new HttpClient();

                    client.DefaultRequestHeaders.Add("Accept", "application/json");
                    var response = await client.PostAsync(url1, content);

                    var CargarJson = JsonConvert.DeserializeObject<List<ValvaFen.Modelo.SessionValue>>(await response.Content.ReadAsStringAsync());
                    // Every returned row overwrites the same keys, so with several rows the last
                    // one wins. The main page is also replaced on each pass.
                    if (CargarJson.Count > 0)
                    {
                        foreach (var item in CargarJson)
                        {
                            Xamarin.Forms.Application.Current.Properties["Matricula"] = item.Matricula;
                            Xamarin.Forms.Application.Current.Properties["Nombre"] = item.Nombre;
                            Xamarin.Forms.Application.Current.Properties["IdCiclo"] = item.IdCiclo;
                            Xamarin.Forms.Application.Current.Properties["IdCarrera"] = item.IdCarrera;
                            Xamarin.Forms.Application.Current.Properties["NombreCarrera"] = item.NombreCarrera;
                            Xamarin.Forms.Application.Current.Properties["CicloEscolar"] = item.CicloEscolar;
                            Xamarin.Forms.Application.Current.Properties["DescripcionCiclo"] = item.DescripcionCiclo;
                            Xamarin.Forms.Application.Current.Properties["IsVisibleFoto"] = item.IsVisibleFoto.ToString();
                            Xamarin.Forms.Application.Current.Properties["IsVisibleNombre"] = item.IsVisibleNombre.ToString();
                            Xamarin.Forms.Application.Current.Properties["IsCredencialRoja"] = item.IsCredencialRoja.ToString();
                            // UrLPath.ToString() throws when the value is null, which leads to the
                            // generic unavailable-service alert below.
                            Xamarin.Forms.Application.Current.Properties["UrlPath"] = item.UrLPath.ToString();
                            // The device description joins the Essentials name, manufacturer and
                            // version with '|'.
                            string dispositivo = DeviceInfo.Name + "|" + DeviceInfo.Manufacturer + "|" + DeviceInfo.Version;
                            Xamarin.Forms.Application.Current.Properties["Dispositivo"] = dispositivo;
                            // The new MenuPage is set as the root without a NavigationPage. Its
                            // constructor re-reads IdCarrera for the chosen member and reloads the
                            // picker.
                            App.Current.MainPage = new MenuPage();
                        }
                    }
                    else
                    {
                        // An empty list from the service is treated as a rejected login.
                        await DisplayAlert("Advertencia", "Tu acceso no es correcto, verifica tu matricula y contraseña", "OK");
                    }
                }
            }
            catch
            {
                // Every exception gets this same message, including network, JSON parsing, a null
                // SelectedItem and missing Properties keys.
                await DisplayAlert("Advertencia", "El servicio no se encuentra disponible, intenta en otro momento", "OK");
            }
        }
    }
}
