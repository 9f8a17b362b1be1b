using System;
using System.Collections.Generic;
using System.Windows.Forms;
using GroupLab.GTNetworking;
using GroupLab.SharedPhidgets;
using EasyImages;
using System.Drawing;

namespace VideoChatHome
{
    public partial class VideoChatHome : Form
    {

        #region Member Vars

        /// <summary>
        /// disabling this option makes InvokeRequired false unless there is a separate thread
        /// </summary>
        public VideoChatHome()
        {
            // Cross-thread checks are turned off for the whole process, so a control touched from
            // a camera or network callback is not caught; RecievedImageToControl still marshals
            // picture updates onto the UI thread by testing InvokeRequired.
            Control.CheckForIllegalCrossThreadCalls = false;

            InitializeComponent();

            // ALL THE TIMERS
            schoolCallingTimer = new Timer();
            schoolCallingTimer.Interval = SOUND_INTERVAL;

            awarenessTimer = new Timer();
            awarenessTimer.Interval = AWARENESS_INTERVAL;

            recordingLightTimer = new Timer();
            recordingLightTimer.Interval = RECORDING_LIGHT_INTERVAL;

            // this is for the main camera displaying THIS home's area
            wc = new CameraClient("DefaultCamera");
            wc.ReceivedFrame += new CameraClient.ReceivedFrameEventHandler(wc_ReceivedFrame);
            wc.Start();
            present = false;
            homeBlurred = true; // default for not being at home
            blinkingRecordState = true; // default, this is what the default record state should display, before anything else


            twoWayTransmitting = false;
            schoolWaiting = false;
            cameraCapturing = true;
            proxCount = 0;
            blurAmount = 0;
            callTimesPlayed = 0;
            // the sharedDictionary
            SD = new SharedDictionary();
            pingSubscription = new Subscription();
            imageSubscription = new Subscription();
            isHereSubscription = new Subscription();
            waitingSubscription = new Subscription();
            callerIDSubscription = new Subscription();
            cameraCapturingSubscription = new Subscription();

            playButton.Enabled = false;
            stopButton.Enabled = true;
            disconnectedLabel.Hide();
            recordingLabel.ForeColor = Color.Goldenrod; // awareness state

            hereRadiobutton.Enabled = false;
            notHereRadiobutton.Enabled = false;

            if (!servo1.Attached)
            {
                cameraAngleLabel.Enabled = false;
                cameraAngleTrackBar.Enabled = false;
            }

            panel1.Hide();
            this.Size = new System.Drawing.Size(WIDTH_FORM, HEIGHT_NOTOOLS);

            



        }//end homevars

        #endregion

        #region Two way video update functions

        /// <summary>
        /// this timer updates the awareness state of the video streaming
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void awarenessTimer_Tick(Object sender, EventArgs e)
        {
            // Awareness frames are sent only while two-way transmission is off; during two-way
            // transmission frames go out from takeSnap on each ping instead.
            if (!twoWayTransmitting && cameraCapturing) 
            {
                if (SD.Status == ConnectionStatus.Connected)
                {
                    if (SD.ConnectionType == ConnectionType.Connect)
                    {
                        if (homeBlurred)
                        {
                            // take a snap from video feed:

                            //blur from tracker:
                            if (blurTrackBar.Value > HOME_BLUR_AMOUNT)
                                blurAmount = blurTrackBar.Value;
                            else
                            {
                                blurAmount = HOME_BLUR_AMOUNT;
                                blurTrackBar.Value = blurAmount;
                            }
                            blurLabel.Text = "Blur Value: " + blurTrackBar.Value.ToString();
                            blurImage();                 
                        }
                        else
                        {
                            // Unblurred awareness frames are sent as JPEG at quality 39, the same
                            // quality used by takeSnap and the stopped image.
                            SD["/ClientImage"] = new JPEG(wc.GetFrame(), 39);
                            if (SD.Contains("/ClientImage"))
                                RecievedImageToControl(actualDisplay, (SD["/ClientImage"] as JPEG).GetImage());
                        }
                    }
                    

                }


            }


        }//end awarenesstimer
        /// <summary>
        /// this timer blinks the light for the awareness state, if the phidgets are connected
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void recordingLightTimer_Tick(Object sender, EventArgs e)
        {
            // The recording light toggles only in the blink state; the solid and none states set
            // output 2 to a fixed level.
            if (blinkingRecordState)
            {
                if (interfaceKit1 != null && interfaceKit1.Attached)
                    interfaceKit1.Outputs[2].State = !(interfaceKit1.Outputs[2].State);
            }
        }
        /// <summary>
        /// this timer blinks the light and with sound will notify the user of a school waiting for only one time
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void schoolCallingTimer_Tick(object sender, EventArgs e)
        {

            // The ring runs only while the school waits and nobody is home. The light and caller
            // label blink every second, but the sound plays at most NUM_RING_TIMES (3) times until
            // "Not Here" is chosen again.
            if (schoolWaiting && !present)
            {

                if (interfaceKit1 != null && interfaceKit1.Attached)
                    interfaceKit1.Outputs[0].State = !(interfaceKit1.Outputs[0].State); // light blinks

                if (visitorLabel.Visible)
                    visitorLabel.Visible = false;
                else
                    visitorLabel.Visible = true;

                if (callTimesPlayed < NUM_RING_TIMES)
                {
                    PlayWav.Play("RBH_Household_phone_ring.wav");
                    callTimesPlayed++;
                }
            }
            else
                visitorLabel.Visible = true;


        }//end light blink

