/*
 * Tests the home end of the video chat through its form. Each test shows a form and, where needed,
 * connects it by answering the URL prompt and clicking the connection button. It then changes
 * controls or shared keys and checks the result by reading private fields by name. Results are
 * also checked through a peer dictionary on the TwinnedMediaSpace channel and through a device
 * dictionary. WaitFor polls a condition and its result is asserted, except where WaitFor(() =>
 * false, n) is used only as a fixed pause. The last class runs a school form and a home form
 * against each other.
 */
using System.Drawing;
using System.Windows.Forms;
using EasyImages;
using GroupLab.GTNetworking;
using Xunit;
using Home = VideoChatHome.VideoChatHome;

namespace VideoChat.Tests
{
    /// <summary>
    /// Tests the home form alone; the school side is played by a peer dictionary opened on the same
    /// name the connection URL ends with.
    /// </summary>
    public class HomeTests : Harness
    {
        /// <summary>
        /// URL given at the connection prompt; its last part matches the name passed to Peer, so
        /// both sides read and write the same keys.
        /// </summary>
        private const string Url = "tcp://localhost:TwinnedMediaSpace";

        /// <summary>
        /// Shows a new home form without connecting, so the presence buttons stay disabled.
        /// </summary>
        private Home Start()
        {
            return Show(new Home());
        }

        /// <summary>
        /// The prompt answer is set before the click so it is in place when the click asks for a
        /// URL.
        /// </summary>
        private Home Connected()
        {
            Home home = Start();
            AnswerPrompt(Url);
            Click(home, "connectionButton");
            return home;
        }

        [Fact]
        public void StartOpensUnconnectedWithTheToolsHidden()
        {
            Run(() =>
            {
                Home home = Start();

                Assert.Equal("Twinned Media Viewer: HOME", home.Text);
                Assert.Equal("Connect!", Get<Button>(home, "connectionButton").Text);
                Assert.Equal(ConnectionStatus.Closed, Get<SharedDictionary>(home, "SD").Status);
                Assert.False(Get<Panel>(home, "panel1").Visible);
                Assert.False(Get<RadioButton>(home, "hereRadiobutton").Enabled);
                // The mirror image comes from the camera after start, so it is polled rather than
                // checked at once.
                Assert.True(WaitFor(() => Get<PictureBox>(home, "mirrorDisplay").Image != null));
            });
        }

        [Fact]
        public void CancelAtThePromptLeavesHomeUnconnected()
        {
            Run(() =>
            {
                Home home = Start();
                // A null answer models a cancelled prompt; the form must keep every part of its
                // unconnected state.
                AnswerPrompt(null);
                Click(home, "connectionButton");

                Assert.Equal("Connect!", Get<Button>(home, "connectionButton").Text);
                Assert.Equal(ConnectionStatus.Closed, Get<SharedDictionary>(home, "SD").Status);
                Assert.False(Get<RadioButton>(home, "notHereRadiobutton").Enabled);
            });
        }

        [Fact]
        public void ConnectOpensTheUrlTypedAndDisconnectClosesIt()
        {
            Run(() =>
            {
                // The peer opens before the home connects, so it sees the flags written on
                // connecting: not here, with the camera capturing.
                SharedDictionary school = Peer("TwinnedMediaSpace");
                Home home = Connected();

                Assert.Equal("Disconnect!", Get<Button>(home, "connectionButton").Text);
                Assert.True(Get<RadioButton>(home, "notHereRadiobutton").Checked);
                Assert.True(Get<RadioButton>(home, "hereRadiobutton").Enabled);
                Assert.True(WaitFor(() => false.Equals(school["/ClientIsHere"]) && true.Equals(school["/ClientCameraCapturing"])));

                // The same button now disconnects, resetting its text, showing the disconnected
                // label and locking the presence buttons again.
                Click(home, "connectionButton");
                Assert.Equal("Connect!", Get<Button>(home, "connectionButton").Text);
                Assert.True(Get<Label>(home, "disconnectedLabel").Visible);
                Assert.False(Get<RadioButton>(home, "hereRadiobutton").Enabled);
                Assert.Equal(ConnectionStatus.Closed, Get<SharedDictionary>(home, "SD").Status);

                // Reconnecting needs a new prompt answer, because each connect click asks for the
                // URL again.
                AnswerPrompt(Url);
                Click(home, "connectionButton");
                Assert.Equal(ConnectionStatus.Connected, Get<SharedDictionary>(home, "SD").Status);
            });
        }

