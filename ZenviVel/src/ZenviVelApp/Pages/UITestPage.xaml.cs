/*
 * Holds only the XAML initialization for a page with no logic of its own.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.IO.Pipes;
using System.Security.Principal;

namespace ZenviVel.ZenviVelApp.Pages
{
    /// <summary>
    /// UITestPage.xaml 的互動邏輯
    /// </summary>
    public partial class UITestPage : System.Windows.Controls.Page
    {
        public UITestPage()
        {
            InitializeComponent();
        }
    }
}
