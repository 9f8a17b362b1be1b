// Stand-in for the EasyImages library: a synthetic camera (no camera can be had here), JPEG frames
// that cross the shared dictionary, and the distortion that blurs the home's picture.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Threading;

namespace EasyImages
{
    public class CameraEventArgs : EventArgs
    {
        public CameraEventArgs(Bitmap bitmap)
        {
            Bitmap = bitmap;
        }

        public Bitmap Bitmap { get; private set; }
    }

    // Makes a new 320x240 frame about ten times a second while started; a frame is never changed
    // after it is handed out.
    public class CameraClient
    {
        public delegate void ReceivedFrameEventHandler(object sender, CameraEventArgs e);

        private readonly string cameraName;
        private Thread thread;
        private Bitmap frame;
        private int frameNumber;

        public CameraClient(string cameraName)
        {
            this.cameraName = cameraName;
        }

        public event ReceivedFrameEventHandler ReceivedFrame;

        public void Start()
        {
            lock (this)
            {
                if (thread != null)
                    return;
                thread = new Thread(Run) { IsBackground = true };
                thread.Start();
            }
        }

        public void Stop()
        {
            lock (this)
                thread = null;
        }

        public Bitmap GetFrame()
        {
            lock (this)
                return frame ?? (frame = MakeFrame());
        }

        private void Run()
        {
            while (thread == Thread.CurrentThread)
            {
                Bitmap next = MakeFrame();
                lock (this)
                    frame = next;
                if (ReceivedFrame != null)
                    ReceivedFrame(this, new CameraEventArgs(next));
                Thread.Sleep(100);
            }
        }

        private Bitmap MakeFrame()
        {
            int number = Interlocked.Increment(ref frameNumber);
            Bitmap bitmap = new Bitmap(320, 240);
            using (Graphics g = Graphics.FromImage(bitmap))
            using (Pen stripe = new Pen(Color.SteelBlue, 6))
            using (Font font = new Font(FontFamily.GenericSansSerif, 11))
            {
                g.Clear(Color.LightYellow);
                for (int x = number * 3 % 24 - 240; x < 320; x += 24)
                    g.DrawLine(stripe, x, 0, x + 240, 240);
                for (int x = 0; x < 320; x += 16)
                    g.DrawLine(Pens.DimGray, x, 0, x, 240);
                for (int y = 0; y < 240; y += 16)
                    g.DrawLine(Pens.DimGray, 0, y, 320, y);
                g.FillEllipse(Brushes.OrangeRed, number * 4 % 360 - 40, 90, 60, 60);
                g.FillRectangle(Brushes.Black, 0, 200, 320, 40);
                g.DrawString(cameraName + " #" + number + "  " + DateTime.Now.ToString("HH:mm:ss.f"), font, Brushes.White, 6, 210);
            }
            return bitmap;
        }
    }

    [Serializable]
    public class JPEG
    {
        private readonly byte[] data;

        public JPEG(Image image, long quality)
        {
            ImageCodecInfo jpegCodec = Array.Find(ImageCodecInfo.GetImageEncoders(), codec => codec.FormatID == ImageFormat.Jpeg.Guid);
            EncoderParameters parameters = new EncoderParameters(1);
            parameters.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, quality);
            using (MemoryStream stream = new MemoryStream())
            {
                image.Save(stream, jpegCodec, parameters);
                data = stream.ToArray();
            }
        }

        public Bitmap GetImage()
        {
            return new Bitmap(new MemoryStream(data));
        }
    }

    public enum DistortionStyle { LEVEL_ONE = 1, LEVEL_TWO, LEVEL_THREE, LEVEL_FOUR, LEVEL_FIVE, LEVEL_SIX, LEVEL_SEVEN }

    public static class ImageManipulator
    {
        // Pixelates the bitmap in place, in square blocks that grow with the level.
        public static void Distort(DistortionStyle style, Bitmap bitmap)
        {
            int block = 3 * (int)style;
            using (Graphics g = Graphics.FromImage(bitmap))
                for (int y = 0; y < bitmap.Height; y += block)
                    for (int x = 0; x < bitmap.Width; x += block)
                    {
                        Color centre = bitmap.GetPixel(Math.Min(x + block / 2, bitmap.Width - 1), Math.Min(y + block / 2, bitmap.Height - 1));
                        using (SolidBrush brush = new SolidBrush(centre))
                            g.FillRectangle(brush, x, y, block, block);
                    }
        }
    }
}
