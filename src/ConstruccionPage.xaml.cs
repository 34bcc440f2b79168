/*
 * A compiled-XAML Xamarin.Forms page whose code-behind does nothing beyond loading its markup in
 * the constructor.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValvaFen.Vistas
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConstruccionPage: ContentPage
    {
        public ConstruccionPage()
        {
            InitializeComponent();
        }
    }
}
