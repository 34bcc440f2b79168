/*
 * Shows a side menu that switches the detail area of a master-detail page among a fixed set of
 * pages. The constructor builds the XAML controls, then fills the menu, which also sets the
 * starting detail page. Picking a menu entry closes the side menu and shows that entry's page
 * inside a new navigation page.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValvaFen.Vistas
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MasterCarnet : MasterDetailPage
    {


        public MasterCarnet()
        {
            // This must run before FillMenu, because FillMenu sets ListMenu.ItemsSource and
            // ListMenu is a XAML-declared control that has no value until this call.
            InitializeComponent();
            FillMenu();
        }

        private void ListMenu_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // The cast gives null when the selection is cleared or the item is not a Menu, and
            // then nothing changes.
            var item = e.SelectedItem as Menu;
            if(item != null)
            {
                // Closes the side menu so the newly chosen page is visible.
                IsPresented = false;
                // Each pick wraps the stored page instance in a fresh NavigationPage, so
                // navigation restarts from that page while the same page object is reused.
                Detail = new NavigationPage(item.Page);
            }
        }

        /// <summary>
        /// Holds one menu row: the title, detail text and icon shown in the list, plus the page to
        /// display when the row is picked.
        /// </summary>
        public class Menu
        {
            public string MenuTitle { get; set; }
            public string MenuDetail { get; set; }
            public ImageSource icon { get; set; }
            public Page Page { get; set; }

        }


        public void FillMenu()
        {
            // Sets the detail page shown before any menu entry is picked.
            Detail = new NavigationPage(new Carnet());
            List<Menu> list = new List<Menu>()
            {
                new Menu
                {
                    // Each page is created once, here when the menu is filled, not when it is
                    // picked.
                    Page = new EventosPage("580"),
                    MenuTitle = "Cultural" ,
                    MenuDetail = "",
                    icon = "eventos24.png",
                },

                new Menu
                {
                    Page = new EventosSaludPage(),
                    MenuTitle = "Salud y Bienestar" ,
                    MenuDetail = "",
                    icon = "sport24.png",
                },

                new Menu
                {
                    Page = new SocialPage(),
                    MenuTitle = "Social",
                    MenuDetail = "",
                    icon = "creditos32.png",
                },

                new Menu
                {
                    Page = new EventoAsistenciaPage(),
                    MenuTitle = "Asistencia",
                    MenuDetail = "",
                    icon = "asistencia24.png",
                },

                new Menu
                {
                    Page = new ClubsPage(),
                    MenuTitle = "UniClubs ",
                    MenuDetail = "",
                    icon = "uniclub24.png",
                },

                new Menu
                {
                 
                    Page = new MisEventosPage(),
                    MenuTitle = "Mis Eventos" ,
                    MenuDetail = "",
                    icon = "carrito24.png",
                },

                new Menu
                {
                    Page = new MenuSuccess(),
                    MenuTitle = "Regresar",
                    MenuDetail = "",
                    icon = "atras24.png",
                },




          
              

            };

            // The list shows the entries in the order written above.
            ListMenu.ItemsSource = list;

        }

      
    }

    
   


}