        [Fact]
        public void AwarenessFramesAreBlurredWhileNotHereAndClearWhileHere()
        {
            Run(() =>
            {
                SharedDictionary school = Peer("TwinnedMediaSpace");
                Home home = Connected();

                // The first frames are sent blurred because the home starts as not here, with the
                // blur slider at 5 or more.
                Assert.True(WaitFor(() => school["/ClientImage"] is JPEG));
                Assert.True(Get<TrackBar>(home, "blurTrackBar").Value >= 5);
                // The blurred frame is kept by reference so the wait below can tell when a new
                // frame replaces it.
                object blurred = school["/ClientImage"];
                Get<RadioButton>(home, "hereRadiobutton").Checked = true;
                Assert.True(WaitFor(() => school["/ClientImage"] != blurred));

                // The clear frame must be more than twice as rough as the blurred one: for
                // example, a roughness of 10 when blurred passes against 21 when clear, and fails
                // against 20.
                Assert.True(Roughness(((JPEG)blurred).GetImage()) * 2 < Roughness(((JPEG)school["/ClientImage"]).GetImage()));
                Assert.NotNull(Get<PictureBox>(home, "actualDisplay").Image);
            });
        }

        [Fact]
        public void PresencePublishesAndTheSchoolsPresenceEnablesTheLabels()
        {
            Run(() =>
            {
                SharedDictionary school = Peer("TwinnedMediaSpace");
                Home home = Connected();

                // Being here disables the blur slider; going back to not here enables it again.
                Get<RadioButton>(home, "hereRadiobutton").Checked = true;
                Assert.True(WaitFor(() => true.Equals(school["/ClientIsHere"])));
                Assert.False(Get<TrackBar>(home, "blurTrackBar").Enabled);
                Get<RadioButton>(home, "notHereRadiobutton").Checked = true;
                Assert.True(WaitFor(() => false.Equals(school["/ClientIsHere"])));
                Assert.True(Get<TrackBar>(home, "blurTrackBar").Enabled);

                // The school's presence arrives as /ServerIsHere: false disables label1, and true
                // enables it together with visitorLabel.
                school["/ServerIsHere"] = false;
                Assert.True(WaitFor(() => !Get<Label>(home, "label1").Enabled));
                school["/ServerIsHere"] = true;
                Assert.True(WaitFor(() => Get<Label>(home, "label1").Enabled && Get<Label>(home, "visitorLabel").Enabled));
            });
        }

        [Fact]
        public void WaitingSchoolBlinksTheLabelAndLightAndRingsThreeTimes()
        {
            Run(() =>
            {
                // The device dictionary is opened first so the light written on output 0 during
                // the call can be seen.
                SharedDictionary sp = Devices("InterfaceKit");
                SharedDictionary school = Peer("TwinnedMediaSpace");
                Home home = Connected();
                Label visitor = Get<Label>(home, "visitorLabel");

                school["/WaitingOnHome"] = true;
                // Blinking is detected as the visitor label hiding and then showing again.
                Assert.True(WaitFor(() => !visitor.Visible) && WaitFor(() => visitor.Visible));
                Assert.True(WaitFor(() => true.Equals(sp["/InterfaceKit/Outputs/0"])));
                // The pause lets the ringing run its course; callTimesPlayed must stop at 3 rather
                // than keep counting.
                WaitFor(() => false, 2500);
                Assert.Equal(3, Get<int>(home, "callTimesPlayed"));

                // Switching to here and back while the school still waits makes the count settle
                // at 1; clearing /WaitingOnHome then turns the light off.
                Get<RadioButton>(home, "hereRadiobutton").Checked = true;
                Get<RadioButton>(home, "notHereRadiobutton").Checked = true;
                Assert.True(WaitFor(() => Get<int>(home, "callTimesPlayed") == 1));
                school["/WaitingOnHome"] = false;
                Assert.True(WaitFor(() => false.Equals(sp["/InterfaceKit/Outputs/0"])));
            });
        }

        [Fact]
        public void CallerLabelShowsAgainWhenHomeAnswers()
        {
            Run(() =>
            {
                SharedDictionary school = Peer("TwinnedMediaSpace");
                Home home = Connected();
                Label visitor = Get<Label>(home, "visitorLabel");

                // Once blinking has hidden the label, answering by choosing here must make it
                // visible again within the 2000 wait.
                school["/WaitingOnHome"] = true;
                Assert.True(WaitFor(() => !visitor.Visible));
                Get<RadioButton>(home, "hereRadiobutton").Checked = true;
                Assert.True(WaitFor(() => visitor.Visible, 2000));
            });
        }