        private void wc_ReceivedFrame(object sender, CameraEventArgs e)
        {
            RecievedImageToControl(mirrorDisplay, e.Bitmap);
        }
        /// <summary>
        /// when connect button is pressed, this allows the user to enter a url for the event
        /// sets timers and shared dictionary listeners for awareness state
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ConnectionButton_Click(Object sender, EventArgs e)
        {
            // The button caption doubles as the connection state, so changing the "Connect!" text
            // breaks this test.
            if (connectionButton.Text == "Connect!")
            {
                string url = "tcp://203.0.113.10:TwinnedMediaSpace";
                if (System.Windows.Forms.DialogResult.OK ==
                                UrlPrompt.Show(
                                    ref url))
                {
                    SD.Url = url;
                    SD.Opened += new EventHandler(SD_Opened);
                    SD.Closed += new EventHandler(SD_Closed);
                    SD.Open();

                    connectionButton.Text = "Disconnect!";
                    stopButton.Enabled = true;
                    playButton.Enabled = false;

                    // ENABLE EVERYTHING NOW

                    notHereRadiobutton.Enabled = true;
                    label1.Enabled = true;
                    visitorLabel.Text = "";
                    visitorLabel.Enabled = true;
                    // Controls are enabled according to the form height, which is how the tools
                    // panel state is tracked. Any other height leaves the tools button as it was.
                    if (this.Height == HEIGHT_TOOLS)
                    {
                        toolsButton.Enabled = true;
                        blurLabel.Enabled = true;
                        blurTrackBar.Enabled = true;
                    }
                    else if (this.Height == HEIGHT_NOTOOLS)
                    {
                        toolsButton.Enabled = true;
                    }


                    // only can control when not here if the interfaceKit is on
                    if (interfaceKit1.Attached)
                    {
                        hereRadiobutton.Enabled = false;
                        notHereRadiobutton.Enabled = false;
                    }
                    else
                    {
                        hereRadiobutton.Enabled = true;
                        notHereRadiobutton.Enabled = true;
                    }
                    // Every connection starts in the not-here state, which blurs the home picture
                    // and resets the ring count.
                    notHereRadiobutton.Checked = true; // put it in a not here state
                    if (interfaceKit1 != null && interfaceKit1.Attached)
                        interfaceKit1.SensorChange += new IndexSensorChangeEventHandler(interfaceKit1_SensorChange);
                    // Tick handlers are added on each connect and removed on disconnect.
                    awarenessTimer.Tick += new EventHandler(awarenessTimer_Tick);
                    awarenessTimer.Start();
                    if (SD.ConnectionType == ConnectionType.Connect)
                    {
                        schoolCallingTimer.Tick += new EventHandler(schoolCallingTimer_Tick);
                        schoolCallingTimer.Start();
                    }
                    recordingLightTimer.Tick += new EventHandler(recordingLightTimer_Tick);
                    recordingLightTimer.Start();        
                }
                disconnectedLabel.Hide();

            }//end if "connect"
            else
            {
                // Disconnecting stops all three timers and, after SD_Closed has run, detaches
                // what Connect! and SD_Opened attached.
                disconnectedLabel.Show();
                connectionButton.Text = "Connect!";
                SD.Close();
                SD.Opened -= new EventHandler(SD_Opened);
                SD.Closed -= new EventHandler(SD_Closed);
                interfaceKit1.SensorChange -= new IndexSensorChangeEventHandler(interfaceKit1_SensorChange);
                awarenessTimer.Tick -= new EventHandler(awarenessTimer_Tick);
                schoolCallingTimer.Tick -= new EventHandler(schoolCallingTimer_Tick);
                recordingLightTimer.Tick -= new EventHandler(recordingLightTimer_Tick);
                imageSubscription.Notified -= new SubscriptionEventHandler(imageSubscription_Notified);
                pingSubscription.Notified -= new SubscriptionEventHandler(pingSubscription_Notified);
                isHereSubscription.Notified -= new SubscriptionEventHandler(isHereSubscription_Notified);
                waitingSubscription.Notified -= new SubscriptionEventHandler(waitingSubscription_Notified);
                callerIDSubscription.Notified -= new SubscriptionEventHandler(callerIDSubscription_Notified);
                cameraCapturingSubscription.Notified -= new SubscriptionEventHandler(cameraCapturingSubscription_Notified);

                // shut it all down
                awarenessTimer.Stop();
                schoolCallingTimer.Stop();
                recordingLightTimer.Stop();
                playButton.Enabled = false;
                stopButton.Enabled = false;

                hereRadiobutton.Enabled = false;
                notHereRadiobutton.Enabled = false;
                label1.Enabled = false;
                visitorLabel.Enabled = false;
                if (this.Height == HEIGHT_TOOLS)
                {
                    toolsButton.Enabled = false;
                    blurLabel.Enabled = false;
                    blurTrackBar.Enabled = false;
                }
                else if (this.Height == HEIGHT_NOTOOLS)
                {
                    toolsButton.Enabled = false;
                }


            }//end else


        }//end connectionButton_Click

