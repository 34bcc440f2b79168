/*
 * Signs a student in against a remote service, copies the returned session fields into the
 * application's property dictionary, and then swaps the app's main page for the menu. There are
 * two paths. The sign-in button posts both entry values. A startup check re-fetches the data when
 * a stored "Matricula" key exists, posting only that key. Both paths write the same property keys
 * in the same way, and every failure ends in an alert while the user stays on this page.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using ValvaFen.Modelo;
using ValvaFen.Vistas;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ValvaFen
{
    public partial class MainPage : ContentPage
    {
        public MainPage()
        {
            InitializeComponent();
            // The key is written only after a successful sign-in, so its presence marks an earlier
            // session. The call is not awaited, so the constructor returns and the page shows
            // while the request is still running.
            if (Application.Current.Properties.ContainsKey("Matricula"))
            {
                loginPersistenteasync();
            }
        }

        private async void EntrarButton_Clicked(object sender, EventArgs e)
        {
            // The spinner stays visible for the whole request. Because loginasync catches its own
            // exceptions, the hide steps below run once it returns.
            loader.IsRunning = true;
            loader.IsVisible = true;
            await loginasync();
            loader.IsRunning = false;
            loader.IsVisible = false;
        }

        private async System.Threading.Tasks.Task<string> loginasync()
        {
            try
            {
                // Both entries must be non-empty. Otherwise no request is sent and only the prompt
                // alert is shown.
                if (!String.IsNullOrEmpty(matriculaEntry.Text) && !String.IsNullOrEmpty(passwordEntry.Text))
                {
                    string url = "https://servicios.example/servicesapp/Servicios/ValidateAuthenticationPost";
                    // The body is form-encoded with fields "m" and "p", so these names must stay
                    // in step with the service.
                    var stringContent = new FormUrlEncodedContent(new[]
                    {
                        new KeyValuePair<string, string>("m",matriculaEntry.Text),
                        new KeyValuePair<string, string>("p",passwordEntry.Text)
                    });
                    var httpClient = new HttpClient();
                    httpClient.DefaultRequestHeaders.Add("Accept", "application/json");
                    var response = await httpClient.PostAsync(url, stringContent);
                    var httpResult = await response.Content.ReadAsStringAsync();

                    // The body is parsed whatever the status code. A body that is not a JSON list
                    // throws inside the try, and so does one that parses to null (at Count), which
                    // shows the service-unavailable alert.
                    var lstchek = JsonConvert.DeserializeObject<List<SessionValue>>(httpResult);

                    // An empty list means the credentials were rejected.
                    if (lstchek.Count > 0)
                    {
                        // Each item overwrites the same keys and resets MainPage, so with several
                        // items the stored values are those of the last one.
                        foreach (var item in lstchek)
                        {

                            Application.Current.Properties["Matricula"] = item.Matricula;
                            Application.Current.Properties["Nombre"] = item.Nombre;
                            Application.Current.Properties["IdCiclo"] = item.IdCiclo;
                            Application.Current.Properties["IdCarrera"] = item.IdCarrera;
                            Application.Current.Properties["NombreCarrera"] = item.NombreCarrera;
                            Application.Current.Properties["CicloEscolar"] = item.CicloEscolar;
                            Application.Current.Properties["DescripcionCiclo"] = item.DescripcionCiclo;
                            // These values are stored through ToString, so readers get strings and
                            // must parse them back. A null UrLPath throws here and ends in the
                            // service-unavailable alert.
                            Application.Current.Properties["IsVisibleFoto"] = item.IsVisibleFoto.ToString();
                            Application.Current.Properties["IsVisibleNombre"] = item.IsVisibleNombre.ToString();
                            Application.Current.Properties["IsCredencialRoja"] = item.IsCredencialRoja.ToString();
                            Application.Current.Properties["UrlPath"] = item.UrLPath.ToString();
                            // The device descriptor joins three fields with "|", giving a string
                            // like name|manufacturer|version.
                            string dispositivo = DeviceInfo.Name+"|"+DeviceInfo.Manufacturer+"|"+DeviceInfo.Version;
                            Application.Current.Properties["Dispositivo"] = dispositivo;

                            // Replacing MainPage takes the user off this sign-in page.
                            Application.Current.MainPage = new MenuPage();
                        }
                    }
                    else
                    {
                        await DisplayAlert("Advertencia", "Tu acceso no es correcto, verifica tu matricula y contraseña", "OK");
                    }
                }
                else
                {
                    await DisplayAlert("Advertencia", "Favor de introducir sus datos", "OK");
                }
            }
            catch (Exception)
            {
                await DisplayAlert("Advertencia", "El servicio no se encuentra disponible, intenta en otro momento", "OK");
            }
            // The result is always an empty string; callers only await completion.
            return "";
        }
        /// <summary>
        /// Repeats the sign-in steps against a different endpoint, sending only the stored
        /// matricula and no password, and writes the same keys so later pages see identical data
        /// from either path.
        /// </summary>
        private async System.Threading.Tasks.Task<string> loginPersistenteasync()
        {
            try
            {
                string url = "https://servicios.example/servicesapp/Servicios/GetDataAppAlumnoPost";
                var stringContent = new FormUrlEncodedContent(new[]
                {
                    new KeyValuePair<string, string>("m",Application.Current.Properties["Matricula"].ToString())
                });
                var httpClient = new HttpClient();
                httpClient.DefaultRequestHeaders.Add("Accept", "application/json");
                var response = await httpClient.PostAsync(url, stringContent);
                var httpResult = await response.Content.ReadAsStringAsync();

                var lstchek = JsonConvert.DeserializeObject<List<SessionValue>>(httpResult);

                if (lstchek.Count > 0)
                {
                    foreach (var item in lstchek)
                    {

                        Application.Current.Properties["Matricula"] = item.Matricula;
                        Application.Current.Properties["Nombre"] = item.Nombre;
                        Application.Current.Properties["IdCiclo"] = item.IdCiclo;
                        Application.Current.Properties["IdCarrera"] = item.IdCarrera;
                        Application.Current.Properties["NombreCarrera"] = item.NombreCarrera;
                        Application.Current.Properties["CicloEscolar"] = item.CicloEscolar;
                        Application.Current.Properties["DescripcionCiclo"] = item.DescripcionCiclo;
                        Application.Current.Properties["IsVisibleFoto"] = item.IsVisibleFoto.ToString();
                        Application.Current.Properties["IsVisibleNombre"] = item.IsVisibleNombre.ToString();
                        Application.Current.Properties["IsCredencialRoja"] = item.IsCredencialRoja.ToString();
                        Application.Current.Properties["UrlPath"] = item.UrLPath.ToString();
                        string dispositivo = DeviceInfo.Name + "|" + DeviceInfo.Manufacturer + "|" + DeviceInfo.Version;
                        Application.Current.Properties["Dispositivo"] = dispositivo;

                        Application.Current.MainPage = new MenuPage();
                    }
                }
                else
                {
                    // This shows the same credentials message even though no entries were used.
                    // The stored "Matricula" key is left in place, so the next launch tries again.
                    await DisplayAlert("Advertencia", "Tu acceso no es correcto, verifica tu matricula y contraseña", "OK");
                }
            }
            catch (Exception)
            {
                await DisplayAlert("Advertencia", "El servicio no se encuentra disponible, intenta en otro momento", "OK");
            }
            return "";
        }

        private async void AvisoButton_Clicked(object sender, EventArgs e)
        {
            // Opens the privacy notice PDF in the browser mode the platform prefers.
            await Browser.OpenAsync("https://servicios.example/servicesapp/Aviso_de_privacidad.pdf", BrowserLaunchMode.SystemPreferred);
        }

        /// <summary>
        /// The focused entry gets a dark background, and nothing here resets it when focus leaves.
        /// </summary>
        private void MatriculaEntry_Focused(object sender, FocusEventArgs e)
        {
            ((Entry)sender).BackgroundColor = Color.FromHex("#2c3e50");
        }
    }
}
