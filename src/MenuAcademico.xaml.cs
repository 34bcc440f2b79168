/*
 * Shows the academic menu and sends each button to its screen, hiding four of the buttons for a
 * few career ids read from the app's stored properties. Most handlers make a new navigation stack
 * rooted at a fresh menu and then push the chosen page on top of it. The graduate-status button
 * opens an external browser with encrypted query values instead, and Home replaces the whole main
 * page.
 */
using System;

using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ValvaFen.Modelo;
namespace ValvaFen.Vistas
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MenuAcademico : ContentPage
    {
        /// <summary>
        /// Reads Properties["IdCarrera"] on every construction, so that key must already be stored
        /// before this page is created, or the dictionary indexer throws.
        /// </summary>
        public MenuAcademico()
        {
            InitializeComponent();

            // Career ids 4, 7 and 58 hide the graduate, English status, documents and history
            // buttons, and any other id shows them.
            if (Application.Current.Properties["IdCarrera"].ToString() == "4" || Application.Current.Properties["IdCarrera"].ToString() == "7" ||
                Application.Current.Properties["IdCarrera"].ToString() == "58")
            {
                //apartado de egresados
                egresadoschekButton.IsVisible = false;
                estatusinglesButton.IsVisible = false;
                documentosButton.IsVisible = false;
                historialButton.IsVisible = false;
            }
            else
            {
                //apartado de egresados
                egresadoschekButton.IsVisible = true;
                estatusinglesButton.IsVisible = true;
                documentosButton.IsVisible = true;
                historialButton.IsVisible = true;
            }
        }
        private async void HorarioButton_Clicked(object sender, EventArgs e)
        {
            // Making a new NavigationPage rooted at a new menu and setting it as MainPage before
            // the push puts the menu under the target page, so Back returns to it. The new menu's
            // constructor runs the visibility check again.
            var navigationPage = new NavigationPage(new MenuAcademico());
            Application.Current.MainPage = navigationPage;
            await navigationPage.PushAsync(new HorarioPage());

        }
        private async void CalificacionesButton_Clicked(object sender, EventArgs e)
        {
            var navigationPage = new NavigationPage(new MenuAcademico());
            Application.Current.MainPage = navigationPage;
            await navigationPage.PushAsync(new CalificacionesPage());
        }
        private async void HistorialButton_Clicked(object sender, EventArgs e)
        {
            var navigationPage = new NavigationPage(new MenuAcademico());
            Application.Current.MainPage = navigationPage;
            await navigationPage.PushAsync(new HistorialPage());
        }
        private async void DocumentosButton_Clicked(object sender, EventArgs e)
        {
            var navigationPage = new NavigationPage(new MenuAcademico());
            Application.Current.MainPage = navigationPage;
            await navigationPage.PushAsync(new DocumentosPage());
        }
        private async void EstatusinglesButton_Clicked(object sender, EventArgs e)
        {
            var navigationPage = new NavigationPage(new MenuAcademico());
            Application.Current.MainPage = navigationPage;
            await navigationPage.PushAsync(new IdiomasPage());
        }
        private async void EgresadoschekButton_Clicked(object sender, EventArgs e)
        {
            // The matricula and the target path are both passed through Util.Encrypt before they
            // become the Id and Id1 query values. This needs "Matricula" in Properties.
            string mat = Util.Encrypt(Application.Current.Properties["Matricula"].ToString());
            string parte = Util.Encrypt("egreso/estatusegreso.aspx");
            var uri = new Uri("https://portal.campus.example/alumno/Login.aspx?Id=" + mat + "&Id1=" + parte);
            // Opens the address through Xamarin.Essentials Browser and leaves the app's page stack
            // unchanged.
            await Browser.OpenAsync(uri);
        }
        private void HomeButton_Clicked(object sender, EventArgs e)
        {
            // Sets MenuPage as MainPage directly without a NavigationPage, which drops the current
            // stack.
            Application.Current.MainPage = new MenuPage();
        }
    }
}