        /// <summary>
        /// this starts the notification systems when connected: (ie. when connectionbutton "Connect!" is pressed)
        /// ex: if contains "/ClientImage", assign controls etc...
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SD_Opened(object sender, EventArgs e)
        {
            // Each subscription is set up between BeginInit and EndInit. A pattern is set only for
            // a Connect-type dictionary, and the waiting subscription is created only in that
            // case.
            imageSubscription.BeginInit();
            imageSubscription.Dictionary = SD;
            if (SD.ConnectionType == ConnectionType.Connect)
                imageSubscription.Pattern = "/ServerImage";
            imageSubscription.Notified += new SubscriptionEventHandler(imageSubscription_Notified);
            imageSubscription.EndInit();

            pingSubscription.BeginInit();
            pingSubscription.Dictionary = SD;
            if (SD.ConnectionType == ConnectionType.Connect)
                pingSubscription.Pattern = "/ServerPing";
            pingSubscription.Notified += new SubscriptionEventHandler(pingSubscription_Notified);
            pingSubscription.EndInit();

            isHereSubscription.BeginInit();
            isHereSubscription.Dictionary = SD;
            if (SD.ConnectionType == ConnectionType.Connect)
                isHereSubscription.Pattern = "/ServerIsHere";
            isHereSubscription.Notified += new SubscriptionEventHandler(isHereSubscription_Notified);
            isHereSubscription.EndInit();

            if (SD.ConnectionType == ConnectionType.Connect)
            {
                waitingSubscription.BeginInit();
                waitingSubscription.Dictionary = SD;
                waitingSubscription.Pattern = "/WaitingOnHome";
                waitingSubscription.Notified += new SubscriptionEventHandler(waitingSubscription_Notified);
                waitingSubscription.EndInit();
            }

            callerIDSubscription.BeginInit();
            callerIDSubscription.Dictionary = SD;
            if (SD.ConnectionType == ConnectionType.Connect)
                callerIDSubscription.Pattern = "/ServerCallerID";
            callerIDSubscription.Notified += new SubscriptionEventHandler(callerIDSubscription_Notified);
            callerIDSubscription.EndInit();
            // Called once by hand so a caller ID already in the dictionary is shown without
            // waiting for a change.
            callerIDSubscription_Notified(null, null);

            cameraCapturingSubscription.BeginInit();
            cameraCapturingSubscription.Dictionary = SD;
            if (SD.ConnectionType == ConnectionType.Connect)
                cameraCapturingSubscription.Pattern = "/ServerCameraCapturing";
            cameraCapturingSubscription.Notified += new SubscriptionEventHandler(cameraCapturingSubscription_Notified);
            cameraCapturingSubscription.EndInit();

            // Publishes the local capture state as soon as the dictionary opens, so the school can
            // take part in the both-capturing check.
            if (cameraCapturing)
                SD["/ClientCameraCapturing"] = true;
            else
                SD["/ClientCameraCapturing"] = false;


        }//end SD opened

