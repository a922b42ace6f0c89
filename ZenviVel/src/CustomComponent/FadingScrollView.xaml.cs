/*
 * A user control that only loads its markup; there is no code-behind logic.
 */
using System.Windows.Controls;

namespace ZenviVel.CustomComponent
{
    /// <summary>
    /// FadingScrollView.xaml 的互動邏輯
    /// </summary>
    public partial class FadingScrollView : UserControl
    {
        public FadingScrollView()
        {
            InitializeComponent();
        }
    }
}
