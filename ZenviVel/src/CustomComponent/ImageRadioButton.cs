/*
 * A RadioButton that carries extra bindable settings (two images, a caption and an image size) as
 * dependency properties, so a style or template can bind to them; the class itself only stores the
 * values and adds no behavior.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;

namespace ZenviVel.CustomComponent
{
	class ImageRadioButton : RadioButton
	{
		public static readonly DependencyProperty MarkImageProperty =
						DependencyProperty.Register("MarkImage", typeof(ImageSource), typeof(ImageRadioButton), new PropertyMetadata(null));

		public static readonly DependencyProperty MarkCheckedImageProperty =
						DependencyProperty.Register("MarkCheckedImage", typeof(ImageSource), typeof(ImageRadioButton), new PropertyMetadata(null));

		/// <summary>
		/// Text defaults to an empty string rather than null.
		/// </summary>
		public static readonly DependencyProperty TextProperty =
						DependencyProperty.Register("Text", typeof(string), typeof(ImageRadioButton), new PropertyMetadata(string.Empty));


		/// <summary>
		/// Width and height default to double.NaN, the value FrameworkElement.Width and Height use
		/// for automatic sizing, so an image bound to them sizes itself unless a number is set.
		/// </summary>
		public static readonly DependencyProperty ImageWidthProperty =
						DependencyProperty.Register("ImageWidth", typeof(double), typeof(ImageRadioButton), new PropertyMetadata(double.NaN));

		public static readonly DependencyProperty ImageHeightProperty =
						DependencyProperty.Register("ImageHeight", typeof(double), typeof(ImageRadioButton), new PropertyMetadata(double.NaN));

		public ImageRadioButton() : base()
		{
			// The constructor writes null as a local value for both images, which equals their
			// registered default.
			this.MarkImage = null;
			this.MarkCheckedImage = null;
		}
		public ImageSource MarkImage
		{
			get { return (ImageSource)GetValue(MarkImageProperty); }
			set { SetValue(MarkImageProperty, value); }
		}

		public ImageSource MarkCheckedImage
		{
			get { return (ImageSource)GetValue(MarkCheckedImageProperty); }
			set { SetValue(MarkCheckedImageProperty, value); }
		}

		public string Text
		{
			get { return (string)GetValue(TextProperty); }
			set { SetValue(TextProperty, value); }
		}

		public double ImageWidth
		{
			get { return (double)GetValue(ImageWidthProperty); }
			set { SetValue(ImageWidthProperty, value); }
		}

		public double ImageHeight
		{
			get { return (double)GetValue(ImageHeightProperty); }
			set { SetValue(ImageHeightProperty, value); }
		}
	}
}
