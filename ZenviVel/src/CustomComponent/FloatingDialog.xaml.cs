/*
 * A self-hiding notice control: ShowFloatingDialog makes it visible and restarts a shared
 * ten-second DispatcherTimer whose tick collapses it, while the close button stops the timer and
 * collapses it at once.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace ZenviVel.CustomComponent
{
	/// <summary>
	/// FloatingDialog.xaml에 대한 상호 작용 논리
	/// </summary>
	public partial class FloatingDialog : UserControl
	{
		public FloatingDialog()
		{
			InitializeComponent();
			// Makes bindings in the control's markup that have no explicit source resolve against
			// this control's own properties, such as Text.
			DataContext = this;

			mTimer = new DispatcherTimer();
			mTimer.Interval = TimeSpan.FromSeconds(10);

			mTimer.Tick += MTimer_Tick1; ;
		}

		private void MTimer_Tick1(object sender, EventArgs e)
		{
			this.Visibility = Visibility.Collapsed;
		}

		public String Text
		{
			get { return (string)GetValue(TextProperty); }
			set { SetValue(TextProperty, value); }
		}

		// Using a DependencyProperty as the backing store for Text.  This enables animation, styling, binding, etc...
		private static readonly DependencyProperty TextProperty =
				DependencyProperty.Register("Text", typeof(String), typeof(FloatingDialog), new PropertyMetadata("", null));

		private void CloseButton_Click(object sender, RoutedEventArgs e)
		{
			mTimer.Stop();
			this.Visibility = Visibility.Collapsed;
		}

		DispatcherTimer mTimer;

		public void ShowFloatingDialog()
		{
			this.Visibility = Visibility.Visible;
			// Stopping before starting resets the countdown, so a second call within ten seconds
			// keeps the control open a full ten seconds from that call.
			mTimer.Stop();
			mTimer.Start();
		}
	}
}
