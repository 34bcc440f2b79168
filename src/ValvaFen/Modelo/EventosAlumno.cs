using System.Collections.Generic;

namespace ValvaFen.Modelo
{
    public class EventosAlumno
    {
        public string Mes { get; set; }
        public List<EventosCarnet> Eventos { get; set; }
    }

    /// <summary>
    /// One event as the service sends it; Mes holds a month number and Detalle packs check-in and
    /// check-out.
    /// </summary>
    public class EventosCarnet
    {
        public string Mes { get; set; }
        public string Dia { get; set; }
        public string Evento { get; set; }
        public string FechaIn { get; set; }
        public string FechaFn { get; set; }
        public string HoraIn { get; set; }
        public string HoraFn { get; set; }
        public string Detalle { get; set; }
        public string IsAsistencia { get; set; }
    }
}