        /// <summary>
        /// this turns off the similation for remote listener
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void SD_Closed(object sender, EventArgs args)
        {
            // When the connection closes, the call and recording lights and the LCD are cleared so
            // they do not stay on showing a stale state.
            if (interfaceKit1.Attached)
            {
                interfaceKit1.Outputs[0].State = false; // externale lights turned off
                interfaceKit1.Outputs[2].State = false;
            }

            if (textLCD1.Attached)
            {
                textLCD1.Display = "";
            }
        }
        private void takeSnap()
        {
            if (SD.Status == ConnectionStatus.Connected)
            {
                if (SD.ConnectionType == ConnectionType.Connect)
                {
                    if (cameraCapturing)
                        SD["/ClientImage"] = new JPEG(wc.GetFrame(), 39);
                }
            }

        }//end take snap
        /// <summary>
        /// callback fc for when "/imageSub" shared dictionary changes, changes the pic for the other user
        /// if this user is present
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void imageSubscription_Notified(object sender, SubscriptionEventArgs e)
        {
            JPEG jpeg = e.Value as JPEG;
            if (jpeg != null)
            {
                RecievedImageToControl(videoDisplay, jpeg.GetImage());
            }

            // Each school image is answered with a ping. The school's pings trigger takeSnap while
            // two-way transmission is on, which keeps frames flowing in both directions.
            if (SD.ConnectionType == ConnectionType.Connect)
            {              
                if (SD.Contains("/ClientImage"))
                    RecievedImageToControl(actualDisplay, (SD["/ClientImage"] as JPEG).GetImage());

                // in a two way transmission, all notifying is done in the client's image subscription
                SD["/ClientPing"] = "ping!";

            }
        }//end imageSubNotified
        /// <summary>
        /// sends timely pings to server to keep the transmission up
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void pingSubscription_Notified(object sender, SubscriptionEventArgs e)
        {

            // Frames are sent in reply to pings only during two-way transmission; at other times
            // the awareness timer sends them.
            if (twoWayTransmitting)
                takeSnap();

        }//end pingsub notified
        