        [Fact]
        public void CallerIDShowsInTheLabelAndOnTheLcd()
        {
            Run(() =>
            {
                SharedDictionary sp = Devices("TextLCD");
                SharedDictionary school = Peer("TwinnedMediaSpace");
                // The caller ID is written before connecting and checked right after, with no
                // wait, so it is read during the connect.
                school["/ServerCallerID"] = "Ann";
                Home home = Connected();
                Assert.Equal("Ann", Get<Label>(home, "visitorLabel").Text);

                // A later change reaches both the label and the LCD, which shows the name after
                // the prefix "You are talking to: ".
                school["/ServerCallerID"] = "Bob";
                Assert.True(WaitFor(() => Get<Label>(home, "visitorLabel").Text == "Bob"));
                Assert.True(WaitFor(() => "You are talking to: Bob".Equals(sp["/TextLCD/Display"])));
            });
        }

        [Fact]
        public void SchoolFrameIsShownAndAnsweredWithAPing()
        {
            Run(() =>
            {
                SharedDictionary school = Peer("TwinnedMediaSpace");
                Home home = Connected();

                // A 64 by 48 frame from the school must be shown and answered with "ping!" on
                // /ClientPing; the width of 64 shows that this frame is the one displayed.
                school["/ServerImage"] = new JPEG(new Bitmap(64, 48), 39L);
                Assert.True(WaitFor(() => "ping!".Equals(school["/ClientPing"])));
                Assert.Equal(64, Get<PictureBox>(home, "videoDisplay").Image.Width);
            });
        }

        [Fact]
        public void ReconnectAttachesEachHandlerOnce()
        {
            Run(() =>
            {
                SharedDictionary sp = Devices("InterfaceKit");
                SharedDictionary school = Peer("TwinnedMediaSpace");
                // The form connects, disconnects and connects again; a handler attached on each
                // connect would show up below as an extra ping, a doubled ring or a doubled sensor
                // count.
                Home home = Connected();
                Click(home, "connectionButton");
                AnswerPrompt(Url);
                Click(home, "connectionButton");
                int pings = 0;
                // The ping subscription is set up and finished with EndInit only after
                // reconnecting, so it counts only pings for the frame sent below.
                Subscription ping = new Subscription { Dictionary = school, Pattern = "/ClientPing" };
                ping.Notified += delegate { pings++; };
                ping.EndInit();

                school["/ServerImage"] = new JPEG(new Bitmap(64, 48), 39L);
                Assert.True(WaitFor(() => pings > 0));
                // After the first ping, the pause leaves time for a second one to arrive; exactly
                // one is required.
                WaitFor(() => false, 500);
                Assert.Equal(1, pings);
                Label visitor = Get<Label>(home, "visitorLabel");
                school["/WaitingOnHome"] = true;
                Assert.True(WaitFor(() => !visitor.Visible) && WaitFor(() => visitor.Visible));

                // Four proximity readings of 225 must leave capture on, and the fifth must turn it
                // off; counting each reading twice would stop capture after the third.
                for (int i = 0; i < 4; i++)
                    sp["/InterfaceKit/Sensors/1"] = 225;
                WaitFor(() => false, 500);
                Assert.Equal(true, school["/ClientCameraCapturing"]);
                sp["/InterfaceKit/Sensors/1"] = 225;
                Assert.True(WaitFor(() => false.Equals(school["/ClientCameraCapturing"])));
            });
        }

        [Fact]
        public void ToolsButtonShowsAndHidesThePanel()
        {
            Run(() =>
            {
                Home home = Start();
                Button tools = Get<Button>(home, "toolsButton");
                // The plus image is kept by reference, and NotSame checks that the button shows a
                // different image object once the panel opens.
                Image plus = tools.Image;

                Click(home, "toolsButton");
                Assert.True(Get<Panel>(home, "panel1").Visible);
                Assert.NotSame(plus, tools.Image);
                Click(home, "toolsButton");
                Assert.False(Get<Panel>(home, "panel1").Visible);
            });
        }

        [Fact]
        public void BlurSliderDistortsTheSentFrame()
        {
            Run(() =>
            {
                Home home = Connected();
                TrackBar blur = Get<TrackBar>(home, "blurTrackBar");
                PictureBox sent = Get<PictureBox>(home, "actualDisplay");

                // Blur 0 gives the baseline roughness. At 7 the label updates, and the sent frame
                // must be under a third as rough; for example, a baseline of 30 needs a value
                // below 10.
                Scroll(blur, 0);
                double clear = Roughness(sent.Image);
                Scroll(blur, 7);
                Assert.Equal("Blur Value: 7", Get<Label>(home, "blurLabel").Text);
                Assert.True(Roughness(sent.Image) * 3 < clear);
            });
        }

