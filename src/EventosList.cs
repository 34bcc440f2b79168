/*
 * Holds a single list entry's text values and one flag, all publicly settable, with no defaults
 * beyond the type's own and no validation.
 */
namespace ValvaFen.Vistas
{
    public class EventosList
    {
        public string Color { get; set; }
        public string MesTxt { get; set; }
        public string EventoDia { get; set; }
        public string NombreEvento { get; set; }
        public string HorarioEvento { get; set; }
        public string DescripcionText { get; set; }
        public string Url { get; set; }
        /// <summary>
        /// No code here ties this flag to Url, so callers must keep the two consistent themselves.
        /// </summary>
        public bool IsEnlace { get; set; }
    }
}
