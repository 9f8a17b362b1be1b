using System.Media;

namespace VideoChatHome
{
    /// <summary>
    /// plays a wave file from the working directory without waiting for it to end
    /// </summary>
    public static class PlayWav
    {
        public static void Play(string file)
        {
            new SoundPlayer(file).Play();
        }
    }
}
