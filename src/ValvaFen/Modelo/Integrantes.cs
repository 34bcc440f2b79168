/*
 * A plain data row of two strings, Matricula and Nombre.
 */
namespace ValvaFen.Modelo
{
    public class Integrantes
    {
        public string Matricula { get; set; }
        public string Nombre { get; set; }
    }
}
