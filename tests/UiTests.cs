/*
 * Exercises the UI layer: control definitions read from text, the UISystem registry and its
 * per-texture meshes, and the behaviour of buttons, checkboxes, scrollers, sprites and text. The
 * constructor builds a scene with a camera and a factory fed by a FileParser from the Definitions
 * text. It runs one frame and initialises UISystem, so every test can create controls by
 * definition name. Frame drives one control update with a simulated mouse. Expected positions fit
 * a 1024 by 768 screen: a 64-wide control aligned right with an x offset of -4 lands at 1024 - 64
 * - 4 = 956.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class UiTests
{
    const string Definitions = @"@tex_size 256,128
// shared look
name Base
type Button
size 64,32
uvs_normal 128,64
uvs_down 0,0
uvs_ghost 64,0
zoffset 0.5
colour 1,0,0,1

name Derived
type Base
pixel_pos 10,20

name Corner
type Base
pixel_pos -4,0
align right bottom

@tex_size 512,512
name Frames
type Sprite
size 32,32
uvs_normal 32,0
uvs_displ 32,0

name Label
type TextWithBackground
size 100,20
line_length 12
font Sans
font_size 24
textalign left
doubletext true
text hello

name RightLabel
type Label
textalign right

name Lit
type TextureRegion
texture UISystem/Textures/lights
size 10,10
";

    readonly UIControlFactory factory;

    public UiTests()
    {
        Scene.Fresh();
        new GameObject("Main Camera").AddComponent<Camera>();
        var go = new GameObject("UI");
        factory = go.AddComponent<UIControlFactory>();
        var parser = go.AddComponent<FileParser>();
        parser.ConfigFile = new TextAsset(Definitions);
        parser.Processor = factory;
        // One frame must run before UISystem.Initialise, so the parser has passed the definitions
        // to the factory.
        PlayerLoop.RunFrame();
        UISystem.Initialise();
    }

    /// <summary>
    /// Takes y measured from the top of the screen and flips it, because Unity mouse positions
    /// count from the bottom.
    /// </summary>
    static void Frame(UIControl c, float x, float y, bool down)
    {
        Input.SetMouse(new Vector2(x, Screen.height - y), down);
        c.Update();
    }

    [Fact]
    public void FactoryBuildsControlsFromDefinitions()
    {
        var def = factory.FindDefByName("Base");
        // The UVs are (128/256, 64/128) to ((128+64)/256, (64+32)/128).
        Assert.Equal(new Vector4(0.5f, 0.5f, 0.75f, 0.75f), def.UVs_Normal);
        Assert.Equal(0.5f, def.ZOffset);

        // Derived gets the size, UVs and colour of Base and adds its own position.
        var b = (UIControl_Button)factory.CreateControl("Derived");
        Assert.Equal("Derived", b.GetName());
        Assert.Equal(new Rect(10, 20, 64, 32), b.GetDimensions());
        Assert.Equal(new Vector2(0.5f, 0.5f), b.UVMin());
        Assert.Equal(new Vector2(0.5f, 0.5f), b.GetTopLeftUV());
        Assert.Equal(new Color(1, 0, 0, 1), b.Colour());
        // Right-bottom alignment on a 1024x768 screen gives x = 1024 - 64 - 4 = 956 and y = 768 -
        // 32 = 736.
        Assert.Equal(new Rect(956, 736, 64, 32), factory.CreateControl("Corner").GetDimensions());
        Assert.IsType<UIControl_Sprite>(factory.CreateControl("Frames"));
        // An unknown name gives null and a log line rather than an exception.
        Assert.Null(factory.CreateControl("Missing"));
        Assert.Contains("Could not create hud element 'Missing'", Scene.Output.ToString());
    }

    [Fact]
    public void StringUtilsReadVectors()
    {
        // Vector components are comma separated, and spaces are allowed. Extra components are
        // ignored, but too few components or a non-number throws.
        Assert.Equal(new Vector2(1.5f, 2), StringUtils.ParseVec2("1.5, 2"));
        Assert.Equal(new Vector3(1, 2, 3), StringUtils.ParseVec3("1,2,3,4"));
        Assert.Throws<Exception>(() => StringUtils.ParseVec4("1,2,3"));
        Assert.Throws<Exception>(() => StringUtils.ParseVec2("1,x"));
        // An empty component makes BreakDownVector return null.
        Assert.Null(StringUtils.BreakDownVector("1,,2"));
        // Alignment names are lower case and can be combined; Left with a capital letter is
        // Invalid.
        Assert.Equal(Alignment2D.Top | Alignment2D.Left, Alignment2D.FromString("topleft"));
        Assert.Equal(Alignment2D.Invalid, Alignment2D.FromString("Left"));
    }

    [Fact]
    public void UISystemGroupsControlsByTextureAndBuildsTheirMeshes()
    {
        // Corner is hidden and Lit uses another texture, so only Derived goes into the controls
        // mesh.
        var a = UISystem.CreateAndAddControl("Derived");
        var lit = UISystem.CreateAndAddControl("Lit");
        var hidden = UISystem.CreateAndAddControl("Corner");
        hidden.SetVisible(false);
        UISystem.Update();
        // Each texture gets its own object, named UISystem: followed by the texture path.
        var mesh = PlayerLoop.objects.Single(o => o.name == "UISystem:UISystem/Textures/controls").GetComponent<MeshFilter>().mesh;
        Assert.Equal(4, mesh.vertices.Length);
        // One quad: the vertices run top-left, top-right, bottom-left, bottom-right and are split
        // into triangles 0,1,2 and 1,3,2, with UVs in the same order.
        Assert.Equal(new[] { 0, 1, 2, 1, 3, 2 }, mesh.triangles);
        Assert.Equal(new[] { a.GetTopLeftUV(), a.GetTopRightUV(), a.GetBottomLeftUV(), a.GetBottomRightUV() }, mesh.uv);
        Assert.All(mesh.colors, c => Assert.Equal(new Color(1, 0, 0, 1), c));
        PlayerLoop.Show();
        Assert.Contains("quad (x:10, y:20, width:64, height:32) alpha 1.00", Scene.Output.ToString());
        Assert.Contains("texture lights", Scene.Output.ToString());

        Assert.Same(a, UISystem.GetControlByName("Derived"));
        Assert.False(UISystem.ButtonClicked("Lit"));
        // Removing the last control on a texture drops that texture's object at the next Update.
        Assert.True(UISystem.RemoveControlByName("Lit"));
        Assert.False(UISystem.IsControlAdded(lit));
        UISystem.Update();
        Assert.DoesNotContain(PlayerLoop.objects, o => o.name == "UISystem:UISystem/Textures/lights");
        UISystem.RemoveAllControls();
        Assert.Null(UISystem.GetControlByName("Derived"));
    }

    [Fact]
    public void LoadBestFontClampsTheSize()
    {
        try
        {
            // A request above the maximum is clamped down to it, so 30 becomes 24.
            UISystem.SetMaxFontSize(24);
            Assert.Equal("Sans_24", UISystem.LoadBestFont("Sans", 30).name);
            UISystem.SetMaxFontSize(28);
            // A request below the minimum is raised, so 10 becomes 24.
            UISystem.SetMinFontSize(24);
            Assert.Equal("Sans_24", UISystem.LoadBestFont("Sans", 10).name);
            UISystem.SetMinFontSize(14);
            // 16 lies within 14..28 and is used as given. No Sans_16 font loads, so null is
            // returned and an error is logged.
            Assert.Null(UISystem.LoadBestFont("Sans", 16));
            Assert.Contains("Error loading font: Sans", Scene.Output.ToString());
        }
        finally
        {
            // Puts back 14 and 28, because the limits are static and shared with later tests.
            UISystem.SetMinFontSize(14);
            UISystem.SetMaxFontSize(28);
        }
    }

    [Fact]
    public void ButtonPressesClicksAndLooks()
    {
        var b = (UIControl_Button)factory.CreateControl("Derived");
        // A press inside (10..74, 20..52) sets both pressed and pressed-once, and the look
        // switches to uvs_down at (0, 0).
        Frame(b, 20, 30, true);
        Assert.True(b.IsPressed() && b.IsPressedOnce());
        Assert.Equal(new Vector2(0, 0), b.UVMin());
        Frame(b, 20, 30, true);
        // Pressed-once holds only on the first frame of a press.
        Assert.False(b.IsPressedOnce());
        Frame(b, 20, 30, false);
        // Releasing inside counts as a click. ClickedOnce reports it once and then false, while
        // the look returns to normal.
        Assert.True(b.Clicked());
        Assert.True(b.ClickedOnce());
        Assert.False(b.ClickedOnce());
        Assert.Equal(new Vector2(0.5f, 0.5f), b.UVMin());
        // A click lasts one frame.
        Frame(b, 20, 30, false);
        Assert.False(b.Clicked());

        // Pressed inside, released outside: no click.
        Frame(b, 20, 30, true);
        Frame(b, 200, 300, false);
        Assert.False(b.Clicked());

        // A touch inside presses it.
        Input.touches = new[] { new Touch { position = new Vector2(20, Screen.height - 30), phase = TouchPhase.Began } };
        try { Frame(b, 500, 500, false); }
        finally { Input.touches = new Touch[0]; }
        Assert.True(b.IsPressed());
        Frame(b, 500, 500, false);

        // While the button is disabled, presses are ignored and the ghost UVs (64/256, 0) = (0.25,
        // 0) are shown until it is enabled again.
        b.SetEnabled(false);
        Frame(b, 20, 30, true);
        Assert.False(b.IsPressed());
        Assert.Equal(new Vector2(0.25f, 0), b.UVMin());
        b.SetEnabled(true);
        Frame(b, 20, 30, false);
        Assert.Equal(new Vector2(0.5f, 0.5f), b.UVMin());
    }

    [Fact]
    public void ButtonDraggedFurtherThan20PixelsIsCancelled()
    {
        var b = (UIControl_Button)factory.CreateControl("Derived");
        // A 15 pixel move from the press point keeps the press, while a 30 pixel move cancels it,
        // so the release does not click.
        b.SetDimensions(new Rect(0, 0, 200, 200));
        b.SetDisableOnDrag(true);
        Frame(b, 20, 20, true);
        Frame(b, 35, 20, true);
        Assert.True(b.IsPressed());
        Frame(b, 50, 20, true);
        Assert.False(b.IsPressed());
        Frame(b, 50, 20, false);
        Assert.False(b.Clicked());
    }

    /// <summary>
    /// Text controls show their labels as GUIText objects, so collecting these shows what text is
    /// on screen.
    /// </summary>
    static GUIText[] Texts() => PlayerLoop.objects.Select(o => o.GetComponent<GUIText>()).Where(t => t != null).ToArray();

    [Fact]
    public void CheckboxTogglesAndTextButtonsShowTheirLabels()
    {
        // An unchecked box shows the ghost UVs, and a checked box shows the up UVs.
        var box = new UIControl_Checkbox();
        box.SetDimensions(new Rect(100, 100, 20, 20));
        box.SetUpUVs(new Vector2(0.1f, 0.1f), new Vector2(0.2f, 0.2f));
        box.SetGhostUVs(new Vector2(0.3f, 0.3f), new Vector2(0.4f, 0.4f));
        box.SetText("Double");
        Frame(box, 0, 0, false);
        Assert.False(box.IsChecked());
        Assert.Equal(new Vector2(0.3f, 0.3f), box.UVMin());
        var label = Assert.Single(Texts());
        Assert.Equal("Double", label.text);
        Assert.Equal(TextAnchor.MiddleLeft, label.anchor);
        // The label sits just right of the box, whose right edge is 100 + 20 = 120, giving x 122;
        // -110 matches the box's vertical centre at 100 + 10, counted downward.
        Assert.Equal(new Vector2(122, -110), label.pixelOffset);

        // A press and release inside toggles the box, and a second toggle unchecks it.
        Frame(box, 110, 110, true);
        Frame(box, 110, 110, false);
        Assert.True(box.IsChecked());
        Assert.Equal(new Vector2(0.1f, 0.1f), box.UVMin());
        Frame(box, 110, 110, true);
        Frame(box, 110, 110, false);
        Assert.False(box.IsChecked());
        // Pressed, then released off the box: it keeps the unchecked look.
        Frame(box, 110, 110, true);
        Frame(box, 500, 500, false);
        Assert.Equal(new Vector2(0.3f, 0.3f), box.UVMin());

        // Hiding the control removes its label.
        box.SetVisible(false);
        Assert.Empty(Texts());
    }

    [Fact]
    public void ScrollerDragsSnapsAndIsConstrained()
    {
        var scroller = new UIControl_Scroller();
        scroller.SetDimensions(new Rect(0, 0, 200, 200));
        var child = new UIControl();
        scroller.AddControl(child);
        // The drag moves children by the pointer's vertical change only: going from y 100 to 80
        // gives (0, -20), and the 10 pixel horizontal move is ignored.
        Frame(scroller, 100, 100, true);
        Frame(scroller, 110, 80, true);
        Assert.Equal(new Vector2(0, -20), child.GetPos());
        // After a release without snapping, 61 more frames leave the total unchanged.
        Frame(scroller, 110, 80, false);
        for (int i = 0; i < 60; i++) Frame(scroller, 110, 80, false);
        Assert.Equal(new Vector2(0, -20), scroller.GetTotalScrolled());

        // Snapping pulls the total, carried on by the drag's momentum, to a multiple of 50.
        scroller.SetSnapTo(50);
        for (int i = 0; i < 300; i++) Frame(scroller, 110, 80, false);
        float total = scroller.GetTotalScrolled().y;
        Assert.InRange(total - Mathf.Round(total / 50) * 50, -1f, 1f);
        Assert.Equal(scroller.GetTotalScrolled(), child.GetPos());

        // The vertical constraint pulls it back within 0..100.
        var constrained = new UIControl_Scroller();
        constrained.SetSnapTo(50);
        constrained.ConstrainVertically(0, 100);
        // DragElements moves the content by 160 directly; the 0..100 constraint and snapping to 50
        // settle it near 100.
        constrained.DragElements(new Vector2(0, 160));
        for (int i = 0; i < 600; i++) Frame(constrained, 110, 80, false);
        Assert.InRange(constrained.GetTotalScrolled().y, 99f, 101f);
    }

    [Fact]
    public void SpriteFramesShiftTheirUVs()
    {
        // Frames sits under @tex_size 512, so uvs_normal 32,0 with size 32 gives x from 0.0625 to
        // 0.125. uvs_displ 32 shifts each frame by 0.0625, so frame 3 adds 0.1875.
        var sprite = (UIControl_Sprite)factory.CreateControl("Frames");
        sprite.SetFrame(3);
        Assert.Equal(0.0625f + 0.1875f, sprite.UVMin().x, 5);
        Assert.Equal(0.125f + 0.1875f, sprite.UVMax().x, 5);
        // Frame 0 returns to the base UVs.
        sprite.SetFrame(0);
        Assert.Equal(0.0625f, sprite.UVMin().x, 5);
    }

    [Fact]
    public void TextBreaksLinesDoublesAlignsAndFades()
    {
        var text = (UIControl_TextWithBackground)factory.CreateControl("Label");
        // line_length 12 breaks lines at spaces: "hello there" (11 characters) fits, but adding
        // "general" would not.
        text.SetText("hello there general kenobi");
        Assert.Equal("hello there\ngeneral\nkenobi", text.GetText());
        // Leading spaces are kept, and a space before the break stays on its line.
        text.SetText("  spaced  out");
        Assert.Equal("  spaced \nout", text.GetText());
        // An existing newline is kept, and a word longer than the limit stays whole on its own
        // line.
        text.SetText("a\nverylongwordindeed b");
        Assert.Equal("a\nverylongwordindeed\nb", text.GetText());

        // With the fade on, y 125 is 25 past the 100 cutoff, which is half of the 50 fade
        // distance, and an alpha of 0.5 is expected.
        text.SetPos(40, 125);
        text.useYFade = true;
        text.yFadeCutoff = 100;
        text.yFadeDist = 50;
        text.Update();
        var texts = Texts();
        // doubletext gives two labels, one offset by a pixel to x 41, and both are anchored left.
        Assert.Equal(2, texts.Length);
        Assert.All(texts, t => Assert.Equal(TextAnchor.MiddleLeft, t.anchor));
        Assert.Equal(new[] { 40f, 41f }, texts.Select(t => t.pixelOffset.x).OrderBy(x => x));
        Assert.All(texts, t => Assert.Equal(0.5f, t.material.color.a, 3));

        ((UIControl_TextWithBackground)factory.CreateControl("RightLabel")).Update();
        Assert.Contains(Texts(), t => t.anchor == TextAnchor.MiddleRight);

        // A plain text control set up from the same definition has no background, so its UVs stay
        // zero.
        var plain = new UIControl_Text();
        plain.Setup(factory.FindDefByName("Label"));
        Assert.Equal(Vector2.zero, plain.UVMax());
    }

    [Fact]
    public void ControlsScaleAlignAndFollowTheirParent()
    {
        var parent = new UIControl();
        parent.SetDimensions(new Rect(10, 20, 200, 80));
        // Scaling to 100 pixels on X keeps the aspect ratio, so 200x80 becomes 100x40.
        parent.ScaleUniformlyToPixels(100, UIControl.Axis.X);
        Assert.Equal(new Rect(10, 20, 100, 40), parent.GetDimensions());
        // Centred on 1024, x is (1024 - 100) / 2 = 462; at the bottom of 768, y is 768 - 40 = 728.
        parent.Align(Alignment2D.HCentre | Alignment2D.Bottom);
        Assert.Equal(new Vector2(462, 728), parent.GetPos());

        var child = new UIControl();
        child.SetDimensions(new Rect(0, 0, 20, 10));
        parent.AddChild(child);
        // A child aligns within its parent: x = 462 + 100 - 20 = 542 and y = 728 + (40 - 10) / 2 =
        // 743.
        child.Align(Alignment2D.Right | Alignment2D.VCentre);
        Assert.Equal(new Rect(542, 743, 20, 10), child.ComputeFinalDimensions());
        child.SetName("kid");
        Assert.Same(child, parent.FindControl("kid"));
        // FindControl searches children by name, and a removed child is no longer found.
        parent.RemoveChild(child);
        Assert.Null(parent.FindControl("kid"));
    }
}
