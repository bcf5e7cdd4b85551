using UnityEngine;
using Xunit;

public class DemoTests
{
    [Fact]
    public void AddButtonCountsUpAndDoublesWithTheCheckboxTicked()
    {
        var text = new System.Func<string>(() => ((UIControl_Text)Scene.Control("Heart_LevelText")).GetText());
        var lines = Scene.Sample("demo.txt", 10);
        Scene.Start("demo", lines[0], lines[1], "1.5 quit");
        Assert.Equal("1", text());
        Scene.Run(lines[2], lines[3], "2.5 quit");
        Assert.Equal("2", text());
        Scene.Run(lines[5], lines[6], lines[7], lines[8], "4.5 quit");
        Assert.Equal("4", text());
        Assert.Equal(Mathf.Abs(Mathf.Cos(Time.frameCount / 60f)), Scene.Control("Stats_ButtonAdd").GetAlpha(), 2);
    }
}
