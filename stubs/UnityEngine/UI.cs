// A stand-in for the Unity engine: UI components.
namespace UnityEngine.UI;

public class Slider : Component
{
    /// <summary>
    /// Not clamped to a range, unlike Unity's slider.
    /// </summary>
    public float value;
}

public class Text : Component
{
    public string text;
}
