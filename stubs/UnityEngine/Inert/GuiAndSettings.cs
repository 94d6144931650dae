// Stand-in for Unity's immediate-mode GUI, Cursor and QualitySettings (engine not rebuilt): GUI calls draw nothing
// and return defaults; the rest keep what is set.
namespace UnityEngine
{
    public static partial class GUI
    {
        public static Color color { get; set; } = Color.white;

        // No one clicks an immediate-mode button here.
        public static bool Button(Rect position, string text) => false;
        public static void DrawTexture(Rect position, Texture image) { }
    }

    public enum CursorLockMode { None = 0, Locked = 1, Confined = 2 }

    public static partial class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; } = CursorLockMode.None;
    }

    public static partial class QualitySettings
    {
        // Unity's default quality levels; the setter is stand-in only (a project's list comes from its settings).
        public static string[] names { get; set; } = { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" };
    }
}
