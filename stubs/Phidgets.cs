// Stand-ins for the Phidgets devices (interface kit, servo, RFID reader, text LCD), which can't be had
// here. Each lives in the shared dictionary that the ConnectionManager of its container names, under
// /InterfaceKit, /Servo, /RFID or /TextLCD: it is attached while PREFIX/Attached holds true, reads
// sensors and tags that another client writes there, and writes its outputs, motors and display there.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Net.Sockets;
using GroupLab.GTNetworking;

namespace GroupLab.SharedPhidgets
{
    public class ConnectionManager : Component
    {
        private SharedDictionary dictionary;

        public ConnectionManager(IContainer container)
        {
            container.Add(this);
        }

        public string SharedDictionaryURL { get; set; }

        // Opened on first use; with no server it stays closed and no device is attached.
        internal SharedDictionary Dictionary
        {
            get
            {
                if (dictionary == null)
                {
                    dictionary = new SharedDictionary { Url = SharedDictionaryURL };
                    try
                    {
                        dictionary.Open();
                    }
                    catch (SocketException)
                    {
                    }
                }
                return dictionary;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && dictionary != null)
                dictionary.Close();
            base.Dispose(disposing);
        }
    }

    public abstract class SharedPhidget : Component
    {
        private readonly string prefix;
        private SharedDictionary dictionary;

        protected SharedPhidget(IContainer container, string prefix)
        {
            container.Add(this);
            this.prefix = prefix;
        }

        public bool AutoAttach { get; set; }
        public object PhidgetDevice { get; set; }

        public bool Attached
        {
            get { return Dictionary[prefix + "/Attached"] as bool? == true; }
        }

        private SharedDictionary Dictionary
        {
            get
            {
                if (dictionary == null)
                    foreach (IComponent component in Container.Components)
                        if (component is ConnectionManager)
                        {
                            dictionary = ((ConnectionManager)component).Dictionary;
                            dictionary.Changed += (key, value) =>
                            {
                                if (key.StartsWith(prefix + "/"))
                                    OnWrite(key.Substring(prefix.Length), value);
                            };
                        }
                return dictionary;
            }
        }

        protected void Write(string key, object value)
        {
            Dictionary[prefix + key] = value;
        }

        // A write of PREFIX + key by another client.
        protected virtual void OnWrite(string key, object value)
        {
        }
    }

    public class Channels<T>
    {
        private readonly Dictionary<int, T> channels = new Dictionary<int, T>();
        private readonly Func<int, T> make;

        internal Channels(Func<int, T> make)
        {
            this.make = make;
        }

        public T this[int index]
        {
            get
            {
                T channel;
                if (!channels.TryGetValue(index, out channel))
                    channels[index] = channel = make(index);
                return channel;
            }
        }
    }

    public delegate void IndexSensorChangeEventHandler(object sender, IndexSensorChangeEventArgs e);

    public class IndexSensorChangeEventArgs : EventArgs
    {
        public IndexSensorChangeEventArgs(int index, int value)
        {
            Index = index;
            Value = value;
        }

        public int Index { get; private set; }
        public int Value { get; private set; }
    }

    public class InterfaceKit : SharedPhidget
    {
        public InterfaceKit(IContainer container) : base(container, "/InterfaceKit")
        {
            FilterSerialNumbers = new List<int>();
            Outputs = new Channels<Output>(index => new Output(this, index));
        }

        public List<int> FilterSerialNumbers { get; private set; }
        public Channels<Output> Outputs { get; private set; }
        public event IndexSensorChangeEventHandler SensorChange;

        protected override void OnWrite(string key, object value)
        {
            if (key.StartsWith("/Sensors/") && value is int && SensorChange != null)
                SensorChange(this, new IndexSensorChangeEventArgs(int.Parse(key.Substring(9)), (int)value));
        }

        public class Output
        {
            private readonly InterfaceKit kit;
            private readonly int index;
            private bool state;

            internal Output(InterfaceKit kit, int index)
            {
                this.kit = kit;
                this.index = index;
            }

            public bool State
            {
                get { return state; }
                set
                {
                    state = value;
                    kit.Write("/Outputs/" + index, value);
                }
            }
        }
    }

    public class Servo : SharedPhidget
    {
        public Servo(IContainer container) : base(container, "/Servo")
        {
            Motors = new Channels<Motor>(index => new Motor(this, index));
        }

        public Channels<Motor> Motors { get; private set; }

        public class Motor
        {
            private readonly Servo servo;
            private readonly int index;
            private float position;

            internal Motor(Servo servo, int index)
            {
                this.servo = servo;
                this.index = index;
            }

            public float Position
            {
                get { return position; }
                set
                {
                    position = value;
                    servo.Write("/Motors/" + index + "/Position", value);
                }
            }
        }
    }

    public delegate void RFIDTagEventHandler(object sender, RFIDTagEventArgs e);

    public class RFIDTagEventArgs : EventArgs
    {
        public RFIDTagEventArgs(string tag)
        {
            Tag = tag;
        }

        public string Tag { get; private set; }
    }

    public class RFID : SharedPhidget
    {
        public RFID(IContainer container) : base(container, "/RFID")
        {
        }

        public float DelayTime { get; set; }
        public bool UseDelayTime { get; set; }
        public event RFIDTagEventHandler Tag;

        protected override void OnWrite(string key, object value)
        {
            if (key == "/Tag" && Tag != null)
                Tag(this, new RFIDTagEventArgs(value.ToString()));
        }
    }

    public class TextLCD : SharedPhidget
    {
        private string display;

        public TextLCD(IContainer container) : base(container, "/TextLCD")
        {
            FilterSerialNumbers = new List<int>();
        }

        /// <summary>
        /// Backlight and CursorBlink are only stored in this stub and nothing is written to the
        /// dictionary, whereas on a real Phidgets TextLCD setting them switches the display's
        /// backlight and cursor blinking.
        /// </summary>
        public bool Backlight { get; set; }
        public bool CursorBlink { get; set; }
        public List<int> FilterSerialNumbers { get; private set; }

        public string Display
        {
            get { return display; }
            set
            {
                display = value;
                Write("/Display", value);
            }
        }
    }
}