        /// <summary>
        /// this is for the home to know that a school is waiting on it
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void waitingSubscription_Notified(object sender, SubscriptionEventArgs e)
        {
            // Unboxes e.Value directly, so "/WaitingOnHome" must hold a bool.
            if ((bool)e.Value)
            {
                schoolWaiting = true;
            }
            else
            {
                schoolWaiting = false;
                // When the school stops waiting, the call light is switched off so a blink does
                // not leave it lit.
                if (interfaceKit1 != null && interfaceKit1.Attached)
                    interfaceKit1.Outputs[0].State = false; // light ringing sound turns off

            }



        }//end waiting sub not
        /// <summary>
        /// displays in BOTH textlcd and labels when this home has received a new caller id operation
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void callerIDSubscription_Notified(object sender, SubscriptionEventArgs e)
        {
            // Does nothing until the school has published a caller ID; it is safe to call with
            // null arguments.
            if (SD.Contains("/ServerCallerID"))
            {
                visitorLabel.Text = SD["/ServerCallerID"].ToString();
                if (textLCD1.Attached)
                    textLCD1.Display = "You are talking to: " + SD["/ServerCallerID"].ToString();
            }

        }//end cid not
        /// <summary>
        /// re-checks the state when the server's camera capturing state changes
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cameraCapturingSubscription_Notified(object sender, SubscriptionEventArgs e)
        {
            checkPresence();
        }
        /// <summary>
        /// updates based on whether both are here, if not, turns off two way transmission and makes the home have blurred image
        /// </summary>
        private void checkPresence()
        {
            bool otherPresent = false;
            if (SD.ConnectionType.Equals(ConnectionType.Connect))
            {
                if (SD.Contains("/ServerIsHere"))
                {
                    // Only a Connect-type dictionary reads the school's presence; in any other
                    // connection type otherPresent stays false, so the state is decided by local
                    // presence alone.
                    otherPresent = (bool)SD["/ServerIsHere"];
                    System.Console.WriteLine("otherPresent: " + otherPresent);
                }
            }

            // state one, this here, other not there
            if (present == true && !otherPresent)
            {
                System.Console.WriteLine("State 1: this here, other isn't");
                homeBlurred = false;
                twoWayTransmitting = false;
                if (cameraCapturing)
                    setRecordingStateLights("blink");
                else
                    setRecordingStateLights("none");




            }//end home here, other not there
            // state two, other there, this not there
            else if (present == false && otherPresent)
            {
                System.Console.WriteLine("State 2: This not here, other is here");
                homeBlurred = true;
                twoWayTransmitting = false;

                if (cameraCapturing)
                    setRecordingStateLights("blink");
                else
                    setRecordingStateLights("none");
            }//end home not there, other there
            // state three, both there
            else if (present == true && otherPresent)
            {
                System.Console.WriteLine("State 3: Both here");
                System.Console.WriteLine("CameraCapturing: " + cameraCapturing);
                // "/ServerCameraCapturing" is cast to bool without a Contains check, so this
                // branch needs the school to have written that key before both sides are present.
                System.Console.WriteLine("[/ServerCameraCapturing]:" + (bool)SD["/ServerCameraCapturing"]);
                homeBlurred = false;
                //if we are present and the other home is present and we are capturing and the other is broadcasting!!!!
                if (cameraCapturing && ((bool)SD["/ServerCameraCapturing"]))
                {

                    setRecordingStateLights("solid");
                    twoWayTransmitting = true;
                    takeSnap();


                }//end if this home here, cameracapturing, and server camera capturing
                else if (cameraCapturing && !((bool)SD["/ServerCameraCapturing"]))
                {
                    setRecordingStateLights("blink");
                    twoWayTransmitting = false;

                }//end if this home here, cameracapturing, not server camera capturing
                else if (!cameraCapturing && (bool)SD["/ServerCameraCapturing"])
                {
                    setRecordingStateLights("none");
                    twoWayTransmitting = false;
                }//end if this home here, no camera capturing, but server camera capturing
                else if (!cameraCapturing && !((bool)SD["/ServerCameraCapturing"]))
                {
                    setRecordingStateLights("none");
                    twoWayTransmitting = false;
                }//end if this home here, no camera capturing, and no server camera capturing

            }//end both homes there
            // both not there
            else
            {
                System.Console.WriteLine("State 4: Both not here");
                homeBlurred = true;
                twoWayTransmitting = false;
                if (cameraCapturing)
                    setRecordingStateLights("blink");
                else
                    setRecordingStateLights("none");

            }

        }//end checkpresence
        /// <summary>
        /// this sucker checks presence when off topic, making label appear or disappear, also 
        /// reinvokes checkPresence if neccessary
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void isHereSubscription_Notified(object sender, SubscriptionEventArgs e)
        {
            if (SD.Contains("/ServerIsHere"))
            {
                    
                if (!(bool)SD["/ServerIsHere"])
                {
                    label1.Enabled = false;
                    visitorLabel.Enabled = false;
                }

                else
                {
                    label1.Enabled = true;
                    visitorLabel.Enabled = true;
                }
                
            }
            // Presence is re-evaluated on every notification, even when "/ServerIsHere" is
            // missing, in which case the school counts as absent.
            checkPresence();
        }//end isherenotify
        private void Form1_FormClosing(object sender, FormClosingEventArgs e)
        {
            // The camera is stopped and the lights cleared before closing the dictionary, so no
            // frame is sent while it shuts down.
            wc.Stop();
            setRecordingStateLights("none");
            if (SD.Status == ConnectionStatus.Connected)
            {
                SD.Close();
            }


        }//end form1 closing
        private void setPresence(bool pres)
        {
            if (pres)
            {
                present = true;
                // Presence is written to the dictionary only for a Connect-type connection; the
                // local flag is always updated.
                if (SD.ConnectionType == ConnectionType.Connect)
                {
                    SD["/ClientIsHere"] = true;
                }

            }//end this one made present by setting shared dictionary var
            else
            {
                present = false;
                if (SD.ConnectionType == ConnectionType.Connect)
                {
                    SD["/ClientIsHere"] = false;
                }
            }// end updated by setting shared dcitonary var - not present

        }//end setpresence
        /// <summary>
        /// this is for the simulation and also taking the information from the phidget data processing to update the sys
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void interfaceKit1_SensorChange(object sender, IndexSensorChangeEventArgs e)
        {
            // Sensor events are ignored until the shared dictionary is connected, because every
            // branch writes to it.
            if (SD.Status != ConnectionStatus.Connected) // you have to be connected before updating
                return;

            if (e.Index == 0) // away or home sensor
            {
                // Readings below 100 mean someone is home. The radio button is set instead of
                // calling setPresence directly, so its CheckedChanged handler does the presence
                // update.
                if (e.Value < 100) // home
                {
                    hereRadiobutton.Checked = true;// "toggles" here state with radio button
                }
                else if (e.Value >= 100) //away
                {
                    notHereRadiobutton.Checked = true;
                }
            }//end if away or home
            else if (e.Index == 1) // camer awayTowards server
            {
                // A reading from 200 to 250 counts as the camera turned away. It must repeat
                // PROXIMITY_MIN_TIMES (5) times in a row to toggle the camera, and any reading
                // outside that range resets the count.
                if (e.Value >= 200 && e.Value <= 250) // away position            
                {
                    proxCount++;
                    if (proxCount >= PROXIMITY_MIN_TIMES)// if camera has been away for the min times
                    {
                        // The count is reset after each toggle, so holding the camera away toggles
                        // it again after another five readings.
                        proxCount = 0;
                        if (cameraCapturing)
                            setCamera(0); // turn off the camera data
                        else
                            setCamera(1);

                    }

                }//end if away proximity
                else
                    proxCount = 0;

            }//end if camera proximity
            else if (e.Index == 2) // camera angle
            {
                // A sensor reading from 0 to 1000 maps to three servo angles: 0..400 gives 0,
                // 401..800 gives 90, and 801..1000 gives 180. A value outside that range keeps the
                // previous angle.
                if (e.Value >= 0 && e.Value <= 400)
                    cameraAngle = CAMERA_TOWARD_POSITION;
                else if (e.Value > 400 && e.Value <= 800)
                    cameraAngle = 90;
                else if (e.Value > 800 && e.Value <= 1000)
                    cameraAngle = CAMERA_AWAY_POSITION;

                cameraAngleTrackBar.Value = cameraAngle;
                cameraAngleLabel.Text = "Camera Angle: " + cameraAngleTrackBar.Value.ToString();
                setCameraAngle();


            }
            else if (e.Index == 3)
            {
                // A sensor reading is mapped to blur levels in 150-wide bands, so a reading of 500
                // gives level 4. Readings of 0..10 turn blur off, and a value outside 0..1000
                // keeps the previous level.
                if (e.Value >= 0 && e.Value <= 10)
                    blurAmount = 0;
                else if (e.Value > 10 && e.Value <= 150)
                    blurAmount = 1;
                else if (e.Value > 150 && e.Value <= 300)
                    blurAmount = 2;
                else if (e.Value > 300 && e.Value <= 450)
                    blurAmount = 3;
                else if (e.Value > 450 && e.Value <= 600)
                    blurAmount = 4;
                else if (e.Value > 600 && e.Value <= 750)
                    blurAmount = 5;
                else if (e.Value > 750 && e.Value <= 900)
                    blurAmount = 6;
                else if (e.Value > 900 && e.Value <= 1000)
                    blurAmount = 7;

                blurTrackBar.Value = blurAmount;
                blurLabel.Text = "Blur Value: " + blurTrackBar.Value.ToString();

                blurImage();

            }



        }//end sensorChagne light and away/home

