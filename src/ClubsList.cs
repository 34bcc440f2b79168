/*
 * A plain data class of five settable string properties and one boolean, with no validation or
 * behaviour.
 */
namespace ValvaFen.Vistas
{
    public class ClubsList
    {
        public string IdClub { get; set; }
        public string Nombre { get; set; }
        public string Horario { get; set; }               
        public string DescripcionText { get; set; }
        public string Url { get; set; }
        public bool IsEnlace { get; set; }
    
    }
}
