/*
 * Shows a Xamarin.Forms page whose entire content is a web view loading one fixed remote HTML
 * page.
 */
using Xamarin.Forms;

namespace ValvaFen.Vistas
{
   public class MapaPage : ContentPage
    {
        public MapaPage()
        {
            var mapWebView = new WebView();
            // The string converts implicitly to a URL web view source.
            mapWebView.Source = "https://www.university.example/tour/pensador/_html5/pano1.html";
            Content = mapWebView;
        }
    }
}
