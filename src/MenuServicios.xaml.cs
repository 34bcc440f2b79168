/*
 * A Xamarin.Forms menu page whose buttons either move to other screens or open outside content in
 * the browser. The screen handlers replace the app's main page with a new NavigationPage rooted at
 * a fresh MenuServicios and push the target page onto it, so Back returns to this menu. Two
 * handlers build a portal login address from the stored "Matricula" property and a page path, each
 * passed through Util.Encrypt. The other handlers open a fixed document address or one fetched
 * from a web service.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using RestSharp;
using Newtonsoft.Json;
using ValvaFen.Modelo;


namespace ValvaFen.Vistas
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MenuServicios : ContentPage
    {
        public MenuServicios()
        {
            InitializeComponent();
        }

        private void HomeButton_Clicked(object sender, EventArgs e)
        {
            // Assigning MainPage drops the current navigation stack instead of pushing onto it.
            Application.Current.MainPage = new MenuPage();
        }

        private async void EstadoCuentaButton_Clicked(object sender, EventArgs e)
        {
            // A new menu instance becomes the root so the pushed page has a Back target; this
            // instance is not reused.
            var main = new NavigationPage(new MenuServicios());
            Application.Current.MainPage = main;
            await main.PushAsync(new EstadoCuentaPage());
        }

        private async void EventosButton_Clicked(object sender, EventArgs e)
        {
            var main = new NavigationPage(new MenuServicios());
            Application.Current.MainPage = main;
            await main.PushAsync(new CalendarioPage());
        }

        private async void PrintButton_Clicked(object sender, EventArgs e)
        {
            // The "Matricula" entry must already be stored in Application.Current.Properties, or
            // the indexer throws before any browser opens.
            var mat = Util.Encrypt(Application.Current.Properties["Matricula"].ToString());
            var imp = Util.Encrypt("Trayectoria/InformacionAdministrativa/impresiones.aspx");
            // Id carries the processed identifier and Id1 the processed target path, both appended
            // exactly as Util.Encrypt returned them.
            await Browser.OpenAsync("https://portales.campus.example/alumno/Login.aspx?Id=" + mat + "&Id1=" + imp);

        }

        private async void EAcademicButton_Clicked(object sender, EventArgs e)
        {
            // Same login pattern as the print handler, with only the target path changed.
            var mat = Util.Encrypt(Application.Current.Properties["Matricula"].ToString());
            var Const = Util.Encrypt("Trayectoria/constancias/ConstanciasMain.aspx");
            await Browser.OpenAsync("https://portales.campus.example/alumno/Login.aspx?Id=" + mat + "&Id1=" + Const);
        }

        private async void ManualeButton_Clicked(object sender, EventArgs e)
        {
            Uri uri = new Uri("https://www.campus.example/Circulares-documentos/ManualTutoria.pdf");
            await Browser.OpenAsync(uri, BrowserLaunchMode.SystemPreferred);
        }

        private async void CafeeButton_Clicked(object sender, EventArgs e)
        {
            try
            {
                RestClient client = new RestClient("https://paginas.campus.example/servicesuniapp/servicios/GetUrlCafe");
                RestRequest request = new RestRequest(Method.GET);
                IRestResponse response = await client.ExecuteAsync(request);


                // The body is read as a JSON string literal. A JSON null yields null, and no browser
                // opens. A body that is not JSON, or an address that is not one, ends in the alert.
                var url = JsonConvert.DeserializeObject<string>(response.Content);
                if (url != null)
                {
                    await Browser.OpenAsync(url, BrowserLaunchMode.SystemPreferred);
                }
            }
            catch (Exception ex)
            {
                // The catch covers the request, the parsing and the browser launch, and shows the
                // exception's own message.
                await DisplayAlert("Información", ex.Message, "Ok");
            }
        }
    }
}
