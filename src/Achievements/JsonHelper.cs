/*
 * Unity's JsonUtility cannot read or write a top-level array, so arrays go in and out of a
 * serializable wrapper object holding them in a field named Items.
 */
using UnityEngine;

namespace Achievements {
    public static class JsonHelper {
        public static T[] FromJson<T>(string json) {
            Wrapper<T> wrapper = UnityEngine.JsonUtility.FromJson<Wrapper<T>>(json);
            return wrapper.Items;
        }

        /// <summary>
        /// Reads a bare JSON array, as a server answers it.
        /// </summary>
        public static T[] getJsonArray<T>(string json) {
            // Bare text such as [1,2] becomes {"Items":[1,2]} so it fits the wrapper.
            return FromJson<T>("{\"Items\":" + json + "}");
        }

        public static string ToJson<T>(T[] array) {
            Wrapper<T> wrapper = new Wrapper<T>();
            wrapper.Items = array;
            return UnityEngine.JsonUtility.ToJson(wrapper);
        }

        public static string ToJson<T>(T[] array, bool prettyPrint) {
            Wrapper<T> wrapper = new Wrapper<T>();
            wrapper.Items = array;
            return UnityEngine.JsonUtility.ToJson(wrapper, prettyPrint);
        }

        [System.Serializable]
        private class Wrapper<T> {
            /// <summary>
            /// This name must stay "Items" to match the key added in getJsonArray.
            /// </summary>
            public T[] Items;
        }
    }
}
