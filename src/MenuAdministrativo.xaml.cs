/*
 * An administrative menu whose buttons replace the app's root page, either with MenuPage or with a
 * new navigation stack that shows the account statement.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValvaFen.Vistas
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MenuAdministrativo : ContentPage
    {
        public MenuAdministrativo()
        {
            InitializeComponent();
        }

        private void HomeButton_Clicked(object sender, EventArgs e)
        {
            Application.Current.MainPage = new MenuPage();
        }

        private async void EstadoCuentaButton_Clicked(object sender, EventArgs e)
        {
            // A new menu becomes the navigation root, so the statement's back step returns here.
            var main = new NavigationPage(new MenuAdministrativo());
            // The root is set before the push, so the push runs on the page that is already shown.
            Application.Current.MainPage = main;
            await main.PushAsync(new EstadoCuentaPage());
        }
    }
}