        /// <summary>
        /// take the phidget info and decide which blur amount to update to
        /// takes the frame from the wc sets the blurAmount of it,
        /// sends it to the displays and shared dictionary if it exists
        /// </summary>
        private void blurImage()
        {
            if (!cameraCapturing)
                return;

            // Copies the current frame into a new Bitmap so the distortion below is applied to
            // this copy and not to the frame object the camera client returned.
            Bitmap blurBMP = new Bitmap(wc.GetFrame());

            // blurAmount is kept in 0..7 by the trackbar maximum of 7 and by the sensor mapping; 0
            // sends the frame unchanged, and any other value only logs and also sends the frame
            // unblurred.
            switch (blurAmount)
            {
                case 0: break;  // no blur
                case 1: ImageManipulator.Distort(DistortionStyle.LEVEL_ONE, blurBMP);
                    break;
                case 2: ImageManipulator.Distort(DistortionStyle.LEVEL_TWO, blurBMP);
                    break;
                case 3: ImageManipulator.Distort(DistortionStyle.LEVEL_THREE, blurBMP);
                    break;
                case 4: ImageManipulator.Distort(DistortionStyle.LEVEL_FOUR, blurBMP);
                    break;
                case 5: ImageManipulator.Distort(DistortionStyle.LEVEL_FIVE, blurBMP);
                    break;
                case 6: ImageManipulator.Distort(DistortionStyle.LEVEL_SIX, blurBMP);
                    break;
                case 7: ImageManipulator.Distort(DistortionStyle.LEVEL_SEVEN, blurBMP);
                    break;
                default: System.Console.WriteLine("Default distortion type!");
                    break;
            }

            // The blurred copy replaces "/ClientImage" in the shared dictionary, and the preview
            // is read back from the dictionary so it shows exactly what was sent.
            SD["/ClientImage"] = new JPEG(blurBMP, 39);
            blurBMP.Dispose();
            if (SD.Contains("/ClientImage"))
                RecievedImageToControl(actualDisplay, (SD["/ClientImage"] as JPEG).GetImage());


        }//end blurimage

