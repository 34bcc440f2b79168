/*
 * Shows a web view, loading the address held in url each time the page appears.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValvaFen.Vistas
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PagoViewPage : ContentPage
    {
               
        public string url;


        public PagoViewPage()
        {
            InitializeComponent();
        }
        protected override void OnAppearing()
        {
            // Set url before the page is shown; a later change loads only on its next appearance.
            PagoWebView.Source = url;

            base.OnAppearing();
        }
    }
}
