// Stand-in for the bank's payment-link library (PayURL): one additional datum of a payment
// request.
namespace PayURL.Vistas
{
    public class VwDatoAdicionalXml
    {
        public string Etiqueta { get; set; }
        public string Valor { get; set; }
    }
}
