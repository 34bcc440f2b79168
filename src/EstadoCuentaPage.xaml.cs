/*
 * Shows a student's account statement and starts an online payment for one of its charges. On
 * appearing, the page fetches the charges from a REST service using the stored "Matricula"
 * property and turns each one into a display row. Rows with a positive balance get a
 * pipe-delimited reference string. PagarButton_Clicked splits the CommandParameter of the pressed
 * button on the same delimiter and proceeds only for sequence "1". That path requests payment XML
 * from PagosWebControlador, extracts a URL from it and opens that URL in a modal PagoViewPage.
 */
using PayURL;
using PayURL.Vistas;
using RestSharp;
using System;
using System.Collections.Generic;
using ValvaFen.Modelo;
using Newtonsoft.Json;
using System.Xml.Serialization;
using Xamarin.Forms.Xaml;
using Xamarin.Forms;
using System.Net;
using Xamarin.Essentials;
using System.Globalization;

namespace ValvaFen.Vistas
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EstadoCuentaPage : ContentPage
    {
        public EstadoCuentaPage()
        {
            InitializeComponent();
        }

        protected override async void OnAppearing()
        {
            // Adds TLS 1.2 to the process-wide protocol flags, keeping any already enabled, before
            // the HTTPS request is made.
            if (!ServicePointManager.SecurityProtocol.HasFlag(SecurityProtocolType.Tls12))
            {
                ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12;
            }

            // The fetch is awaited before base.OnAppearing runs.
            List<EstadoCuentaList> lista = await this.GetEstadoCuenta();
            ListaEstadoCuenta.ItemsSource = lista;
            base.OnAppearing();
        }

        private void HomeButton_Clicked(object sender, EventArgs e)
        {
            App.Current.MainPage = new MenuAdministrativo();
        }


        private async System.Threading.Tasks.Task<List<EstadoCuentaList>> GetEstadoCuenta()
        {
            List<EstadoCuentaList> Registros = new List<EstadoCuentaList>();
            try
            {
                var client = new RestClient("https://paginas.example/serviciosuni/servicios/GetEstadoCuenta");
                var request = new RestRequest(Method.GET);
                request.AddParameter("m", Application.Current.Properties["Matricula"].ToString());
                IRestResponse response = await client.ExecuteAsync(request);
                // Counts only rows that still owe money, so the first pending charge gets sequence
                // 1, the next 2, and so on.
                int i = 1;
                // Failures in the request, the parsing or the "Matricula" lookup all land in the
                // catch below, which returns a single message row.
                List<EstadoCuenta> dFacturaP = JsonConvert.DeserializeObject<List<EstadoCuenta>>(response.Content);
                var culture = new CultureInfo("es-Mx");
                if (dFacturaP.Count > 0)
                {
                    foreach (EstadoCuenta edo in dFacturaP)
                    {
                        EstadoCuentaList list = new EstadoCuentaList();
                        list.Mes = edo.concepto + "\n" + edo.mesconcepto;
                        // Day and month are zero-padded, so dia "5", mes "3", year "2024" become
                        // "05-03-2024"; a non-numeric day or month throws into the catch.
                        list.Fecha = "Fecha Limite\n" + int.Parse(edo.dia).ToString("00") + "-" + int.Parse(edo.mes).ToString("00") + "-" + edo.year;
                        list.Pago = "Cargo:$" + edo.pago + "|Abono:$" + edo.supago;
                        // A zero or negative balance marks the row as settled, and it gets no
                        // payment reference.
                        if (double.Parse(edo.SaldoTotal) <= 0)
                        {
                            list.IsPago = false;
                        }
                        else
                        {
                            list.IsPago = true;
                            // Five fields: Referencia|SaldoTotal|due date|concept and
                            // month|sequence. The due date is read as day-month-year under es-MX
                            // and written back in the current culture.
                            list.Referencia = edo.Referencia + "|" + edo.SaldoTotal + "|" + Convert.ToDateTime(int.Parse(edo.dia).ToString("00") + "-" + int.Parse(edo.mes).ToString("00") + "-" + edo.year, culture).ToString() + "|" + edo.concepto + " " + edo.mesconcepto + "|" + i.ToString();
                            i = i + 1;
                        }
                        Registros.Add(list);
                    }
                }
                else
                {
                    // An empty list still yields one placeholder row, which carries only the
                    // message.
                    EstadoCuentaList list = new EstadoCuentaList();
                    list.Pago = "\n\n¡No hay conceptos de cobro asignados!";
                    Registros.Add(list);
                }

            }
            catch (Exception ex)
            {
                EstadoCuentaList list = new EstadoCuentaList();
                list.Pago = "¡De momento el servicio no esta disponible! " + ex.Message;
                Registros.Add(list);
            }
            return Registros;
        }

        private void PagarButton_Clicked(object sender, EventArgs e)
        {
            char[] delimiterChars = { '|' };
            string[] valores = ((Button)sender).CommandParameter.ToString().Split(delimiterChars);
            PagosWebControlador ServicioPagosWeb = new PagosWebControlador();
            string vencimiento;
            // Sets the payment deadline to tomorrow with the time dropped, formatted as
            // dd/MM/yyyy.
            DateTime f1 = DateTime.Now;
            f1 = f1.AddDays(1);
            f1 = Convert.ToDateTime(f1.ToShortDateString());
            vencimiento = f1.ToString("dd/MM/yyyy");

            // Any field count other than five does nothing.
            if (valores.Length == 5)
            {
                // Any other sequence value only triggers the warning to pay the oldest pending
                // charge first.
                if (valores[4] == "1")
                {
                    List<VwDatoAdicionalXml> DatosAdicionales = new List<VwDatoAdicionalXml>();
                    VwDatoAdicionalXml DatoAdicional = new VwDatoAdicionalXml();
                    DatoAdicional.Etiqueta = valores[3];
                    // Combines reference and amount, for example "ABC" and "150.00" give
                    // "ABC-150.00".
                    DatoAdicional.Valor = valores[0] + "-" + valores[1];
                    DatosAdicionales.Add(DatoAdicional);
                    string xml = ServicioPagosWeb.GetXMLWebPaySantander(valores[0], valores[1], vencimiento, Application.Current.Properties["Matricula"]?.ToString() + "@universidad.example", DatosAdicionales);
                    // A result starting with "ERROR" shows the redirect warning instead of
                    // extracting a URL.
                    if (xml.Substring(0, 5) != "ERROR")
                    {
                        string UrlPago = ServicioPagosWeb.GetUrlbyXML(ServicioPagosWeb.DesfracLiga(xml));
                        if (!string.IsNullOrEmpty(UrlPago))
                        {
                            PagoViewPage page = new PagoViewPage();
                            page.url = UrlPago;
                            // The modal push is not awaited, so the handler returns immediately.
                            Navigation.PushModalAsync(page);
                        }
                        else
                        {
                            DisplayAlert("Advertencia", "Por el momento no esta disponible el servicio, por favor intente más tarde", "OK");
                        }
                    }
                    else
                    {
                        DisplayAlert("Advertencia", "No ha sido posible redireccionarte a la forma de pago", "OK");
                    }
                }
                else
                {
                    DisplayAlert("Advertencia", "Debe comenzar por realizar el pago pendiente más antiguo!", "OK");
                }

            }
        }


    }
}
