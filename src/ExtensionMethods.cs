/*
 * Stateless extension helpers used across the scripts. The UI setters compare before writing, so a
 * repeated call with the same value changes nothing. The Photon helpers either read a custom
 * property with a fallback default or send a single property.
 */
using System;
using System.Collections;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Helpers the scripts call on Unity, system and Photon types.
/// </summary>
public static class ExtensionMethods
{
    /// <summary>Sets the active state only when it changes, so OnEnable is not raised again.</summary>
    public static void SwitchActive(this GameObject go, bool active)
    {
        if (go != null && go.activeSelf != active) go.SetActive(active);
    }

    /// <summary>
    /// Reads activeSelf, so an object whose own flag is on still reports true while a parent is
    /// inactive.
    /// </summary>
    public static bool GetActive(this GameObject go)
    {
        return go.activeSelf;
    }

    /// <summary>
    /// Depth-first: each child is compared, then its whole subtree is searched before the next
    /// sibling. A deep match under an earlier child therefore wins over a later direct child.
    /// Inactive children are searched too, and go itself is never compared.
    /// </summary>
    public static GameObject FindInChildren(this GameObject go, string name)
    {
        foreach (Transform child in go.transform)
        {
            if (child.name == name) return child.gameObject;
            var found = child.gameObject.FindInChildren(name);
            if (found != null) return found;
        }
        return null;
    }

    /// <summary>Runs the action on the object's T component, if it has one (or a child has one, with inChildren).</summary>
    public static void ForComponent<T>(this GameObject go, Action<T> action, bool inChildren = false)
    {
        var component = inChildren ? go.GetComponentInChildren<T>(true) : go.GetComponent<T>();
        if (component != null) action(component);
    }

    public static void UpdateText(this Text text, string value)
    {
        if (text.text != value) text.text = value;
    }

    /// <summary>Sets the sprite; true when it changed.</summary>
    public static bool UpdateSprite(this Image image, Sprite sprite)
    {
        if (image.sprite == sprite) return false;
        image.sprite = sprite;
        return true;
    }

    public static void UpdateAlpha(this CanvasGroup group, float alpha)
    {
        if (group.alpha != alpha) group.alpha = alpha;
    }

    public static void SetOnClickListener(this Button button, UnityAction action)
    {
        // Clearing first keeps exactly one runtime listener however often this runs; listeners set
        // in the Inspector are persistent and stay.
        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(action);
    }

    public static void DestroyAllChildrens(this Transform transform)
    {
        // Destroy takes effect at the end of the frame, so the loop sees every child and
        // childCount is unchanged until then.
        foreach (Transform child in transform) UnityEngine.Object.Destroy(child.gameObject);
    }

    /// <summary>
    /// The delay is in scaled time. The action never runs if the behaviour's object is deactivated
    /// or destroyed first, because that stops the coroutine.
    /// </summary>
    public static void Invoke(this MonoBehaviour behaviour, Action action, float delay)
    {
        behaviour.StartCoroutine(InvokeDelayed(action, delay));
    }

    static IEnumerator InvokeDelayed(Action action, float delay)
    {
        yield return new WaitForSeconds(delay);
        action();
    }

    /// <summary>Time left as "2d 03h" past a day, else "03:12" (with seconds: "03:12:05").</summary>
    public static string GetStringLeft(this TimeSpan time, bool withSeconds = false)
    {
        // Hours run 0 to 23 because days are shown apart: for 26 h 30 min, Days is 1 and Hours 2,
        // giving 1d 02h with the minutes dropped.
        if (time < TimeSpan.Zero) time = TimeSpan.Zero;
        if (time.Days > 0) return string.Format("{0}d {1:00}h", time.Days, time.Hours);
        return withSeconds
            ? string.Format("{0:00}:{1:00}:{2:00}", time.Hours, time.Minutes, time.Seconds)
            : string.Format("{0:00}:{1:00}", time.Hours, time.Minutes);
    }

    public static string GetStringLeftTime(this TimeSpan time)
    {
        return time.GetStringLeft(true);
    }

    public static string MD5(this string value)
    {
        var hash = System.Security.Cryptography.MD5.HashData(Encoding.UTF8.GetBytes(value));
        return string.Concat(hash.Select(b => b.ToString("x2")));
    }

    /// <summary>Null, or a Unity object that has been destroyed.</summary>
    public static bool IsNullOrMissingReference(this object obj)
    {
        // The second test uses Unity's overloaded ==, which counts a destroyed object as null,
        // while obj == null on object compares references only.
        return obj == null || (obj is UnityEngine.Object unityObject && unityObject == null);
    }

    public static object GetPropertyDef(this PhotonPlayer player, string key, object defaultValue)
    {
        return player.CustomProperties.ContainsKey(key) ? player.CustomProperties[key] : defaultValue;
    }

    public static void SetProperty(this PhotonPlayer player, string key, object value)
    {
        player.SetCustomProperties(new ExitGames.Client.Photon.Hashtable { { key, value } });
    }

    public static int GetPropertyAsIntDef(this RoomInfo room, string key, int defaultValue)
    {
        // A stored value that is not a boxed int, such as a byte or a long, makes the unboxing
        // cast throw.
        return room.CustomProperties.ContainsKey(key) ? (int)room.CustomProperties[key] : defaultValue;
    }
}
