using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using GroupLab.GTNetworking;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VideoChat.Tests
{
    // Runs the stand-in server for one test, opens the real forms on the test's thread as Program
    // does, and plays the other end and the devices through dictionary clients of its own.
    public abstract class Harness : IDisposable
    {
        private readonly SharedDictionaryServer server = new SharedDictionaryServer();
        private readonly List<Form> forms = new List<Form>();
        private readonly List<SharedDictionary> peers = new List<SharedDictionary>();
        private static readonly BlockingCollection<Action> formsThreadWork = new BlockingCollection<Action>();

        // One thread runs every test's forms, as Program's thread runs the program's.
        static Harness()
        {
            Thread formsThread = new Thread(() =>
            {
                WindowsFormsSynchronizationContext.AutoInstall = false;
                SynchronizationContext.SetSynchronizationContext(new SlicedContext());
                foreach (Action work in formsThreadWork.GetConsumingEnumerable())
                    work();
            }) { IsBackground = true };
            formsThread.SetApartmentState(ApartmentState.STA);
            formsThread.Start();
        }

        protected Harness()
        {
            server.Start();
        }

        public void Dispose()
        {
            foreach (SharedDictionary peer in peers)
                peer.Close();
            server.Dispose();
        }

        protected void Run(Action test)
        {
            Exception failure = null;
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                formsThreadWork.Add(() =>
                {
                    try
                    {
                        test();
                    }
                    catch (Exception e)
                    {
                        failure = e;
                    }
                    foreach (Form form in forms)
                        if (!form.IsDisposed)
                            form.Close();
                    Pump();
                    done.Set();
                });
                done.Wait();
            }
            if (failure != null)
                ExceptionDispatchInfo.Capture(failure).Throw();
        }

        protected T Show<T>(T form) where T : Form
        {
            forms.Add(form);
            form.Show();
            Pump();
            return form;
        }

        // A client of tcp://localhost:NAME: the other end (TwinnedMediaSpace) or the devices (sp).
        protected SharedDictionary Peer(string name)
        {
            SharedDictionary peer = new SharedDictionary { Url = "tcp://localhost:" + name };
            peer.Open();
            peers.Add(peer);
            return peer;
        }

        protected SharedDictionary Devices(params string[] attached)
        {
            SharedDictionary sp = Peer("sp");
            foreach (string device in attached)
                sp["/" + device + "/Attached"] = true;
            return sp;
        }

        protected static T Get<T>(object owner, string field)
        {
            return (T)owner.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        protected static void Click(Form form, string button)
        {
            Get<Button>(form, button).PerformClick();
            Pump();
        }

        protected static void Scroll(TrackBar bar, int value)
        {
            bar.Value = value;
            typeof(TrackBar).GetMethod("OnScroll", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(bar, new object[] { EventArgs.Empty });
        }

        // Mono's DoEvents returns only once the queue is empty, and two forms in two-way mode on one
        // thread keep it full of dictionary callbacks; past a pump's time slice they wait, in order,
        // for the next pump.
        private class SlicedContext : SynchronizationContext
        {
            private readonly WindowsFormsSynchronizationContext forms = new WindowsFormsSynchronizationContext();
            public static DateTime SliceEnd = DateTime.MaxValue;
            public static readonly Queue<Action> Waiting = new Queue<Action>();

            public override void Post(SendOrPostCallback callback, object state)
            {
                forms.Post(delegate
                {
                    if (Waiting.Count > 0 || DateTime.Now > SliceEnd)
                        Waiting.Enqueue(() => callback(state));
                    else
                        callback(state);
                }, null);
            }
        }

        private static void Pump()
        {
            SlicedContext.SliceEnd = DateTime.Now.AddMilliseconds(100);
            while (SlicedContext.Waiting.Count > 0 && DateTime.Now <= SlicedContext.SliceEnd)
                SlicedContext.Waiting.Dequeue()();
            Application.DoEvents();
        }

        // Pumps the form's messages until the condition holds or the time is up.
        protected static bool WaitFor(Func<bool> condition, int milliseconds = 5000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            while (!condition())
            {
                if (DateTime.Now > end)
                    return false;
                Pump();
                Thread.Sleep(10);
            }
            return true;
        }

        // Answers the next URL prompt with the URL, or with Cancel when it is null.
        protected static void AnswerPrompt(string url)
        {
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += delegate
            {
                UrlPrompt prompt = Application.OpenForms.OfType<UrlPrompt>().FirstOrDefault();
                if (prompt == null)
                    return;
                timer.Stop();
                prompt.Controls.OfType<TextBox>().Single().Text = url ?? "tcp://unused:Nothing";
                prompt.Controls.OfType<Button>().Single(b => b.Text == (url == null ? "Cancel" : "OK")).PerformClick();
            };
            timer.Start();
        }

        // Mean difference between horizontal neighbours: low for a blurred picture.
        protected static double Roughness(Image image)
        {
            Bitmap bitmap = new Bitmap(image);
            double sum = 0;
            for (int y = 0; y < bitmap.Height; y += 4)
                for (int x = 0; x + 1 < bitmap.Width; x++)
                    sum += Math.Abs(bitmap.GetPixel(x, y).GetBrightness() - bitmap.GetPixel(x + 1, y).GetBrightness());
            return sum / (bitmap.Height / 4 * (bitmap.Width - 1));
        }
    }
}
