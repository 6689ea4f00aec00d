/*
 * Mouse tools for the drawing canvas: each tool gets the canvas's mouse events and creates,
 * resizes or moves shapes in its GraphList. Pressing the mouse creates a shape through AddGraph,
 * which deselects everything, selects the new shape, adds it and captures the mouse. Moving then
 * reshapes GraphList[0] as the shape being drawn. Releasing goes through UtilObject.Mouse_Up,
 * which records the shape as the added object for undo, or deletes it when the press and release
 * points match. UtilPointer instead drags an existing GraphPointer hit under the mouse and records
 * a move undo.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;
using System.Diagnostics;


namespace DrawControl
{
	#region GraphicsUtininit
	public abstract class Util
	{
		#region Kanta-atribuutit	
		/// <summary>
		/// Each tool's constructor sets the cursor, and Mouse_Tool_Changed applies it to the
		/// canvas.
		/// </summary>
		protected System.Windows.Forms.Cursor cursor;
		#endregion

		#region Abstraktit metodit
        internal abstract void Mouse_Up(Canvas canvas, System.Windows.Forms.MouseEventArgs e);
		#endregion

		#region Julkiset Metodit
        internal void Mouse_Tool_Changed(Canvas canvas)
        {
            canvas.Cursor = cursor;
        }
		#endregion

		#region Virtuaaliset Metodit
        internal virtual void Mouse_Down(Canvas canvas, System.Windows.Forms.MouseEventArgs e)
		{
		}

        internal virtual void Mouse_Move(Canvas canvas, System.Windows.Forms.MouseEventArgs e)
		{
		}

        internal virtual void Lost_Focus(Canvas canvas, System.EventArgs e)
        { 
        }

        internal virtual void Mouse_Double_Click(Canvas canvas, System.EventArgs e)
        {
        }
		#endregion
	}
	#endregion


    

    #region UtiiliObject clone
    public class UtilObject : Util
	{
		#region Kanta-atribuutit
        /// <summary>
        /// Set during freehand dragging. A click that ends on its start point resets it to false.
        /// </summary>
        protected bool mouseMoved = false;

        /// <summary>
        /// Press position. Mouse_Up compares it with the release position to tell a click from a
        /// drag.
        /// </summary>
        protected Point startPoint = new Point(0, 0);
        protected Point endPoint = new Point(0, 0);
		#endregion


        #region Julkiset Metodit

        internal override void Mouse_Up(Canvas canvas, System.Windows.Forms.MouseEventArgs e)
        {
            try
            {
                endPoint = new Point(e.X, e.Y);
                // A release on the exact press point counts as a click. Freehand and pointer
                // shapes are kept as a dot or a marker, and any other shape is deleted by its
                // stamp.
                if (startPoint == endPoint)
                {
                    // The type is judged by the ToString text of the first selected graph.
                    if (canvas.GraphList.GetSelectedGraph(0).ToString().
                        Equals("DrawControl.GraphFreeHand") ||
                        canvas.GraphList.GetSelectedGraph(0).ToString().
                        Equals("DrawControl.GraphPointer"))
                    {
                        mouseMoved = false;
                        canvas.setUndoMembersNull();
                        canvas.UndoAddedObject = canvas.GraphList.GetSelectedGraph(0);
                        canvas.SetUndoStatus(true);
                        canvas.AddedObject = canvas.GraphList.GetSelectedGraph(0);
                        canvas.GraphList.UnSelect(canvas);
                    }
                    else
                    {
                        canvas.GraphList.DeleteGraph(canvas.GraphList.GetSelectedGraph(0).Stamp);
                    }
                }
                else
                {
                    // After a drag, the new shape becomes the added object for undo. Text stays
                    // selected, and every other shape is deselected.
                    canvas.setUndoMembersNull();
                    canvas.UndoAddedObject = canvas.GraphList.GetSelectedGraph(0);
                    canvas.SetUndoStatus(true);
                    canvas.AddedObject = canvas.GraphList.GetSelectedGraph(0);
                    if (!(canvas.GraphList.GetSelectedGraph(0) is GraphText))
                    {
                        canvas.GraphList.UnSelect(canvas);
                    }
                    // GraphList[0] is the shape added on this press.
                    canvas.GraphList[0].Normalize();
                }
                // Releases the mouse captured in AddGraph and repaints the area of the front
                // shape.
                canvas.Capture = false;
                canvas.Invalidate(canvas.GraphList[0].MyBounds(canvas));
            }
            catch (NullReferenceException)
            {
                // A null reference met in any of these steps is logged, and the rest of the
                // release handling is skipped.
                Trace.WriteLine("DrawControl.UtilObject mouseup failed!");
            }
        }
		#endregion

        #region Yksityiset Metodit

        protected void AddGraph(Canvas canvas, GraphBase o)
        {
            // Selection moves to the new shape alone. Capture keeps mouse moves coming to the
            // canvas while dragging outside it.
            canvas.GraphList.UnSelect(canvas);
            o.Selected = true;
            canvas.GraphList.Add(o);
           canvas.Capture = true;
        }
		#endregion
	}
	#endregion



    #region UtiiliArrow 
    public class UtilArrow : UtilObject
    {
        internal UtilArrow()
            : base()
        {
            cursor = Cursors.Cross;
        }

        internal override void Mouse_Down(Canvas canvas, System.Windows.Forms.MouseEventArgs e)
        {
            canvas.Cursor = Cursors.Cross;

            // The arrow starts 5 pixels long so it has a visible length before the first move.
            AddGraph(canvas, new DrawControl.GraphArrow(e.X, e.Y, e.X + 5, e.Y + 5));
            startPoint = new Point(e.X, e.Y);

            // The end point is zeroed, and Mouse_Up sets it from the release position.
            endPoint = new Point(0, 0);

        }

        internal override void Mouse_Move(Canvas canvas, System.Windows.Forms.MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                Point p1 = new Point(e.X, e.Y);
                // Only with the left button held, the point under the mouse goes to ChangePoints
                // with grip number 2. The whole canvas is then refreshed.
                canvas.GraphList[0].ChangePoints(p1, 2);
                canvas.Refresh();
            }
        }
    

    }
    #endregion

    #region UtiiliRectangle 
    public class UtilRectangle : UtilObject
    {
        internal UtilRectangle()
            : base()
        {
            cursor = Cursors.Cross;
        }

        internal override void Mouse_Down(Canvas canvas, System.Windows.Forms.MouseEventArgs e)
        {
            canvas.Cursor = Cursors.Cross;
          
            AddGraph(canvas, new DrawControl.GraphRectangle(e.X, e.Y, 1, 1));
            startPoint = new Point(e.X, e.Y);

            endPoint = new Point(0, 0);
        }

        internal override void Mouse_Move(Canvas canvas, System.Windows.Forms.MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                Point p1 = new Point(e.X, e.Y);
                // The old bounds are invalidated before the change and the new bounds after it, so
                // the areas the shape leaves and covers are both repainted.
                canvas.Invalidate(canvas.GraphList[0].MyBounds(canvas));
                canvas.GraphList[0].ChangePoints(p1, 5);
                canvas.Invalidate(canvas.GraphList[0].MyBounds(canvas));
            }
        }

    }
    #endregion




    #region UtiiliEllipse
    /// <summary>
    /// Inherits the rectangle's move handling and only creates an ellipse instead.
    /// </summary>
    public class UtilEllipse : UtilRectangle
    {
        internal UtilEllipse()
            : base()
        {
            cursor = Cursors.Cross;
        }

        internal override void Mouse_Down(Canvas canvas, System.Windows.Forms.MouseEventArgs e)
        {
            canvas.Cursor = Cursors.Cross;
            
            AddGraph(canvas, new DrawControl.GraphEllipse(e.X, e.Y, 1, 1));
            startPoint = new Point(e.X, e.Y);

            endPoint = new Point(0, 0);
        }
    }
    #endregion

    #region UtilFreeHand
    public class UtilFreeHand : UtilObject
    {
        private GraphFreeHand graphFreeHand;

        internal UtilFreeHand()
            : base()
        {
            cursor = Cursors.Cross;
        }

        internal override void Mouse_Down(Canvas canvas, System.Windows.Forms.MouseEventArgs e)
        {   
            canvas.Cursor = Cursors.Cross;
            
            // Starts with a single-point stroke at the press position. endPoint is set to the same
            // point, and Mouse_Up replaces it with the release point.
            graphFreeHand = new GraphFreeHand(e.X, e.Y, e.X, e.Y);
            AddGraph(canvas, graphFreeHand);
            startPoint = new Point(e.X, e.Y);

            endPoint = new Point(e.X, e.Y);

        }

        internal override void Mouse_Move(Canvas canvas, System.Windows.Forms.MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // A move with the button held but no press seen by this tool is ignored.
                if (graphFreeHand == null)
                    return;
                mouseMoved = true;
                Point p1 = new Point(e.X, e.Y);
                // A point is added only when it differs from the last one, so small jitter on the
                // same pixel adds nothing.
                if (!((Point)graphFreeHand.PointArray[graphFreeHand.PointArray.Count - 1]).Equals(p1))
                {
                    Point tempPoint = (Point)(graphFreeHand.PointArray[graphFreeHand.PointArray.Count - 1]);
                    graphFreeHand.SetAddPoints(p1);
                    int xI = tempPoint.X < p1.X ? tempPoint.X : p1.X;
                    int yI = tempPoint.Y < p1.Y ? tempPoint.Y : p1.Y;
                    int w = Math.Abs(tempPoint.X - p1.X);
                    int h = Math.Abs(tempPoint.Y - p1.Y);
                    // Repaints only the box around the new segment, padded 20 pixels on each side.
                    // Example: last (10,10) and new (30,15) give (-10,-10) with size 60 x 45.
                    Rectangle rect1 = new Rectangle(xI - 20, yI - 20, w + 40, h + 40);

                    
                    canvas.Invalidate(rect1);
                }
            }
        }

        internal override void Mouse_Up(Canvas canvas, System.Windows.Forms.MouseEventArgs e)
        {
            // The stroke reference is cleared before the shared release handling, so later moves
            // without a press are ignored.
            graphFreeHand = null;
            base.Mouse_Up(canvas, e);
   
        }


    
    }
    #endregion

    #region UtiiliLine
    public class UtilLine : UtilObject
    {

        internal UtilLine()
            : base()
        {
            cursor = Cursors.Cross;
        }

        internal override void Mouse_Down(Canvas canvas, System.Windows.Forms.MouseEventArgs e)
        {
            canvas.Cursor = Cursors.Cross;
            
            AddGraph(canvas, new DrawControl.GraphLine(e.X, e.Y, e.X + 1, e.Y + 1));
            startPoint = new Point(e.X, e.Y);
            
            endPoint = new Point(0, 0);
        }

        internal override void Mouse_Move(Canvas canvas, System.Windows.Forms.MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                Point p1 = new Point(e.X, e.Y);
                canvas.GraphList[0].ChangePoints(p1, 2);
                canvas.Refresh();
            }
        }

    }
    #endregion

    #region UtiiliPicture 
    public class UtilPicture : UtilRectangle
    {
        internal UtilPicture()
            : base()
        {
            
        }

        /// <summary>
        /// Pressing does nothing for this tool. Its cross cursor comes from the UtilRectangle
        /// constructor.
        /// </summary>
        internal override void Mouse_Down(Canvas canvas, System.Windows.Forms.MouseEventArgs e)
        {


        }


    }
    #endregion


    #region UtiiliPointer

    public class UtilPointer : UtilRectangle
    {

        private bool isMouseDown = false;
        /// <summary>
        /// The marker being dragged, or found under the mouse by the last hover.
        /// </summary>
        private GraphBase graphPointer;
        /// <summary>
        /// Copy of the marker taken on press, used as its undo state.
        /// </summary>
        private GraphBase undoGraphPointer;

        /// <summary>
        /// Last mouse position while dragging, so each move adds only the step since the previous
        /// event.
        /// </summary>
        Point mouseDownPoint = new Point(0, 0);
        internal UtilPointer()
            : base()
        {
            cursor = Cursors.Cross;
        }

        internal override void Mouse_Down(Canvas canvas, System.Windows.Forms.MouseEventArgs e)
        {
            // Looks for the first GraphPointer that returns grip 0 at the press point, which this
            // tool treats as a hit for moving. A value left by the last hover stays when nothing
            // is hit.
            for (int i = 0; i < canvas.GraphList.Count; i++)
            {
                if (canvas.GraphList[i].GripNumberGet
                    (new Point(e.X, e.Y)) == 0 &&
                    canvas.GraphList[i] is GraphPointer)
                {
                    this.graphPointer = canvas.GraphList[i];
                    break;
                }
            }

            if (graphPointer != null)
            {
                isMouseDown = true;
                canvas.GraphList.UnSelect(canvas);
                graphPointer.Selected = true;
                // The copy is taken before any move, so undo restores the position the marker had
                // at the press.
                undoGraphPointer = graphPointer.GetCopyOfGraph();

                canvas.Refresh();

            }
            if (graphPointer == null)
            {
                canvas.Cursor = Cursors.Cross;
                // With no marker hit, a new 32x32 marker is placed near the click. The
                // GraphPointer constructor offsets it so the click falls in its middle.
                AddGraph(canvas, new GraphPointer(e.X, e.Y, 32, 32));

            }
            startPoint = new Point(e.X, e.Y);

            endPoint = new Point(0, 0);
            this.mouseDownPoint = this.startPoint;

        }

        internal override void Mouse_Move(Canvas canvas, System.Windows.Forms.MouseEventArgs e)
        {
            Point p1 = new Point(e.X, e.Y);
            // With no button held, the tool only hovers. It clears any drag, looks again for a
            // marker under the mouse and shows the move cursor over one.
            if (e.Button == MouseButtons.None)
            {
                isMouseDown = false;
                graphPointer = null;
                for (int i = 0; i < canvas.GraphList.Count; i++)
                {
                    if (canvas.GraphList[i].GripNumberGet(p1) == 0 &&
                        canvas.GraphList[i] is GraphPointer)
                    {
                        this.graphPointer = canvas.GraphList[i];
                        break;
                    }
                }

                if (graphPointer != null)
                {
                    canvas.Cursor = Cursors.SizeAll;
                }
                else
                {
                    canvas.Cursor = Cursors.Cross;

                }

            }

            else if (e.Button == MouseButtons.Left)
            {
                if (isMouseDown && graphPointer != null)
                {
                    // Example: press at (100,100), then a move to (105,98), moves the marker by
                    // (5,-2). The next step is then measured from (105,98).
                    int tempX = e.X - mouseDownPoint.X;
                    int tempY = e.Y - mouseDownPoint.Y;

                    mouseDownPoint.X = e.X;
                    mouseDownPoint.Y = e.Y;

                    canvas.Invalidate(graphPointer.MyBounds(canvas));
                    graphPointer.Move(tempX, tempY);
                    canvas.Invalidate(graphPointer.MyBounds(canvas));


                }
            }
        }

        internal override void Mouse_Up(Canvas canvas, System.Windows.Forms.MouseEventArgs e)
        {

            this.isMouseDown = false;
            // With no marker dragged, the shared release logic handles the newly placed marker: a
            // click keeps it, and a drag normalizes it.
            if (graphPointer == null)
            {
                base.Mouse_Up (canvas, e);
            }
            else
            {

                // The move undo pairs the pre-drag copy with the moved marker itself.
                canvas.setUndoMembersNull();
                ArrayList undoList = new ArrayList();
                undoList.Add(undoGraphPointer);
                canvas.UndoMovedObjects = undoList;
                canvas.SetUndoStatus(true);

                undoList = new ArrayList();
                undoList.Add(graphPointer);
                canvas.MovedObjects = undoList;
            
            }
            // Cleared so the next press starts a fresh search.
            graphPointer = null;
        }
    }


    #endregion
}
