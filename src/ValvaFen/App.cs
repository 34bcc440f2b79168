using Xamarin.Forms;

namespace ValvaFen
{
    /// <summary>
    /// The app's start: the platform creates it and shows its MainPage, the login page.
    /// </summary>
    public class App : Application
    {
        public App()
        {
            MainPage = new MainPage();
        }
    }
}
