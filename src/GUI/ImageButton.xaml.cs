/*
 * A user control that registers a string dependency property for its image path, defaulting to
 * Text7, and forwards Click subscriptions to the inner PrimaryButton, so handlers added to the
 * control run when that button is clicked.
 */
using System.Windows;
using System.Windows.Controls;
using Resources;

namespace GUI
{
    public partial class ImageButton : UserControl
    {
        public static readonly DependencyProperty ImagePathProperty =
           DependencyProperty.Register(EncodedStrings.Text40(), typeof(string),
           typeof(ImageButton), new PropertyMetadata(EncodedStrings.Text7()));

        public string ImagePath
        {
            get { return (string)GetValue(ImagePathProperty); }
            set { SetValue(ImagePathProperty, value); }
        }

        public event RoutedEventHandler Click
        {
            add { PrimaryButton.Click += value; }
            remove { PrimaryButton.Click -= value; }
        }

        public ImageButton()
        {
            InitializeComponent();
        }
    }
}
