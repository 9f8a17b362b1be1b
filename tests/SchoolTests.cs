/*
 * Tests the school end through its form, which opens the shared dictionary on start without any
 * prompt. Tests watch its keys through a peer dictionary on the TwinnedMediaSpace channel and
 * drive devices through a device dictionary. The school seeds the presence and capture flags on
 * start and publishes its frames to /ServerImage. Other tests write sensor values, RFID tags or a
 * stored-values file, and expect presence, capture, the light, the servo and the caller ID to
 * follow.
 */
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using EasyImages;
using GroupLab.GTNetworking;
using Xunit;

namespace VideoChat.Tests
{
    public class SchoolTests : Harness
    {
        /// <summary>
        /// No connect step follows, because showing the school form is enough to open the
        /// dictionary.
        /// </summary>
        private VideoChatSchool Start()
        {
            return Show(new VideoChatSchool());
        }

        [Fact]
        public void StartOpensTheDictionaryAndSeedsTheFlags()
        {
            Run(() =>
            {
                VideoChatSchool school = Start();
                SharedDictionary home = Peer("TwinnedMediaSpace");

                Assert.Equal("Twinned Media Viewer: SCHOOL", school.Text);
                // Only the capture flag is waited on; once it has arrived, the other three flags
                // are checked at once as false.
                Assert.True(WaitFor(() => true.Equals(home["/ServerCameraCapturing"])));
                Assert.Equal(false, home["/ClientIsHere"]);
                Assert.Equal(false, home["/ServerIsHere"]);
                Assert.Equal(false, home["/ClientCameraCapturing"]);
                Assert.True(WaitFor(() => Get<PictureBox>(school, "mirrorDisplay").Image != null));
            });
        }

        [Fact]
        public void AwarenessFramesGoToServerImage()
        {
            Run(() =>
            {
                VideoChatSchool school = Start();
                SharedDictionary home = Peer("TwinnedMediaSpace");

                Assert.True(WaitFor(() => home["/ServerImage"] is JPEG));
                Assert.NotNull(Get<PictureBox>(school, "actualDisplay").Image);
            });
        }

        [Fact]
        public void PresencePublishesAndSetsTheRecordingLabel()
        {
            Run(() =>
            {
                VideoChatSchool school = Start();
                SharedDictionary home = Peer("TwinnedMediaSpace");

                // Being here also sets /WaitingOnHome, unlocks the visitor box and turns the
                // recording label goldenrod.
                Get<RadioButton>(school, "hereRadiobutton").Checked = true;
                Assert.True(WaitFor(() => true.Equals(home["/ServerIsHere"]) && true.Equals(home["/WaitingOnHome"])));
                Assert.True(Get<TextBox>(school, "visitorTextBox").Enabled);
                Assert.Equal(Color.Goldenrod, Get<Label>(school, "recordingLabel").ForeColor);

                Get<RadioButton>(school, "notHereRadiobutton").Checked = true;
                Assert.True(WaitFor(() => false.Equals(home["/ServerIsHere"]) && false.Equals(home["/WaitingOnHome"])));
                Assert.False(Get<TextBox>(school, "visitorTextBox").Enabled);
            });
        }

        [Fact]
        public void VisitorBoxPublishesTheCallerIDAndAnEmptyBoxBecomesDashes()
        {
            Run(() =>
            {
                VideoChatSchool school = Start();
                SharedDictionary home = Peer("TwinnedMediaSpace");
                Get<RadioButton>(school, "hereRadiobutton").Checked = true;
                TextBox visitor = Get<TextBox>(school, "visitorTextBox");

                // A typed name is published as the caller ID; an emptied box is refilled with --
                // at once, and that value is published.
                visitor.Text = "Alice";
                Assert.True(WaitFor(() => "Alice".Equals(home["/ServerCallerID"])));
                visitor.Text = "";
                Assert.Equal("--", visitor.Text);
                Assert.True(WaitFor(() => "--".Equals(home["/ServerCallerID"])));

                // A write from another client is put back to -- within 2000, so the school keeps
                // its own caller ID in the key.
                home["/ServerCallerID"] = "changed by another client";
                Assert.True(WaitFor(() => "--".Equals(home["/ServerCallerID"]), 2000));
            });
        }

