// Stand-in for the bank's payment-link library (PayURL). It builds the payment request, plays
// the gateway's answer to it with a payment-page address made from the reference, the amount and
// the due date, and reads that address back. It is no billing service: nothing here marks a
// charge paid.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using PayURL.Vistas;

namespace PayURL
{
    public class PagosWebControlador
    {
        const string PaginaDePago = "https://pagos.banco.example/liga";

        public string GetXMLWebPaySantander(string referencia, string importe, string vencimiento, string correo, List<VwDatoAdicionalXml> datosAdicionales)
        {
            if (string.IsNullOrEmpty(referencia))
                return "ERROR: la referencia está vacía";
            if (!decimal.TryParse(importe, NumberStyles.Number, CultureInfo.InvariantCulture, out var monto) || monto <= 0)
                return "ERROR: el importe no es válido";
            return new XElement("P",
                new XElement("reference", referencia),
                new XElement("amount", monto.ToString("0.00", CultureInfo.InvariantCulture)),
                new XElement("date_hour", vencimiento),
                new XElement("mail", correo),
                new XElement("datos_adicionales", datosAdicionales.Select(d =>
                    new XElement("data", new XAttribute("label", d.Etiqueta ?? ""), d.Valor ?? "")))).ToString();
        }

        /// <summary>
        /// The gateway's answer to a payment request: the address of its payment page.
        /// </summary>
        public string DesfracLiga(string xml)
        {
            var solicitud = XElement.Parse(xml);
            var liga = PaginaDePago
                + "?referencia=" + Uri.EscapeDataString((string)solicitud.Element("reference"))
                + "&importe=" + Uri.EscapeDataString((string)solicitud.Element("amount"))
                + "&vencimiento=" + Uri.EscapeDataString((string)solicitud.Element("date_hour"));
            return new XElement("P_RESPONSE", new XElement("cd_response", "success"), new XElement("nb_url", liga)).ToString();
        }

        public string GetUrlbyXML(string xml)
        {
            return (string)XElement.Parse(xml).Element("nb_url") ?? "";
        }
    }
}
