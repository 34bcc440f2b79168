/*
 * Plain data holder: three settable string properties, null until assigned, no logic.
 */
namespace ValvaFen.Vistas
{
    public class DocumentoList
    {
        public string Imagen { get; set; }
        public string Proceso { get; set; }
        public string ValorText { get; set; }
    }
}
