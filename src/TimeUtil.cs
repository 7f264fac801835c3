/*
 * Turns a millisecond Unix timestamp into local time; ToLocalTime treats the Unspecified epoch as
 * UTC.
 */
using System;
using UnityEngine;

class TimeUtil
{
    public static DateTime ConvertTimeStampToDateTime(long timeStamp)
    {
        DateTime currDateTime = new DateTime(1970, 1, 1);
        currDateTime = currDateTime.AddMilliseconds(timeStamp);
        return currDateTime.ToLocalTime();
    }
}
