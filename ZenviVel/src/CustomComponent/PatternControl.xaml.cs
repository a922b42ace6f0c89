/*
 * Shows a rectangle, PatternRect, whose area is PatternSize times the control's area, unless
 * IsUniformity makes it stretch to fill. Coercion keeps PatternSize between 0.1 and 1.0. The same
 * width and height formula runs in the PatternSize change callback, the IsUniformity change
 * callback and the SizeChanged handler, because the result depends on ActualWidth and ActualHeight
 * as well as on the property values.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace ZenviVel.CustomComponent
{
	/// <summary>
	/// PatternControl.xaml에 대한 상호 작용 논리
	/// </summary>
	public partial class PatternControl : UserControl
	{
		/// <summary>
		/// The default of 0.1 is also the coercion's lower bound, so the smallest rectangle spans
		/// about 32 percent of each side.
		/// </summary>
		public static readonly DependencyProperty PatternSizeProperty =
			DependencyProperty.Register("PatternSize", typeof(double), typeof(PatternControl),
				new FrameworkPropertyMetadata(0.1, OnCurrentPatternSizePropertyChanged, OnCoercePatternSizeProperty));

		/// <summary>
		/// This registration sets a change callback, so changing IsUniformity resizes the
		/// rectangle.
		/// </summary>
		public static readonly DependencyProperty IsUniformityProperty =
			DependencyProperty.Register("IsUniformity", typeof(bool), typeof(PatternControl),
				new FrameworkPropertyMetadata(false, OnCurrentIsUniformityePropertyChanged));

		public PatternControl()
		{
			InitializeComponent();

			DataContext = this;

			this.Background = new SolidColorBrush(Colors.Gray);
			this.Foreground = new SolidColorBrush(Colors.Black);
		}

		public double PatternSize
		{
			get { return (double)GetValue(PatternSizeProperty); }
			set { SetValue(PatternSizeProperty, value); }
		}

		public bool IsUniformity
		{
			get { return (bool)GetValue(IsUniformityProperty); }
			set { SetValue(IsUniformityProperty, value); }
		}

		private static void OnCurrentPatternSizePropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
		{
			if (source is PatternControl me && !me.IsUniformity)
			{
				// Each side is scaled by the square root so the area ratio equals PatternSize:
				// with 0.25 and a 400 by 200 control, both factors are 0.5, giving 200 by 100.
				var width = me.ActualWidth * Math.Sqrt((double)e.NewValue);
				var height = me.ActualHeight * Math.Sqrt((double)e.NewValue);


				me.PatternRect.Width = width;
				me.PatternRect.Height = height;
			}
		}

		private static object OnCoercePatternSizeProperty(DependencyObject sender, object data)
		{
			// Out-of-range values are clamped before storage, so 2.0 becomes 1.0 and 0 becomes
			// 0.1; the change callback then sees the clamped value.
			data = Math.Min(Math.Max((double)data, 0.1), 1.0);
			return data;
		}

		private static void OnCurrentIsUniformityePropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
		{
			if (source is PatternControl me)
			{
				if ((bool)e.NewValue == true)
				{
					me.PatternRect.HorizontalAlignment = HorizontalAlignment.Stretch;
					me.PatternRect.VerticalAlignment = VerticalAlignment.Stretch;
					// NaN width and height mean automatic size, so with Stretch alignment the
					// rectangle fills the control.
					me.PatternRect.Width = double.NaN;
					me.PatternRect.Height = double.NaN;
				}
				else
				{
					me.PatternRect.HorizontalAlignment = HorizontalAlignment.Center;
					me.PatternRect.VerticalAlignment = VerticalAlignment.Center;

					var width = me.ActualWidth * Math.Sqrt(me.PatternSize);
					var height = me.ActualHeight * Math.Sqrt(me.PatternSize);


					me.PatternRect.Width = width;
					me.PatternRect.Height = height;
				}
			}
		}

		/// <summary>
		/// Recomputes the rectangle on every resize, since the sizes depend on ActualWidth and
		/// ActualHeight; like the property callback this is skipped while IsUniformity is true.
		/// </summary>
		private void PatternControl_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			if (this.IsUniformity) return;
			var width = this.ActualWidth * Math.Sqrt(this.PatternSize);
			var height = this.ActualHeight * Math.Sqrt(this.PatternSize);

			this.PatternRect.Width = width;
			this.PatternRect.Height = height;
		}
	}
}
