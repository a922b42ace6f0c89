/*
 * Shows the static About page; the code only loads its XAML-defined content.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZenviVel.ZenviVelApp.Pages
{
    /// <summary>
    /// ProArtAboutPage.xaml 的交互逻辑
    /// </summary>
    public partial class ProArtAboutPage : Page
    {
        public ProArtAboutPage()
        {
            InitializeComponent();

        }

    }
}
