/*
 * Shows the signed-in student's required documents in a list, grouped by process. Each time the
 * page appears, OnAppearing awaits GetDocumentos and binds its result to ListaDocumentos.
 * GetDocumentos sends a GET request with the career id and enrollment number stored in
 * Application.Current.Properties, then turns each returned Documento into a DocumentoList row. If
 * the result is empty or any step fails, the list gets a single message row instead.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ValvaFen.Modelo;
using RestSharp;
using Newtonsoft.Json;


namespace ValvaFen.Vistas
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DocumentosPage : ContentPage
    {
        public DocumentosPage()
        {
            InitializeComponent();


        }
        void HomeButton_Clicked(object sender, EventArgs e)
        {
            // Replaces the whole main page rather than pushing onto a navigation stack.
            Application.Current.MainPage = new MenuAcademico();
        }
        protected override async void OnAppearing()
        {
            // Runs on every appearance, so the list is fetched again whenever the user returns to
            // this page.
            var documentos = await GetDocumentos();
            ListaDocumentos.ItemsSource = documentos;
            base.OnAppearing();
        }
        private async System.Threading.Tasks.Task<List<DocumentoList>> GetDocumentos()
        {
            var datosservicios = new List<DocumentoList>();
            try
            {
                var Cliente = new RestClient("https://paginas.universidad.example/servicesuni/servicios/GetDocumentos");
                var Solicitud = new RestRequest(Method.GET);
                // A missing IdCarrera or Matricula key throws here and falls into the catch below.
                Solicitud.AddParameter("IdC", Application.Current.Properties["IdCarrera"].ToString());
                Solicitud.AddParameter("m", Application.Current.Properties["Matricula"].ToString());
                var consulta = await Cliente.ExecuteAsync(Solicitud);
                string procesoAnterior = String.Empty;

                List<Documento> documentos = JsonConvert.DeserializeObject<List<Documento>>(consulta.Content);
            

                // A null or unparseable response body also ends in the catch, not in this branch.
                if (documentos.Count > 0)
                {
                    foreach (var item in documentos)
                    {
                        var registro = new DocumentoList();
                        // Only the first item of each run of consecutive equal Proceso values gets
                        // the image and header, e.g. processes A, A, B give headers on rows 1 and
                        // 3.
                        if (procesoAnterior != item.Proceso)
                        {
                            registro.Imagen = "siguientee.png";
                            registro.Proceso = "Proceso:" + item.Proceso;
                            procesoAnterior = item.Proceso;
                        }
                        registro.ValorText += "Documento:\n" + item.NombreDocumento + "\n";
                        registro.ValorText += "Entregado:" + (item.Entregado == 1? "SI":"NO") + "\n";
                        datosservicios.Add(registro);
                    }

                }
                else
                {
                    var registro = new DocumentoList();
                    registro.ValorText = "\n\n¡No hay documentos, acudir a servicios escolares!";
                    datosservicios.Add(registro);
                }
            }
            catch (Exception)
            {
                var registro = new DocumentoList();
                registro.ValorText = "\n\n¡De momento el servicio no esta disponible!";
                datosservicios.Add(registro);
            }
            return datosservicios;
        }
    }
}
