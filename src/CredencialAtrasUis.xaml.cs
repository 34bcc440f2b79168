/*
 * Fills the credential's back tab with the stored Matricula, CicloEscolar and DescripcionCiclo
 * values, shown as text.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValvaFen.Vistas
{
    /// <summary>
    /// The tab "Atrás" of CredenciaUISTab: the credential's validity.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CredencialAtrasUis : ContentPage
    {
        public CredencialAtrasUis()
        {
            InitializeComponent();
            // A missing key throws KeyNotFoundException and a null value throws
            // NullReferenceException, so all three must be stored before the page is built.
            MatriculaLabel.Text = Application.Current.Properties["Matricula"].ToString();
            CicloEscolarLabel.Text = Application.Current.Properties["CicloEscolar"].ToString();
            CicloLabel.Text = Application.Current.Properties["DescripcionCiclo"].ToString();
        }
    }
}
