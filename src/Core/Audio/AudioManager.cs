using System.Collections.Generic;
using Core.Utils;

namespace Core.Audio
{
    /// <summary>
    /// The sound device is the host's: this keeps only the audio state that the game sets.
    /// </summary>
    public class AudioManager : MonoSingleton<AudioManager>
    {
        private bool m_audioEnabled = true;
        private HashSet<int> m_playingChannels = new HashSet<int>();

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
            m_playingChannels.Add(channel);
        }
    }
}