        [Fact]
        public void CameraAngleSliderSetsTheServo()
        {
            Run(() =>
            {
                SharedDictionary sp = Devices("Servo");
                Home home = Start();

                Scroll(Get<TrackBar>(home, "cameraAngleTrackBar"), 90);
                // The servo key must hold a boxed float, because 90f.Equals returns false for a
                // boxed int 90.
                Assert.True(WaitFor(() => 90f.Equals(sp["/Servo/Motors/0/Position"])));
            });
        }

        [Fact]
        public void StopSendsTheStoppedImageAndPlayRestartsFrames()
        {
            Run(() =>
            {
                SharedDictionary sp = Devices("Servo");
                SharedDictionary school = Peer("TwinnedMediaSpace");
                Home home = Connected();

                // Stop publishes a flat stopped frame, with roughness 0 to two decimal places. It
                // also greys the recording label and turns the servo to 180.
                Click(home, "stopButton");
                Assert.True(WaitFor(() => false.Equals(school["/ClientCameraCapturing"]) && school["/ClientImage"] is JPEG));
                Assert.Equal(0, Roughness(((JPEG)school["/ClientImage"]).GetImage()), 2);
                Assert.Equal(Color.LightGray, Get<Label>(home, "recordingLabel").ForeColor);
                Assert.True(WaitFor(() => 180f.Equals(sp["/Servo/Motors/0/Position"])));

                object stopped = school["/ClientImage"];
                // Play restores capture, sends new frames and turns the servo back to 0.
                Click(home, "playButton");
                Assert.True(WaitFor(() => true.Equals(school["/ClientCameraCapturing"]) && school["/ClientImage"] != stopped));
                Assert.True(WaitFor(() => 0f.Equals(sp["/Servo/Motors/0/Position"])));
            });
        }

        [Fact]
        public void InterfaceKitSensorsDrivePresenceCameraAngleAndBlur()
        {
            Run(() =>
            {
                SharedDictionary sp = Devices("InterfaceKit", "Servo");
                SharedDictionary school = Peer("TwinnedMediaSpace");
                Home home = Connected();
                TrackBar angle = Get<TrackBar>(home, "cameraAngleTrackBar");
                TrackBar blur = Get<TrackBar>(home, "blurTrackBar");

                // Sensor 0 at 99 marks the home as here, and output 2 pulses on and then off.
                sp["/InterfaceKit/Sensors/0"] = 99;
                Assert.True(WaitFor(() => true.Equals(school["/ClientIsHere"])));
                Assert.True(WaitFor(() => true.Equals(sp["/InterfaceKit/Outputs/2"])) && WaitFor(() => false.Equals(sp["/InterfaceKit/Outputs/2"])));

                // Each pair holds a reading on sensor 2 and the angle expected on both the servo
                // and the slider: 400 gives 0, 401 gives 90, and 801 and 1001 give 180. The
                // reading of 401 comes first so that 400 causes a visible change.
                foreach (int[] band in new[] { new[] { 401, 90 }, new[] { 400, 0 }, new[] { 801, 180 }, new[] { 1001, 180 } })
                {
                    sp["/InterfaceKit/Sensors/2"] = band[0];
                    // Each foreach pass gives the lambda its own band, so the wait checks the
                    // current pair.
                    Assert.True(WaitFor(() => ((float)band[1]).Equals(sp["/Servo/Motors/0/Position"]) && angle.Value == band[1]));
                }
                // Sensor 3 sets the blur: 10 gives 0, 11 gives 1, 500 gives 4 and 1000 gives 7; 11
                // comes first so that 10 causes a visible change.
                foreach (int[] band in new[] { new[] { 11, 1 }, new[] { 10, 0 }, new[] { 500, 4 }, new[] { 1000, 7 } })
                {
                    sp["/InterfaceKit/Sensors/3"] = band[0];
                    Assert.True(WaitFor(() => blur.Value == band[1]));
                }

                // Five readings of 250 on sensor 1 stop capture and leave output 2 off.
                for (int i = 0; i < 5; i++)
                    sp["/InterfaceKit/Sensors/1"] = 250;
                Assert.True(WaitFor(() => false.Equals(school["/ClientCameraCapturing"])));
                Assert.True(WaitFor(() => false.Equals(sp["/InterfaceKit/Outputs/2"])));
            });
        }

