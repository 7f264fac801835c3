/*
 * Drives three dropdowns (year, month, day) as a date picker and reports each change through
 * selectAction. Start fills the years 1949–2009 and preselects 1 January 2000. Only then does it
 * attach the listeners, so setting the initial values doesn't fire them. Year and month changes
 * clamp the day to the new month's length and rebuild the day list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BirthdayVC : MonoBehaviour
{
    public delegate void SelectAction(DateTime dateTime);


    int startYear;
    DateTime date;
    public SelectAction selectAction;

    // Use this for initialization
    void Start()
    {
        Init(1949, 2009);
        AddAction();
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void Init(int startYear, int endYear)
    {
        this.startYear = startYear;
        this.date = new DateTime(2000, 1, 1);

        List<string> years = new List<string>();
        for (int y = startYear; y <= endYear; y++)
        {
            years.Add(string.Format("{0}年", y));
        }

        var yearDropdown = transform.Find("Year").GetComponent<Dropdown>();
        yearDropdown.ClearOptions();
        yearDropdown.AddOptions(years);
        // The dropdown index is the offset from startYear, e.g. 2000 − 1949 = 51, so the default
        // year must lie within the listed range.
        yearDropdown.value = date.Year - startYear; ;

        InitMonths();
        InitDays();
    }

    void InitMonths()
    {
        List<string> months = new List<string>();
        for (int i = 1; i <= 12; i++)
        {
            months.Add(string.Format("{0}月", i));
        }

        var monthDropdown = transform.Find("Month").GetComponent<Dropdown>();
        monthDropdown.ClearOptions();
        monthDropdown.AddOptions(months);
        monthDropdown.value = date.Month - 1;
    }

    void InitDays()
    {
        List<string> days = new List<string>();
        // The number of days follows the current year and month, so InitDays must rerun whenever
        // either changes.
        int endDay = GetEndDay(date.Year, date.Month);
        for (int i = 1; i <= endDay; i++)
        {
            days.Add(string.Format("{0}日", i));
        }

        var dayDropdown = transform.Find("Day").GetComponent<Dropdown>();
        dayDropdown.ClearOptions();
        dayDropdown.AddOptions(days);
        dayDropdown.value = date.Day - 1;
    }

    public static DateTime RandomBirthday()
    {
        int year = RandomUtil.Rand(1980, 2011);
        int month = RandomUtil.Rand(1, 13);
        // The day bound comes from the chosen year and month, so the DateTime constructor gets a
        // day that exists in that month.
        int day = RandomUtil.Rand(1, GetEndDay(year, month) + 1);
        return new DateTime(year, month, day);
    }

    static int GetEndDay(int year, int month)
    {
        int day = 30;
        switch (month)
        {
            case 1:
            case 3:
            case 5:
            case 7:
            case 8:
            case 10:
            case 12:
                day = 31;
                break;
            case 2:
                // Any year divisible by 4 gets a 29-day February here, other years get 28. Months
                // not listed keep the default of 30.
                if (year % 4 == 0)
                {
                    day = 29;
                }
                else
                {
                    day = 28;
                }
                break;
        }

        return day;
    }

    void AddAction()
    {
        var yearDropdown = transform.Find("Year").GetComponent<Dropdown>();
        yearDropdown.onValueChanged.AddListener(delegate (int value)
        {
            int year = startYear + value;
            int month = date.Month;
            var endDay = GetEndDay(year, month);
            // Keeps the day unless the new year's month is shorter, e.g. 29 February 2004 switched
            // to 2003 becomes 28 February, so DateTime is never given a missing day.
            var day = date.Day > endDay ? endDay : date.Day;
            date = new DateTime(year, month, day);
            selectAction?.Invoke(date);
            Debug.Log(string.Format("Date is {0}", date));
            InitDays();
        });

        var monthDropdown = transform.Find("Month").GetComponent<Dropdown>();
        monthDropdown.onValueChanged.AddListener(delegate (int value)
        {
            int year = date.Year;
            int month = value + 1;
            var endDay = GetEndDay(year, month);
            // Same clamp for a month change, e.g. 31 January moved to February 2001 becomes 28
            // February.
            var day = date.Day > endDay ? endDay : date.Day;
            date = new DateTime(year, month, day);
            selectAction?.Invoke(date);
            Debug.Log(string.Format("Date is {0}", date));
            InitDays();
        });

        var dayDropdown = transform.Find("Day").GetComponent<Dropdown>();
        dayDropdown.onValueChanged.AddListener(delegate (int value)
        {
            // Day indices are zero-based, so index 0 is day 1. The list was built for the current
            // month, so the chosen day fits it.
            int day = value + 1;
            date = new DateTime(date.Year, date.Month, day);
            selectAction?.Invoke(date);
            Debug.Log(string.Format("Date is {0}", date));
        });
    }
}
