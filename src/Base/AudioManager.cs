/*
 * Maps sound type keys from a JSON config to file names, and forwards play and stop requests to
 * AudioSourceManager with the resolved file. The dictionary is filled on the "Manager_Init" event.
 * Init also applies the music volume scale when GameConfigValuesManager exists. "Manager_Clear"
 * drops the instance and empties the map.
 */
using System.Collections.Generic;
using UnityEngine;
using Base;

namespace Base
{
    /// <summary>
    /// One config entry, read from its "type" and "fileName" fields.
    /// </summary>
    public class AudioConfig
    {
        public AudioConfig(JsonValue json)
        {
            Type = json.Get("type").GetString();
            FileName = json.Get("fileName").GetString();
        }

        public string Type { get; private set; }
        public string FileName { get; private set; }
    }

    public class AudioManager : LMonoBehaviour
    {
        private const string CONFIG_PATH = "GameConfigAudio";
        public static AudioManager Instance; 

        private Dictionary<string, string> fileNameDic = new Dictionary<string, string>(); 

        public AudioManager(LSharpBehavior behavior): base(behavior)
        {
            Instance = this;

            EventNotificationCenter.GetInstance().AddListener("Manager_Init", InitConfig);
            EventNotificationCenter.GetInstance().AddListener("Manager_Clear", Clear);
        }

        private void InitConfig()
        {
            JsonValue json = BJUtility.LoadJsonConfig(CONFIG_PATH).Get("root");
            for (int i = 0; i < json.GetLength(); i++)
            {
                AudioConfig config = new AudioConfig(json.Get(i));
                // Entries without a type are skipped. A repeated type makes Dictionary.Add throw.
                if (string.IsNullOrEmpty(config.Type))
                {
                    continue;
                }

                fileNameDic.Add(config.Type, config.FileName);
            }

            // The volume scale is applied only while the values manager instance exists.
            if (GameConfigValuesManager.Instance != null)
            {
                AudioSourceManager.Instance.MusicVolumeScale = GameConfigValuesManager.Instance.GetFloatValue("MusicVolumeScale");
            }
        }

        private void Clear()
        {
            Instance = null;

            fileNameDic.Clear();
        }

        /// <summary>
        /// An unknown type yields an empty string, which is still passed on to AudioSourceManager.
        /// </summary>
        string GetSoundName(string type)
        {
            string result = string.Empty;
            if (fileNameDic.ContainsKey(type))
            {
                result = fileNameDic[type];
            }

            return result;
        }

        public void PlaySound(string type, GameObject sourceObj = null, bool loop = false)
        {
            AudioSourceManager.Instance.PlaySound(GetSoundName(type), sourceObj, loop);
        }
        
        public void PlayMusic(string type, GameObject sourceObj = null)
        {
            AudioSourceManager.Instance.PlayMusic(GetSoundName(type), sourceObj);
        }

        /// <summary>
        /// Stops by source object, so the type key plays no part here.
        /// </summary>
        public void Stop(GameObject sourceObj)
        {
            AudioSourceManager.Instance.Stop(sourceObj);
        }
    }
}
