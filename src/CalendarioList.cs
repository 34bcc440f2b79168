/*
 * Plain data holder: four settable string properties, with no logic or validation.
 */
namespace ValvaFen.Vistas
{
    public class CalendarioList
    {
        public string MesText { get; set; }
        public string Imagen { get; set; }
        public string DiaText { get; set; }
        public string DescripcionText { get; set; }
    }
}
