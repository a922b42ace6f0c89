/*
 * Runs the LoadingAnime storyboard from the control's resources only while the control is visible,
 * starting it when IsVisible turns true and stopping it when it turns false.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace ZenviVel.CustomComponent
{
	/// <summary>
	/// LoadingSpin.xaml에 대한 상호 작용 논리
	/// </summary>
	public partial class LoadingSpin : UserControl
	{
        public LoadingSpin()
		{
			InitializeComponent();
		}

        private void Image_Loading_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var storyboard = this.Resources["LoadingAnime"] as Storyboard;
            // If the resource is missing or is not a Storyboard, visibility changes do nothing.
            if (storyboard != null)
            {
                if ((bool)e.NewValue == true)
                {
                    storyboard.Begin();
                }
                else
                {
                    storyboard.Stop();
                }
            }
        }
    }
}
