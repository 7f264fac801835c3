/*
 * Random helpers over UnityEngine.Random: int and float draws, a ranged draw near a percentage,
 * weighted item picking from a comma list, and a shuffled copy of a list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

class RandomUtil: Singleton<RandomUtil>
{
    public static int Rand(int min,int max)
    {
        // The int overload excludes max, which is why callers here pass max+1.
        return UnityEngine.Random.Range(min, max);
    }

    public static float Rand()
    {
        return UnityEngine.Random.Range(0f,1f);
    }

    public static int RandByPer(float basicPer,int total)
    {
        // Draws from the window of width one below basicPer*total, e.g. 0.5 and 10 give a float in
        // 4..5, truncated to 4 unless it is exactly 5.
        float per = basicPer - 1f / total;
        if (per < 0)
            per = 0;
        return (int)UnityEngine.Random.Range(per * total,basicPer*total);
    }


    public delegate void RandItemDelegate(string id,int num);
    public static void RandItems(string idStr,int minNum,int maxNum,int minIdNum,int maxIdNum,bool unique, RandItemDelegate itemDelegate)
    {
        // idStr alternates id and weight, e.g. "a,3,b,1" gives ids a and b with weights 3 and 1
        // and a total of 4; a trailing unpaired item is skipped.
        string[] items = idStr.Split(',');
        var ids = new List<string>();
        var weights = new List<float>();
        float totalWeight = 0;
        for (int i = 0; i + 1 < items.Length; i += 2)
        {
            ids.Add(items[i]);
            float weight = float.Parse(items[i + 1]);
            weights.Add(weight);
            totalWeight += weight;
        }
        if (unique)
        {
            minNum = Math.Min(minNum,ids.Count);
            maxNum = Math.Min(maxNum,ids.Count);
        }
        int randTime = Rand(minNum,maxNum+1);
        // Stops once no entry with a positive weight is left to draw.
        while (randTime>0 && weights.Exists(p => p > 0))
        {
            float roll = Rand();
            // Walks from the last entry, subtracting each share until roll falls inside one; a
            // draw that hits none is retried, as randTime only drops on a hit.
            for (int i = weights.Count - 1; i >= 0; i--)
            {
                // With weights 3 and 1, a roll of 0.1 lands in b's 0.25 share; a roll of 0.6
                // leaves 0.35 after b and lands in a's 0.75.
                if (roll < (weights[i] / totalWeight))
                {
                    int count = Rand(minIdNum,maxIdNum+1);
                    itemDelegate(ids[i], count);
                    if (unique)
                    {
                        totalWeight -= weights[i];
                        ids.RemoveAt(i);
                        weights.RemoveAt(i);
                    }
                    randTime--;
                    break;
                }
                roll -= (weights[i] / totalWeight);
            }

        }

    }

    public static List<T> RandomSort<T>(List<T> list)
    {
        var randomList = new List<T>();
        foreach (var item in list)
        {
            // Inserting each item at a random index up to Count builds a shuffled new list and
            // leaves the input unchanged.
            randomList.Insert(UnityEngine.Random.Range(0, randomList.Count + 1), item);
        }
        return randomList;
    }


}
