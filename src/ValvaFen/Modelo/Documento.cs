/*
 * A data row of two strings and the int Entregado, with no logic.
 */
namespace ValvaFen.Modelo
{
    public class Documento
    {
        public string Proceso { get; set; }
        public string NombreDocumento { get; set; }
        public int Entregado { get; set; }
    }
}
