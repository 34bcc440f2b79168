namespace ValvaFen.Vistas
{
    /// <summary>
    /// The tab "Adelante" of CredenciaUISTab: the same credential as CredencialPage.
    /// </summary>
    public class CredencialFrontUis : CredencialPage
    {
    }
}
