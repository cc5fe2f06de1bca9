/*
 * Supplies static comparison functions that return a negative value when x should come first. In
 * ranks and times, missing values (zero, null or non-positive) sort after real ones. Zero sorts
 * first for state. Laps and points sort larger values first.
 */
using System;
using System.Linq;

using System.Collections.Generic;


namespace evdaro.Competition
{
    public static class Sorter
    {

        /// <summary>
        /// Zero means no rank, so it goes last: SortRank(0, 3) returns 1, placing 3 before 0.
        /// Otherwise lower ranks come first.
        /// </summary>
        public static int SortRank(int x, int y)
        {
            if (x == 0 && y == 0)
                return 0;
            if (x == 0)
                return 1;
            if (y == 0)
                return -1;
            return x - y;
        }
        public static int SortRank(int? x, int? y)
        {
            if (x == null && y == null)
                return 0;
            if (x == null)
                return 1;
            if (y == null)
                return -1;
            if (x == 0 && y == 0)
                return 0;
            if (x == 0)
                return 1;
            if (y == 0)
                return -1;

            return x.Value - y.Value;
        }

        /// <summary>
        /// This is the opposite of SortRank for zero: zero comes first, so SortState(0, 2) returns
        /// -1. Nonzero values ascend.
        /// </summary>
        public static int SortState(int x, int y)
        {
            if (x == 0 && y == 0)
                return 0;
            if (x == 0)
                return -1;
            if (y == 0)
                return 1;
            return x - y;
        }

        /// <summary>
        /// Sort Time (0 or negatic times are last)
        /// </summary>
        /// <param name="x">time in 1/1000 sec</param>
        /// <param name="y">time in 1/1000 sec</param>
        public static int SortTime(Time x, Time y)
        {
            if (x == null && y == null)
                return 0;
            if (x == null)
                return 1;
            if (y == null)
                return -1;
            // A time of zero or less counts as missing. Comparing -5 with 12000 returns 1, which
            // puts 12000 first.
            if (x.Value <= 0 && y.Value <= 0)
                return 0;
            if (x.Value <= 0)
                return 1;
            if (y.Value <= 0)
                return -1;
            return x.Value - y.Value;
        }

        /// <summary>
        /// sorting laps where most laps is first
        /// </summary>
        public static int SortLaps(int? x, int? y)
        {
            if (x == null && y == null)
                return 0;
            if (x == null)
                return 1;
            if (y == null)
                return -1;
            return SortLaps(x.Value, y.Value);
        }

        public static int SortLaps(int x, int y)
        {
            // The reversed subtraction puts more laps first: SortLaps(3, 5) returns 2, so 5 laps
            // come before 3.
            return y - x;
        }


        /// <summary>
        /// Sorts for the most points, in case of same amount the higher around is better
        /// </summary>
        public static int SortTiesByPoints(List<int> x, List<int> y)
        {
            // Both lists are copied in descending order so the best values are compared first. For
            // example, [3,5] against [5,2] compares 5 with 5, then 3 with 2, giving -1, so x comes
            // first.
            var a = x.OrderByDescending(v => v).ToList();
            var b = y.OrderByDescending(v => v).ToList();

            int s;

            for (int i = 0; i < Math.Min(a.Count, b.Count); i++)
            {
                s = b[i] - a[i];
                if (s != 0)
                {
                    return s;
                }
            }
            // If the shorter list matches the start of the longer one, the list with more entries
            // comes first.
            s = b.Count - a.Count;
            if (s != 0)
            {
                return s;
            }

            return 0;
        }
    }
}
