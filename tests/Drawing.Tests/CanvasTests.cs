using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using DrawControl;
using Whiteboard;
using WhiteboardClientGUI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>A canvas on a shown form, driven by the mouse events the form would deliver.</summary>
public class TestCanvas : Canvas
{
    public Form Host = new Form();

    public TestCanvas()
    {
        Initialize();
        UndoEnabled += delegate { };
        PasteEnabled += delegate { };
        ShowContextMenu += delegate { };
        Host.ClientSize = new Size(400, 300);
        Host.Controls.Add(this);
        Host.Show();
        Application.DoEvents();
    }

    public void Drag(int x1, int y1, int x2, int y2)
    {
        OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, x1, y1, 0));
        OnMouseMove(new MouseEventArgs(MouseButtons.Left, 0, (x1 + x2) / 2, (y1 + y2) / 2, 0));
        OnMouseMove(new MouseEventArgs(MouseButtons.Left, 0, x2, y2, 0));
        OnMouseUp(new MouseEventArgs(MouseButtons.Left, 1, x2, y2, 0));
        Application.DoEvents();
    }

    public Bitmap Picture()
    {
        DrawBitmap = true;
        Refresh();
        Application.DoEvents();
        return Drawing;
    }

    /// <summary>A dark pixel: shapes are drawn in black, smoothed at their edges.</summary>
    public static bool Inked(Bitmap picture, int x, int y)
    {
        Color color = picture.GetPixel(x, y);
        return color.R + color.G + color.B < 3 * 160;
    }

    /// <summary>What a shape writes of itself: its box, or its start and end point.</summary>
    public static object Saved(GraphBase graph, string key)
    {
        SerializationInfo info = new SerializationInfo(graph.GetType(), new FormatterConverter());
        graph.GetObjectData(info, new StreamingContext());
        return info.GetValue(key, typeof(object));
    }
}

public class CanvasTests
{
    [Fact]
    public void EachToolDrawsItsShapeOnTheCanvas()
    {
        TestCanvas canvas = new TestCanvas();
        try
        {
            canvas.SetActiveUtil(Canvas.UtilType.Line); canvas.Drag(10, 10, 60, 60);
            canvas.SetActiveUtil(Canvas.UtilType.Arrow); canvas.Drag(10, 100, 60, 150);
            canvas.SetActiveUtil(Canvas.UtilType.Rectangle); canvas.Drag(100, 20, 180, 80);
            canvas.SetActiveUtil(Canvas.UtilType.Ellipse); canvas.Drag(200, 20, 280, 80);
            canvas.SetActiveUtil(Canvas.UtilType.FreeHand); canvas.Drag(300, 20, 350, 90);

            Assert.Equal(5, canvas.GraphList.Count);
            // the newest shape is in front, at index 0
            Assert.IsType<GraphFreeHand>(canvas.GraphList[0]);
            Assert.IsType<GraphEllipse>(canvas.GraphList[1]);
            Assert.IsType<GraphRectangle>(canvas.GraphList[2]);
            Assert.IsType<GraphArrow>(canvas.GraphList[3]);
            Assert.IsType<GraphLine>(canvas.GraphList[4]);
            Assert.Equal(new Rectangle(100, 20, 80, 60), TestCanvas.Saved(canvas.GraphList[2], "Rectangle0"));
            Assert.Equal(new Point(60, 150), TestCanvas.Saved(canvas.GraphList[3], "End0"));

            Bitmap picture = canvas.Picture();
            Assert.True(TestCanvas.Inked(picture, 140, 20));    // top edge of the rectangle
            Assert.True(TestCanvas.Inked(picture, 35, 35));     // middle of the line
            Assert.False(TestCanvas.Inked(picture, 140, 50));   // inside the rectangle
        }
        finally { canvas.Host.Dispose(); }
    }

    [Fact]
    public void SelectMoveResizeAndUndo()
    {
        TestCanvas canvas = new TestCanvas();
        try
        {
            canvas.SetActiveUtil(Canvas.UtilType.Rectangle); canvas.Drag(100, 50, 160, 90);
            GraphBase rectangle = canvas.GraphList[0];
            canvas.SetActiveUtil(Canvas.UtilType.Selection);

            canvas.Drag(130, 70, 150, 100);       // grab the body of an unselected shape and move it
            Assert.Equal(new Rectangle(120, 80, 60, 40), TestCanvas.Saved(rectangle, "Rectangle0"));
            canvas.Drag(180, 120, 200, 150);      // bottom right grip of the now selected shape
            Assert.Equal(new Rectangle(120, 80, 80, 70), TestCanvas.Saved(rectangle, "Rectangle0"));

            canvas.Undo();
            Assert.Equal(new Rectangle(120, 80, 60, 40), TestCanvas.Saved(rectangle, "Rectangle0"));
            Assert.False(canvas.UndoStatus);

            canvas.Drag(130, 90, 130, 100);
            canvas.Undo();                        // undo of a move of a shape that the press selected
            Assert.Equal(new Rectangle(120, 80, 60, 40), TestCanvas.Saved(rectangle, "Rectangle0"));
        }
        finally { canvas.Host.Dispose(); }
    }

    [Fact]
    public void AMovedFreeHandLineKeepsItsBox()
    {
        TestCanvas canvas = new TestCanvas();
        try
        {
            canvas.SetActiveUtil(Canvas.UtilType.FreeHand); canvas.Drag(300, 20, 350, 90);
            GraphBase line = canvas.GraphList[0];
            canvas.SetActiveUtil(Canvas.UtilType.Selection);
            canvas.Drag(325, 55, 345, 75);        // grab the line in its middle and move it by (20,20)
            Assert.Equal(new Point(320, 40), TestCanvas.Saved(line, "Start0"));
            Assert.Equal(new Point(370, 110), TestCanvas.Saved(line, "End0"));
        }
        finally { canvas.Host.Dispose(); }
    }

