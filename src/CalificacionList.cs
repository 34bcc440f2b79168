/*
 * Holds a single settable text value with no logic or validation.
 */
namespace ValvaFen.Vistas
{
    public class CalificacionList
    {
        /// <summary>
        /// Stays null until assigned.
        /// </summary>
        public string ValorText { get; set; }
    }
}
