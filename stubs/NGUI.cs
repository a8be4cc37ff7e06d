// Stand-in for the NGUI menu library: widgets hold their text, fill and shown state (a widget's
// enabled shows or hides it); nothing is drawn.
using UnityEngine;

public class UIRoot : MonoBehaviour
{
    public float pixelSizeAdjustment = 1f;
}

public class UILabel : MonoBehaviour
{
    public string text = "";
}

public class UISprite : MonoBehaviour
{
    public float fillAmount = 1f;
}

public class UICamera : MonoBehaviour
{
    /// <summary>The object last tapped.</summary>
    public static GameObject selectedObject;
}

public static class RealTime
{
    /// <summary>The frame time, unscaled, so menus move while the game is paused.</summary>
    public static float deltaTime
    {
        get { return Time.unscaledDeltaTime; }
    }
}
