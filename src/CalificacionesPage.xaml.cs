/*
 * Shows a student's grades for one grading period in a list. Each of the four period buttons calls
 * GetCalificacion with a period code, binds the returned rows to ListaCalificaciones, and swaps
 * the button images so only the pressed button uses its highlighted image. GetCalificacion reads
 * the student and program identifiers from Application.Current.Properties, queries a REST endpoint
 * and turns each returned record into one text row. An empty result or any exception gives a
 * single message row instead, so the list always receives a non-null list.
 */
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;
using ValvaFen.Modelo;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValvaFen.Vistas
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CalificacionesPage : ContentPage
	{
		public CalificacionesPage()
		{
			InitializeComponent();

		}
		void HomeButton_Clicked(object sender, EventArgs e)
		{
			// Replaces the whole main page instead of pushing onto a navigation stack, so there is
			// no back navigation to this page.
			Application.Current.MainPage = new MenuAcademico();
		}
		async void Parcial1Button_Clicked(object sender, EventArgs e)
		{

			// The images change only after the awaited request finishes, so the highlight and the
			// list update together.
			List<CalificacionList> Asignatura = await GetCalificacion("P1");
			ListaCalificaciones.ItemsSource = Asignatura;

			// The image name ending in "2" marks the selected period, and the other three buttons
			// are reset to their normal images.
			Parcial1Button.Source = "parcialuno2.png";
			Parcial2Button.Source = "parcialdos.png";
			Parcial3Button.Source = "parcialtres.png";
			CalificacionFinalButton.Source = "cfinal.png";

		}
		async void Parcial2Button_Clicked(object sender, EventArgs e)
		{
			List<CalificacionList> Asignatura = await GetCalificacion("P2");
			ListaCalificaciones.ItemsSource = Asignatura;

			Parcial1Button.Source = "parcialuno.png";
			Parcial2Button.Source = "parcialdos2.png";
			Parcial3Button.Source = "parcialtres.png";
			CalificacionFinalButton.Source = "cfinal.png";
		}
		async void Parcial3Button_Clicked(object sender, EventArgs e)
		{
			List<CalificacionList> Asignatura = await GetCalificacion("P3");
			ListaCalificaciones.ItemsSource = Asignatura;

			Parcial1Button.Source = "parcialuno.png";
			Parcial2Button.Source = "parcialdos.png";
			Parcial3Button.Source = "parcialtres2.png";
			CalificacionFinalButton.Source = "cfinal.png";
		}
		async void CalificacionFinalButton_Clicked(object sender, EventArgs e)
		{
			List<CalificacionList> Asignatura = await GetCalificacion("CF");
			ListaCalificaciones.ItemsSource = Asignatura;

			Parcial1Button.Source = "parcialuno.png";
			Parcial2Button.Source = "parcialdos.png";
			Parcial3Button.Source = "parcialtres.png";
			CalificacionFinalButton.Source = "cfinal2.png";
		}
		async System.Threading.Tasks.Task<List<CalificacionList>> GetCalificacion(string Periodo)
		{
			List<CalificacionList> Resultado = new List<CalificacionList>();
			try
			{
				var client = new RestClient("https://paginas.example/servicios/GetCalificaciones");
				var request = new RestRequest(Method.GET);

				// The Properties indexer throws if a key is missing, and the catch below turns
				// that into the unavailable message.
				request.AddParameter("M", Application.Current.Properties["Matricula"].ToString());
				request.AddParameter("IdC", Application.Current.Properties["IdCiclo"].ToString());
				request.AddParameter("IdCa", Application.Current.Properties["IdCarrera"].ToString());
				request.AddParameter("P", Periodo);

				var response = await client.ExecuteAsync(request);

				var content = response.Content;

				// A body that is not JSON lands in the catch, and so does a null result, because
				// Data.Count then throws.
				List<Calificacion> Data = JsonConvert.DeserializeObject<List<Calificacion>>(content);

				if (Data.Count > 0)
				{
					foreach (var calif in Data)
					{
						CalificacionList Calif = new CalificacionList();
						// For a record with Asignatura "Algebra", Valor 9 and Falta 2, the row
						// text is "\nAlgebra\nCalificación: 9\nFaltas: 2".
						Calif.ValorText = "\n";
						Calif.ValorText += calif.Asignatura + "\n";
						Calif.ValorText += "Calificación: "+calif.Valor + "\n";
						Calif.ValorText += "Faltas: "+calif.Falta;
						Resultado.Add(Calif);
					}
				}
				else
				{
					// An empty array from the service means no grade has been recorded for that
					// period.
					CalificacionList Calif = new CalificacionList();
					Calif.ValorText = "\n\n¡No se ha asignado una calificación para período indicado!";
					Resultado.Add(Calif);
				}
			}
			catch
			{
				CalificacionList Calif = new CalificacionList();
				Calif.ValorText = "\n\n¡De momento el servicio no esta disponible!";
				Resultado.Add(Calif);
			}
			return Resultado;
		}
	}

}
