/*
 * Picks an index below numberOfElements that stays the same for a whole week, by seeding a random
 * generator with the number of weeks elapsed since a fixed day.
 */
using System;
using UnityEngine;

[Serializable]
public class ProceduralWeekSelector
{
    public int numberOfElements;

    public ProceduralWeekSelector()
    {
    }

    public ProceduralWeekSelector(int numberOfElements)
    {
        this.numberOfElements = numberOfElements;
    }

    public int Calculate(int numberOfElements)
    {
        this.numberOfElements = numberOfElements;
        return Calculate();
    }

    public int Calculate()
    {
        // original date = DateTime(2019, 1, 3);
        var origDate = new DateTime(2019, 1, 3);
        var now = DateTime.Today;
        var diff = (now - origDate).TotalDays;
        var weeksPassed = (int)Math.Truncate(diff / 7d);

        // For 20 days elapsed, 20/7 truncates to 2 weeks, giving seed 166.
        var seed = 83 * weeksPassed;
        var rand = new System.Random(seed);
        return rand.Next(this.numberOfElements);

    }

}
