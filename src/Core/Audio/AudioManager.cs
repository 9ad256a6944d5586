using Core.Utils;

namespace Core.Audio
{
    /// <summary>
    /// The sound device is the host's: this keeps only whether audio is enabled, which the game
    /// reads back; channels are the device's.
    /// </summary>
    public class AudioManager : MonoSingleton<AudioManager>
    {
        private bool m_audioEnabled = true;

        public bool AudioEnabled => m_audioEnabled;

        protected override void Init()
        {
        }

        public void SetAudioEnable(bool enabled, bool fade, bool savePreference)
        {
            m_audioEnabled = enabled;
        }

        public void UnpauseChannel(int channel, float fadeTime)
        {
        }
    }
}
