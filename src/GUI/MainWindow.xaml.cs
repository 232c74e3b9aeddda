/*
 * Code-behind for a light-settings window. Refresh reads the current mode, speed, brightness and
 * colour through DeviceIo.es with the shared LightState and fills the controls, and
 * ButtonApply_Click writes the chosen values back the same way. Colour stays in sync across an
 * image picker, a hex box and three decimal boxes, and every edit passes through the hex box into
 * SelectedColor. Radio_Checked shows only the panels a mode uses and owns the SensorMonitor: it
 * creates one when sensor mode is chosen and disposes it otherwise. Refresh also runs whenever a
 * DeviceMessage reports that the computer resumed.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Resources;
using Sensors;

namespace GUI
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Shared with SensorMonitor, which passes the same value to its own DeviceIo.es calls. It
        /// is set once by the static constructor at the end of the class.
        /// </summary>
        public static DeviceIo.LightConfig LightState;

        /// <summary>
        /// Non-null only while sensor mode is selected. Refresh and Radio_Checked test it to tell
        /// sensor mode apart from plain mode 1.
        /// </summary>
        private SensorMonitor sensorMonitor;

        /// <summary>
        /// The getter casts the preview fill to SolidColorBrush, which holds as long as the fill is
        /// only assigned through this setter.
        /// </summary>
        public Color SelectedColor
        {
            get { return ((SolidColorBrush)ColorPreview.Fill).Color; }
            set { ColorPreview.Fill = new SolidColorBrush(value); }
        }

        public MainWindow()
        {
            InitializeComponent();
            PreviewKeyDown += HandleEsc;
            MouseLeftButtonDown += HandleDrag;
            Thread.Sleep(1000);
            // Registers a handler with DeviceIo.ep.cf. Whenever that handler receives a
            // DeviceMessage whose ci() equals Priority.ComputerResumed, the controls are reloaded
            // from the device.
            DeviceIo.ep.cf<DeviceMessage>((DeviceMessage m) =>
            {
                if (m.ci() == Priority.ComputerResumed)
                    Refresh();
            });
        }

        private void HandleEsc(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
                Close();
        }

        private void HandleDrag(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void ButtonClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void ButtonMinimize_Click(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// Makes two reads, 129 and then 130, each expecting three bytes. A failed read returns at
        /// once, so if the second one fails, the mode controls are updated but the colour box keeps
        /// its old text.
        /// </summary>
        private void Refresh()
        {
            List<byte> values;
            if (!DeviceIo.es(LightState, 129, 3, out values))
                return;

            ModeRadio0.IsChecked = values[0] == 0;
            // Apply sends sensor mode as mode 1. A stored 1 with a live monitor therefore checks
            // SensorModeRadio instead of ModeRadio1.
            ModeRadio1.IsChecked = values[0] == 1 && sensorMonitor == null;
            ModeRadio2.IsChecked = values[0] == 2;
            ModeRadio3.IsChecked = values[0] == 3;
            ModeRadio4.IsChecked = values[0] == 4;
            ModeRadio5.IsChecked = values[0] == 5;
            ModeRadio6.IsChecked = values[0] == 6;
            ModeRadio7.IsChecked = values[0] == 7;
            ModeRadio8.IsChecked = values[0] == 8;
            ModeRadio9.IsChecked = values[0] == 9;
            SensorModeRadio.IsChecked = sensorMonitor != null;
            SpeedSlider.Value = values[1];
            // Brightness is stored inverted. With a Maximum of 10, for example, a stored 3 puts
            // the slider at 7. Apply subtracts from Maximum again, so the two conversions cancel
            // out.
            BrightnessSlider.Value = BrightnessSlider.Maximum - values[2];

            if (!DeviceIo.es(LightState, 130, 3, out values))
                return;

            // Packs the three bytes as red, green, blue: {0x12, 0x34, 0x56} becomes 0x123456
            // before it is formatted with Text42.
            int color = values[2] | values[1] << 8 | values[0] << 16;
            HexColorBox.Text = color.ToString(EncodedStrings.Text42());
        }

        /// <summary>
        /// Later radio checks override earlier ones, and sensor mode maps to 1. If the first write
        /// fails, nothing else is sent. Modes 7 and 8 send the colour with code 15 and stop.
        /// Otherwise the colour goes out only while the picker is visible: code 14 first, then code
        /// 2 only if 14 succeeded.
        /// </summary>
        private void ButtonApply_Click(object sender, RoutedEventArgs e)
        {
            byte mode = 0;
            if (ModeRadio0.IsChecked == true) mode = 0;
            if (ModeRadio1.IsChecked == true) mode = 1;
            if (ModeRadio2.IsChecked == true) mode = 2;
            if (ModeRadio3.IsChecked == true) mode = 3;
            if (ModeRadio4.IsChecked == true) mode = 4;
            if (ModeRadio5.IsChecked == true) mode = 5;
            if (ModeRadio6.IsChecked == true) mode = 6;
            if (ModeRadio7.IsChecked == true) mode = 7;
            if (ModeRadio8.IsChecked == true) mode = 8;
            if (ModeRadio9.IsChecked == true) mode = 9;
            if (SensorModeRadio.IsChecked == true) mode = 1;

            if (!DeviceIo.es(LightState, 1, new List<byte> { mode, (byte)SpeedSlider.Value, (byte)(BrightnessSlider.Maximum - BrightnessSlider.Value) }))
                return;

            if (mode == 7 || mode == 8)
            {
                DeviceIo.es(LightState, 15, new List<byte> { SelectedColor.R, SelectedColor.G, SelectedColor.B });
                return;
            }

            if (ColorPickerCanvas.IsVisible)
            {
                if (!DeviceIo.es(LightState, 14, new List<byte> { SelectedColor.R, SelectedColor.G, SelectedColor.B }))
                    return;

                DeviceIo.es(LightState, 2, new List<byte> { SelectedColor.R, SelectedColor.G, SelectedColor.B });
            }
        }

        /// <summary>
        /// Renders the image into a 96-dpi bitmap and crops the single pixel under the mouse. A
        /// rectangle outside the bitmap makes CroppedBitmap throw ArgumentException, which ends the
        /// pick. The bytes are read in blue, green, red, alpha order, so index 2 is red. Black and
        /// a colour whose text matches Text43 are ignored. The result goes into the hex box, whose
        /// TextChanged handler sets SelectedColor and the decimal boxes.
        /// </summary>
        private void CustomColor_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var image = sender as Image;
            Point position = Mouse.GetPosition(image);

            var snapshot = new RenderTargetBitmap((int)image.ActualWidth, (int)image.ActualHeight, 96, 96, PixelFormats.Default);
            snapshot.Render(image);

            if (position.X > snapshot.PixelWidth || position.Y > snapshot.PixelHeight)
                return;

            CroppedBitmap pixel;
            try
            {
                pixel = new CroppedBitmap(snapshot, new Int32Rect((int)position.X, (int)position.Y, 1, 1));
            }
            catch (ArgumentException)
            {
                return;
            }

            var bgra = new byte[4];
            pixel.CopyPixels(bgra, 4, 0);
            Color picked = Color.FromArgb(255, bgra[2], bgra[1], bgra[0]);

            if (picked == Colors.Black || picked.ToString() == EncodedStrings.Text43())
                return;

            HexColorBox.Text = picked.ToString().Replace(EncodedStrings.Text44(), EncodedStrings.Text7());
            // e is null when the call comes from CustomColor_MouseMove.
            if (e != null)
                e.Handled = true;
        }

        /// <summary>
        /// Skips events raised while the XAML is still loading, before every named box exists. Each
        /// value is masked to one byte, so 300 becomes 44 and -1 becomes 255. Text that won't parse
        /// leaves the hex box unchanged.
        /// </summary>
        private void TextBoxRGBSingle_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!IsInitialized)
                return;

            try
            {
                HexColorBox.Text = (int.Parse(RedBox.Text) & 255).ToString(EncodedStrings.Text45())
                    + (int.Parse(GreenBox.Text) & 255).ToString(EncodedStrings.Text45())
                    + (int.Parse(BlueBox.Text) & 255).ToString(EncodedStrings.Text45());
            }
            catch (FormatException)
            {
            }
            catch (OverflowException)
            {
            }
        }

        private void TextBoxRGB_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!IsInitialized)
                return;

            // Any parse failure below leaves the colour black, so invalid hex text never keeps a
            // stale colour.
            SelectedColor = Colors.Black;
            try
            {
                SelectedColor = (Color)ColorConverter.ConvertFromString(EncodedStrings.Text46() + HexColorBox.Text);
            }
            catch (Exception)
            {
            }

            // The handler is detached while each box is written. Otherwise every write would
            // rebuild the hex text, re-entering this method in a loop.
            RedBox.TextChanged -= TextBoxRGBSingle_TextChanged;
            RedBox.Text = SelectedColor.R.ToString();
            RedBox.TextChanged += TextBoxRGBSingle_TextChanged;

            GreenBox.TextChanged -= TextBoxRGBSingle_TextChanged;
            GreenBox.Text = SelectedColor.G.ToString();
            GreenBox.TextChanged += TextBoxRGBSingle_TextChanged;

            BlueBox.TextChanged -= TextBoxRGBSingle_TextChanged;
            BlueBox.Text = SelectedColor.B.ToString();
            BlueBox.TextChanged += TextBoxRGBSingle_TextChanged;
        }

        /// <summary>
        /// Also runs from ComboSensor_SelectionChanged, so choosing a new sensor rebuilds the
        /// monitor when sensor mode is checked.
        /// </summary>
        private void Radio_Checked(object sender, RoutedEventArgs e)
        {
            if (!IsInitialized)
                return;

            bool showColorPicker = ModeRadio1.IsChecked == true
                || ModeRadio2.IsChecked == true
                || ModeRadio4.IsChecked == true
                || ModeRadio5.IsChecked == true
                || ModeRadio7.IsChecked == true
                || ModeRadio8.IsChecked == true;
            ColorPickerCanvas.Visibility = showColorPicker ? Visibility.Visible : Visibility.Collapsed;

            bool showBrightness = !(ModeRadio0.IsChecked == true
                || ModeRadio1.IsChecked == true
                || SensorModeRadio.IsChecked == true);
            BrightnessPanel.Visibility = showBrightness ? Visibility.Visible : Visibility.Collapsed;

            bool showSpeed = !(ModeRadio0.IsChecked == true || ModeRadio2.IsChecked == true);
            SpeedPanel.Visibility = showSpeed ? Visibility.Visible : Visibility.Collapsed;

            SensorPanel.Visibility = SensorModeRadio.IsChecked == true ? Visibility.Visible : Visibility.Collapsed;

            if (SensorModeRadio.IsChecked == true)
            {
                // The old monitor is disposed first so its timer stops and only one monitor keeps
                // writing to the lights.
                if (sensorMonitor != null)
                    sensorMonitor.Dispose();

                string option = EncodedStrings.Text7();
                // Without a selected item the option stays Text7, and SensorMonitor then matches
                // none of its sources.
                if (SensorSelector.SelectedItem != null)
                    option = (SensorSelector.SelectedItem as ComboBoxItem).Content.ToString();

                sensorMonitor = new SensorMonitor(option, this);
                return;
            }

            if (sensorMonitor != null)
            {
                sensorMonitor.Dispose();
                sensorMonitor = null;
            }
        }

        private void Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
        }

        private void ComboSensor_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The status text is laid out first, and Radio_Checked is queued at ContextIdle. This
            // way the label can show before the monitor is rebuilt.
            SensorSelector.IsDropDownOpen = false;
            StatusLabel.Content = EncodedStrings.Text47();
            StatusLabel.UpdateLayout();
            Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new Action(() => Radio_Checked(sender, e)));
        }

        /// <summary>
        /// While the left button is held, each move repeats the pick, so dragging across the image
        /// keeps updating the colour.
        /// </summary>
        private void CustomColor_MouseMove(object sender, MouseEventArgs e)
        {
            if (Mouse.LeftButton != MouseButtonState.Pressed)
                return;

            CustomColor_MouseLeftButtonDown(sender, null);
            e.Handled = true;
        }

        /// <summary>
        /// Runs once before any window exists, so LightState is set before the resume handler or
        /// Apply can use it.
        /// </summary>
        static MainWindow()
        {
            LightState = new DeviceIo.LightConfig { ju = 34, jv = 1, jw = 150, jx = 20 };
        }
    }
}