        [Fact]
        public void HomeFrameIsShownAndAnsweredWithAPing()
        {
            Run(() =>
            {
                VideoChatSchool school = Start();
                SharedDictionary home = Peer("TwinnedMediaSpace");

                // A 64 by 48 frame from the home must be shown and answered with "ping!" on
                // /ServerPing.
                home["/ClientImage"] = new JPEG(new Bitmap(64, 48), 39L);
                Assert.True(WaitFor(() => "ping!".Equals(home["/ServerPing"])));
                Assert.Equal(64, Get<PictureBox>(school, "videoDisplay").Image.Width);
            });
        }

        [Fact]
        public void StopSendsTheStoppedImageAndPlayRestartsFrames()
        {
            Run(() =>
            {
                VideoChatSchool school = Start();
                SharedDictionary home = Peer("TwinnedMediaSpace");

                // Stop sends a flat frame with roughness 0 to two decimal places, greys the label
                // and enables play; play restores capture and turns the label goldenrod again.
                Click(school, "stopButton");
                Assert.True(WaitFor(() => false.Equals(home["/ServerCameraCapturing"]) && home["/ServerImage"] is JPEG));
                Assert.Equal(0, Roughness(((JPEG)home["/ServerImage"]).GetImage()), 2);
                Assert.Equal(Color.LightGray, Get<Label>(school, "recordingLabel").ForeColor);
                Assert.True(Get<Button>(school, "playButton").Enabled);

                object stopped = home["/ServerImage"];
                Click(school, "playButton");
                Assert.True(WaitFor(() => true.Equals(home["/ServerCameraCapturing"]) && home["/ServerImage"] != stopped));
                Assert.Equal(Color.Goldenrod, Get<Label>(school, "recordingLabel").ForeColor);
            });
        }

        [Fact]
        public void InterfaceKitSensorsDrivePresenceCameraAndLight()
        {
            Run(() =>
            {
                SharedDictionary sp = Devices("InterfaceKit");
                VideoChatSchool school = Start();
                SharedDictionary home = Peer("TwinnedMediaSpace");
                // With an InterfaceKit present the presence buttons are disabled, leaving presence
                // to sensor 0.
                Assert.False(Get<RadioButton>(school, "hereRadiobutton").Enabled);

                // Sensor 0 at 50 means here and 100 means not here; output 2 pulses on and then
                // off when the school becomes here.
                sp["/InterfaceKit/Sensors/0"] = 50;
                Assert.True(WaitFor(() => true.Equals(home["/ServerIsHere"])));
                Assert.True(WaitFor(() => true.Equals(sp["/InterfaceKit/Outputs/2"])) && WaitFor(() => false.Equals(sp["/InterfaceKit/Outputs/2"])));
                sp["/InterfaceKit/Sensors/0"] = 100;
                Assert.True(WaitFor(() => false.Equals(home["/ServerIsHere"])));

                // Five readings of 225 on sensor 1 stop capture and leave output 2 off.
                for (int i = 0; i < 5; i++)
                    sp["/InterfaceKit/Sensors/1"] = 225;
                Assert.True(WaitFor(() => false.Equals(home["/ServerCameraCapturing"])));
                Assert.True(WaitFor(() => false.Equals(sp["/InterfaceKit/Outputs/2"])));
            });
        }

