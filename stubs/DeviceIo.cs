// Stand-in for the device library: the RGB LED controller on the graphics card's I2C bus,
// the hardware sensors and the system messages. No device is driven: register writes are
// kept in memory and read back, and sensor readings come from a table held here.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;

public enum Priority
{
    ComputerResumed
}

public class DeviceMessage
{
    private readonly Priority priority;

    public DeviceMessage(Priority priority)
    {
        this.priority = priority;
    }

    public Priority ci()
    {
        return priority;
    }
}

public static class DeviceIo
{
    public struct LightConfig
    {
        public int ju;
        public int jv;
        public int jw;
        public int jx;
    }

    public enum SensorKind { CpuTemperature, GpuLoad, GpuTemperature, CpuLoad, CpuDieTemperature }

    public enum QueryKind { Tdie }

    /// <summary>
    /// Current reading of each sensor, indexed by the id that es(SensorKind) gives.
    /// </summary>
    public static readonly double[] Readings = { 45, 30, 55, 20, 50 };

    public static readonly MessageHub ep = new MessageHub();

    private static readonly Dictionary<int, List<byte>> registers = new Dictionary<int, List<byte>>();

    /// <summary>
    /// Writes the bytes to a controller register.
    /// </summary>
    public static bool es(LightConfig device, int register, List<byte> data)
    {
        registers[register] = new List<byte>(data);
        return true;
    }

    /// <summary>
    /// Reads count bytes; register r + 128 reads back what was last written to register r,
    /// zeros where nothing was written.
    /// </summary>
    public static bool es(LightConfig device, int register, int count, out List<byte> values)
    {
        List<byte> written;
        registers.TryGetValue(register - 128, out written);
        values = new List<byte>();
        for (int i = 0; i < count; i++)
            values.Add(written != null && i < written.Count ? written[i] : (byte)0);
        return true;
    }

    public static int es(SensorKind kind)
    {
        return (int)kind;
    }

    public static double es(uint sensor, int timeout)
    {
        return Readings[sensor];
    }

    /// <summary>
    /// Gives the die temperature limit in degrees.
    /// </summary>
    public static string es(QueryKind query, bool x)
    {
        return "95";
    }

    public class MessageHub
    {
        private readonly List<Delegate> handlers = new List<Delegate>();

        public MessageHub()
        {
            SystemEvents.PowerModeChanged += (sender, e) =>
            {
                if (e.Mode == PowerModes.Resume)
                    Publish(new DeviceMessage(Priority.ComputerResumed));
            };
        }

        public void cf<T>(Action<T> handler)
        {
            handlers.Add(handler);
        }

        private void Publish<T>(T message)
        {
            foreach (var handler in handlers.OfType<Action<T>>().ToList())
                handler(message);
        }
    }
}
