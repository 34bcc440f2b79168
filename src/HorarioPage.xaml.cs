using RestSharp;
using System;
using System.Collections.Generic;
using ValvaFen.Modelo;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValvaFen.Vistas
{
    // Learn more about making custom code visible in the Xamarin.Forms previewer
    // by visiting https://aka.ms/xamarinforms-previewer
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HorarioPage : ContentPage
    {
        public HorarioPage()
        {
            InitializeComponent();
        } 
        /// <summary>
        /// Every time the page appears, the list reloads with Monday. This matches the lunitem2.png
        /// source set on LunesButton in the XAML.
        /// </summary>
        protected override async void OnAppearing()
        {
            //Retorna la lista de horarios del día lunes
            List<HorarioList> horarios = await GetHorarios(1);
            //Asigna la lista horarios al origen de datos que devuelve los horarios al control ListaHorarios 
            ListaHorarios.ItemsSource = horarios;
            //Se ejecuta el evento OnAppearing
            base.OnAppearing();
        }
        private async void LunesButton_Clicked(object sender, EventArgs e)
        {
            //Retorna la lista de horarios del lunes
            List<HorarioList> horarios = await GetHorarios(1);
            //Asigna la lista al origen de datos del control ListaHorarios
            ListaHorarios.ItemsSource = horarios;
            //Cambio de imágenes
            LunesButton.Source = "lunitem2.png";
            // Every day handler sets all six images, so only the tapped day keeps its "2" image
            // and the previous selection is cleared.
            MartesButton.Source = "maritem.png";
            MiercolesButton.Source = "maritem.png";
            JuevesButton.Source = "jueitem.png";
            ViernesButton.Source = "vieritem.png";
            SabadoButton.Source = "sabitem.png";
        }

        private async void MartesButton_Clicked(object sender, EventArgs e)
        {
            //Retorna la lista de horarios del martes
            List<HorarioList> horarios = await GetHorarios(2);
            //Asigna la lista al origen de datos del control ListaHorarios
            ListaHorarios.ItemsSource = horarios;
            //cambio de imágenes
            LunesButton.Source = "lunitem.png";
            MartesButton.Source = "maritem2.png";
            MiercolesButton.Source = "maritem.png";
            JuevesButton.Source = "jueitem.png";
            ViernesButton.Source = "vieritem.png";
            SabadoButton.Source = "sabitem.png";

        }

        private async void MiercolesButton_Clicked(object sender, EventArgs e)
        {
            //Retorna la lista de horarios del micróles
            List<HorarioList> horarios = await GetHorarios(3);
            //Asigna la lista al origen de datos del control ListaHorarios
            ListaHorarios.ItemsSource = horarios;
            //cambio de imágenes
            LunesButton.Source = "lunitem.png";
            MartesButton.Source = "maritem.png";
            MiercolesButton.Source = "maritem2.png";
            JuevesButton.Source = "jueitem.png";
            ViernesButton.Source = "vieritem.png";
            SabadoButton.Source = "sabitem.png";
        }

        private async void JuevesButton_Clicked(object sender, EventArgs e)
        {
            //Retorna la lista de horarios del jueves
            List<HorarioList> horarios = await GetHorarios(4);
            //Asigna la lista al origen de datos del control ListaHorarios
            ListaHorarios.ItemsSource = horarios;
            //cambio de imágenes
            LunesButton.Source = "lunitem.png";
            MartesButton.Source = "maritem.png";
            MiercolesButton.Source = "maritem.png";
            JuevesButton.Source = "jueitem2.png";
            ViernesButton.Source = "vieritem.png";
            SabadoButton.Source = "sabitem.png";
        }

        private async void ViernesButton_Clicked(object sender, EventArgs e)
        {
            //Retorna la lista de horarios del día viernes
            List<HorarioList> horarios = await GetHorarios(5);
            //Asigna la lista al origen de datos del control ListaHorarios
            ListaHorarios.ItemsSource = horarios;
            //Cambio de imágenes
            LunesButton.Source = "lunitem.png";
            MartesButton.Source = "maritem.png";
            MiercolesButton.Source = "maritem.png";
            JuevesButton.Source = "jueitem.png";
            ViernesButton.Source = "vieritem2.png";
            SabadoButton.Source = "sabitem.png";
        }

        private async void SabadoButton_Clicked(object sender, EventArgs e)
        {
            //Retorna la lista de horarios del día sábado
            List<HorarioList> horarios = await GetHorarios(6);
            //Asigna la lista al origen de datos del control ListaHorarios
            ListaHorarios.ItemsSource = horarios;
            //Cambio de imágenes
            LunesButton.Source = "lunitem.png";
            MartesButton.Source = "maritem.png";
            MiercolesButton.Source = "maritem.png";
            JuevesButton.Source = "jueitem.png";
            ViernesButton.Source = "vieritem.png";
            SabadoButton.Source = "sabitem2.png";
        }

        private void HomeButton_Clicked(object sender, EventArgs e)
        {
            // This replaces the root page instead of pushing onto a navigation stack, so this page
            // is discarded.
            Application.Current.MainPage = new MenuAcademico();
        }
        /// <summary>
        /// Always returns a non-empty list: the day's classes, one "no timetable" row, or one
        /// "unavailable" row. dia runs from 1 (Monday) to 6 (Saturday).
        /// </summary>
        private async System.Threading.Tasks.Task<List<HorarioList>> GetHorarios(int dia)
        {
            //Instancia de la lista de horarios
            List<HorarioList> horario = new List<HorarioList>();

            // Any failure in this block lands in the catch: a missing session key in
            // Application.Current.Properties, a network error, or a null or invalid JSON body. All
            // of them show the same "service unavailable" text.
            try
            {
                //Instancia del objeto RestClient que permite usar Restsharp en el proyecto
                var Cliente = new RestClient("https://paginas.example/servicios/GetHorario");

                //Instancia del objeto RestRequest
                var Solicitud = new RestRequest(Method.GET);

                //Parámetros solicitados por la API
                Solicitud.AddParameter("Matricula", Application.Current.Properties["Matricula"].ToString());
                // Matricula, IdCiclo and IdCarrera must already be stored in
                // Application.Current.Properties before this page loads. Otherwise the indexer
                // throws.
                Solicitud.AddParameter("IdC", Application.Current.Properties["IdCiclo"].ToString());
                Solicitud.AddParameter("IdCa", Application.Current.Properties["IdCarrera"].ToString());
                // The service receives the day as its number, for example "3" for Wednesday.
                Solicitud.AddParameter("D", dia.ToString());

                //Instancia de la lista que contiene los horarios
                List<Horario> horarios = JsonConvert.DeserializeObject<List<Horario>>((await Cliente.ExecuteAsync(Solicitud)).Content);

                HorarioList itemHorario;

                //Si hay datos que mostrar
                if (horarios.Count > 0)
                {
                    //Recorrido de cada elemento que contiene horarios
                    foreach (Horario item in horarios)
                    {
                        //Metemos cada elemento de la consulta en "item"
                        itemHorario = new HorarioList();
                        // The leading newline pushes the text down inside the fixed 100-unit row.
                        // A row reads "\n" + Hora + "  Aula:" + Aula, then an optional Bloque
                        // line, then Asignatura, then NombreDocente.
                        itemHorario.HorarioText = "\n";
                        itemHorario.HorarioText += item.Hora + "  Aula:" + item.Aula + "\n";


                        //Condición para evitar que se muestre la leyenda: Bloque en asignaturas que no lo tienen
                        if (!string.IsNullOrEmpty(item.Bloque.ToString()))
                        {
                            // Only added when Bloque's text is non-empty, so subjects without a
                            // block get one line fewer.
                            itemHorario.HorarioText += "Bloque: " + item.Bloque + "\n";
                        }

                        itemHorario.HorarioText += item.Asignatura + "\n";
                        itemHorario.HorarioText += item.NombreDocente;


                        horario.Add(itemHorario);
                    }
                }
                else //Si no entonces mostrar la leyenda
                {
                   
                    // An empty result still yields one row, so the ListView never appears blank.
                    HorarioList aviso = new HorarioList();
                    aviso.HorarioText = "\n\n¡No se ha asignado horario para el día indicado!";
                    horario.Add(aviso);
                }
            }
            catch
            {
                //Si el servidor no esta disponible entonces mostrar este mensaje
                HorarioList itemHorario = new HorarioList();
                // The message is added to the list as it stands, so if a failure happens partway
                // through the loop, the rows already built stay above it.
                itemHorario.HorarioText = "\n\n¡De momento el servicio no esta disponible!";
                horario.Add(itemHorario);

            }

            return horario;
        }
    }
}
