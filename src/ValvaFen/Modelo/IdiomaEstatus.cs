/*
 * A data row that pairs the int Estatus with the Asignatura string.
 */
namespace ValvaFen.Modelo
{
    public class IdiomaEstatus
    {
        public int Estatus { get; set; }
        public string Asignatura { get; set; }
    }
}
