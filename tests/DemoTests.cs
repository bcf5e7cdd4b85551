/*
 * Drives the demo scene through three slices of the recorded input in demo.txt, checking the level
 * text after each one and then the add button's pulsing alpha.
 */
using UnityEngine;
using Xunit;

public class DemoTests
{
    [Fact]
    public void AddButtonCountsUpAndDoublesWithTheCheckboxTicked()
    {
        var text = new System.Func<string>(() => ((UIControl_Text)Scene.Control("Heart_LevelText")).GetText());
        Scene.Start("demo", Scene.Sample("demo.txt", 0, 1.5f));
        Assert.Equal("1", text());
        Scene.Run(Scene.Sample("demo.txt", 1.5f, 2.5f));
        Assert.Equal("2", text());
        Scene.Run(Scene.Sample("demo.txt", 2.5f, 4.5f));
        Assert.Equal("4", text());
        Assert.Equal(Mathf.Abs(Mathf.Cos(Time.frameCount / 60f)), Scene.Control("Stats_ButtonAdd").GetAlpha(), 2);
    }
}
