using System.Collections;
using Core.Utils;
using KangaObjects;
using UnityEngine;

namespace Kanga
{
    /// <summary>
    /// The game server that would send the settings is not rebuilt: the same document is read from
    /// Resources/GameSettings.json. No file, no settings.
    /// </summary>
    public class GameSettingsManager : MonoSingleton<GameSettingsManager>
    {
        private GameSettings m_gameSettings;

        protected override void Init()
        {
            TextAsset settingsAsset = Resources.Load<TextAsset>("GameSettings");
            if (settingsAsset != null && JSON.JsonDecode(settingsAsset.text) is Hashtable table)
            {
                m_gameSettings = new GameSettings();
                m_gameSettings.FromHashtable(table);
            }
        }

        public GameSettings GetGameSettings()
        {
            return m_gameSettings;
        }
    }
}
