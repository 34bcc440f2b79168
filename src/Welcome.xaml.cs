/*
 * Defines a Xamarin.Forms page whose content comes entirely from its compiled XAML.
 */
using Xamarin.Forms;

namespace ValvaFen.Vistas {
    [Xamarin.Forms.Xaml.XamlCompilation(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class Welcome : ContentPage {
        public Welcome() {
            // Builds the XAML-declared controls; they are unset until this runs.
            InitializeComponent();
        }
    }
}
