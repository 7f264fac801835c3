/*
 * Builds Unity colors from HTML-style strings or from 0–255 channel values.
 */
using UnityEngine;
using UnityEngine.UI;

class ColorUtil
{
    public static Color HexToColor(string hex)
    {
        Color color;
        ColorUtility.TryParseHtmlString(hex, out color);
        return color;
    }

    public static Color ColorRGB(int r, int g, int b, int a=255)
    {
        // Each channel is scaled into 0..1, e.g. (255, 128, 0) gives (1, 0.502, 0) with alpha 1.
        return new Color(((float)r) / 255, ((float)g) / 255, ((float)b) / 255, ((float)a) / 255);
    }
}