    [Fact]
    public void TheSizeMenuSetsTheSizeItShows()
    {
        FrmMain whiteboard = new FrmMain();
        TestCanvas canvas = null;
        try
        {
            whiteboard.Show();
            Application.DoEvents();
            ((MenuItem)typeof(FrmMain).GetField("menuItemTextSize16", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(whiteboard)).PerformClick();

            canvas = new TestCanvas();
            canvas.SetActiveUtil(Canvas.UtilType.Text); canvas.Drag(20, 20, 120, 60);
            canvas.SetActiveUtil(Canvas.UtilType.Selection);
            Assert.Equal(16F, TestCanvas.Saved(canvas.GraphList[0], "FontSize0"));
        }
        finally { whiteboard.Dispose(); if (canvas != null) canvas.Host.Dispose(); }
    }

    [Fact]
    public void NewKeepsTheDrawingWhenItsSaveIsCancelled()
    {
        FrmMain whiteboard = new FrmMain();
        Timer answer = new Timer { Interval = 300 };
        try
        {
            whiteboard.Show();
            Application.DoEvents();
            Canvas canvas = RoomOwner.FindCanvas(whiteboard);
            canvas.SetPictureImage(new Bitmap(8, 8), 10, 10);
            canvas.UndoStatus = true;

            // Yes on the prompt to save the changes, then Cancel in the save dialog (other tests' boards may still be open)
            DialogResult[] answers = { DialogResult.Yes, DialogResult.Cancel };
            int answered = 0;
            answer.Tick += delegate
            {
                foreach (Form form in Application.OpenForms)
                    if (form.Modal && !(form is FrmMain) && answered < answers.Length) { form.DialogResult = answers[answered++]; break; }
            };
            answer.Start();
            ((MenuItem)typeof(FrmMain).GetField("MenuNew", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(whiteboard)).PerformClick();
            Assert.Equal(2, answered);
            Assert.Equal(1, canvas.GraphList.Count);
        }
        finally { answer.Dispose(); whiteboard.Dispose(); }
    }

    [Fact]
    public void ATitleWithTheFileNameShowsItsNameAndLeavesTheWhiteboardIdle()
    {
        FrmMain whiteboard = new FrmMain();
        try
        {
            whiteboard.Text = "Whiteboard - lesson.swb";
            whiteboard.Show();
            TimeSpan used = System.Diagnostics.Process.GetCurrentProcess().TotalProcessorTime;
            for (DateTime end = DateTime.Now.AddSeconds(2); DateTime.Now < end; System.Threading.Thread.Sleep(20))
                Application.DoEvents();
            Assert.InRange(System.Diagnostics.Process.GetCurrentProcess().TotalProcessorTime - used, TimeSpan.Zero, TimeSpan.FromSeconds(1));
            Assert.Equal("Whiteboard", ((Label)typeof(FrmMain).GetField("labelTitel", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(whiteboard)).Text);
        }
        finally { whiteboard.Close(); }   // closing stops the title thread
    }

    [Fact]
    public void ASavedBoardOpensWithTheSameShapes()
    {
        TestCanvas canvas = new TestCanvas();
        string file = Path.Combine(Path.GetTempPath(), "drawing-tests-" + Guid.NewGuid().ToString("N") + ".swb");
        try
        {
            canvas.SetActiveUtil(Canvas.UtilType.Ellipse); canvas.Drag(20, 20, 90, 60);
            canvas.SetActiveUtil(Canvas.UtilType.FreeHand); canvas.Drag(100, 100, 150, 120);
            canvas.SetActiveUtil(Canvas.UtilType.Text); canvas.Drag(200, 20, 300, 60);
            canvas.SetActiveUtil(Canvas.UtilType.Selection);   // the text box loses the focus
            canvas.SetPictureImage(new Bitmap(8, 8), 250, 200);

            // the way the program writes and reads .swb files
            using (Stream stream = new FileStream(file, FileMode.Create))
                new BinaryFormatter().Serialize(stream, canvas.GraphList);
            GraphList opened;
            using (Stream stream = new FileStream(file, FileMode.Open))
                opened = (GraphList)new BinaryFormatter { Binder = new GraphBinder() }.Deserialize(stream);

            Assert.Equal(canvas.GraphList.Count, opened.Count);
            for (int i = 0; i < opened.Count; i++)
            {
                Assert.Equal(canvas.GraphList[i].GetType(), opened[i].GetType());
                Assert.Equal(canvas.GraphList[i].Stamp, opened[i].Stamp);
            }
            Assert.IsType<GraphPicture>(opened[0]);
            Assert.Equal(((ArrayList)TestCanvas.Saved(canvas.GraphList[2], "Array0")).ToArray(), ((ArrayList)TestCanvas.Saved(opened[2], "Array0")).ToArray());
            Assert.Equal(new Rectangle(20, 20, 70, 40), TestCanvas.Saved(opened[3], "Rectangle0"));

            canvas.GraphList = opened;
            Assert.True(TestCanvas.Inked(canvas.Picture(), 55, 20));   // top of the ellipse

            // a file holding anything but a drawing is not read
            using (Stream stream = new FileStream(file, FileMode.Create))
                new BinaryFormatter().Serialize(stream, new Hashtable());
            using (Stream stream = new FileStream(file, FileMode.Open))
                Assert.Throws<SerializationException>(() => new BinaryFormatter { Binder = new GraphBinder() }.Deserialize(stream));
        }
        finally { canvas.Host.Dispose(); File.Delete(file); }
    }
}
