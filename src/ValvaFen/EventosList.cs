/*
 * Display row for the event list built by SocialPage. IsEnlace is set true only when Url comes
 * from a non-empty document URL.
 */
namespace ValvaFen
{
    public class EventosList
    {
        public string MesTxt { get; set; }
        public string DescripcionText { get; set; }
        public string EventoDia { get; set; }
        public string NombreEvento { get; set; }
        public string HorarioEvento { get; set; }
        public string Url { get; set; }
        public string Color { get; set; }
        public bool IsEnlace { get; set; }
    }
}
