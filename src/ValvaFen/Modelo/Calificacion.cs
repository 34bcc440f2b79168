/*
 * A plain data row of three strings; Valor and Falta are text.
 */
namespace ValvaFen.Modelo
{
    public class Calificacion
    {
        public string Asignatura { get; set; }
        public string Valor { get; set; }
        public string Falta { get; set; }
    }
}
