/*
 * A data row of eight strings and three bools, with no logic. A bool's ToString gives "True" or
 * "False", which is the text CredencialPage compares its flag properties against.
 */
namespace ValvaFen.Modelo
{
    public class SessionValue
    {
        public string Matricula { get; set; }
        public string Nombre { get; set; }
        public string IdCiclo { get; set; }
        public string IdCarrera { get; set; }
        public string NombreCarrera { get; set; }
        public string CicloEscolar { get; set; }
        public string DescripcionCiclo { get; set; }
        public string UrLPath { get; set; }
        public bool IsVisibleFoto { get; set; }
        public bool IsVisibleNombre { get; set; }
        public bool IsCredencialRoja { get; set; }
    }
}
