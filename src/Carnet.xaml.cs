/*
 * Code-behind for a page whose buttons either open the MasterCarnet page modally or open one of
 * two fixed PDF documents in the browser.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValvaFen.Vistas
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Carnet : ContentPage
    {
        public Carnet()
        {
            InitializeComponent();
        }
        private void IniciarBtn_Clicked(object sender, EventArgs e)
        {
            // Pushed modally, so MasterCarnet is shown above this page rather than on its
            // navigation stack.
            Navigation.PushModalAsync(new MasterCarnet());
        }

        async void PoliticasButton_Clicked(object sender, EventArgs e)
        {
            // SystemPreferred lets the platform open the document in an in-app browser view where
            // one is available.
            await Browser.OpenAsync("https://docs.campus.example/uploads/documentos/POL-024a.pdf", BrowserLaunchMode.SystemPreferred);
        }
        async void ConductaButton_Clicked(object sender, EventArgs e)
        {
            await Browser.OpenAsync("https://docs.campus.example/uploads/documentos/PROT-60.1.pdf", BrowserLaunchMode.SystemPreferred);
        }
    }
}
