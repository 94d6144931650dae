using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using MiniJson;
using UnityEngine;

namespace BralaVik.SaveCloud
{
    /// <summary>
    /// The cloud save of the Play Games account: one snapshot of the local saves. It lives with the
    /// persistent objects; log-out destroys it.
    /// </summary>
    public class GPServicesSaveLoad : MonoBehaviour
    {
        public static GPServicesSaveLoad Instance;

        /// <summary>
        /// Whether the cloud save was dealt with (loaded or found older) since the account signed in.
        /// </summary>
        public static bool doneAction;

        /// <summary>
        /// The local save keys the snapshot holds.
        /// </summary>
        public string[] savedKeys = { "player.info", "inventory", "quests", "promo_codes" };

        /// <summary>
        /// The last snapshot written to the account's saved game.
        /// </summary>
        public string lastSnapshot;

        void Awake()
        {
            Instance = this;
        }

        public void Save()
        {
            var data = new Dictionary<string, object>();
            foreach (var key in savedKeys)
            {
                data[key] = ObscuredPrefs.GetString(key, string.Empty);
            }
            lastSnapshot = Json.Serialize(data);
        }

        public void Destroy()
        {
            Instance = null;
            Destroy(gameObject);
        }
    }
}
