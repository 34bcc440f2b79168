/*
 * Pairs a Mes value with the EventosCarnet events listed under it.
 */
using System.Collections.Generic;

namespace ValvaFen.Modelo
{
    public class EventosAlumno
    {
        public string Mes { get; set; }
        public List<EventosCarnet> Eventos { get; set; }
    }
}
