/*
 * Extends Button with dependency properties for an icon (its image, its width and height, and an
 * IconPosition that defaults to None) and two flags, IsLocked and IsNotified. The class holds no
 * logic of its own that reads these values. They exist so that markup can set, bind, style or
 * trigger on them in the same way as the built-in Button properties.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZenviVel.CustomComponent
{
    public class EnhancedButton : Button
    {
        /// <summary>
        /// Defaults to ButtonIconPosition.None, so a button shows no icon layout until a position
        /// is given.
        /// </summary>
        public static readonly DependencyProperty IconPositionProperty =
                                  DependencyProperty.Register("IconPosition", typeof(ButtonIconPosition),
                                      typeof(EnhancedButton), new PropertyMetadata(ButtonIconPosition.None));
        public ButtonIconPosition IconPosition
        {
            get { return (ButtonIconPosition)GetValue(IconPositionProperty); }
            set { SetValue(IconPositionProperty, value); }
        }

        /// <summary>
        /// Null by default, so the button has no image until a source is set.
        /// </summary>
        public static readonly DependencyProperty IconSourceProperty =
                                  DependencyProperty.Register("IconSource", typeof(System.Windows.Media.ImageSource),
                                      typeof(EnhancedButton), new PropertyMetadata(null));

        public System.Windows.Media.ImageSource IconSource
        {
            get { return (System.Windows.Media.ImageSource)GetValue(IconSourceProperty); }
            set { SetValue(IconSourceProperty, value); }
        }

        public static readonly DependencyProperty IsLockedProperty =
                          DependencyProperty.Register("IsLocked", typeof(bool),
                              typeof(EnhancedButton), new PropertyMetadata(false));

        public bool IsLocked
        {
            get { return (bool)GetValue(IsLockedProperty); }
            set { SetValue(IsLockedProperty, value); }
        }

        /// <summary>
        /// IconWidth and IconHeight are separate properties, each defaulting to 24, so changing one
        /// does not scale the other.
        /// </summary>
        public static readonly DependencyProperty IconWidthProperty =
                          DependencyProperty.Register("IconWidth", typeof(double),
                              typeof(EnhancedButton), new PropertyMetadata((double)24));
        public double IconWidth
        {
            get { return (double)GetValue(IconWidthProperty); }
            set { SetValue(IconWidthProperty, value); }
        }

        public static readonly DependencyProperty IconHeightProperty =
                          DependencyProperty.Register("IconHeight", typeof(double),
                              typeof(EnhancedButton), new PropertyMetadata((double)24));
        public double IconHeight
        {
            get { return (double)GetValue(IconHeightProperty); }
            set { SetValue(IconHeightProperty, value); }
        }

        public static readonly DependencyProperty IsNotifiedProperty =
                  DependencyProperty.Register("IsNotified", typeof(bool),
                      typeof(EnhancedButton), new PropertyMetadata(false));

        public bool IsNotified
        {
            get { return (bool)GetValue(IsNotifiedProperty); }
            set { SetValue(IsNotifiedProperty, value); }
        }

        /// <summary>
        /// Empty constructor; all the defaults come from the property metadata above.
        /// </summary>
        public EnhancedButton()
        { 
        }

 

    }
}
