/*
 * A plain data row of three strings, with no logic or checks.
 */
namespace ValvaFen.Modelo
{
    public class AsistenciaEvento
    {
        public string NombreEvento { get; set; }
        public string FechaIn { get; set; }
        public string FechaFn { get; set; }
    }
}