        [Fact]
        public void CloseStopsTheCameraClearsTheLightsAndClosesTheDictionary()
        {
            Run(() =>
            {
                SharedDictionary sp = Devices("InterfaceKit", "TextLCD");
                Home home = Connected();
                CameraClient camera = Get<CameraClient>(home, "wc");
                SharedDictionary dictionary = Get<SharedDictionary>(home, "SD");

                // Output 0 and the LCD are set first so Close can be seen clearing them to false
                // and a blank display.
                sp["/InterfaceKit/Outputs/0"] = true;
                sp["/TextLCD/Display"] = "You are talking to: Bob";
                home.Close();
                // The frame counter is attached after Close; no frames during the pause shows the
                // camera has stopped.
                int frames = 0;
                camera.ReceivedFrame += delegate { frames++; };
                WaitFor(() => false, 300);
                Assert.Equal(0, frames);
                Assert.Equal(ConnectionStatus.Closed, dictionary.Status);
                Assert.True(WaitFor(() => false.Equals(sp["/InterfaceKit/Outputs/0"]) && "".Equals(sp["/TextLCD/Display"])));
            });
        }
    }

    /// <summary>
    /// Runs a real school form against a real home form on the same channel, so each end reacts to
    /// the flags the other publishes.
    /// </summary>
    public class TwoEndsTests : Harness
    {
        [Fact]
        public void TwoWayModeStartsWhenBothAreHereAndBothCapture()
        {
            Run(() =>
            {
                VideoChatSchool school = Show(new VideoChatSchool());
                Home home = Show(new Home());
                AnswerPrompt("tcp://localhost:TwinnedMediaSpace");
                Click(home, "connectionButton");

                // The school being here alone starts the call, which hides the home's blinking
                // visitor label; once the home is here too, both recording labels turn red.
                Get<RadioButton>(school, "hereRadiobutton").Checked = true;
                Assert.True(WaitFor(() => !Get<Label>(home, "visitorLabel").Visible));
                Get<RadioButton>(home, "hereRadiobutton").Checked = true;
                Assert.True(WaitFor(() => Get<Label>(school, "recordingLabel").ForeColor == Color.Red && Get<Label>(home, "recordingLabel").ForeColor == Color.Red));

                PictureBox atSchool = Get<PictureBox>(school, "videoDisplay"), atHome = Get<PictureBox>(home, "videoDisplay");
                // The first images are kept so the wait can see both displays change within 1500,
                // showing frames flowing both ways.
                Image schoolFirst = atSchool.Image, homeFirst = atHome.Image;
                Assert.True(WaitFor(() => atSchool.Image != schoolFirst && atHome.Image != homeFirst, 1500));
            });
        }

        [Fact]
        public void SchoolStartedWhileHomeIsHereKeepsHomesFlags()
        {
            Run(() =>
            {
                // The home connects and is here before the school form exists; the school then
                // starts, seeds its flags, and must still reach the red state with the home.
                Home home = Show(new Home());
                AnswerPrompt("tcp://localhost:TwinnedMediaSpace");
                Click(home, "connectionButton");
                Get<RadioButton>(home, "hereRadiobutton").Checked = true;
                SharedDictionary peer = Peer("TwinnedMediaSpace");
                Assert.True(WaitFor(() => true.Equals(peer["/ClientIsHere"])));

                VideoChatSchool school = Show(new VideoChatSchool());
                Get<RadioButton>(school, "hereRadiobutton").Checked = true;
                Assert.True(WaitFor(() => Get<Label>(school, "recordingLabel").ForeColor == Color.Red && Get<Label>(home, "recordingLabel").ForeColor == Color.Red));
            });
        }

        [Fact]
        public void EachEndRechecksWhenTheOtherCameraStopsAndPlays()
        {
            Run(() =>
            {
                VideoChatSchool school = Show(new VideoChatSchool());
                Home home = Show(new Home());
                AnswerPrompt("tcp://localhost:TwinnedMediaSpace");
                Click(home, "connectionButton");
                Get<RadioButton>(school, "hereRadiobutton").Checked = true;
                Get<RadioButton>(home, "hereRadiobutton").Checked = true;
                Label atSchool = Get<Label>(school, "recordingLabel"), atHome = Get<Label>(home, "recordingLabel");
                Assert.True(WaitFor(() => atSchool.ForeColor == Color.Red && atHome.ForeColor == Color.Red));

                // Stopping the school camera turns the home's label goldenrod; playing again
                // brings both labels back to red.
                Click(school, "stopButton");
                Assert.True(WaitFor(() => atHome.ForeColor == Color.Goldenrod));
                Click(school, "playButton");
                Assert.True(WaitFor(() => atSchool.ForeColor == Color.Red && atHome.ForeColor == Color.Red));
            });
        }
    }
}
