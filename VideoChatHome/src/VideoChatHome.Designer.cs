using System.Drawing;
using System.Windows.Forms;

namespace VideoChatHome
{
    partial class VideoChatHome
    {
        private const int AWARENESS_INTERVAL = 3000;
        private const int SOUND_INTERVAL = 1000;
        private const int RECORDING_LIGHT_INTERVAL = 500;
        private const int NUM_RING_TIMES = 3;
        private const int PROXIMITY_MIN_TIMES = 5;
        private const int CAMERA_AWAY_POSITION = 180;
        private const int CAMERA_TOWARD_POSITION = 0;
        private const int WIDTH_FORM = 350;
        private const int HEIGHT_TOOLS = 618;
        private const int HEIGHT_NOTOOLS = 513;
        private const int HOME_BLUR_AMOUNT = 5;

        private bool present;
        private bool twoWayTransmitting;
        private bool homeBlurred;
        private bool schoolWaiting;
        private bool cameraCapturing;
        private bool blinkingRecordState;

        private int proxCount;
        private int blurAmount;
        private int cameraAngle;
        private int callTimesPlayed;

        private EasyImages.CameraClient wc;

        private GroupLab.GTNetworking.SharedDictionary SD;
        private GroupLab.GTNetworking.Subscription imageSubscription;
        private GroupLab.GTNetworking.Subscription pingSubscription;
        private GroupLab.GTNetworking.Subscription isHereSubscription;
        private GroupLab.GTNetworking.Subscription waitingSubscription;
        private GroupLab.GTNetworking.Subscription callerIDSubscription;
        private GroupLab.GTNetworking.Subscription cameraCapturingSubscription;

        private System.Windows.Forms.Timer awarenessTimer;
        private System.Windows.Forms.Timer schoolCallingTimer;
        private System.Windows.Forms.Timer recordingLightTimer;

        private System.Windows.Forms.PictureBox videoDisplay;
        private System.Windows.Forms.Button connectionButton;
        private GroupLab.SharedPhidgets.ConnectionManager connectionManager1;
        private GroupLab.SharedPhidgets.InterfaceKit interfaceKit1;
        private GroupLab.SharedPhidgets.Servo servo1;
        private System.Windows.Forms.PictureBox mirrorDisplay;
        private System.Windows.Forms.Button stopButton;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.PictureBox actualDisplay;
        private System.Windows.Forms.Button playButton;
        private System.Windows.Forms.Button toolsButton;
        private System.Windows.Forms.TrackBar blurTrackBar;
        private System.Windows.Forms.Label blurLabel;
        private System.Windows.Forms.TrackBar cameraAngleTrackBar;
        private System.Windows.Forms.Label cameraAngleLabel;
        private System.Windows.Forms.Label label1;
        private GroupLab.SharedPhidgets.TextLCD textLCD1;
        private System.Windows.Forms.Label recordingLabel;
        private System.Windows.Forms.RadioButton hereRadiobutton;
        private System.Windows.Forms.RadioButton notHereRadiobutton;
        private System.Windows.Forms.Label visitorLabel;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label disconnectedLabel;

