/*
 * A plain data row of five strings; Hora and Bloque are text, not times or numbers.
 */
namespace ValvaFen.Modelo
{
    public class Horario
    {
        public string Hora { get; set; }
        public string Aula { get; set; }
        public string Bloque { get; set; }
        public string Asignatura { get; set; }
        public string NombreDocente { get; set; }
    }
}
