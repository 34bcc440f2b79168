/*
 * A plain data row of four strings; Valor is text, not a number.
 */
namespace ValvaFen.Modelo
{
    public class Universal
    {
        public string Universidad { get; set; }
        public string Convenio { get; set; }
        public string Valor { get; set; }
        public string Comentarios { get; set; }
    }
}
