/*
 * Small text helpers for number display, Unity rich-text color tags and removing a substring.
 */
using UnityEngine;
using UnityEngine.UI;

class StringUtil
{
    public static string FormatNum(int num)
    {
        if (num >= 10000)
            return string.Format("{0:####.##}万",num/10000f);
        else
            return ""+num;
    }

    public static string ColorStr(string text,Color color)
    {
        return string.Format("<color={0}>{1}</color>", "#"+ColorUtility.ToHtmlStringRGB(color), text);
    }

    public static string ColorStr(string text, string hexColor)
    {
        return string.Format("<color={0}>{1}</color>", hexColor, text);
    }

    public static string RemoveStr(string src,string str)
    {
        // Only the first occurrence is removed.
        int index = src.IndexOf(str);
        if(index >=0)
        {
            return src.Remove(index, str.Length);
        }
        return src;
    }
}