        private void setCameraAngle()
        {
            // Without a servo attached the angle is kept but not applied.
            if( servo1.Attached)               
                servo1.Motors[0].Position = cameraAngle;


        }//end set camera angle
        private void setRecordingStateLights(String state)
        {
            switch (state)
            {
                case "solid":
                    {
                        System.Console.WriteLine("Solid both transmitting");
                        recordingLabel.ForeColor = Color.Red; // sent and recieved
                        blinkingRecordState = false;
                        if (interfaceKit1 != null && interfaceKit1.Attached)
                            interfaceKit1.Outputs[2].State = true;


                        break;
                    }//end solid state
                case "blink": // awareness state
                    {
                        System.Console.WriteLine("Blinking awareness state");
                        recordingLabel.ForeColor = Color.Goldenrod; // transition states where one is not there    
                        blinkingRecordState = true;
                        break;
                    }//end blink state
                case "none":
                    {
                        System.Console.WriteLine("not capturing anything");//turn off everything
                        blinkingRecordState = false;
                        recordingLabel.ForeColor = Color.LightGray;
                        if (interfaceKit1 != null && interfaceKit1.Attached)
                            interfaceKit1.Outputs[2].State = false;

                        break;
                    }//end none state
                default: System.Console.WriteLine("default recording state lights");
                    break;
            }


        }//end set recordind state lights 
        #endregion
        #region UI Commands

        private void toolsButton_Click(object sender, EventArgs e)
        {
            // Only the two known heights toggle the panel; any other height, such as after a
            // manual resize, leaves the click with no effect.
            if (this.Height == HEIGHT_TOOLS)
            {
                toolsButton.Image = Image.FromFile("plus.jpg");
                panel1.Hide();
                this.Size = new System.Drawing.Size(WIDTH_FORM, HEIGHT_NOTOOLS);
            }
            else if (this.Height == HEIGHT_NOTOOLS)
            {
                toolsButton.Image = Image.FromFile("minus.jpg");
                panel1.Show();
                this.Size = new System.Drawing.Size(WIDTH_FORM, HEIGHT_TOOLS);
            }
        }
            
        private void playButton_Click(object sender, EventArgs e)
        {
            setCamera(1);
        }

