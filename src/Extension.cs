/*
 * Extension shortcuts: an array copy that clones Role items, and string helpers that forward to
 * StringUtil and ColorUtil.
 */
using System;
using UnityEngine;

public static class Extension
{
    public static Array DeepClone(this Array array)
    {
        // Array.Clone copies only references, so each Role element is replaced with its own Clone;
        // other elements stay shared.
        Array copy = (Array)array.Clone();
        for (int i = 0; i < copy.Length; i++)
        {
            object item = copy.GetValue(i);
            if (item is Role)
                copy.SetValue(((Role)item).Clone(), i);
        }
        return copy;
    }

    public static string ColorStr(this string text, Color color)
    {
        return StringUtil.ColorStr(text, color);
    }

    public static Color HexToColor(this string hex)
    {
        return ColorUtil.HexToColor(hex);
    }
}
