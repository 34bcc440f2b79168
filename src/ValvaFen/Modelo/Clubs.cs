/*
 * A plain data row of five strings; even IdClub and UrlInfo are unparsed text.
 */
namespace ValvaFen.Modelo
{
    public class Clubs
    {
        public string IdClub { get; set; }
        public string Nombre { get; set; }
        public string Horario { get; set; }
        public string Descripcion { get; set; }
        public string UrlInfo { get; set; }
    }
}
