/*
 * Code-behind for a tabbed page whose tabs are all defined in its compiled XAML.
 */
using RestSharp;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValvaFen.Vistas
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CredenciaUISTab : TabbedPage
    {
        public CredenciaUISTab()
        {
            // Builds the XAML-declared tabs, so it must run before any tab is accessed.
            InitializeComponent();          
        }
    }
}