        [Fact]
        public void ProximityReadingOutOfRangeResetsTheCount()
        {
            Run(() =>
            {
                SharedDictionary sp = Devices("InterfaceKit");
                VideoChatSchool school = Start();
                SharedDictionary home = Peer("TwinnedMediaSpace");

                // The reading of 251 breaks the run, leaving only four readings of 225 after it,
                // so capture stays on. The presence write then gives a later event to wait on
                // before the capture flag is read.
                foreach (int value in new[] { 200, 250, 225, 225, 251, 225, 225, 225, 225 })
                    sp["/InterfaceKit/Sensors/1"] = value;
                sp["/InterfaceKit/Sensors/0"] = 99;
                Assert.True(WaitFor(() => true.Equals(home["/ServerIsHere"])));
                Assert.Equal(true, home["/ServerCameraCapturing"]);

                // A single reading of 200 is the fifth in a row and stops capture, so 200 counts
                // as inside the range.
                sp["/InterfaceKit/Sensors/1"] = 200;
                Assert.True(WaitFor(() => false.Equals(home["/ServerCameraCapturing"])));
            });
        }

        [Fact]
        public void RfidTagNamesTheVisitorFromStoredValues()
        {
            Run(() =>
            {
                // The stored-values file maps tag 0102A to a name, and the school loads it into
                // the shared dictionary on start.
                File.WriteAllText("StoredValues.txt", "/TwinMediaRFIDS/0102A=Alice\n");
                try
                {
                    SharedDictionary sp = Devices("RFID");
                    VideoChatSchool school = Start();
                    SharedDictionary home = Peer("TwinnedMediaSpace");
                    Assert.Equal("Alice", home["/TwinMediaRFIDS/0102A"]);

                    // A tag read while the school is not here leaves the caller ID at --. Being
                    // here sets it to Visitor, and only a later read of the known tag names Alice
                    // in both the key and the box. An unknown tag sets it back to Visitor.
                    sp["/RFID/Tag"] = "0102A";
                    WaitFor(() => false, 300);
                    Assert.Equal("--", home["/ServerCallerID"]);
                    Get<RadioButton>(school, "hereRadiobutton").Checked = true;
                    Assert.True(WaitFor(() => "Visitor".Equals(home["/ServerCallerID"])));
                    sp["/RFID/Tag"] = "0102A";
                    Assert.True(WaitFor(() => "Alice".Equals(home["/ServerCallerID"])));
                    Assert.Equal("Alice", Get<TextBox>(school, "visitorTextBox").Text);
                    sp["/RFID/Tag"] = "99";
                    Assert.True(WaitFor(() => "Visitor".Equals(home["/ServerCallerID"])));
                }
                finally
                {
                    // The file is deleted even when an assertion fails, so other tests start
                    // without it.
                    File.Delete("StoredValues.txt");
                }
            });
        }

        [Fact]
        public void ServoTurnsAwayOnStopAndBackOnPlay()
        {
            Run(() =>
            {
                SharedDictionary sp = Devices("Servo");
                VideoChatSchool school = Start();

                // Stop turns the servo to 180 and play turns it back to 0; the values are compared
                // as boxed floats.
                Click(school, "stopButton");
                Assert.True(WaitFor(() => 180f.Equals(sp["/Servo/Motors/0/Position"])));
                Click(school, "playButton");
                Assert.True(WaitFor(() => 0f.Equals(sp["/Servo/Motors/0/Position"])));
            });
        }

        [Fact]
        public void CloseStopsTheCameraTurnsTheLightOffAndClosesTheDictionary()
        {
            Run(() =>
            {
                SharedDictionary sp = Devices("InterfaceKit");
                VideoChatSchool school = Start();
                CameraClient camera = Get<CameraClient>(school, "wc");
                SharedDictionary dictionary = Get<SharedDictionary>(school, "SD");

                // Output 2 is switched on first so Close can be seen turning it off. The frame
                // counter, attached after Close, must stay at 0 through the pause.
                sp["/InterfaceKit/Outputs/2"] = true;
                school.Close();
                int frames = 0;
                camera.ReceivedFrame += delegate { frames++; };
                WaitFor(() => false, 300);
                Assert.Equal(0, frames);
                Assert.Equal(ConnectionStatus.Closed, dictionary.Status);
                Assert.True(WaitFor(() => false.Equals(sp["/InterfaceKit/Outputs/2"])));
            });
        }
    }
}
