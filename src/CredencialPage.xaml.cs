/*
 * Builds the credential's front from Application.Current.Properties: the header color, the photo
 * and name with their visibility, and three text labels. Any missing key throws while the page is
 * being constructed.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValvaFen.Vistas
{
    /// <summary>
    /// The student's digital credential, from what the login stored in the properties.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CredencialPage : ContentPage
    {
        public CredencialPage()
        {
            InitializeComponent();
            var propiedades = Application.Current.Properties;
            // Only the exact text "True" selects red. A stored bool true gives that text, while
            // the string "true" gives the navy #041A3A.
            EncabezadoBox.Color = propiedades["IsCredencialRoja"].ToString() == "True" ? Color.Red : Color.FromHex("#041A3A");
            FotoImage.IsVisible = propiedades["IsVisibleFoto"].ToString() == "True";
            // The string converts implicitly to an image source: an absolute, non-file URI loads
            // from the web, and any other string is taken as a file name.
            FotoImage.Source = propiedades["UrlPath"].ToString();
            NombreLabel.IsVisible = propiedades["IsVisibleNombre"].ToString() == "True";
            NombreLabel.Text = propiedades["Nombre"].ToString();
            MatriculaLabel.Text = propiedades["Matricula"].ToString();
            CarreraLabel.Text = propiedades["NombreCarrera"].ToString();
            CicloLabel.Text = propiedades["DescripcionCiclo"].ToString();
        }
    }
}
