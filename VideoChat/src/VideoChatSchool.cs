/*
 * Runs one end of a paired video link as a WinForms form: it shows the local camera, publishes
 * JPEG frames under /ServerImage in a SharedDictionary opened as a client, and shows frames the
 * other end writes under /ClientImage. Local presence comes from the Here/Not Here radio buttons,
 * which sensor index 0 of an InterfaceKit can drive, and is published as /ServerIsHere.
 * checkPresence combines that with /ClientIsHere and both capture flags to pick the recording
 * light state and whether frames are sent on each ping. Sensor index 1, the play and stop buttons
 * and setCamera turn the camera with a servo and start or stop capture. Three timers refresh the
 * awareness frame, blink output 2 and republish the visitor name, and openConnection must run
 * after InitializeComponent because it reads the designer-created components.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Net.Sockets;
using System.Threading;
using GroupLab.SharedPhidgets;
using GroupLab.GTNetworking;
using EasyImages;

namespace VideoChat
{
	public class VideoChatSchool : System.Windows.Forms.Form
	{
    private System.Windows.Forms.PictureBox videoDisplay;
    private System.Windows.Forms.PictureBox mirrorDisplay;
    private System.Windows.Forms.PictureBox actualDisplay;

    /// <summary>
    /// Intervals are in milliseconds: an awareness frame every 3 s, the light output toggles every
    /// 0.5 s (one on-off cycle per second), and the visitor name is republished every 1 s.
    /// </summary>
    private const int AWARENESS_INTERVAL = 3000;
    /// <summary>
    /// Number of consecutive in-range readings on sensor index 1 needed before the camera is
    /// toggled.
    /// </summary>
    private const int PROXIMITY_MIN_TIMES = 5;
    private const int RECORDING_LIGHT_INTERVAL = 500;
    private const int CHECK_RFID_INTERVAL = 1000;
    private const int CHECK_VISITOR_INTERVAL = 1000;
    /// <summary>
    /// Servo positions written to Motors[0].Position by setCamera: 180 when stopping, 0 when
    /// starting.
    /// </summary>
    private const int CAMERA_AWAY_POSITION = 180;
    private const int CAMERA_TOWARD_POSITION = 0;

    /// <summary>
    /// twoWayTransmitting is set true only in checkPresence's both-here, both-capturing case;
    /// blinkingRecordState is read by the light timer; checkRFID gates rfid1_Tag.
    /// </summary>
    private bool present, twoWayTransmitting, cameraCapturing, blinkingRecordState, checkRFID;
    /// <summary>
    /// "--" means no visitor is named; "Visitor" means present with no known tag.
    /// </summary>
    private string visitorRFIDName;
    private System.Windows.Forms.Timer awarenessTimer, recordingLightTimer, visitorTimer;
    /// <summary>
    /// Count of consecutive sensor index 1 readings in the 200 to 250 range, reset on any reading
    /// outside it.
    /// </summary>
    private int proxCount;
    private EasyImages.CameraClient wc;

    private System.Windows.Forms.Label label2;
    private System.Windows.Forms.Label label3;
    private GroupLab.SharedPhidgets.ConnectionManager connectionManager1;
    private GroupLab.SharedPhidgets.InterfaceKit interfaceKit1;
    private GroupLab.GTNetworking.SharedDictionary SD;
    private GroupLab.GTNetworking.Subscription imageSubscription, pingSubscription, isHereSubscription, callerIDSubscription, cameraCapturingSubscription;
    private System.Windows.Forms.Button playButton;
    private GroupLab.SharedPhidgets.Servo servo1;
    private System.Windows.Forms.Button stopButton;
    private System.Windows.Forms.GroupBox cameraControlGroupBox;
    private GroupLab.SharedPhidgets.RFID rfid1;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.Label recordingLabel;
    private System.Windows.Forms.RadioButton hereRadiobutton;
    private System.Windows.Forms.RadioButton notHereRadiobutton;
    private System.Windows.Forms.TextBox visitorTextBox;

    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

		public VideoChatSchool()
		{
      //
      // Required for Windows Form Designer support
      // 
      Control.CheckForIllegalCrossThreadCalls = false;
      // The flag set just above turns off the WinForms exception for touching a control from a
      // thread other than its creator, so handlers here set control properties directly.
      InitializeComponent();

      // The timers are only created here; their Tick handlers are attached and started in
      // openConnection.
      awarenessTimer = new System.Windows.Forms.Timer();
      awarenessTimer.Interval = AWARENESS_INTERVAL;

      recordingLightTimer = new System.Windows.Forms.Timer();
      recordingLightTimer.Interval = RECORDING_LIGHT_INTERVAL;

      visitorTimer = new System.Windows.Forms.Timer();
      visitorTimer.Interval = CHECK_VISITOR_INTERVAL;

      wc = new EasyImages.CameraClient("DefaultCamera");
      wc.ReceivedFrame += new CameraClient.ReceivedFrameEventHandler(wc_ReceivedFrame);
      // Each received frame goes to mirrorDisplay, independent of whether frames are being
      // published.
      wc.Start();

      //default is not present, closed
      present = false;
      // Start state: not present, camera capturing, light blinking, no visitor.
      checkRFID = false;
      blinkingRecordState = true;
      twoWayTransmitting = false;
      cameraCapturing = true;
      proxCount = 0;
      visitorRFIDName = "--";

      // Subscriptions stay unconfigured until SD_Opened fills in their dictionary and patterns.
      SD = new SharedDictionary();
      pingSubscription = new Subscription();
      imageSubscription = new Subscription();
      isHereSubscription = new Subscription();
      callerIDSubscription = new Subscription();
      cameraCapturingSubscription = new Subscription();
      // Must follow InitializeComponent, since openConnection checks interfaceKit1 and starts
      // timers whose handlers use controls.
      this.openConnection();


      // Matches cameraCapturing being true: the stop button is enabled despite the designer
      // default, and Goldenrod is the blink colour used by setRecordingStateLights.
      playButton.Enabled = false;
      stopButton.Enabled = true;
      recordingLabel.ForeColor = Color.Goldenrod;
      visitorTextBox.Text = this.visitorRFIDName;

      // With an attached InterfaceKit the radio buttons are set by sensor index 0, so they are
      // only clickable when no kit is attached.
      if (this.interfaceKit1.Attached == true)
      {
        hereRadiobutton.Enabled = false;
        notHereRadiobutton.Enabled = false;
      }
      else
      {
        hereRadiobutton.Enabled = true;
        notHereRadiobutton.Enabled = true;
      }
      // Checking this button raises presenceRadioGroup_CheckedChanged, which runs
      // setPresence(false) and checkPresence and disables the visitor box.
      notHereRadiobutton.Checked = true; //assume the user is not here by default
      // Because Not Here was just checked, both branches end with the visitor label and box
      // disabled at startup.
      if (this.rfid1.Attached == true)
      {
        label1.Enabled = false;
        visitorTextBox.Enabled = false;
      }
      else
      {
        if (notHereRadiobutton.Checked == true)
        {
          label1.Enabled = false;
          visitorTextBox.Enabled = false;
        }
        else
        {
          label1.Enabled = true;
          visitorTextBox.Enabled = true;
        }
      }
      //if you're not here, can't enter anything, otherwise rfid should check your realtag

		}

    /// <summary>
    /// Every 3 s, while capturing and not already exchanging frames on pings, publishes the current
    /// camera frame as /ServerImage and shows it in actualDisplay.
    /// </summary>
    private void awarenessTimer_Tick(object sender, EventArgs e)
    {
      if(twoWayTransmitting)  // don't open connections if we are already snapping anyways
        return;
      if (!cameraCapturing)
        return;

      if (this.SD.Status == ConnectionStatus.Open)
      {
        if (this.SD.ConnectionType == ConnectionType.Client)
        {
          //get local frame from camera
            SD["/ServerImage"] = new JPEG(this.wc.GetFrame(), 39L);
          
          // The key was just written, so this shows the frame that was sent under the "sent frame"
          // label.
          if(SD.Contains("/ServerImage"))
            this.RecievedImageToControl(actualDisplay, (SD["/ServerImage"] as JPEG).GetImage());
        }
      }
    }

    /// <summary>
    /// Toggles output 2 only in blink state; the solid and none states set the output directly, so
    /// this timer does nothing for them.
    /// </summary>
    private void recordingLightTimer_Tick(object sender, EventArgs e)
    {
      if (this.blinkingRecordState == true)
      {
        if(this.interfaceKit1 != null && this.interfaceKit1.Attached)
          this.interfaceKit1.Outputs[2].State = !this.interfaceKit1.Outputs[2].State;
      }
    }

    private void visitorTimer_Tick(object sender, EventArgs e)
    {
      // Reuses the text handler with null arguments to republish /ServerCallerID each second and
      // to restore "--" if the box was emptied.
      visitorTextBox_TextChanged(null, null);
    }


    private void wc_ReceivedFrame(object sender, CameraEventArgs e)
    {
      RecievedImageToControl(this.mirrorDisplay, e.Bitmap);
    }

    //For displaying the image on the screen
    public delegate void SetControlImage(PictureBox icontrol, Bitmap image);
    
    /// <summary>
    /// When called off the UI thread, queues a call to itself through BeginInvoke; on the UI thread
    /// InvokeRequired is false and the image is assigned directly.
    /// </summary>
    public void RecievedImageToControl(PictureBox icontrol, Image image)
    {
      //Der Task, der die Funktion ausführen soll, nicht synchron (das mache ich nur sicherheitshalber und kann im Endeffekt auch "Invoke" sein), in der GUI ausführen
      if (icontrol.InvokeRequired)
      {
        SetControlImage newTask = new SetControlImage(RecievedImageToControl);
        // BeginInvoke returns without waiting for the image to be set.
        this.BeginInvoke(newTask, new object[2]{icontrol,image});
      }
      else
        icontrol.Image = image;
    }

    /// <summary>
    /// Attaches Opened and Closed before Open so the subscription setup in SD_Opened runs once the
    /// connection opens.
    /// </summary>
    private void openConnection()
    {
      //has to be called after component inits so components are not null
      this.SD.Url = "tcp://localhost:TwinnedMediaSpace";
      this.SD.Opened += new System.EventHandler(SD_Opened);
      this.SD.Closed += new System.EventHandler(SD_Closed);
      SD.Open();

      // The sensor handler is registered only if the kit is attached at the moment this runs.
      if(interfaceKit1 != null && this.interfaceKit1.Attached == true)
        this.interfaceKit1.SensorChange += new IndexSensorChangeEventHandler(this.interfaceKit1_SensorChange);

      this.awarenessTimer.Tick += new System.EventHandler(this.awarenessTimer_Tick);
      this.awarenessTimer.Start();

      this.recordingLightTimer.Tick += new System.EventHandler(this.recordingLightTimer_Tick);
      this.recordingLightTimer.Start();

      this.visitorTimer.Tick += new System.EventHandler(this.visitorTimer_Tick);
      this.visitorTimer.Start();
    }

    /// <summary>
    /// Once open, loads stored values and configures five subscriptions, each between BeginInit and
    /// EndInit. Patterns are set only for a client connection, and each one watches a /Client...
    /// key.
    /// </summary>
    private void SD_Opened(object sender, EventArgs e)
    {
      //listen for opening

      this.SD.ConnectToSQLServer(@"server=dbserver.example\SQLEXPRESS;Trusted_Connection=yes;database=master;connection timeout=30");
      // Stored values are loaded before the default flags below are checked with Contains and
      // written.
      this.SD.LoadStoredValues();

      this.imageSubscription.BeginInit();  
      imageSubscription.Dictionary = SD;
      if(SD.ConnectionType == ConnectionType.Client) 
        imageSubscription.Pattern = "/ClientImage";
      imageSubscription.Notified +=new SubscriptionEventHandler(imageSubscription_Notified);
      imageSubscription.EndInit();

      pingSubscription.BeginInit();  
      pingSubscription.Dictionary = SD;
      if(SD.ConnectionType == ConnectionType.Client) 
        pingSubscription.Pattern = "/ClientPing";
      pingSubscription.Notified +=new SubscriptionEventHandler(pingSubscription_Notified);
      pingSubscription.EndInit();

      isHereSubscription.BeginInit();
      isHereSubscription.Dictionary = SD;
      if (SD.ConnectionType == ConnectionType.Client)
      {
        isHereSubscription.Pattern = "/ClientIsHere";
        // Presence and capture flags that the dictionary lacks start false, so the bool casts in
        // checkPresence always find a value; the home's flags already there are kept.
        if (!SD.Contains("/ClientIsHere"))
          SD["/ClientIsHere"] = false;
        SD["/ServerIsHere"] = false;
      }
      isHereSubscription.Notified += new SubscriptionEventHandler(isHereSubscription_Notified);
      isHereSubscription.EndInit();

      callerIDSubscription.BeginInit();
      callerIDSubscription.Dictionary = SD;
      if (SD.ConnectionType == ConnectionType.Client)
        callerIDSubscription.Pattern = "/ClientCallerID";
      callerIDSubscription.Notified += new SubscriptionEventHandler(callerIDSubscription_Notified);
      callerIDSubscription.EndInit();

      cameraCapturingSubscription.BeginInit();
      cameraCapturingSubscription.Dictionary = SD;
      if (SD.ConnectionType == ConnectionType.Client)
      {
        cameraCapturingSubscription.Pattern = "/ClientCameraCapturing";
        if (!SD.Contains("/ClientCameraCapturing"))
          SD["/ClientCameraCapturing"] = false;
        SD["/ServerCameraCapturing"] = false;
      }
      cameraCapturingSubscription.Notified += new SubscriptionEventHandler(cameraCapturingSubscription_Notified);
      cameraCapturingSubscription.EndInit();

      // Overwrites the false written above with the real capture state, so the other end sees true
      // while this camera runs.
      if (cameraCapturing)
        SD["/ServerCameraCapturing"] = true;
      else
        SD["/ServerCameraCapturing"] = false;
    }

    //lights off
    private void SD_Closed(object sender, EventArgs args)
    {
      // When the connection closes, output 2 is switched off so the light does not stay lit.
      if(interfaceKit1 != null && this.interfaceKit1.Attached == true)
        this.interfaceKit1.Outputs[2].State = false;
    }

    /// <summary>
    /// Publishes one frame, and only when the dictionary is open as a client and the camera is
    /// capturing. The local actualDisplay is refreshed in imageSubscription_Notified.
    /// </summary>
    private void takeSnap()
    {
      if (SD.Status == ConnectionStatus.Open)
      {
        if (SD.ConnectionType == ConnectionType.Client)
        {
          if(cameraCapturing)
            SD["/ServerImage"] = new JPEG(this.wc.GetFrame(), 39L);
        }
      }
    }

    //call back for receiving the client image
    private void imageSubscription_Notified(object sender, SubscriptionEventArgs e)
    {
      // The as cast yields null for any value that isn't a JPEG, and then videoDisplay is left
      // unchanged.
      JPEG jpg = e.Value as JPEG;

      if (jpg != null)
      {
        this.RecievedImageToControl(videoDisplay, jpg.GetImage());
      }

      if (SD.ConnectionType == ConnectionType.Client)
      {
        // school images show their frames here, just set our local
        if(SD.Contains("/ServerImage") == true)
          this.RecievedImageToControl(actualDisplay, (SD["/ServerImage"] as JPEG).GetImage());
        // Each received client image is answered by writing /ServerPing.
        SD["/ServerPing"] = "ping!";
      }
    }

    //call back for pinging - the pinger also takes a snap on their end



    private void pingSubscription_Notified(object sender, SubscriptionEventArgs e)
    {
      // Frames are sent on pings only while twoWayTransmitting is true, which checkPresence sets
      // in the both-here, both-capturing case.
      if (this.twoWayTransmitting)
        this.takeSnap();
    }


    private void callerIDSubscription_Notified(object sender, SubscriptionEventArgs e)
    {

    }

    /// <summary>
    /// A change to the other end's capture flag can change the light and transmit state, so
    /// presence is re-evaluated.
    /// </summary>
    private void cameraCapturingSubscription_Notified(object sender, SubscriptionEventArgs e)
    {
      checkPresence();
    }

	  /// <summary>
	  /// Clean up any resources being used.
	  /// </summary>
    protected override void Dispose( bool disposing )
    {
      if( disposing )
      {
        if(components != null)
        {
          components.Dispose();
        }
      }
      base.Dispose( disposing );
    }

    #region Windows Form Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      this.label2 = new System.Windows.Forms.Label();
      this.label3 = new System.Windows.Forms.Label();
      this.connectionManager1 = new GroupLab.SharedPhidgets.ConnectionManager(this.components);
      this.interfaceKit1 = new GroupLab.SharedPhidgets.InterfaceKit(this.components);
      this.servo1 = new GroupLab.SharedPhidgets.Servo(this.components);
      this.cameraControlGroupBox = new System.Windows.Forms.GroupBox();
      this.recordingLabel = new System.Windows.Forms.Label();
      this.mirrorDisplay = new System.Windows.Forms.PictureBox();
      this.stopButton = new System.Windows.Forms.Button();
      this.actualDisplay = new System.Windows.Forms.PictureBox();
      this.playButton = new System.Windows.Forms.Button();
      this.rfid1 = new GroupLab.SharedPhidgets.RFID(this.components);
      this.label1 = new System.Windows.Forms.Label();
      this.videoDisplay = new System.Windows.Forms.PictureBox();
      this.hereRadiobutton = new System.Windows.Forms.RadioButton();
      this.notHereRadiobutton = new System.Windows.Forms.RadioButton();
      this.visitorTextBox = new System.Windows.Forms.TextBox();
      this.cameraControlGroupBox.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.mirrorDisplay)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.actualDisplay)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.videoDisplay)).BeginInit();
      this.SuspendLayout();
      // 
      // label2
      // 
      this.label2.AutoSize = true;
      this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.label2.ForeColor = System.Drawing.SystemColors.ControlText;
      this.label2.Location = new System.Drawing.Point(73, 141);
      this.label2.Name = "label2";
      this.label2.Size = new System.Drawing.Size(66, 13);
      this.label2.TabIndex = 8;
      this.label2.Text = "camera feed";
      // 
      // label3
      // 
      this.label3.AutoSize = true;
      this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.label3.ForeColor = System.Drawing.SystemColors.ControlText;
      this.label3.Location = new System.Drawing.Point(237, 141);
      this.label3.Name = "label3";
      this.label3.Size = new System.Drawing.Size(56, 13);
      this.label3.TabIndex = 9;
      this.label3.Text = "sent frame";
      // 
      // connectionManager1
      // 
      this.connectionManager1.SharedDictionaryURL = "tcp://localhost:sp";
      // 
      // interfaceKit1
      // 
      this.interfaceKit1.AutoAttach = true;
      this.interfaceKit1.PhidgetDevice = null;
      // 
      // servo1
      // 
      this.servo1.AutoAttach = true;
      this.servo1.PhidgetDevice = null;
      // 
      // cameraControlGroupBox
      // 
      this.cameraControlGroupBox.Controls.Add(this.recordingLabel);
      this.cameraControlGroupBox.Controls.Add(this.mirrorDisplay);
      this.cameraControlGroupBox.Controls.Add(this.label3);
      this.cameraControlGroupBox.Controls.Add(this.stopButton);
      this.cameraControlGroupBox.Controls.Add(this.label2);
      this.cameraControlGroupBox.Controls.Add(this.actualDisplay);
      this.cameraControlGroupBox.Controls.Add(this.playButton);
      this.cameraControlGroupBox.Location = new System.Drawing.Point(12, 305);
      this.cameraControlGroupBox.Name = "cameraControlGroupBox";
      this.cameraControlGroupBox.Size = new System.Drawing.Size(360, 209);
      this.cameraControlGroupBox.TabIndex = 13;
      this.cameraControlGroupBox.TabStop = false;
      this.cameraControlGroupBox.Text = "Camera Controls";
      // 
      // recordingLabel
      // 
      this.recordingLabel.AutoSize = true;
      this.recordingLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.recordingLabel.ForeColor = System.Drawing.Color.Black;
      this.recordingLabel.Location = new System.Drawing.Point(174, 172);
      this.recordingLabel.Name = "recordingLabel";
      this.recordingLabel.Size = new System.Drawing.Size(107, 24);
      this.recordingLabel.TabIndex = 13;
      this.recordingLabel.Text = "Recording";
      // 
      // mirrorDisplay
      // 
      this.mirrorDisplay.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.mirrorDisplay.Location = new System.Drawing.Point(22, 18);
      this.mirrorDisplay.Name = "mirrorDisplay";
      this.mirrorDisplay.Size = new System.Drawing.Size(160, 120);
      this.mirrorDisplay.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
      this.mirrorDisplay.TabIndex = 2;
      this.mirrorDisplay.TabStop = false;
      // 
      // stopButton
      // 
      this.stopButton.Enabled = false;
      this.stopButton.Image = global::VideoChat.Properties.Resources.stop;
      this.stopButton.Location = new System.Drawing.Point(316, 169);
      this.stopButton.Name = "stopButton";
      this.stopButton.Size = new System.Drawing.Size(28, 27);
      this.stopButton.TabIndex = 12;
      this.stopButton.UseVisualStyleBackColor = true;
      this.stopButton.Click += new System.EventHandler(this.stopButton_Click);
      // 
      // actualDisplay
      // 
      this.actualDisplay.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.actualDisplay.Location = new System.Drawing.Point(185, 18);
      this.actualDisplay.Name = "actualDisplay";
      this.actualDisplay.Size = new System.Drawing.Size(160, 120);
      this.actualDisplay.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
      this.actualDisplay.TabIndex = 7;
      this.actualDisplay.TabStop = false;
      // 
      // playButton
      // 
      this.playButton.Enabled = false;
      this.playButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.playButton.Image = global::VideoChat.Properties.Resources.play;
      this.playButton.Location = new System.Drawing.Point(287, 169);
      this.playButton.Name = "playButton";
      this.playButton.Size = new System.Drawing.Size(27, 27);
      this.playButton.TabIndex = 11;
      this.playButton.UseVisualStyleBackColor = true;
      this.playButton.Click += new System.EventHandler(this.playButton_Click);
      // 
      // rfid1
      // 
      this.rfid1.AutoAttach = true;
      this.rfid1.DelayTime = 1F;
      this.rfid1.PhidgetDevice = null;
      this.rfid1.UseDelayTime = false;
      this.rfid1.Tag += new GroupLab.SharedPhidgets.RFIDTagEventHandler(this.rfid1_Tag);
      // 
      // label1
      // 
      this.label1.AutoSize = true;
      this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.label1.Location = new System.Drawing.Point(33, 37);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(66, 16);
      this.label1.TabIndex = 15;
      this.label1.Text = "You are:";
      // 
      // videoDisplay
      // 
      this.videoDisplay.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.videoDisplay.Location = new System.Drawing.Point(36, 60);
      this.videoDisplay.Name = "videoDisplay";
      this.videoDisplay.Size = new System.Drawing.Size(320, 240);
      this.videoDisplay.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
      this.videoDisplay.TabIndex = 0;
      this.videoDisplay.TabStop = false;
      // 
      // hereRadiobutton
      // 
      this.hereRadiobutton.AutoSize = true;
      this.hereRadiobutton.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.hereRadiobutton.Location = new System.Drawing.Point(284, 17);
      this.hereRadiobutton.Name = "hereRadiobutton";
      this.hereRadiobutton.Size = new System.Drawing.Size(56, 20);
      this.hereRadiobutton.TabIndex = 16;
      this.hereRadiobutton.TabStop = true;
      this.hereRadiobutton.Text = "Here";
      this.hereRadiobutton.UseVisualStyleBackColor = true;
      this.hereRadiobutton.CheckedChanged += new System.EventHandler(this.presenceRadioGroup_CheckedChanged);
      // 
      // notHereRadiobutton
      // 
      this.notHereRadiobutton.AutoSize = true;
      this.notHereRadiobutton.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.notHereRadiobutton.Location = new System.Drawing.Point(284, 35);
      this.notHereRadiobutton.Name = "notHereRadiobutton";
      this.notHereRadiobutton.Size = new System.Drawing.Size(80, 20);
      this.notHereRadiobutton.TabIndex = 17;
      this.notHereRadiobutton.TabStop = true;
      this.notHereRadiobutton.Text = "Not Here";
      this.notHereRadiobutton.UseVisualStyleBackColor = true;
      this.notHereRadiobutton.CheckedChanged += new System.EventHandler(this.presenceRadioGroup_CheckedChanged);
      // 
      // visitorTextBox
      // 
      this.visitorTextBox.Location = new System.Drawing.Point(99, 33);
      this.visitorTextBox.Name = "visitorTextBox";
      this.visitorTextBox.Size = new System.Drawing.Size(173, 20);
      this.visitorTextBox.TabIndex = 18;
      this.visitorTextBox.TextChanged += new System.EventHandler(this.visitorTextBox_TextChanged);
      // 
      // VideoChatSchool
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.BackColor = System.Drawing.SystemColors.Control;
      this.ClientSize = new System.Drawing.Size(385, 526);
      this.Controls.Add(this.visitorTextBox);
      this.Controls.Add(this.notHereRadiobutton);
      this.Controls.Add(this.hereRadiobutton);
      this.Controls.Add(this.label1);
      this.Controls.Add(this.cameraControlGroupBox);
      this.Controls.Add(this.videoDisplay);
      this.Name = "VideoChatSchool";
      this.Text = "Twinned Media Viewer: SCHOOL";
      this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form1_FormClosing);
      this.cameraControlGroupBox.ResumeLayout(false);
      this.cameraControlGroupBox.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.mirrorDisplay)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.actualDisplay)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.videoDisplay)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();

    }
    #endregion

    //the core of the showing awareness system's logic
    private void checkPresence()
    {
      // otherPresent stays false unless the connection is a client. The bool casts need the keys
      // to exist, which SD_Opened ensures by writing defaults. Example: present true,
      // /ClientIsHere true and both capturing give state 3 with a solid light and an immediate
      // snap.
      bool otherPresent = false;
      if (this.SD.ConnectionType.Equals(ConnectionType.Client))
      {
        otherPresent = (bool)SD["/ClientIsHere"];
        Console.WriteLine("otherPresent: " + otherPresent);
      }

      if (this.present == true && otherPresent == false)
      {
        ////force blinking for awareness
        Console.WriteLine("State 1: this here, other isn't");
        // /WaitingOnHome is set true only in this state, and setPresence(false) clears it.
        this.SD["/WaitingOnHome"] = true;
        this.twoWayTransmitting = false;
        if (cameraCapturing == true)
          setRecordingStateLights("blink");
        else
          setRecordingStateLights("none");
      }
      else if (this.present == false && otherPresent == true)
      {
        Console.WriteLine("State 2: This not here, other is here");
        this.twoWayTransmitting = false;
        if (cameraCapturing == true)
          setRecordingStateLights("blink");
        else
          setRecordingStateLights("none");
      }
      else if (this.present == true && otherPresent == true)
      {
        Console.WriteLine("State 3: Both here");
        // Within state 3, only both cameras capturing turns on two-way transfer. If only this
        // camera captures, the light blinks. If this camera is stopped, the light is off whatever
        // the other end does.
        if ((cameraCapturing == true) && ((bool)SD["/ClientCameraCapturing"] == true))
        {
          setRecordingStateLights("solid");
          twoWayTransmitting = true;
          takeSnap();
        }
        else if ((cameraCapturing == true) && ((bool)SD["/ClientCameraCapturing"] == false))
        {
          setRecordingStateLights("blink");
          twoWayTransmitting = false;
        }
        else if ((cameraCapturing == false) && ((bool)SD["/ClientCameraCapturing"] == true))
        {
          setRecordingStateLights("none");
          twoWayTransmitting = false;
        }
        else if ((cameraCapturing == false) && ((bool)SD["/ClientCameraCapturing"] == false))
        {
          setRecordingStateLights("none");
          twoWayTransmitting = false;
        }
      }
      else if (this.present == false && otherPresent == false)
      {
        Console.WriteLine("State 4: Both not here");
        this.twoWayTransmitting = false;
        if (cameraCapturing == true)
          setRecordingStateLights("blink");
        else
          setRecordingStateLights("none");
      }
    }

    private void isHereSubscription_Notified(object sender, SubscriptionEventArgs e)
    {
      checkPresence();
    }
    

    /// <summary>
    /// Stops the camera and clears the light before closing the dictionary. The close also raises
    /// SD_Closed, which switches output 2 off again.
    /// </summary>
    private void Form1_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
    {
      wc.Stop();
      setRecordingStateLights("none");
      if (this.SD.Status == ConnectionStatus.Open)
      {
        SD.Close();
      }


    }

    //sets the state of presence based on visitor controls, feeds into the checkPresence logic
    private void setPresence(bool pres)
    {
      // Publishes /ServerIsHere for a client connection, and leaving also clears /WaitingOnHome.
      // This method does not call checkPresence, so every caller does that afterwards.
      if (pres == true)
      {
        this.present = true;
        if (SD.ConnectionType == ConnectionType.Client)
        {
          SD["/ServerIsHere"] = true;
        }
      }
      else
      {
        this.present = false;
        if (SD.ConnectionType == ConnectionType.Client)
        {
          SD["/ServerIsHere"] = false;
          SD["/WaitingOnHome"] = false;
        }
      }

      // With a reader attached, arriving as "--" renames the visitor to "Visitor" and publishes
      // it. Every present branch turns tag checking on, and leaving resets the name to "--" and
      // turns it off.
      if (this.rfid1.Attached == true)
      {
        if (this.present == true)
        {
          if (this.visitorRFIDName.Equals("--"))
          {
            //make it say visitor
            visitorRFIDName = "Visitor";
            this.visitorTextBox.Text = this.visitorRFIDName;
            SD["/ServerCallerID"] = this.visitorRFIDName;
            this.checkRFID = true;
            //start polling for new rfids every other second
          }
          else if (this.visitorRFIDName.Equals("Visitor") || this.visitorRFIDName.Equals("--"))
          {
            //don't do anything - go back to pulling this way
            checkRFID = true;
          }
          else if (!this.visitorRFIDName.Equals("Visitor"))
          {
            //restart the polling again
            checkRFID = true;
          }

        }
        else
        {
          this.visitorRFIDName = "--";
          SD["/ServerCallerID"] = this.visitorRFIDName;
          this.visitorTextBox.Text = this.visitorRFIDName;
          this.checkRFID = false;
        }
      }

    }

    //callback for receiving proximity data, receiving user input for presence
    private void interfaceKit1_SensorChange(object sender, GroupLab.SharedPhidgets.IndexSensorChangeEventArgs e)
    {
      // Sensor input is ignored until the dictionary is open.
      if (this.SD.Status != ConnectionStatus.Open)
        return;

      // Index 0 picks presence by threshold, for example 80 checks Here and 100 checks Not Here.
      // Setting Checked raises the radio handler only when the value changes.
      if (e.Index == 0)
      {
        if (e.Value < 100)
        {
          hereRadiobutton.Checked = true;
        }
        else if (e.Value >= 100)
        {
          notHereRadiobutton.Checked = true;
        }
      }
      if (e.Index == 1)
      {
        // Example: readings 210, 220, 230, 240, 215 bring proxCount to 5 on the fifth reading. It
        // is reset to 0, and the camera stops if it was capturing or starts if not. A reading of
        // 199 or 251 resets the count.
        if (e.Value >= 200 && e.Value <= 250 )//255 is approx 10cm, within 40cm is 60-70?
        {
          ++proxCount;
          if (proxCount >= PROXIMITY_MIN_TIMES)
          {
            proxCount = 0;
            if (this.cameraCapturing == true)
              setCamera(0);
            else
              setCamera(1);
          }
        }
        else
        {
          proxCount = 0;
        }
      }
    }

    //turn on the lights between th two extremes
    private void setRecordingStateLights(string state)
    {
      // Sets the label colour and output 2 for each state. "blink" leaves the output as it is for
      // the timer to toggle, and unknown strings only log.
      switch (state)
      {
        case "solid":
          Console.WriteLine("Solid both transmitting");
          this.recordingLabel.ForeColor = Color.Red;
          this.blinkingRecordState = false;
          if (this.interfaceKit1 != null && this.interfaceKit1.Attached == true)
            this.interfaceKit1.Outputs[2].State = true;
          break;
        case "blink":
          Console.WriteLine("Blinking awareness state");
          this.recordingLabel.ForeColor = Color.Goldenrod;
          this.blinkingRecordState = true;
          //blinking handled in the timer
          break;
        case "none":
          Console.WriteLine("not capturing anything");
          this.recordingLabel.ForeColor = Color.LightGray;
          this.blinkingRecordState = false;
          if (this.interfaceKit1 != null && this.interfaceKit1.Attached == true)
            this.interfaceKit1.Outputs[2].State = false;
          break;
        default:
          Console.WriteLine("default recording state lights");
          break;
      }
    }

    // for turning servo
    private void playButton_Click(object sender, System.EventArgs e)
    {
      //move servo back toward
      setCamera(1);
    }

    private void stopButton_Click(object sender, System.EventArgs e)
    {
      //move camera away
      setCamera(0);
    }

    //encapsulated method of setting the camera state: 0 turns it away and stops, 1 turns it toward and starts
    private void setCamera(int action)
    {
      // Action 0 stops capture and turns the camera away, and 1 does the reverse. Any other value
      // only logs, but still republishes the flag and rechecks presence below.
      switch (action)
      {
        case 0:
          wc.Stop();
          this.playButton.Enabled = true;
          this.stopButton.Enabled = false;
          if (this.servo1.Attached == true)
          {
            this.servo1.Motors[0].Position = CAMERA_AWAY_POSITION;
          }
          this.awarenessTimer.Stop();
          this.twoWayTransmitting = false;
          this.cameraCapturing = false;
          if (this.hereRadiobutton.Checked == true)
            this.setPresence(true);
          else 
            this.setPresence( false);
          // checkPresence reads the local cameraCapturing, already updated above, so the light is
          // correct even before /ServerCameraCapturing is republished.
          checkPresence();

          Image camStoppedImage;
          // Copying into a new Bitmap inside using lets the file be released. The path is
          // relative, so it is resolved against the working directory.
          using (Image stoppedFile = System.Drawing.Image.FromFile("stopped.jpg"))
            camStoppedImage = new Bitmap(stoppedFile);
          this.RecievedImageToControl(this.actualDisplay, camStoppedImage);

          if (this.SD.Status == ConnectionStatus.Open)
          {
            if (this.SD.ConnectionType == ConnectionType.Client)
              SD["/ServerImage"] = new JPEG(camStoppedImage, 39L);
          }

          break;
        case 1:
          wc.Start();
          this.playButton.Enabled = false;
          this.stopButton.Enabled = true;
          if (this.servo1.Attached == true)
          {
            this.servo1.Motors[0].Position = CAMERA_TOWARD_POSITION;
          }
          this.cameraCapturing = true;
          if (this.hereRadiobutton.Checked == true)
            this.setPresence(true);
          else
            this.setPresence(false);
          checkPresence();
          this.awarenessTimer.Start();
          // Runs one tick at once so a frame goes out without waiting 3 s. The tick returns early
          // if checkPresence just started two-way transfer.
          this.awarenessTimer_Tick(null, null);
          break;
        default:
          Console.WriteLine("setCamera default switch statement");
          break;
      }
      // The flag is republished after both cases, so the other end sees each capture change.
      if (cameraCapturing)
        SD["/ServerCameraCapturing"] = true;
      else
        SD["/ServerCameraCapturing"] = false;

      //to get the check presence running so out of hte way interaction works when here
      checkPresence();
    }

    //handling visitors
    private void rfid1_Tag(object sender, GroupLab.SharedPhidgets.RFIDTagEventArgs e)
    {
      // Tags are looked up only while present with a reader. For example tag "abc" reads key
      // "/TwinMediaRFIDS/abc", and an unknown tag gives "Visitor". Setting the text raises
      // TextChanged, which publishes /ServerCallerID as well.
      if (this.checkRFID)
      {
        System.Console.WriteLine("Checking RFID");
        if (SD.Contains("/TwinMediaRFIDS/" + e.Tag))
        {
          visitorRFIDName = SD["/TwinMediaRFIDS/" + e.Tag].ToString();
        }
        else
        {
          visitorRFIDName = "Visitor";
        }
        this.visitorTextBox.Text = visitorRFIDName;
        SD["/ServerCallerID"] = this.visitorRFIDName;
      }
    }

    private void visitorTextBox_TextChanged(object sender, System.EventArgs e)
    {
      // An empty box becomes "--". That assignment raises TextChanged again, and the second pass
      // sees non-empty text and only publishes.
      if (this.visitorTextBox.Text.Length == 0)
        this.visitorTextBox.Text = "--";
      SD["/ServerCallerID"] = this.visitorTextBox.Text;
    }

    //switching modes from here to not here manually
    private void presenceRadioGroup_CheckedChanged(object sender, System.EventArgs e)
    {
      // Switching buttons raises the event on both: the one being unchecked matches neither
      // branch, so only the newly checked one acts.
      RadioButton rb = (RadioButton)sender;
      if (rb.Text.Equals("Here") && rb.Checked == true)
      {
        this.hereRadiobutton.Font = new Font(this.hereRadiobutton.Font, FontStyle.Bold);
        this.notHereRadiobutton.Font = new Font(this.notHereRadiobutton.Font, FontStyle.Regular);
        this.setPresence(true);
        checkPresence();

        label1.Enabled = true;
        visitorTextBox.Enabled = true;
      }
      else if (rb.Text.Equals("Not Here") && rb.Checked == true)
      {
        this.notHereRadiobutton.Font = new Font(this.notHereRadiobutton.Font, FontStyle.Bold);
        this.hereRadiobutton.Font = new Font(this.hereRadiobutton.Font, FontStyle.Regular);
        this.setPresence(false);
        checkPresence();
        // Resetting the text publishes "--" as the caller ID through TextChanged.
        this.visitorTextBox.Text = "--";

        label1.Enabled = false;
        visitorTextBox.Enabled = false;
      }
    }
	}
}
