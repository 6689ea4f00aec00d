/*
 * Implements two canvas mouse tools: a select tool and a text tool. The select tool picks one of
 * three gestures at mouse-down: resize by a grip, move the selection, or drag a rubber-band
 * rectangle. Mouse-move then applies that gesture, and mouse-up hands the before-and-after objects
 * to the canvas for undo. The text tool either reopens an existing text item for editing or adds a
 * new one and stretches it by its bottom-right corner while the left button is held. Both tools
 * keep per-gesture state in fields that mouse-down sets and mouse-up clears, so the three handlers
 * must run in down, move, up order.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace DrawControl
{
    /// <summary>
    /// Select specific items; resize items.
    /// </summary>
    public class UtilSelect : Util 
    {
        /// <summary>
        /// Press location of the current gesture; Mouse_Double_Click reuses it because its
        /// EventArgs carries no coordinates.
        /// </summary>
        private Point  StartPoint                      = new Point(0,0);   //  application coordinates
        /// <summary>
        /// Last mouse position seen, advanced on every move so each move yields only the step since
        /// the previous event.
        /// </summary>
        private Point  PreviousPoint                   = new Point(0,0);   //  application coordinates
        /// <summary>
        /// Set only at mouse-down, so despite its name it stays the fixed corner of the rubber-band
        /// rectangle while PreviousPoint follows the mouse.
        /// </summary>
        private Point  CurrentPoint                    = new Point(0,0);   //  application coordinates


        /// <summary>
        /// Gesture chosen at mouse-down; Mouse_Move branches on it and Mouse_Up clears it after a
        /// rubber-band selection.
        /// </summary>
        private enum SelectType {None, MultiSelection, Move, Size}
        private SelectType             selectType;

        /// <summary>
        /// Copy of the graph taken before resizing, handed to the canvas as undo data at mouse-up.
        /// </summary>
        private GraphBase              undoResizedObject = null;
        /// <summary>
        /// Live graph being resized; non-null at mouse-up means a resize took place.
        /// </summary>
        private GraphBase              resizedObject     = null;
        /// <summary>
        /// Grip number hit at mouse-down, passed to ChangePoints on every move so the same handle
        /// keeps being dragged.
        /// </summary>
        private int                    sizeCode;

        /// <summary>
        /// Copies of the selected graphs taken before a move, handed to the canvas as undo data.
        /// </summary>
        private ArrayList              undoMovedObjects  = null;
        /// <summary>
        /// Live graphs actually moved during this drag; created lazily, so null at mouse-up means
        /// nothing moved.
        /// </summary>
        private ArrayList              movedObjects      = null;

        /// <summary>
        /// Initialize instance.
        /// </summary>
        internal UtilSelect() 
        {
            // Sets the tool's default cursor, which is stored in the inherited field.
            cursor = Cursors.Default;
        }

        /// <summary>
        /// Process MouseDown for Select Tool.
        /// </summary>
        internal override void Mouse_Down(Canvas canvas, System.Windows.Forms.MouseEventArgs e)
        {
            // Resets the gesture so a stale mode from an earlier press cannot carry over.
            selectType = SelectType.None;
            
            Point mouseLocation = new Point(e.X, e.Y);
            
            StartPoint = mouseLocation;

            // Collects copies of the selected graphs as they are scanned for a grip hit.
            undoMovedObjects = new ArrayList();
 
            
            //  Check for resize 

            for (int graphNumber = 0; graphNumber < canvas.GraphList.SelectionCount; graphNumber++)
            {

                // Only graphs that are already selected can be resized; grips of unselected graphs
                // are ignored here.
                GraphBase currentGraph = canvas.GraphList.GetSelectedGraph(graphNumber);

                undoMovedObjects.Add(currentGraph.GetCopyOfGraph());

                // GripNumberGet returns a positive number on a handle, 0 inside the body and -1
                // outside, as the cursor switch in Mouse_Move shows.
                int grip = currentGraph.GripNumberGet(mouseLocation);

                // The first selected graph whose handle is under the mouse wins; the break means
                // later graphs are not examined.
                if (grip > 0)
                {
                    // Freehand and pointer graphs are moved rather than resized when a grip is
                    // hit.
                    if( currentGraph is GraphFreeHand ||
                        currentGraph is GraphPointer    )
                    {
                        selectType = SelectType.Move;
                        break;
                    }  
                    // For a resize, the copy is taken before any change so undo can restore the
                    // original shape.
                    selectType     = SelectType.Size;
                    undoResizedObject   = (GraphBase)canvas.GraphList.GetSelectedGraph(graphNumber).GetCopyOfGraph();
                    resizedObject  = (GraphBase) currentGraph;
                    sizeCode       = grip;

                    // Clearing the selection and reselecting only this graph limits the resize to
                    // one object.
                    canvas.GraphList.UnSelect(canvas);
                    currentGraph.Selected = true;
                    break;
                }  // if ( grip ... )
            }  // loop

            
            //  Check for move.

            if (selectType == SelectType.None)
            {
                // No grip was hit, so look for the first graph in list order whose body contains
                // the mouse.
                GraphBase selectedGraph = null;
                for (int graphNumber = 0; graphNumber < canvas.GraphList.Count; graphNumber++) 
                {          
                    if (canvas.GraphList[graphNumber].GripNumberGet (mouseLocation) == 0)
                    {
                        selectedGraph = canvas.GraphList[graphNumber];
                        break;
                    }
                }
                if (selectedGraph != null)
                {
                    // A hit inside a body starts a move, whatever the selection state.
                    canvas.Cursor  = Cursors.SizeAll; 
                    selectType     = SelectType.Move;

                    //  If the control key is not pressed and the selected 
                    //  rectangle is not already selected turn all the 
                    //  selections off, and select this rectangle.

                    if ((Control.ModifierKeys & Keys.Control) == 0 &&
                        selectedGraph.Selected == false             )
                    {
                        // Without Ctrl, pressing an unselected graph makes it the only selection;
                        // pressing an already selected one keeps the group so the whole group can
                        // be dragged.
                        canvas.GraphList.UnSelect(canvas);
                        selectedGraph.Selected = true;
                    }

                    //  If the control key is pressed toggle the state
                    //  of the selection rectangle between selected and
                    //  not selected.

                    else if ((Control.ModifierKeys & Keys.Control) != 0)
                    {
                        // With Ctrl the hit graph's selection flag is inverted, while the move
                        // mode set above still applies.
                        if (selectedGraph.Selected == false)
                              selectedGraph.Selected = true;
                        else 
                            selectedGraph.Selected = false;
                 
                    }

                    //  The undo copies are taken again, now that the selection may have changed.

                    undoMovedObjects = new ArrayList();
                    // Copies follow the selection as it stands after the Ctrl toggle.
                    for (int graphNumber = 0; graphNumber < canvas.GraphList.SelectionCount; graphNumber++)
                        undoMovedObjects.Add(canvas.GraphList.GetSelectedGraph(graphNumber).GetCopyOfGraph());
                }               
            }

            // Nothing was hit, so the press starts a rubber-band selection.
            if (selectType == SelectType.None)
            {

                // Without Ctrl the old selection is cleared; with Ctrl the band adds to it.
                if ((Control.ModifierKeys & Keys.Control) == 0)
                {

                    canvas.GraphList.UnSelect(canvas);
                    canvas.Refresh();
                }
                selectType = SelectType.MultiSelection;
                canvas.DrawSelectionRectangle = true;   
            }
            // Rebuilds the undo copies for every move; after the freehand or pointer grip break,
            // the first loop had stopped early and copied only part of the selection.
            if (selectType == SelectType.Move)
            {
                undoMovedObjects = new ArrayList();
                for (int i = 0; i < canvas.GraphList.SelectionCount; i++)
                    undoMovedObjects.Add(canvas.GraphList.GetSelectedGraph(i).GetCopyOfGraph());
            }
            // Both points start at the press location, so the first selection rectangle has zero
            // size.
            PreviousPoint.X = e.X;
            PreviousPoint.Y = e.Y;
            CurrentPoint.X = e.X;
            CurrentPoint.Y = e.Y;
            // Capturing the mouse keeps move and up events coming to the canvas even when the
            // pointer leaves it.
            canvas.Capture = true;
            canvas.SelectionRectangle = GraphRectangle.GetNormalizedRectangle(CurrentPoint, PreviousPoint);
        }

        /// <summary>
        /// Process MouseMove for Select Tool.
        /// </summary>
        internal override void Mouse_Move(Canvas canvas, System.Windows.Forms.MouseEventArgs e)
        {
            // Mouse position for the hover grip tests and for ChangePoints during a resize.
            Point mouseLocation = new Point(e.X, e.Y);

            //  check for cursor near a grip of any selected object.
    
            if (e.Button == 0)
            {
                // With no button down, only the cursor is updated to show what a press would do.
                int gripNumber = 0;
                int selectionCount = canvas.GraphList.SelectionCount;
                bool cursorNearGrip = false;
                GraphBase cg = null;

                for (int i = 0; i < selectionCount; i++)
                {
                    cg = canvas.GraphList.GetSelectedGraph(i);

                    // Box-shaped graphs have eight handles and get the matching resize cursor for
                    // each; other shapes react only to grips 1 and 2.
                    bool gripable = cg is GraphRectangle ||
                                    cg is GraphEllipse   ||
                                    cg is GraphPicture   ||
                                    cg is GraphText         ;
                    bool isline  = cg is GraphLine;
                    bool isarrow = cg is GraphArrow;

                    // Each selected graph is tested in turn until one reports the mouse on a grip
                    // or inside its body.
                    gripNumber = cg.GripNumberGet (mouseLocation);
                    switch (gripNumber)
                    {
                        // Sets the default cursor but does not stop the loop, so a later selected
                        // graph can still override it.
                        case -1:    // none
                            canvas.Cursor  = Cursors.Default;
                            break;
                        case 0:     // move
                            canvas.Cursor  = Cursors.SizeAll;
                            cursorNearGrip = true;
                            break;
                        case 1:     // top left
                            if (gripable)
                            {
                                canvas.Cursor  = Cursors.SizeNWSE; 
                            }
                            else if (isline)
                            {
                                // For a line, grips 1 and 2 pick a diagonal cursor from its slope:
                                // start (10,10) and end (50,50) give NWSE, while start (10,50) and
                                // end (50,10) give NESW. When X or Y values are equal, no branch
                                // matches and the cursor is left as it was.
                                GraphLine gl = (GraphLine)cg;
                                if (gl.StartPoint.Y < gl.EndPoint.Y && gl.StartPoint.X < gl.EndPoint.X)
                                {
                                    canvas.Cursor = Cursors.SizeNWSE;
                                }
                                else if(gl.StartPoint.Y > gl.EndPoint.Y && gl.StartPoint.X < gl.EndPoint.X)
                                {
                                    canvas.Cursor = Cursors.SizeNESW;  
                                }
                                else if(gl.StartPoint.Y < gl.EndPoint.Y && gl.StartPoint.X > gl.EndPoint.X)
                                {
                                    canvas.Cursor = Cursors.SizeNESW;   
                                }
                                else if(gl.StartPoint.Y > gl.EndPoint.Y && gl.StartPoint.X > gl.EndPoint.X)
                                {
                                    canvas.Cursor = Cursors.SizeNWSE;   
                                }
                            }
                            else if (isarrow)
                            {
                                // Arrows use the same slope rule as lines.
                                GraphArrow gl = (GraphArrow)cg;

                                if (gl.StartPoint.Y < gl.EndPoint.Y && gl.StartPoint.X < gl.EndPoint.X)
                                {
                                    canvas.Cursor = Cursors.SizeNWSE;
                                }
                                else if(gl.StartPoint.Y > gl.EndPoint.Y && gl.StartPoint.X < gl.EndPoint.X)
                                {
                                    canvas.Cursor = Cursors.SizeNESW; 
                                }
                                else if(gl.StartPoint.Y < gl.EndPoint.Y && gl.StartPoint.X > gl.EndPoint.X)
                                {
                                    canvas.Cursor = Cursors.SizeNESW;   
                                }
                                else if(gl.StartPoint.Y > gl.EndPoint.Y && gl.StartPoint.X > gl.EndPoint.X)
                                {
                                    canvas.Cursor = Cursors.SizeNWSE;  
                                }
                            }
                            else
                            {
                                // Any other shape shows the move cursor on grip 1.
                                canvas.Cursor  = Cursors.SizeAll;
                            }
                            cursorNearGrip = true;
                            break;
                        case 2:     // top
                            // Top grip of a box resizes vertically only.
                            if (gripable)
                            {
                                canvas.Cursor  = Cursors.SizeNS;
                            }
                             else if (isline)
                            {
                                // Same slope rule as grip 1, so both endpoints of a line show the
                                // same diagonal cursor.
                                GraphLine gl = (GraphLine)cg;
                                if (gl.StartPoint.Y < gl.EndPoint.Y && gl.StartPoint.X < gl.EndPoint.X)
                                {
                                    canvas.Cursor = Cursors.SizeNWSE;
                                }
                                else if(gl.StartPoint.Y > gl.EndPoint.Y && gl.StartPoint.X < gl.EndPoint.X)
                                {
                                    canvas.Cursor = Cursors.SizeNESW;  
                                }
                                else if(gl.StartPoint.Y < gl.EndPoint.Y && gl.StartPoint.X > gl.EndPoint.X)
                                {
                                    canvas.Cursor = Cursors.SizeNESW;   
                                }
                                else if(gl.StartPoint.Y > gl.EndPoint.Y && gl.StartPoint.X > gl.EndPoint.X)
                                {
                                    canvas.Cursor = Cursors.SizeNWSE;   
                                }
                           }
                             else if (isarrow)
                            {
                                GraphArrow gl = (GraphArrow)cg;
                                if (gl.StartPoint.Y < gl.EndPoint.Y && gl.StartPoint.X < gl.EndPoint.X)
                                {
                                    canvas.Cursor = Cursors.SizeNWSE;
                                }
                                else if(gl.StartPoint.Y > gl.EndPoint.Y && gl.StartPoint.X < gl.EndPoint.X)
                                {
                                    canvas.Cursor = Cursors.SizeNESW;  
                                }
                                else if(gl.StartPoint.Y < gl.EndPoint.Y && gl.StartPoint.X > gl.EndPoint.X)
                                {
                                    canvas.Cursor = Cursors.SizeNESW;   
                                }
                                else if(gl.StartPoint.Y > gl.EndPoint.Y && gl.StartPoint.X > gl.EndPoint.X)
                                {
                                    canvas.Cursor = Cursors.SizeNWSE;   
                                }
                            }
                            else
                            {
                                canvas.Cursor  = Cursors.SizeAll;
                            }
                            
                            cursorNearGrip = true;
                            break;
                        // Grips 3 to 8 count only for box-shaped graphs; for others cursorNearGrip
                        // stays false and the next selected graph is tried.
                        case 3:     // top right
                            if (gripable)
                            {
                                canvas.Cursor  = Cursors.SizeNESW;          
                                cursorNearGrip = true;
                            }
                            break;
                        case 4:     // right
                            if (gripable)
                            {
                                canvas.Cursor  = Cursors.SizeWE;         
                                cursorNearGrip = true;
                            }
                            break;
                        case 5:     // bottom right
                            if (gripable)
                            {
                                canvas.Cursor  = Cursors.SizeNWSE;           
                                cursorNearGrip = true;
                            }
                            break;
                        case 6:     // bottom
                            if (gripable)
                            {
                                canvas.Cursor  = Cursors.SizeNS;             
                                cursorNearGrip = true;
                            }
                            break;
                        case 7:     // bottom left
                            if (gripable)
                            {
                                canvas.Cursor  = Cursors.SizeNESW;
                                cursorNearGrip = true;
                            }
                            break;
                        case 8:     // left
                            if (gripable)
                            {
                                canvas.Cursor  = Cursors.SizeWE;
                                cursorNearGrip = true;
                            }
                            break;


                    } // switch

                    // Stops at the first selected graph that claims the mouse, so its cursor is
                    // the one shown.
                    if (cursorNearGrip == true)    
                        break; // for
                }  // for

                // Not over any selected graph, so show the move cursor if the mouse is over any
                // graph at all.
                if (!cursorNearGrip)
                {
                    int graphCount = canvas.GraphList.Count;
                    cg = null;
                    for (int i = 0; i < graphCount; i++) 
                    {       
                        if (canvas.GraphList[i].GripNumberGet (mouseLocation) == 0)
                        {
                            cg = canvas.GraphList[i];
                            break;
                        }
                    }
                    if (cg != null)
                    {
                        canvas.Cursor  = Cursors.SizeAll;  
                    }
                   else
                    {
                        canvas.Cursor  = Cursors.Default;  
                    }
                }
            }

            // Everything below applies only while the left button is dragging.
            if (e.Button != MouseButtons.Left)   
                return;

            // Incremental step: a press at (100,100) followed by a move to (105,98) gives deltaX 5
            // and deltaY -2.
            int deltaX = e.X - PreviousPoint.X;
            int deltaY = e.Y - PreviousPoint.Y;

            // PreviousPoint is advanced before the bounds check, so a step refused below is
            // dropped, not added to the next one.
            PreviousPoint.X = e.X;
            PreviousPoint.Y = e.Y;

            bool mouseDirectionOK = true;

            if ( selectType == SelectType.Size && resizedObject != null)
            {
                // Invalidating the bounds both before and after the change repaints the area the
                // shape leaves and the area it enters.
                canvas.Invalidate(resizedObject.MyBounds(canvas));

                resizedObject.ChangePoints(mouseLocation, sizeCode); 

                canvas.Invalidate(resizedObject.MyBounds(canvas));            
            }

            if ( selectType == SelectType.Move)
            {
                int selectionCount = canvas.GraphList.SelectionCount;

                // A move is allowed only if every selected graph stays inside the limits. For
                // example, bounds X = 3 with deltaX = -3 gives 0, which refuses the whole step.
                for (int graphNumber = 0; graphNumber < selectionCount; graphNumber++) 
                {  
                    GraphBase currGraph = canvas.GraphList.GetSelectedGraph(graphNumber);
                    if (currGraph.MyBounds().X + deltaX <= 0 ||
                        currGraph.MyBounds().Y + deltaY <= 0     )
                    {
                        mouseDirectionOK = false;
                        break;
                    } 
                    else if (canvas.Type == Canvas.OwnerType.MarkerTool)
                    {
                        if(currGraph.MyBounds().Right + deltaX >= canvas.Parent.Width )
                        {
                            mouseDirectionOK = false;
                        }
                        else if (currGraph.MyBounds().Bottom + deltaY >= canvas.Parent.Height )
                        {
                            mouseDirectionOK = false;
                        }
                    }
                 
                }

                if (mouseDirectionOK == true)
                {
                    // All selected graphs move by the same step, so their relative layout is kept.
                    for (int graphNumber = 0; graphNumber < selectionCount; graphNumber++) 
                    {  
                        canvas.GraphList.GetSelectedGraph (graphNumber).Move(deltaX, deltaY);

                        // Each moved graph is recorded once, as the IndexOf check skips repeats
                        // across the many move events of one drag.
                        if (movedObjects == null)
                        {
                            movedObjects = new ArrayList();
                            movedObjects.Add(canvas.GraphList.GetSelectedGraph(graphNumber));
                        }

                        else if (movedObjects.IndexOf(canvas.GraphList.GetSelectedGraph(graphNumber)) == -1)
                        {
                            movedObjects.Add(canvas.GraphList.GetSelectedGraph(graphNumber));
                        }
                    }
                    canvas.Refresh();

                }  // if
            } // if


            if ( selectType == SelectType.MultiSelection)    // select all rectangles within the selection rectangle.
            {            
                // The old band is invalidated before the new one is computed so no leftover
                // outline remains on screen.
                canvas.Invalidate(canvas.SelectionRectangle);
               canvas.SelectionRectangle =GraphRectangle.GetNormalizedRectangle(CurrentPoint, PreviousPoint) ;
               canvas.Invalidate(canvas.SelectionRectangle);
            }
        }

        /// <summary>
        /// Process MouseUp for Select Tool.
        /// </summary>
        internal override void Mouse_Up(Canvas canvas, System.Windows.Forms.MouseEventArgs e)
        {
            if (selectType == SelectType.MultiSelection)
            {
                // Selects the graphs that fall within the final band, then turns off the band
                // drawing.
                canvas.GraphList.SelectionOn(canvas, canvas.SelectionRectangle);
                selectType = SelectType.None;
                canvas.DrawSelectionRectangle = false;                    
            }

            // A non-null list means at least one step of the move was applied; a refused or
            // zero-length drag leaves no undo entry.
            if (movedObjects != null)
            {
                // Clears the canvas's earlier undo data before storing the new pair of
                // before-copies and live objects.
                canvas.setUndoMembersNull();
                canvas.UndoMovedObjects = undoMovedObjects;
                canvas.SetUndoStatus(true);
                // Nulling the tool's references ensures the next gesture starts fresh and does not
                // touch lists the canvas now holds.
                undoMovedObjects = null;
                canvas.MovedObjects = movedObjects;
                movedObjects = null;
            }

            // The same handoff for a resize: the original copy and the live resized graph go to
            // the canvas, and the resized graph is deselected.
            if (resizedObject != null)
            {
                canvas.setUndoMembersNull();
                canvas.UndoResizedObject = undoResizedObject;
                canvas.SetUndoStatus(true);
                undoResizedObject = null;
                canvas.ResizedObject = resizedObject; 
                canvas.ResizedObject.SelectionOff();
                resizedObject = null;
            }

            // Releases the capture taken at mouse-down and repaints to show the final state.
            canvas.Cursor  = Cursors.Default;
            canvas.Capture = false;
            canvas.Refresh();
        }

        /// <summary>
        /// Process DoubleClick for Select Tool.
        /// </summary>
        internal override void Mouse_Double_Click(Canvas canvas, EventArgs e)
        {
            // Uses the press location stored by the preceding Mouse_Down.
            Point mouseLocation = StartPoint;

            GraphBase selectedGraph = null;
            for (int graphNumber = 0; graphNumber < canvas.GraphList.Count; graphNumber++) 
            {          
                if (canvas.GraphList[graphNumber].GripNumberGet (mouseLocation) == 0)
                {
                    selectedGraph = canvas.GraphList[graphNumber];
                    break;
                }
            }
            // Only a text graph reacts to a double-click: it becomes the sole selection and is
            // switched to editing.
            if (selectedGraph != null && selectedGraph is GraphText)
            {
                canvas.GraphList.UnSelect(canvas);
                selectedGraph.Selected = true;
                ((GraphText)selectedGraph).Editable = true;
            }
        }
    }

   

    /// <summary>
    /// Text item for drawing.
    /// </summary>
    public class UtilText : UtilRectangle
    {
        /// <summary>
        /// True when the current press landed on an existing text item instead of creating a new
        /// one.
        /// </summary>
        private bool inTextBox;
        /// <summary>
        /// True while a press may create and stretch a new text item; Mouse_Down clears it on a
        /// hit, and Mouse_Up sets it again.
        /// </summary>
        private bool creatText = true;

        /// <summary>
        /// Initialize instance.
        /// </summary>
        internal UtilText() 
        {
            cursor = Cursors.Cross;
        }

        /// <summary>
        /// Process MouseDown for Text Tool.
        /// </summary>
        internal override void Mouse_Down(Canvas canvas, System.Windows.Forms.MouseEventArgs e)
        {
            // Each press starts by assuming a new text item will be created.
            inTextBox = false;
            canvas.Cursor  = Cursors.Cross;

            Point mouseLocation = new Point(e.X, e.Y);
            GraphBase selectedGraph = null;

            // Finds the first graph in list order whose body contains the press point.
            for (int graphNumber = 0; graphNumber < canvas.GraphList.Count; graphNumber++)            
            {          
                if (canvas.GraphList[graphNumber].GripNumberGet (mouseLocation) == 0)
                {
                    selectedGraph = canvas.GraphList[graphNumber];
                    break;
                }
            }
                
            if (selectedGraph != null && selectedGraph is GraphText)
            {
                // Reopens an existing text item: its edit box is placed over the item's bounds and
                // sized to match, then made editable.
                GraphText GG  = (GraphText)selectedGraph;
                GG.JustCreated = false;
                canvas.GraphList.UnSelect(canvas);
                GG.TextBox.Location = new Point(GG.MyBounds().X, GG.MyBounds().Y);
                GG.TextBox.Size     = new Size(GG.MyBounds().Width, GG.MyBounds().Height);
                inTextBox = true;

                ((GraphBase)GG).Selected = true;
                GG.Editable = true;
                creatText = false;
            }

            // A press on empty space or on a non-text graph adds a new 1 by 1 text item at the
            // press point.
            if (!inTextBox)
            {
                new GraphText(e.X, e.Y, 1, 1);
                AddGraph(canvas, new GraphText(e.X, e.Y, 1, 1) );
                // Records the press so Mouse_Up can tell a plain click from a drag.
                startPoint = new Point(e.X, e.Y);
                endPoint = new Point(0,0);
            }
        }

        /// <summary>
        /// Process MouseMove for Text Tool.
        /// </summary>
        internal override void Mouse_Move(Canvas canvas, System.Windows.Forms.MouseEventArgs e)
        {
            // With no button down, the cursor shows an I-beam over text and a cross elsewhere.
            if (e.Button == 0)
            {
                Point mouseLocation = new Point(e.X, e.Y);
                GraphBase selectedGraph = null;
                for (int i = 0; i < canvas.GraphList.Count; i++)
                {
                    if (canvas.GraphList[i].GripNumberGet (mouseLocation) == 0)
                    {
                        selectedGraph = canvas.GraphList[i];
                        break;
                    }
                }
                if (selectedGraph != null)
                {
                    if (selectedGraph is GraphText)
                    {
                        canvas.Cursor =  Cursors.IBeam; 
                    }
                    else
                    {
                        canvas.Cursor =  Cursors.Cross; 
                    }
                }
                else
                {
                    canvas.Cursor =  Cursors.Cross; 
                }
            }
            if (e.Button != MouseButtons.Left)   
                return;

            // Drags grip 5, the bottom-right corner in the select tool's numbering, so the new
            // item grows from its press point toward the mouse. GraphList[0] is treated as the
            // item just added.
            if (creatText == true)
            {
                Point mouseLocation = new Point(e.X, e.Y);
                canvas.GraphList[0].ChangePoints(mouseLocation, 5); 
                canvas.Invalidate(canvas.GraphList[0].MyBounds(canvas));  
            }
        }

        /// <summary>
        /// Process MouseUp for Text Tool.
        /// </summary>
        internal override void Mouse_Up(Canvas canvas, System.Windows.Forms.MouseEventArgs e)
        {
            // Restores creation mode for the next press.
            creatText = true;
            canvas.Cursor  = Cursors.Default;

            endPoint = new Point(e.X, e.Y);
            // A release at the press point means no drag, so the first selected graph is deleted
            // by its Stamp.
            if (startPoint == endPoint)
            {
                canvas.GraphList.DeleteGraph(canvas.GraphList.GetSelectedGraph(0).Stamp);
            }
            else
            {
                // After a drag, the first selected graph is treated as the text item and left
                // editable without selection handles.
                GraphText tmp = (GraphText)canvas.GraphList.GetSelectedGraph(0);

                tmp.Editable = true;
                tmp.SelectionOff();

                // Only a newly created item is reported to the canvas as added and linked back to
                // it.
                if (!inTextBox)
                {
                    canvas.AddedObject = (GraphBase)tmp;
                    tmp.TextCanvas = canvas;
                }
            }
            canvas.Capture = false;
            canvas.Refresh();
        }

    }


    #region Event Delegates

    /// <summary>
    /// Draw brush or pen change.
    /// </summary>
    public delegate void ContextMenuColorAndWidthHandler(int whichMenu, Point point);

    /// <summary>
    /// Undo status change.
    /// </summary>
    public delegate void UndoEnabledHandler(bool undoEnabled);

    /// <summary>
    /// Graph added
    /// </summary>
    public delegate void GraphAddedHandler(GraphBase graph);

    /// <summary>
    /// Paste status change.
    /// </summary>
    public delegate void PasteEnabledHandler(bool pasteEnabled);

    #endregion Event Delegates
    /// <summary>
    /// Handlers receive an untyped ArrayList, so subscribers must cast its elements themselves.
    /// </summary>
    public delegate void GraphChangedHandler(ArrayList message);

}
