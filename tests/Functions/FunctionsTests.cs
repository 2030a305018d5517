using System;
using ELLEDEX.Functions;
using UnityEngine;
using Xunit;
using GameMath = ELLEDEX.Functions.Math;

namespace Tests
{
    public class FunctionsTests : EngineTest
    {
        [Fact]
        public void DatesParseWithTheDefaultPatternAndRangesIncludeBothEnds()
        {
            Assert.Equal(new DateTime(2024, 3, 5), "05-03-2024".ToDateTime());
            Assert.Equal(DateTime.MinValue, "2024-03-05".ToDateTime());
            DateTime start = new DateTime(2024, 1, 1);
            DateTime end = new DateTime(2024, 1, 31);
            Assert.True(Date.DateIsBetweenRange(start, start, end));
            Assert.True(Date.DateIsBetweenRange(end, start, end));
            Assert.False(Date.DateIsBetweenRange(end.AddDays(1), start, end));
        }

        [Fact]
        public void RangesRemapAndNormalize()
        {
            Assert.Equal(150f, GameMath.TransformValueInNewRange(5f, 0f, 10f, 100f, 200f));
            Assert.Equal(1.5f, GameMath.NormalizeRange(15f, 0f, 10f));
            Assert.Equal(1f, GameMath.NormalizeRange(15f, 0f, 10f, true));
        }

        [Fact]
        public void ScreenInfoGivesTheCameraBoundsAndScreenPercentages()
        {
            Screen.width = 1920;
            Screen.height = 1080;
            Camera cam = new GameObject("Main Camera").AddComponent<Camera>();
            cam.tag = "MainCamera";
            cam.orthographicSize = 5f;
            cam.transform.position = new Vector3(2f, 0f, -10f);

            ScreenInfo.Calculate();
            Assert.Equal(10f, ScreenInfo.height);
            Assert.Equal(2f - 5f * 1920f / 1080f, ScreenInfo.minX, 3);
            Assert.Equal(5f, ScreenInfo.maxY);

            Vector3 right = new Vector3(ScreenInfo.maxX, 0f, 0f).GetScreenPositionInPorcentage();
            Assert.Equal(100f, right.x, 2);
            Assert.Equal(50f, right.y, 2);
            Vector3 placed = ScreenInfo.SetScreenPositionInPorcentage(25f, 50f);
            Assert.Equal(2f - 5f * 1920f / 1080f / 2f, placed.x, 3);

            Screen.dpi = 100f;
            Assert.True(ScreenInfo.IsTablet());
            Screen.dpi = 400f;
            Assert.False(ScreenInfo.IsTablet());
            Screen.dpi = 160f;
        }

        [Fact]
        public void WeekPickerKeepsOnePickForTheWeek()
        {
            ProceduralWeekSelector picker = new ProceduralWeekSelector();
            int pick = picker.Calculate(7);
            Assert.InRange(pick, 0, 6);
            Assert.Equal(pick, new ProceduralWeekSelector(7).Calculate());
            Assert.Equal(0, picker.Calculate(0));
        }

        [Fact]
        public void UserDataIsKeptInPlayerPrefsOnceAnswered()
        {
            Assert.False(UserData.FromPlayerPrefs().Answered);

            UserData data = new UserData();
            data.SetData(5, UserData.Genre.female, true);
            data.SaveToPlayerPrefs();

            UserData read = UserData.FromPlayerPrefs();
            Assert.True(read.Answered);
            Assert.Equal(5, read.Age);
            Assert.Equal(UserData.Genre.female, read.Gender);

            PlayerPrefs.SetInt(UserData.kAnswered, 0);
            UserData other = new UserData();
            Assert.False(other.AssignFromPlayerPrefs());
            Assert.Equal(-1, other.Age);
        }
    }
}
