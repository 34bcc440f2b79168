namespace ValvaFen
{
    public partial class MainPage
    {
    }
}
