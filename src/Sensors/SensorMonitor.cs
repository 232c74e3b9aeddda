/*
 * Drives the lights as a bar graph from one chosen reading. The constructor matches the option
 * string and sets a source (a performance counter or a DeviceIo sensor index), a unit, and whether
 * readings scale to a running peak. A 2.5-second dispatcher timer then calls OnPollTick, which
 * reads the source, shows the value on the window's status label, converts it to a 0–100 level and
 * passes a fraction to SendLevel. Dispose must be called to stop the timer before the monitor is
 * replaced.
 */
using System;
using System.Collections.Generic;
using Resources;

namespace Sensors
{
    /// <summary>
    /// An option that matches no branch leaves counter null and deviceSensor at -1. On every tick
    /// OnPollTick then shows Text36 and turns all lights off.
    /// </summary>
    public class SensorMonitor : IDisposable
    {
        public SensorMonitor(string option, GUI.MainWindow window)
        {
            this.window = window;

            this.option = option;

            window.StatusLabel.Content = EncodedStrings.Text12();

            if (option == EncodedStrings.Text13())
            {
                counter = new System.Diagnostics.PerformanceCounter(EncodedStrings.Text14(), EncodedStrings.Text15(), EncodedStrings.Text16());
                unit = EncodedStrings.Text9();
            }

            if (option == EncodedStrings.Text17())
            {
                deviceSensor = DeviceIo.es(DeviceIo.SensorKind.CpuTemperature);
                peak = 90;
                scaleToPeak = true;
                unit = EncodedStrings.Text18();
            }

            if (option == EncodedStrings.Text19())
            {
                counter = new System.Diagnostics.PerformanceCounter(EncodedStrings.Text20(), EncodedStrings.Text21(), EncodedStrings.Text7());
                unit = EncodedStrings.Text9();
            }

            if (option == EncodedStrings.Text22())
            {
                deviceSensor = DeviceIo.es(DeviceIo.SensorKind.GpuLoad);
                unit = EncodedStrings.Text9();
            }

            if (option == EncodedStrings.Text23())
            {
                deviceSensor = DeviceIo.es(DeviceIo.SensorKind.GpuTemperature);
                peak = 90;
                scaleToPeak = true;
                unit = EncodedStrings.Text18();
            }

            if (option == EncodedStrings.Text24())
            {
                deviceSensor = DeviceIo.es(DeviceIo.SensorKind.CpuLoad);
                unit = EncodedStrings.Text9();
            }

            if (option == EncodedStrings.Text25())
            {
                deviceSensor = DeviceIo.es(DeviceIo.SensorKind.CpuDieTemperature);
                // double.Parse throws when the returned text is not a number, which fails the
                // constructor.
                peak = double.Parse(DeviceIo.es(DeviceIo.QueryKind.Tdie, false));
                unit = EncodedStrings.Text26();
            }

            if (option == EncodedStrings.Text27())
            {
                var proCat = new System.Diagnostics.PerformanceCounterCategory(EncodedStrings.Text28());
                // Uses the category's first instance. If the category has none, the indexing
                // throws.
                var instance = proCat.GetInstanceNames()[0];
                counter = new System.Diagnostics.PerformanceCounter(EncodedStrings.Text29(), EncodedStrings.Text30(), instance);
                // A peak of 0 makes the first reading become the peak, so it maps to 100 percent.
                peak = 0;
                scaleToPeak = true;
                unit = EncodedStrings.Text31();
            }

            if (option == EncodedStrings.Text32())
            {
                counter = new System.Diagnostics.PerformanceCounter(EncodedStrings.Text33(), EncodedStrings.Text34(), EncodedStrings.Text16());
                peak = 0;
                scaleToPeak = true;
                unit = EncodedStrings.Text35();
            }

            timer = new System.Windows.Threading.DispatcherTimer();
            timer.Tick += new EventHandler(OnPollTick);
            timer.Interval = TimeSpan.FromMilliseconds(2500);
            timer.Start();

            // Polls once right away so the status and lights update without waiting for the first
            // tick.
            OnPollTick(null, null);
        }

        /// <summary>
        /// Dispose stops the timer and releases the counter.
        /// </summary>
        public void Dispose()
        {
            timer.Stop();
            if (counter != null)
                counter.Dispose();
        }

        public void OnPollTick(object sender, EventArgs e)
        {
            double reading = 0;

            if (counter == null && deviceSensor == -1)
            {
                // cannot get a value from that option, turn the lights off
                window.StatusLabel.Content = EncodedStrings.Text36();
                SendLevel(0);
                return;
            }

            // When both sources are set, the device sensor reading replaces the counter reading.
            if (counter != null)
                reading = counter.NextValue();
            if (deviceSensor != -1)
                reading = DeviceIo.es((uint)deviceSensor, 1500);

            // Divides once for Text27 and twice for Text32; for example, 3,145,728 becomes 3 under
            // the second rule.
            if (option == EncodedStrings.Text27())
                reading = reading / 1024;

            if (option == EncodedStrings.Text32())
                reading = reading / 1024 / 1024;

            window.StatusLabel.Content = string.Format(EncodedStrings.Text37(), reading, unit);

            // The peak only grows, so scaled output never exceeds 100. With a peak of 90, a
            // reading of 45 gives 50, and a reading of 120 raises the peak and gives 100.
            if (scaleToPeak)
            {
                if (reading > peak)
                    peak = reading;

                reading = peak > 0 ? 100 / peak * reading : 0;
            }
            else
            {
                // Unscaled readings are capped at 100 so SendLevel never gets a fraction above 1.
                if (reading > 100)
                    reading = 100;
            }

            // send our command to the device
            SendLevel(0.01 * reading);
        }

        /// <summary>
        /// Writes lights 2 through 12, one call each. The first litCount get red {0xFF, 0, 0} and
        /// the rest get black. A fraction of 0 turns all lights off. The loop stops at the first
        /// write that returns false, leaving later lights unchanged.
        /// </summary>
        private void SendLevel(double fraction)
        {
            if (fraction > 1)
                throw new Exception(EncodedStrings.Text38());

            List<byte> color = new List<byte> { 0xFF, 0, 0 };

            int lightCount = 11;

            // The fraction in 0..1 sets how many of the 11 lights stay lit; 0.5 gives
            // Math.Round(5.5), which is 6 under banker's rounding, so lights 0 to 5 are lit.
            double litCount = Math.Round(lightCount * fraction);

            for (byte i = 0; i < lightCount; i++)
            {
                byte light = (byte)(i + 2);

                // litCount is fixed, so once i reaches it, every later light also gets black.
                if (i >= litCount)
                {
                    // once we've got our color, reset list
                    color = new List<byte> { 0, 0, 0 };
                }

                if (!(DeviceIo.es(GUI.MainWindow.LightState, light, color)))
                {
                    break;
                }
            }
        }

        private GUI.MainWindow window;

        private System.Diagnostics.PerformanceCounter counter;

        /// <summary>
        /// -1 means no DeviceIo sensor was chosen. Any other value is passed to DeviceIo.es each
        /// tick.
        /// </summary>
        private int deviceSensor = -1;

        private string unit;

        private bool scaleToPeak;

        private double peak;

        private System.Windows.Threading.DispatcherTimer timer;

        private string option;
    }
}
