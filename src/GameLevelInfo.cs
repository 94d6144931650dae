using System;
using UnityEngine;

namespace XmlConfigData
{
    /// <summary>
    /// A battle map: its scene name, how many players its rooms take, the rank it needs and the
    /// modes it is played in.
    /// </summary>
    [Serializable]
    public class GameLevelInfo
    {
        /// <summary>
        /// The map's scene name (room property "C0").
        /// </summary>
        public string LevelName;
        public byte maxPlayersCount;
        public int requiredLevel;
        public Sprite miniMapTexture;
        /// <summary>
        /// The modes rooms on this map are played in.
        /// </summary>
        public GameModeEnum[] modes;
        /// <summary>
        /// Offered in the map lists; a map only reached by name (the tutorial) is not.
        /// </summary>
        public bool isEnabled = true;
    }
}
