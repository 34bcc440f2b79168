/*
 * A plain class carrying one settable string, null until assigned.
 */
namespace ValvaFen.Vistas
{
    public class HorarioList
    {

        public string HorarioText { get; set; }
    }
}
