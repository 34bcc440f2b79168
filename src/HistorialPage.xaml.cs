/*
 * Shows a student's grades for one semester, fetched from a web service. Each time the page
 * appears it loads semester 1, and moving the stepper reloads the list for the stepper's value.
 * GetHistorial sends a GET request with the enrollment and program ids stored in the app's
 * Properties. It turns each grade into one display item. An empty result becomes a single message
 * item, and any exception becomes a single service-unavailable item.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

using Xamarin.Forms.Xaml;

using RestSharp;
using Newtonsoft.Json;
using ValvaFen.Modelo;
namespace ValvaFen.Vistas
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HistorialPage : ContentPage
    {
        public HistorialPage()
        {
            InitializeComponent();
        }

        private void HomeButton_Clicked(object sender, EventArgs e)
        {
             // Replaces the whole main page instead of navigating back, so this page is dropped.
             Application.Current.MainPage=new ValvaFen.Vistas.MenuAcademico();

        }
         
        protected override async void OnAppearing()
        {
             // Always loads semester 1 on appearing, whatever value the stepper holds.
             List<CalificacionList> resultado=await GetHistorial("1");
            ListaHistorial.ItemsSource=resultado;
            Semestre.Text="Semestre: 1";
            base.OnAppearing();
        }
        private async System.Threading.Tasks.Task<List<CalificacionList>> GetHistorial(string semestre)
        {
            List<CalificacionList> lista=new List<CalificacionList>();
            try
            {
        
               var client = new RestClient("https://portal.campus.example/services/Servicios/GetHistorial");
                var request = new RestRequest(Method.GET);

                // Indexing Properties throws if the key is missing, and the catch below turns that
                // into the unavailable message.
                request.AddParameter("M",Xamarin.Forms.Application.Current.Properties["Matricula"].ToString());
                request.AddParameter("IdCa",Xamarin.Forms.Application.Current.Properties["IdCarrera"].ToString());
                request.AddParameter("S",semestre);
            
                IRestResponse response = await client.ExecuteAsync(request);
                // An empty body deserializes to null, so reading Count throws and the catch
                // handles it.
                List<Calificacion> calificaciones= JsonConvert.DeserializeObject<List<Calificacion>>(response.Content);
                if(calificaciones.Count>0)
                {
                
                    foreach(Calificacion item in calificaciones)
                    {
                        
                        CalificacionList detalles=new CalificacionList();
                        // For subject "Álgebra" with Valor 9 the item text becomes
                        // "\nÁlgebra\nCalificación: 9".
                        detalles.ValorText="\n";
                        detalles.ValorText=detalles.ValorText+item.Asignatura+"\n";
                        detalles.ValorText=detalles.ValorText+"Calificación: "+item.Valor;
                        lista.Add(detalles);
                    }
                }
                else
                {
                    CalificacionList detalles=new CalificacionList();
                   detalles.ValorText="\n\n¡No hay calificaciones disponibles";
                   lista.Add(detalles);
                }

      
     
            }
            catch
            {
                CalificacionList detalles=new CalificacionList();
                detalles.ValorText="\n\n¡De momento el servicio no esta disponible!";
                lista.Add(detalles);
            }
            return lista;
            

        }

        private async void Stepper_ValueChanged(object sender, ValueChangedEventArgs e)
        {
            // The stepper value is a double, so 2.0 is sent as "2".
            List<CalificacionList> resultado = await GetHistorial(SemestreStep.Value.ToString());
            ListaHistorial.ItemsSource=resultado;
            Semestre.Text="Semestre: "+SemestreStep.Value.ToString();
            
        }

    }
}
