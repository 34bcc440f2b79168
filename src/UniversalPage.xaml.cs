/*
 * Each time the page appears, fetches the Universal records for the stored Matricula from a REST
 * endpoint and binds them to ListUniversal. GetUniversal sends Id as a GET parameter, deserializes
 * the JSON body, and returns one notice item instead when the list is empty or any step throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace ValvaFen.Vistas
{
    public partial class UniversalPage : ContentPage
    {
         public UniversalPage()
        {
            InitializeComponent();


        }

        /// <summary>
        /// The fetch repeats on every appearance, and base.OnAppearing runs only after the request
        /// finishes.
        /// </summary>
        protected override async void OnAppearing()
        {
            List<Modelo.Universal> universales = await GetUniversal();
            ListUniversal.ItemsSource = universales;
            base.OnAppearing();
        }

        private async System.Threading.Tasks.Task<List<Modelo.Universal>> GetUniversal()
        {

            try
            {
                var client = new RestSharp.RestClient("https://portal.example/servicesuni/servicios/GetUniVersal");
                var request = new RestSharp.RestRequest(RestSharp.Method.GET);
                // A missing Matricula key throws and ends in the catch below.
                request.AddParameter("Id", App.Current.Properties["Matricula"].ToString());

                var Universales = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Modelo.Universal>>((await client.ExecuteAsync(request)).Content);

                // A null deserialization result throws here and also reaches the catch.
                if (Universales.Count <= 0)
                {
                    Universales = new List<Modelo.Universal>();
                    Modelo.Universal aviso = new Modelo.Universal();
                    aviso.Universidad = "¡No se han identificado Estancias asignadas!";
                    Universales.Add(aviso);
                }

                return Universales;
            }
            catch
            {
                // Any failure yields the same notice as an empty list.
                List<Modelo.Universal> Universales = new List<Modelo.Universal>();
                Modelo.Universal aviso = new Modelo.Universal();
                aviso.Universidad = "¡No se han identificado Estancias asignadas!";
                Universales.Add(aviso);

                return Universales;
            }

        }
    }
}