        /// <summary>
        /// safely give an image to a control regardless of what thread it is on
        /// </summary>
        /// <param name="icontrol">the control to which we are assigning the image</param>
        /// <param name="image">the image we are trying to assign</param>
        public void RecievedImageToControl(PictureBox icontrol, Image image)
        {
            if (icontrol.InvokeRequired)
            {
                SetControlImage si = new SetControlImage(RecievedImageToControl);
                this.BeginInvoke(si, icontrol, image);
            }
            else
                icontrol.Image = image;
        }

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.connectionButton = new System.Windows.Forms.Button();
            this.connectionManager1 = new GroupLab.SharedPhidgets.ConnectionManager(this.components);
            this.interfaceKit1 = new GroupLab.SharedPhidgets.InterfaceKit(this.components);
            this.servo1 = new GroupLab.SharedPhidgets.Servo(this.components);
            this.recordingLabel = new System.Windows.Forms.Label();
            this.toolsButton = new System.Windows.Forms.Button();
            this.mirrorDisplay = new System.Windows.Forms.PictureBox();
            this.label4 = new System.Windows.Forms.Label();
            this.stopButton = new System.Windows.Forms.Button();
            this.label5 = new System.Windows.Forms.Label();
            this.actualDisplay = new System.Windows.Forms.PictureBox();
            this.playButton = new System.Windows.Forms.Button();
            this.blurTrackBar = new System.Windows.Forms.TrackBar();
            this.blurLabel = new System.Windows.Forms.Label();
            this.cameraAngleTrackBar = new System.Windows.Forms.TrackBar();
            this.cameraAngleLabel = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.textLCD1 = new GroupLab.SharedPhidgets.TextLCD(this.components);
            this.videoDisplay = new System.Windows.Forms.PictureBox();
            this.hereRadiobutton = new System.Windows.Forms.RadioButton();
            this.notHereRadiobutton = new System.Windows.Forms.RadioButton();
            this.visitorLabel = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.disconnectedLabel = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.mirrorDisplay)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.actualDisplay)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.blurTrackBar)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cameraAngleTrackBar)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.videoDisplay)).BeginInit();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // connectionButton
            // 
            this.connectionButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.connectionButton.Location = new System.Drawing.Point(230, 9);
            this.connectionButton.Name = "connectionButton";
            this.connectionButton.Size = new System.Drawing.Size(102, 24);
            this.connectionButton.TabIndex = 1;
            this.connectionButton.Text = "Connect!";
            this.connectionButton.UseVisualStyleBackColor = true;
            this.connectionButton.Click += new System.EventHandler(this.ConnectionButton_Click);
            // 
            // connectionManager1
            // 
            this.connectionManager1.SharedDictionaryURL = "tcp://localhost:sp";
            // 
            // interfaceKit1
            // 
            this.interfaceKit1.AutoAttach = true;
            this.interfaceKit1.FilterSerialNumbers.Add(31236);
            this.interfaceKit1.PhidgetDevice = null;
            // 
            // servo1
            // 
            this.servo1.AutoAttach = true;
            this.servo1.PhidgetDevice = null;
            // 
            // recordingLabel
            // 
            this.recordingLabel.AutoSize = true;
            this.recordingLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.recordingLabel.ForeColor = System.Drawing.Color.Black;
            this.recordingLabel.Location = new System.Drawing.Point(164, 446);
            this.recordingLabel.Name = "recordingLabel";
            this.recordingLabel.Size = new System.Drawing.Size(107, 24);
            this.recordingLabel.TabIndex = 14;
            this.recordingLabel.Text = "Recording";
            // 
            // toolsButton
            // 
            this.toolsButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.toolsButton.Image = global::VideoChatHome.Properties.Resources.plus1;
            this.toolsButton.Location = new System.Drawing.Point(13, 445);
            this.toolsButton.Name = "toolsButton";
            this.toolsButton.Size = new System.Drawing.Size(28, 27);
            this.toolsButton.TabIndex = 13;
            this.toolsButton.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            this.toolsButton.UseVisualStyleBackColor = true;
            this.toolsButton.Click += new System.EventHandler(this.toolsButton_Click);
            // 
            // mirrorDisplay
            // 
            this.mirrorDisplay.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.mirrorDisplay.Location = new System.Drawing.Point(12, 305);
            this.mirrorDisplay.Name = "mirrorDisplay";
            this.mirrorDisplay.Size = new System.Drawing.Size(160, 120);
            this.mirrorDisplay.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.mirrorDisplay.TabIndex = 2;
            this.mirrorDisplay.TabStop = false;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label4.ForeColor = System.Drawing.SystemColors.ControlText;
            this.label4.Location = new System.Drawing.Point(227, 428);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(56, 13);
            this.label4.TabIndex = 9;
            this.label4.Text = "sent frame";
            // 
            // stopButton
            // 
            this.stopButton.Image = global::VideoChatHome.Properties.Resources.stop;
            this.stopButton.Location = new System.Drawing.Point(305, 445);
            this.stopButton.Name = "stopButton";
            this.stopButton.Size = new System.Drawing.Size(28, 27);
            this.stopButton.TabIndex = 12;
            this.stopButton.UseVisualStyleBackColor = true;
            this.stopButton.Click += new System.EventHandler(this.stopButton_Click);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label5.ForeColor = System.Drawing.SystemColors.ControlText;
            this.label5.Location = new System.Drawing.Point(58, 428);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(66, 13);
            this.label5.TabIndex = 8;
            this.label5.Text = "camera feed";
            // 
            // actualDisplay
            // 
            this.actualDisplay.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.actualDisplay.Location = new System.Drawing.Point(172, 305);
            this.actualDisplay.Name = "actualDisplay";
            this.actualDisplay.Size = new System.Drawing.Size(160, 120);
            this.actualDisplay.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.actualDisplay.TabIndex = 7;
            this.actualDisplay.TabStop = false;
            // 
            // playButton
            // 
            this.playButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.playButton.Image = global::VideoChatHome.Properties.Resources.play;
            this.playButton.Location = new System.Drawing.Point(278, 445);
            this.playButton.Name = "playButton";
            this.playButton.Size = new System.Drawing.Size(27, 27);
            this.playButton.TabIndex = 11;
            this.playButton.UseVisualStyleBackColor = true;
            this.playButton.Click += new System.EventHandler(this.playButton_Click);
            // 
            // blurTrackBar
            // 
            this.blurTrackBar.Location = new System.Drawing.Point(87, 3);
            this.blurTrackBar.Maximum = 7;
            this.blurTrackBar.Name = "blurTrackBar";
            this.blurTrackBar.Size = new System.Drawing.Size(231, 45);
            this.blurTrackBar.TabIndex = 1;
            this.blurTrackBar.Scroll += new System.EventHandler(this.blurTrackBar_Scroll);
            // 
            // blurLabel
            // 
            this.blurLabel.AutoSize = true;
            this.blurLabel.Location = new System.Drawing.Point(14, 16);
            this.blurLabel.Name = "blurLabel";
            this.blurLabel.Size = new System.Drawing.Size(67, 13);
            this.blurLabel.TabIndex = 17;
            this.blurLabel.Text = "Blur Value: --";
            // 
            // cameraAngleTrackBar
            // 
            this.cameraAngleTrackBar.Location = new System.Drawing.Point(87, 41);
            this.cameraAngleTrackBar.Maximum = 1000;
            this.cameraAngleTrackBar.Name = "cameraAngleTrackBar";
            this.cameraAngleTrackBar.Size = new System.Drawing.Size(231, 45);
            this.cameraAngleTrackBar.SmallChange = 50;
            this.cameraAngleTrackBar.TabIndex = 100;
            this.cameraAngleTrackBar.TickFrequency = 25;
            this.cameraAngleTrackBar.Scroll += new System.EventHandler(this.cameraAngleTrackBar_Scroll);
            // 
            // cameraAngleLabel
            // 
            this.cameraAngleLabel.AutoSize = true;
            this.cameraAngleLabel.Location = new System.Drawing.Point(-1, 51);
            this.cameraAngleLabel.Name = "cameraAngleLabel";
            this.cameraAngleLabel.Size = new System.Drawing.Size(85, 13);
            this.cameraAngleLabel.TabIndex = 19;
            this.cameraAngleLabel.Text = "Camera Angle: --";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(10, 39);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(114, 16);
            this.label1.TabIndex = 21;
            this.label1.Text = "Kim talking to: ";
            // 
            // textLCD1
            // 
            this.textLCD1.AutoAttach = true;
            this.textLCD1.Backlight = false;
            this.textLCD1.CursorBlink = false;
            this.textLCD1.Display = "";
            this.textLCD1.FilterSerialNumbers.Add(2344);
            this.textLCD1.PhidgetDevice = null;
            // 
            // videoDisplay
            // 
            this.videoDisplay.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.videoDisplay.Location = new System.Drawing.Point(12, 64);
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
            this.hereRadiobutton.Location = new System.Drawing.Point(12, 12);
            this.hereRadiobutton.Name = "hereRadiobutton";
            this.hereRadiobutton.Size = new System.Drawing.Size(56, 20);
            this.hereRadiobutton.TabIndex = 17;
            this.hereRadiobutton.TabStop = true;
            this.hereRadiobutton.Text = "Here";
            this.hereRadiobutton.UseVisualStyleBackColor = true;
            this.hereRadiobutton.CheckedChanged += new System.EventHandler(this.presenceRadioGroup_CheckedChanged);
            // 
            // notHereRadiobutton
            // 
            this.notHereRadiobutton.AutoSize = true;
            this.notHereRadiobutton.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.notHereRadiobutton.Location = new System.Drawing.Point(70, 12);
            this.notHereRadiobutton.Name = "notHereRadiobutton";
            this.notHereRadiobutton.Size = new System.Drawing.Size(80, 20);
            this.notHereRadiobutton.TabIndex = 18;
            this.notHereRadiobutton.TabStop = true;
            this.notHereRadiobutton.Text = "Not Here";
            this.notHereRadiobutton.UseVisualStyleBackColor = true;
            this.notHereRadiobutton.CheckedChanged += new System.EventHandler(this.presenceRadioGroup_CheckedChanged);
            // 
            // visitorLabel
            // 
            this.visitorLabel.AutoSize = true;
            this.visitorLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.visitorLabel.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.visitorLabel.Location = new System.Drawing.Point(122, 39);
            this.visitorLabel.Name = "visitorLabel";
            this.visitorLabel.Size = new System.Drawing.Size(18, 16);
            this.visitorLabel.TabIndex = 22;
            this.visitorLabel.Text = "--";
            // 
            // panel1
            // 
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel1.Controls.Add(this.blurLabel);
            this.panel1.Controls.Add(this.cameraAngleTrackBar);
            this.panel1.Controls.Add(this.blurTrackBar);
            this.panel1.Controls.Add(this.cameraAngleLabel);
            this.panel1.Location = new System.Drawing.Point(13, 483);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(319, 88);
            this.panel1.TabIndex = 23;
            // 
            // disconnectedLabel
            // 
            this.disconnectedLabel.AutoSize = true;
            this.disconnectedLabel.BackColor = System.Drawing.Color.Transparent;
            this.disconnectedLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.disconnectedLabel.ForeColor = System.Drawing.Color.SteelBlue;
            this.disconnectedLabel.Location = new System.Drawing.Point(52, 171);
            this.disconnectedLabel.Name = "disconnectedLabel";
            this.disconnectedLabel.Size = new System.Drawing.Size(249, 25);
            this.disconnectedLabel.TabIndex = 24;
            this.disconnectedLabel.Text = "You are disconnected!";
            // 
            // VideoChatHome
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.ClientSize = new System.Drawing.Size(341, 580);
            this.Controls.Add(this.disconnectedLabel);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.toolsButton);
            this.Controls.Add(this.recordingLabel);
            this.Controls.Add(this.visitorLabel);
            this.Controls.Add(this.notHereRadiobutton);
            this.Controls.Add(this.stopButton);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.playButton);
            this.Controls.Add(this.mirrorDisplay);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.hereRadiobutton);
            this.Controls.Add(this.actualDisplay);
            this.Controls.Add(this.connectionButton);
            this.Controls.Add(this.videoDisplay);
            this.Name = "VideoChatHome";
            this.Text = "Twinned Media Viewer: HOME";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form1_FormClosing);
            ((System.ComponentModel.ISupportInitialize)(this.mirrorDisplay)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.actualDisplay)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.blurTrackBar)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cameraAngleTrackBar)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.videoDisplay)).EndInit();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        public delegate void SetControlImage(PictureBox icontrol, Bitmap image);
    }
}
