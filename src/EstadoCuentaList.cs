/*
 * Plain mutable data holder: four string properties and one boolean flag, with no logic or
 * validation.
 */
using Newtonsoft.Json;
using RestSharp;

using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValvaFen.Vistas
{
    public class EstadoCuentaList
    {
        public string Mes { get; set; }
        public string Fecha { get; set; }
        public string Pago { get; set; }
        /// <summary>
        /// Set independently of Pago; nothing here keeps the two consistent.
        /// </summary>
        public bool IsPago { get; set; }
        public string Referencia { get; set; }
    }
}
