/*
 * Drives the level editor scene through simulated mouse, wheel and key input, then checks the
 * blocks, layers, camera and GUI that result. The static helpers turn GUI coordinates and keys
 * into frames of Host input, and read back GUI elements, layer children and textures. Block
 * positions are checked through At, which maps a GUI rectangle to the local position expected for
 * the block. The selection's fields are checked through Fields, which reads them in a fixed order.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class EditorTests : Play
{
    /// <summary>
    /// xUnit creates a new instance for each test, so this runs before every test and each one
    /// starts from a freshly loaded editor that has run two frames.
    /// </summary>
    public EditorTests()
    {
        Start("Editor");
        Frames(2);
    }

    /// <summary>
    /// Each call takes one frame, so a press made with Hold and released with Hold() spans two
    /// frames.
    /// </summary>
    static void Hold(params KeyCode[] keys)
    {
        Host.Hold(keys);
        Frames(1);
    }

    /// <summary>Holds the keys at one GUI point, then at another for two frames, then lets go.</summary>
    static void Drag(float x, float y, float x2, float y2, params KeyCode[] keys)
    {
        Host.Mouse(x, y);
        Hold(keys);
        Host.Mouse(x2, y2);
        Hold(keys);
        Hold(keys);
        Hold();
    }

    /// <summary>
    /// A left-button drag from the rectangle's top-left corner to its bottom-right, so at the
    /// default zoom w and h become the block's size: Draw(100, 100, 64, 32) gives a scale of (64,
    /// 32, 50).
    /// </summary>
    static void Draw(float x, float y, float w, float h) { Drag(x, y, x + w, y + h, KeyCode.Mouse0); }

    /// <summary>
    /// Holds the right button together with any extra keys for one frame, then the extra keys
    /// alone, then releases everything. The list test passes LeftShift here to add to the
    /// selection.
    /// </summary>
    static void Pick(float x, float y, params KeyCode[] keys)
    {
        Host.Mouse(x, y);
        Hold(keys.Append(KeyCode.Mouse1).ToArray());
        Hold(keys);
        Hold();
    }

    /// <summary>
    /// Runs one frame per character, so each typed character, including a backspace written as \b,
    /// gets its own frame.
    /// </summary>
    static void Type(string text) { Host.Type(text); Frames(text.Length); }
    /// <summary>
    /// Clicks 5 pixels inside the field whose top-left corner is (x, y), so the field is focused
    /// before typing.
    /// </summary>
    static void Edit(float x, float y, string text) { Click(x + 5, y + 5); Type(text); }
    /// <summary>
    /// Matches the field's exact top-left corner. First throws when no such field is drawn, which
    /// fails the test.
    /// </summary>
    static string Field(float x, float y) { return Host.Gui.First(g => g.kind == "field" && g.rect.x == x && g.rect.y == y).text; }
    /// <summary>
    /// Gives x, y, width and height from the row at y 838, then the texture index at (435, 883) and
    /// the name at (420, 793), separated by spaces. A block drawn at (100, 100, 64, 32) with Ledge
    /// and named 0 reads as 100 100 64 32, then Ledge's index, then 0.
    /// </summary>
    static string Fields() { return string.Join(" ", new[] { 420, 470, 520, 570 }.Select(x => Field(x, 838))) + " " + Field(435, 883) + " " + Field(420, 793); }
    static Transform Block(int i, string layer = "Game") { return GameObject.Find(layer).transform.GetChild(i); }
    static int Blocks(string layer = "Game") { return GameObject.Find(layer).transform.GetChildCount(); }
    /// <summary>
    /// Maps a GUI rectangle to the block centre the editor is expected to use: At(100, 100, 64, 32)
    /// = (100 - 712 + 32, 512 - 100 - 16, 0) = (-580, 396, 0).
    /// </summary>
    static Vector3 At(float x, float y, float w, float h) { return new Vector3(x - 712 + w / 2, 512 - y - h / 2, 0); }
    static string Tex(Transform t) { return t.renderer.material.mainTexture.name; }
    /// <summary>
    /// The texture's position among the PNG resources as loaded, which is the number the texture
    /// field shows.
    /// </summary>
    static int Index(string tex) { return Resources.LoadAll("PNG", typeof(Texture2D)).ToList().FindIndex(t => t.name == tex); }
    /// <summary>
    /// Relies on the state button being drawn as the GUI element just before the layer's name.
    /// </summary>
    static string State(string layer) { return Host.Gui[Host.Gui.IndexOf(Drawn(layer)) - 1].text; }
    /// <summary>
    /// The text of the single full-screen texture. Single throws if that texture is missing or
    /// drawn twice.
    /// </summary>
    static string Grid() { return Host.Gui.Single(g => g.kind == "texture" && g.rect.Equals(new Rect(0, 0, 1024, 768))).text; }

    [Fact]
    public void StartMakesLayersGridPaletteAndPausedPlayer()
    {
        Transform root = GameObject.Find("LevelRoot").transform;
        Assert.Equal("Front1 Front2 Game Back1 Back2 Back3", string.Join(" ", Enumerable.Range(0, root.GetChildCount()).Select(i => root.GetChild(i).name)));
        Assert.Equal("", Grid());
        Assert.All(new[] { "Block", "Ledge", "health" }, t => Assert.Equal("texture", Drawn(t).kind));
        Assert.False(Script<Player>("Player(Clone)").enabled);
        Assert.Equal(0, Time.timeScale);
        Assert.Equal(512, Camera.main.orthographicSize);
        Assert.Equal(new Vector3(0, 0, -500), Camera.main.transform.position);
    }

    [Fact]
    public void DragDrawsBlockOfDragSizeWithCurrentTextureInGameLayer()
    {
        Host.Mouse(1100, 400);
        Host.Scroll(-1);
        Frames(1);
        Click("wall");
        Draw(100, 100, 64, 32);
        Transform b = Block(0);
        Assert.Equal(At(100, 100, 64, 32), b.localPosition);
        Assert.Equal(new Vector3(64, 32, 50), b.localScale);
        Assert.Equal("wall", Tex(b));
        Assert.Equal(1, Blocks());
        // Draws 39 more 32-pixel blocks in two rows of 20, 40 pixels apart. The last one, i = 39,
        // sits at (100 + 19 * 40, 100 + 1 * 40) = (860, 140), and the fields must show it once the
        // block named 39 is selected.
        for (int i = 1; i < 40; i++) Draw(100 + i % 20 * 40, 100 + i / 20 * 40, 32, 32);
        Host.Mouse(1300, 400);
        Host.Scroll(-1);
        Frames(1);
        Click(1300, 750);
        Frames(1);
        Assert.Equal("860 140 32 32 " + Index("wall") + " 39", Fields());
    }

    [Fact]
    public void RightClickSelectsFieldsEditLiveRevertRestoresApplyKeeps()
    {
        Click("Ledge");
        Draw(100, 100, 64, 32);
        Pick(110, 110);
        Assert.Equal("100 100 64 32 " + Index("Ledge") + " 0", Fields());
        // Three backspaces clear 100 and then 50 is typed. The block follows the field at once,
        // before Apply.
        Edit(420, 838, "\b\b\b50");
        Assert.Equal(At(50, 100, 64, 32), Block(0).localPosition);
        Click("Revert");
        Assert.Equal(At(100, 100, 64, 32), Block(0).localPosition);
        // Toggling the grid only redraws, so the reverted x must still read 100.
        Click("Grid? [x]");
        Assert.Equal("100", Field(420, 838));
        Assert.Equal(At(100, 100, 64, 32), Block(0).localPosition);
        // Replaces the name 0 with ab. The Delete and arrow keys pressed next must neither delete
        // the block nor nudge it.
        Edit(420, 793, "\bab");
        Press(1, KeyCode.Delete, KeyCode.LeftArrow);
        Assert.Equal(At(100, 100, 64, 32), Block(0).localPosition);
        Assert.Equal("ab", Block(0).name);
        Assert.Equal("Ledge", Tex(Block(0)));
        // After Apply, Revert goes back to the applied values, so the name stays ab.
        Click("Apply");
        Click("Revert");
        Assert.Equal("ab", Block(0).name);
    }

    [Fact]
    public void MoveScaleNudgeCopyAndDelete()
    {
        Click("Ledge");
        Draw(100, 100, 32, 32);
        Pick(110, 110);
        // In move mode the drag's end point becomes the block's top-left corner, here (200, 150).
        Press(1, KeyCode.M);
        Drag(110, 110, 200, 150, KeyCode.Mouse0);
        Assert.Equal(At(200, 150, 32, 32), Block(0).localPosition);
        // In scale mode the end point becomes the bottom-right corner: (264 - 200, 198 - 150)
        // gives a size of (64, 48).
        Press(1, KeyCode.S);
        Drag(210, 160, 264, 198, KeyCode.Mouse0);
        Assert.Equal(new Vector3(64, 48, 50), Block(0).localScale);
        // A plain arrow nudges by one pixel. At with the new size keeps the top-left, so x goes
        // from 200 to 201.
        Press(1, KeyCode.RightArrow);
        Assert.Equal(At(201, 150, 64, 48), Block(0).localPosition);
        // The copy is placed just right of the original, at 201 + 64 = 265, and afterwards Delete
        // leaves one block.
        Click("Copy");
        Assert.Equal(At(265, 150, 64, 48), Block(1).localPosition);
        Assert.Equal("Ledge", Tex(Block(1)));
        Press(1, KeyCode.Delete);
        Assert.Equal(1, Blocks());
    }

    [Fact]
    public void LayerNameMakesItCurrentAndStateButtonCyclesShownTranslucentHidden()
    {
        Click("Back3");
        Draw(100, 100, 32, 32);
        // Back3 is now the current layer, so the block goes there and Game stays empty.
        Assert.Equal(0, Blocks());
        Transform b = Block(0, "Back3");
        Rect r = Drawn("Back3").rect;
        string states = State("Back3");
        for (int i = 0; i < 3; i++)
        {
            // The state button sits just left of the layer's name.
            Click(r.x - 10, r.y + 10);
            Frames(1);
            // A hidden layer is not found by name, so only the shown and translucent states add
            // the material's alpha. The expected string is the first state, then the state and
            // alpha after each of three clicks, with no alpha after the second click.
            states += " " + State("Back3") + (GameObject.Find("Back3") ? " " + b.renderer.material.color.a : "");
        }
        Assert.Equal("1 0.5 0.33 0 1 1", states);
        r = Drawn("Front1").rect;
        Click(r.x - 10, r.y + 10);
        Frames(1);
        Assert.Equal("0", State("Front1"));
    }

    [Fact]
    public void WheelZoomsMiddleDragPansInSnapStepsMiddleClickResetsGridToggles()
    {
        Host.Mouse(500, 300);
        Host.Scroll(1);
        // One wheel step over the grid halves the orthographic size from 512 to 256, so the same
        // 32-pixel drag makes a block of 16.
        Frames(2);
        Assert.Equal(256, Camera.main.orthographicSize);
        Assert.Equal("", Grid());
        Draw(100, 100, 32, 32);
        Assert.Equal(new Vector3(16, 16, 50), Block(0).localScale);
        Drag(500, 300, 536, 300, KeyCode.Mouse2);
        Assert.Equal(new Vector3(-388, 256, -500), Camera.main.transform.position);
        // A middle click with no movement still moves the camera x by one step, from -388 to -356.
        Drag(500, 300, 500, 300, KeyCode.Mouse2);
        Assert.Equal(new Vector3(-356, 256, -500), Camera.main.transform.position);
        Click("Grid? [x]");
        Frames(1);
        Assert.NotNull(Drawn("Grid? [ ]"));
        // With the grid off, no full-screen element is drawn at all.
        Assert.DoesNotContain(Host.Gui, g => g.rect.Equals(new Rect(0, 0, 1024, 768)));
    }

    [Fact]
    public void SaveAndLoadByTypedNameAndNewClearsSelectionAndLayers()
    {
        Draw(100, 100, 32, 32);
        // The field at (10, 868) holds the level name that Save and Load use.
        Edit(10, 868, "lvl");
        Click("Save");
        Draw(200, 200, 32, 32);
        Click("Load");
        Frames(1);
        Assert.Equal(1, Blocks());
        Assert.Equal(At(100, 100, 32, 32), Block(0).localPosition);
        Assert.NotNull(Drawn("Load Completed!"));
        Pick(110, 110);
        // New drops the selection, so Revert is no longer drawn. It empties Game but keeps all six
        // layers.
        Click("New");
        Assert.Null(Drawn("Revert"));
        Assert.Equal(0, Blocks());
        Assert.Equal(6, GameObject.Find("LevelRoot").transform.GetChildCount());
    }

    [Fact]
    public void FrameStepsOneFrameRunPlaysAndFollowsStopGivesBackTheLevel()
    {
        // Run then Frame steps one frame at a time, and each click is given three frames to act.
        Click("Run");
        Click("Frame");
        Frames(3);
        Player p = Script<Player>("Player(Clone)");
        float y = p.transform.position.y, v = p.velocity.y;
        Click("Frame");
        Frames(3);
        // One step must lower the vertical velocity by 1.962 and move the player by the new
        // velocity times 0.02, so the position update uses the velocity after gravity.
        Assert.Equal(v - 1.962f, p.velocity.y, 3);
        Assert.Equal(y + p.velocity.y * 0.02f, p.transform.position.y, 3);
        // A floor 400 wide, centred at At(600, 548, 400, 32) = (88, -52, 0), below the origin
        // where Stop later puts the player.
        Draw(600, 548, 400, 32);
        Click("Run");
        Assert.True(p.enabled);
        Host.Hold(KeyCode.RightArrow);
        Frames(30);
        Draw(100, 100, 32, 32);
        Assert.True(p.transform.position.x > 100);
        // The camera follows to x 100 while Back3 is at 80, which is 0.8 of the camera's x.
        Assert.Equal(100, Camera.main.transform.position.x);
        Assert.Equal(80, GameObject.Find("Back3").transform.position.x, 3);
        Host.Hold(KeyCode.LeftArrow);
        Frames(2);
        Press(1, KeyCode.UpArrow);
        Frames(10);
        // Facing left is shown as a negative x scale.
        Assert.Equal(-32, p.transform.localScale.x);
        Click("Stop");
        Frames(1);
        // Only the floor drawn before Run survives Stop; the block drawn while running is gone.
        Assert.Equal(1, Blocks());
        Assert.Equal(0, GameObject.Find("Back3").transform.position.x);
        p = Script<Player>("Player(Clone)");
        Assert.False(p.enabled);
        Assert.Equal(Vector3.zero, p.transform.position);
    }

    [Fact]
    public void ShiftStampsTextureSizeAndEmptyOrOutsideDragsMakeNothing()
    {
        Click("Ledge");
        // A shift click with no movement stamps a block the size of the Ledge texture, 64 by 16,
        // with its top-left at the click. The plain click, the drag starting outside the grid at x
        // 1100 and the up-left drag add nothing.
        Drag(100, 100, 100, 100, KeyCode.Mouse0, KeyCode.LeftShift);
        Click(300, 300);
        Drag(1100, 300, 900, 400, KeyCode.Mouse0);
        Drag(400, 400, 380, 380, KeyCode.Mouse0);
        Assert.Equal(1, Blocks());
        Assert.Equal(new Vector3(64, 16, 50), Block(0).localScale);
        Assert.Equal(At(100, 100, 64, 16), Block(0).localPosition);
    }

    [Fact]
    public void ListAndShiftAddFieldsShowDashEditAllReselectRevertsSpaceApplies()
    {
        Draw(100, 100, 32, 32);
        Draw(200, 100, 64, 32);
        Click("0");
        Pick(210, 110, KeyCode.LeftShift);
        // Block 0 is picked by its name in the list and block 1 is added with shift. Fields the
        // two blocks share show their value; the others show a dash (x 100 and 200, width 32 and
        // 64, names 0 and 1).
        Assert.Equal("- 100 - 32 0 -", Fields());
        Press(1, KeyCode.DownArrow);
        Assert.Empty(Host.Errors);
        // Editing y while both are selected moves both blocks but leaves their other fields, such
        // as the names, unchanged.
        Edit(470, 838, "\b\b\b50");
        Assert.Equal(At(100, 50, 32, 32), Block(0).localPosition);
        Assert.Equal(At(200, 50, 64, 32), Block(1).localPosition);
        Assert.Equal("1", Block(1).name);
        // Picking again without applying reverts the edit on both blocks.
        Pick(110, 110);
        Assert.Equal(At(200, 100, 64, 32), Block(1).localPosition);
        Assert.Equal("100 100 32 32 0 0", Fields());
        Edit(470, 838, "\b\b\b50");
        // Space applies the edit, so the next pick keeps it.
        Hold(KeyCode.Space);
        Pick(210, 110);
        Assert.Equal(At(100, 50, 32, 32), Block(0).localPosition);
    }

    [Fact]
    public void ShiftSnapsMoveAndScaleNudgeStepsBySnapNeverBelowZero()
    {
        Draw(100, 100, 32, 32);
        Pick(110, 110);
        Press(1, KeyCode.M);
        // With shift, the move ending at (37, 70) puts the top-left at (32, 64). The scale drag to
        // (90, 100) gives a size of (58, 36), which becomes (64, 32). Each result is the nearest
        // multiple of 16.
        Drag(110, 110, 37, 70, KeyCode.Mouse0, KeyCode.LeftShift);
        Assert.Equal(At(32, 64, 32, 32), Block(0).localPosition);
        Press(1, KeyCode.S);
        Drag(50, 80, 90, 100, KeyCode.Mouse0, KeyCode.LeftShift);
        Assert.Equal(new Vector3(64, 32, 50), Block(0).localScale);
        string xs = "";
        for (int i = 0; i < 3; i++)
        {
            // Shift with Left steps x down from 32 to 16 and then stays at 0. The plain Up nudge
            // afterwards moves y by one, from 64 to 63.
            Hold(KeyCode.LeftShift, KeyCode.LeftArrow);
            Hold(KeyCode.LeftShift);
            xs += Field(420, 838) + " ";
        }
        Press(1, KeyCode.UpArrow);
        Assert.Equal("16 0 0 ", xs);
        Assert.Equal(At(0, 63, 64, 32), Block(0).localPosition);
    }

    [Fact]
    public void ZoomStopsAtItsLimitsSnapFieldKeepsLastIntegerAndSetsPanStep()
    {
        Host.Mouse(500, 300);
        // The size halves only five times over seven steps in, from 512 to 16. It doubles seven
        // times over nine steps out, from 16 to 2048, so the extra steps meet the limits.
        for (int i = 0; i < 7; i++) { Host.Scroll(1); Frames(1); }
        Assert.Equal(1024 / 64f, Camera.main.orthographicSize);
        for (int i = 0; i < 9; i++) { Host.Scroll(-1); Frames(1); }
        Assert.Equal(2048, Camera.main.orthographicSize);
        Assert.Equal("", Grid());
        // Expects only the edits that leave an integer to take effect, so the field must end as
        // 12.
        Edit(870, 848, "a\b\b2");
        Assert.Equal("12", Field(870, 848));
        Drag(500, 300, 520, 300, KeyCode.Mouse2);
        // With the snap field at 12, the 20-pixel pan is expected to report left: -24, a multiple
        // of 12.
        Assert.Contains(Host.Gui, g => g.text.Contains("left: -24 top: 0"));
    }

    [Fact]
    public void LoadByNameBringsBackThatLevelWithTexturesEmptyNameDoesNothing()
    {
        Click("Ledge");
        Draw(100, 100, 64, 32);
        // With the name field still empty, Load shows no message and leaves the block in place.
        Click("Load");
        Frames(1);
        Assert.Null(Drawn("Load Completed!"));
        Assert.Equal(1, Blocks());
        Edit(10, 868, "a");
        Click("Save");
        Draw(200, 200, 32, 32);
        // The backspace replaces the one-letter name, so level a is saved with one block and level
        // b with two.
        Edit(10, 868, "\bb");
        Click("Save");
        Edit(10, 868, "\ba");
        Click("Load");
        Frames(1);
        Assert.Equal(1, Blocks());
        Assert.Equal("Ledge", Tex(Block(0)));
        Edit(10, 868, "\bb");
        Click("Load");
        Frames(1);
        Assert.Equal("0 1", Block(0).name + " " + Block(1).name);
        // A name that was never saved gives the error message without throwing. Drawing afterwards
        // is expected to go to Front1 rather than Game.
        Edit(10, 868, "\bc");
        Click("Load");
        Frames(1);
        Assert.NotNull(Drawn("Error opening file."));
        Draw(300, 300, 32, 32);
        Assert.Equal(2, Blocks());
        Assert.Equal(1, Blocks("Front1"));
        Assert.Empty(Host.Errors);
        Click("Run");
        Host.Hold(KeyCode.RightArrow);
        Frames(30);
        Assert.True(GameObject.Find("Front1").transform.position.x < 0);
    }

    [Fact]
    public void ConfigTxtFirstLineIsTheImageFolderMadeWhenMissing()
    {
        string dir = Path.Combine(Path.GetTempPath(), "editor-images-" + System.Guid.NewGuid());
        // The folder path appears on both lines; starting the editor must create the folder named
        // on the first line.
        File.WriteAllText("config.txt", dir + "\n" + dir);
        try
        {
            Start("Editor");
            Assert.True(Directory.Exists(dir));
        }
        finally
        {
            // Runs even when the assert fails, so the config file and folder do not outlast this
            // test.
            File.Delete("config.txt");
            if (Directory.Exists(dir)) Directory.Delete(dir);
        }
    }
}
