/*
 * A menu page that sends each button tap to another screen. Most handlers swap the app's main page
 * for a new NavigationPage whose root is a fresh MenuSuccess, then push the target page onto it,
 * so the back arrow leads back to this menu. Home replaces the main page with MenuPage without a
 * navigation stack. One handler opens a web portal in the browser instead.
 */
using Xamarin.Essentials;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ValvaFen.Modelo;
namespace ValvaFen.Vistas
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MenuSuccess : ContentPage
    {
        public MenuSuccess()
        {
            InitializeComponent();

        }

        private void HomeButton_Clicked(object sender, EventArgs e)
        {
            Application.Current.MainPage = new MenuPage();
        }

        /// <summary>
        /// Returning true marks the hardware back press as handled, so this page is not popped. The
        /// base call's result is ignored.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            
            base.OnBackButtonPressed();

            return true;

        }

        private async void CitizenButton_Clicked(object sender, EventArgs e)
        {
            // The root is a new MenuSuccess, not this instance, so each tap rebuilds the stack
            // from scratch. The push happens only after the NavigationPage is the main page.
            NavigationPage navigationPage = new NavigationPage(new MenuSuccess());
            Application.Current.MainPage = navigationPage;
            await navigationPage.PushAsync(new MasterCarnet());
        }

        private async void UniversalButton_Clicked(object sender, EventArgs e)
        {
            NavigationPage navigationPage = new NavigationPage(new MenuSuccess());
            Application.Current.MainPage = navigationPage;
            await navigationPage.PushAsync(new UniversalPage());
        }

        private async void CommunityButton_Clicked(object sender, EventArgs e)
        {
            // Reading a "Matricula" key that is absent from Application.Properties throws inside
            // this async void handler.
            string userid = Util.Encrypt(Application.Current.Properties["Matricula"].ToString());
            string sectionName = Util.Encrypt("Trayectoria/Practicasprofesionales/MainPracticas.aspx");
            // The two encrypted values are sent as the Id and Id1 query parameters.
            await Browser.OpenAsync($"https://portal.campus.example/alumno/Login.aspx?Id={userid}&Id1={sectionName}");
        }

        private async void SkillsButon_Clicked(object sender, EventArgs e)
        {
            NavigationPage navigationPage = new NavigationPage(new MenuSuccess());
            Application.Current.MainPage = navigationPage;
            // This handler and the next two all push the same ConstruccionPage.
            await navigationPage.PushAsync(new ConstruccionPage());
        }

        private async void ServicioschekButton_Clicked(object sender, EventArgs e)
        {
            NavigationPage navigationPage = new NavigationPage(new MenuSuccess());
            Application.Current.MainPage = navigationPage;
            await navigationPage.PushAsync(new ConstruccionPage());
        }

        private async void EnterpreurshipButton_Clicked(object sender, EventArgs e)
        {
            NavigationPage navigationPage = new NavigationPage(new MenuSuccess());
            Application.Current.MainPage = navigationPage;
            await navigationPage.PushAsync(new ConstruccionPage());
        }
    }
}
