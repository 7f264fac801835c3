using System;
using System.Collections.Generic;
using UnityEngine;

class RandomUtil: Singleton<RandomUtil>
{
    /// <summary>
    /// max is exclusive, so Rand(1, 3) gives 1 or 2; callers pass max + 1 for inclusive ranges.
    /// </summary>
    public static int Rand(int min,int max)
    {
        return UnityEngine.Random.Range(min, max);
    }

    public static float Rand()
    {
        return UnityEngine.Random.Range(0f,1f);
    }

    public static int RandByPer(float basicPer,int total)
    {
        float per = basicPer - 1f / total;
        if (per < 0)
            per = 0;
        // E.g. basicPer 0.5 and total 10 give Range(4, 5), which truncates to 4.
        return (int)UnityEngine.Random.Range(per * total,basicPer*total);
    }


    public delegate void RandItemDelegate(string id,int num);
    /// <summary>
    /// idStr is "id,weight,id,weight…"; a trailing odd entry is ignored. Weights need not sum to 1.
    /// With unique, a picked id is removed and its weight subtracted, so ids never repeat and the
    /// draw count is capped at the number of ids.
    /// </summary>
    public static void RandItems(string idStr,int minNum,int maxNum,int minIdNum,int maxIdNum,bool unique, RandItemDelegate itemDelegate)
    {
        string[] items = idStr.Split(',');
        var idm = new List<string>();
        var pm = new List<float>();
        float totalper = 0;
        for (int i = 0; i + 1 < items.Length; i += 2)
        {
            idm.Add(items[i]);
            float per = float.Parse(items[i + 1]);
            pm.Add(per);
            totalper += per;
        }
        if (unique)
        {
            minNum = Math.Min(minNum,idm.Count);
            maxNum = Math.Min(maxNum,idm.Count);
        }
        int randTime = Rand(minNum,maxNum+1);
        // Stops once no entry with a positive weight is left to draw.
        while (randTime>0 && pm.Exists(p => p > 0))
        {
            float randf = Rand();
            // Walks from the last entry, subtracting each share until randf falls inside one; a
            // draw that hits none is retried, as randTime only drops on a hit.
            for (int i = pm.Count - 1; i >= 0; i--)
            {
                if (randf < (pm[i] / totalper))
                {
                    int num = Rand(minIdNum,maxIdNum+1);
                    itemDelegate(idm[i], num);
                    if (unique)
                    {
                        totalper -= pm[i];
                        idm.RemoveAt(i);
                        pm.RemoveAt(i);
                    }
                    randTime--;
                    break;
                }
                randf -= (pm[i] / totalper);
            }

        }

    }

    /// <summary>
    /// Inserting each item at a random slot yields a shuffled new list; the input is unchanged.
    /// </summary>
    public static List<T> RandomSort<T>(List<T> list)
    {
        var randomList = new List<T>();
        foreach (var item in list)
        {
            randomList.Insert(UnityEngine.Random.Range(0, randomList.Count + 1), item);
        }
        return randomList;
    }


}
