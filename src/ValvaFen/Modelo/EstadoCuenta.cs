/*
 * A data row of nine string properties with no logic. Even pago, supago and SaldoTotal are text,
 * so sorting or summing them needs parsing first.
 */
namespace ValvaFen.Modelo
{
    public class EstadoCuenta
    {
        public string concepto { get; set; }
        public string mesconcepto { get; set; }
        public string dia { get; set; }
        public string mes { get; set; }
        public string year { get; set; }
        public string pago { get; set; }
        public string supago { get; set; }
        public string SaldoTotal { get; set; }
        public string Referencia { get; set; }
    }
}
