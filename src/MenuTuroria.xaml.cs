/*
 * Handles the buttons of a tutoring menu page: one returns to MenuPage, one opens a fixed PDF
 * manual in the system browser, one shows ConstruccionPage on a new navigation stack, and two ask
 * a web service for a URL and open it. The service replies with a JSON string. The diagnosis
 * handler encrypts that string's query value and the stored Matricula before opening it, and both
 * service handlers show any exception message in an alert.
 */
using RestSharp;
using System;
using ValvaFen.Modelo;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;
using Xamarin.Essentials;

namespace ValvaFen.Vistas
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MenuTuroria : ContentPage
    {
        public MenuTuroria()
        {
            InitializeComponent();
        }

        private void HomeButton_Clicked(object sender, EventArgs e)
        {
            // Replacing MainPage discards the current page and any navigation stack around it.
            Application.Current.MainPage = new MenuPage();
        }

        private async void ManualButon_Clicked(object sender, EventArgs e)
        {
            await Xamarin.Essentials.Browser.OpenAsync(new Uri("https://www.university.example/Circulares-documentos/ManualTutoria.pdf"), BrowserLaunchMode.SystemPreferred);
        }

        private async void IndividualSheduleButton_Clicked(object sender, EventArgs e)
        {
            // A fresh MenuTuroria becomes the stack root, so going back from ConstruccionPage
            // lands on a menu page.
            NavigationPage page = new NavigationPage(new MenuTuroria());
            Application.Current.MainPage = page;
            await page.PushAsync(new ConstruccionPage());
        }

        private async void DiagnosticoButton_Clicked(object sender, EventArgs e)
        {   
             try {
                    var client = new RestClient("https://pages.university.example/campusservices/servicios/GetUrlDiagnostico");
                    var request = new RestRequest(Method.GET);
                    //ejecutar
                    IRestResponse response = await client.ExecuteAsync(request);
                    // A body that is the JSON literal null deserializes to null, and then nothing
                    // is opened.
                    string respuesta = JsonConvert.DeserializeObject<string>(response.Content);
                    if (respuesta != null)
                    {
                        // Reading the Matricula key throws KeyNotFoundException if it was never
                        // stored, and the catch below shows that message.
                        string matricula = Util.Encrypt(Application.Current.Properties["Matricula"].ToString());
                        // Takes everything after the first '='; with no '=', IndexOf gives -1 and
                        // valor is the whole URL. For "…?Id=42", valor is "42".
                        string valor = respuesta.Substring(respuesta.IndexOf("=") + 1, respuesta.Length - (respuesta.IndexOf("=") + 1));
                        string valorCifrado = Util.Encrypt(valor);
                        // Replace swaps every occurrence of valor, not only the one after '='.
                        respuesta = respuesta.Replace(valor, valorCifrado);
                        // The '&' separator joins Id1 onto the query string that the service URL
                        // already carries.
                        await Xamarin.Essentials.Browser.OpenAsync(new Uri(respuesta + "&Id1=" + matricula), BrowserLaunchMode.SystemPreferred);
                    }
                }
                catch (Exception ex) {
                    await DisplayAlert("Información", ex.Message, "Ok");
            }
        }

        private async void ProcoloButton_Clicked(object sender, EventArgs e)
        {
            try
            {
                var client = new RestClient("https://pages.university.example/campusservices/servicios/GetUrlProtocolo");
                var request = new RestRequest(Method.GET);
                //ejecutar
                IRestResponse response = await client.ExecuteAsync(request);
                // Same null check as the diagnosis handler, but here the URL is opened unchanged.
                string respuesta = JsonConvert.DeserializeObject<string>(response.Content);
                if (respuesta != null)
                {
                    await Xamarin.Essentials.Browser.OpenAsync(new Uri(respuesta), BrowserLaunchMode.SystemPreferred);
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("Información", ex.Message, "Ok");
            }
        }
    }
}