        private void stopButton_Click(object sender, EventArgs e)
        {
            setCamera(0);
        }
        /// <summary>
        /// sets the camera with phidget data
        /// sets shared dictionary to reflect home condition
        /// 0 = stop camera, 1 = start camera
        /// </summary>
        private void setCamera(int action)
        {
            switch (action)
            {
                case 0:
                    {
                        wc.Stop();
                        // Stopping the camera also stops awareness frames; case 1 restarts the
                        // timer and fires one tick at once so a frame goes out without waiting
                        // AWARENESS_INTERVAL.
                        awarenessTimer.Stop(); // when stop camera, stop 
                        twoWayTransmitting = false;
                        cameraCapturing = false;
                        
                        playButton.Enabled = true;
                        stopButton.Enabled = false;

                        if (servo1.Attached)
                            servo1.Motors[0].Position = CAMERA_AWAY_POSITION;
                        else
                            System.Console.WriteLine("Servo motor NOT attached");

                        if (hereRadiobutton.Checked)
                            setPresence(true);
                        else
                            setPresence(false);
                        checkPresence();

                        // A still image replaces the live preview and is sent as the home picture,
                        // so the school sees that the camera has stopped instead of a frozen
                        // frame.
                        Image camStoppedImage;
                        using (Image stoppedFile = Image.FromFile("stopped.jpg"))
                            camStoppedImage = new Bitmap(stoppedFile);
                        RecievedImageToControl(actualDisplay, camStoppedImage);
                        if (SD.Status == ConnectionStatus.Connected)
                        {
                            if (SD.ConnectionType == ConnectionType.Connect)
                                SD["/ClientImage"] = new JPEG(camStoppedImage, 39);

                        }

                        break;
                    }//end if 0
                case 1:
                    {
                        wc.Start();
                        if (servo1.Attached)
                            servo1.Motors[0].Position = CAMERA_TOWARD_POSITION;
                        else
                            System.Console.WriteLine("Servo motor NOT attached");

                        cameraCapturing = true;
                        playButton.Enabled = false;
                        stopButton.Enabled = true;
                        if (hereRadiobutton.Checked)
                            setPresence(true);
                        else
                            setPresence(false);
                        checkPresence();
                        awarenessTimer.Start();
                        awarenessTimer_Tick(null, null);

                        break;
                    }//end if 1 
                default:
                    {
                        System.Console.WriteLine("setCamera default switch statement");
                        break;
                    }
            }
            // This is written on every call, including an unknown action, so the school sees the
            // current capture state under "/ClientCameraCapturing", as in SD_Opened.
            if (cameraCapturing)
                SD["/ClientCameraCapturing"] = true;
            else
                SD["/ClientCameraCapturing"] = false;
            // checkPresence runs again after the capture flag has been published, even though each
            // case already called it.
            checkPresence();
        }//end set camera

        

        private void presenceRadioGroup_CheckedChanged(object sender, EventArgs e)
        {
            RadioButton radioButton = (RadioButton)sender;
            // Both radio buttons share this handler. The one being unchecked also raises the
            // event, and the Checked test ignores it.
            if (radioButton.Text.Equals("Here") && radioButton.Checked)
            {
                hereRadiobutton.Font = new System.Drawing.Font(hereRadiobutton.Font, FontStyle.Bold);
                notHereRadiobutton.Font = new System.Drawing.Font(notHereRadiobutton.Font, FontStyle.Regular);

                blurLabel.Enabled = false;
                blurTrackBar.Enabled = false;

                setPresence(true);
                checkPresence();
                callerIDSubscription_Notified(null, null);
            }
            else if (radioButton.Text.Equals("Not Here") && radioButton.Checked)
            {
                // Resetting the count lets the next school call ring up to three times again.
                callTimesPlayed = 0;
                notHereRadiobutton.Font = new System.Drawing.Font(notHereRadiobutton.Font, FontStyle.Bold);
                hereRadiobutton.Font = new System.Drawing.Font(hereRadiobutton.Font, FontStyle.Regular);

                blurLabel.Enabled = true;
                blurTrackBar.Enabled = true;

                setPresence(false);
                checkPresence();
                callerIDSubscription_Notified(null, null);

            }

        }//end pres radio button

        private void blurTrackBar_Scroll(object sender, EventArgs e)
        {
            blurAmount = blurTrackBar.Value;
            blurLabel.Text = "Blur Value: " + blurTrackBar.Value.ToString();
            blurImage();
            
        }//end blur track bar change

        private void cameraAngleTrackBar_Scroll(object sender, EventArgs e)
        {
            cameraAngle = cameraAngleTrackBar.Value;
            cameraAngleLabel.Text = "Camera Angle: " + cameraAngleTrackBar.Value.ToString();
            setCameraAngle();

        }// end camera angle track bar

        #endregion

    }//end class
}//end namespace
