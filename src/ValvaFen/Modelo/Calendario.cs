/*
 * A plain data row of three strings; Mes and Dia are text.
 */
namespace ValvaFen.Modelo
{
    public class Calendario
    {
        public string Mes { get; set; }
        public string Dia { get; set; }
        public string DescripcionEvento { get; set; }
    }
}
