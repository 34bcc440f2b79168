/*
 * Shape of one event record returned by the events service and deserialized into a list by
 * Newtonsoft.Json. SocialPage reads only IdTipoEvento, Mes, Dia, Evento, Detalle, Descripcion and
 * UrlDocumento.
 */
namespace ValvaFen.Modelo
{
    public class EventosCarnet
    {
        public string Id { get; set; }
        public string IdCariable { get; set; }
        public string IdTipoEvento { get; set; }
        public string TituloEvento { get; set; }
        public string Descripcion { get; set; }
        public string Link { get; set; }
        public string ImagenEvento { get; set; }
        /// <summary>
        /// Typed as object, so it accepts a number, string or null from the JSON.
        /// </summary>
        public object IdDocumentoExterno { get; set; }
        public string UrlDocumento { get; set; }
        public string Detalle { get; set; }
        public string Dia { get; set; }
        public string Mes { get; set; }
        /// <summary>
        /// Anio is the only int here. A JSON value that cannot convert to int fails deserialization
        /// of the whole list.
        /// </summary>
        public int Anio { get; set; }
        public string HoraEvento { get; set; }
        public string DuracionMinutos { get; set; }
        public string Evento { get; set; }
        public string FechaIn { get; set; }
        public string FechaFn { get; set; }
        public string HoraIn { get; set; }
        public string HoraFn { get; set; }
        public string IsAsistencia { get; set; }
        public string CheckIn { get; set; }
        public string CheckOut { get; set; }
        public string IsContinuo { get; set; }
    }
}
