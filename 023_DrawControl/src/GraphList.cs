/*
 * Holds the drawing's shapes in one ArrayList whose index 0 is the front: PaintAllGraphs paints from the last
 * entry to the first, so earlier entries end up on top. Shapes are found by position, by their
 * place among the selected shapes, or by their Guid stamp, and each shape's Selected flag marks
 * whether it is selected. Each bulk edit of the selected shapes (delete, colour, width, font,
 * pointer image, depth) stores the old values with their stamps on the Canvas as undo data,
 * enables undo, then calls a Canvas method with the stamps. The whole list is saved and loaded
 * under one "GArray" key.
 */
namespace DrawControl
{
	using System;
	using System.Collections;
	using System.Drawing;
	using System.Globalization;
	using System.Reflection;
	using System.Runtime.Serialization;

	/// <summary> 
	/// This is internal class. It encapsulates array in that all objects of the library are saved.
	/// </summary>
	[Serializable]
	public class GraphList : ISerializable
	{
		/// <summary>
		/// Shapes in depth order with the front first; Add(GraphBase) puts new shapes at the front
		/// and AddToEnd(GraphBase) puts them at the back.
		/// </summary>
		ArrayList m_arrayGraphs;

		/// <summary> 
		/// This property informs about a quantity of graphs in some array.
		/// </summary>
		public int Count
		{
			get
			{
				return m_arrayGraphs.Count;
			}
		} // Count

		/// <summary> 
		/// This property informs about the amount of selected members in some array.
		/// </summary>
		internal int SelectionCount
		{
			get
			{
				// Counts by scanning every shape, so an empty list gives 0.
				int count = 0;
				foreach (GraphBase graph in m_arrayGraphs)
					if (graph.Selected)
						count ++;
				return count;
			} // get
		} // SelectionCount

		/// <summary> 
		/// This is empty constructor of object GraphList.
		/// </summary>
		public GraphList()
		{
			m_arrayGraphs = new ArrayList();
		} // GraphList

		protected GraphList(SerializationInfo info, StreamingContext context)
		{
			// This list is replaced at once by the one read into a temporary instance, which is
			// created from the name stored under "Type0".
			m_arrayGraphs = new ArrayList();

			GraphList graphList;
			graphList = (GraphList)Assembly.GetExecutingAssembly().CreateInstance(info.GetString(string.Format(CultureInfo.InvariantCulture, "{0}{1}", "Type", 0)));
			graphList.LoadFromStream(info, 0);

			this.m_arrayGraphs = graphList.m_arrayGraphs;
		} // GraphList constructor

		/// <summary> 
		/// This method draws all elements of array of graphs and marks the selected ones.
		/// </summary>
		/// <param name="g">
		/// Image, where all elements yet may be have drawn by past delimiters.
		/// </param>
		internal void PaintAllGraphs(Canvas canvas, Graphics g)
		{
			// Walking from the last index down to 0 paints back to front, so index 0 is drawn last
			// and covers the rest. Each selected shape gets DrawGrips right after it is drawn, so its
			// marks lie above it but below the shapes nearer the front.
			int i = m_arrayGraphs.Count;
			for (i --; i >= 0; i --)
			{
				GraphBase tGraph = (GraphBase)m_arrayGraphs[i];
				tGraph.Draw(canvas, g);
				if (tGraph.Selected)
					tGraph.DrawGrips(g);
			}
		} // PaintAllGraphs

		/// <summary> 
		/// This is index property, which gets an object of class GraphBase. If required index
		/// is out of the array range, then method returns null.
		/// </summary>
		public GraphBase this[int index]
		{
			get
			{
				// Out-of-range indexes, negative ones included, return null instead of throwing.
				if (index < 0 || index >= m_arrayGraphs.Count)
					return null;
				return (GraphBase)m_arrayGraphs[index];
			} // get
		} // this

		/// <summary> 
		/// This method is the internal mechanism of cleaning the array.
		/// </summary>
		internal void Clear()
		{
			m_arrayGraphs.Clear();
		} // Clear

		/// <summary> 
		/// This index method to get Graph object with 'index' serial n-r, if 'Selected' property is true.
		/// </summary>
		/// <returns>
		/// _arrayGraphs[i]
		/// </returns>
		internal GraphBase GetSelectedGraph(int index)
		{
			// index counts only selected shapes, in list order: with shapes A, B, C, D where B and
			// D are selected, index 0 gives B, index 1 gives D and index 2 gives null.
			int count = -1;
			foreach (GraphBase graph in m_arrayGraphs)
			{
				if (graph.Selected)
				{
					count ++;
					if (count == index)
						return graph;
				} // if
			} // foreach
			return null;
		} // index

		/// <summary> 
		/// This index method to get Graph object with required stamp.
		/// </summary>
		/// <returns>
		/// _arrayGraphs[i]
		/// </returns>
		internal GraphBase GetGraph(Guid lStamp)
		{
			// Returns the first shape with the stamp, or null when none matches.
			for (int i = 0; i < m_arrayGraphs.Count; i ++)
			{
				if (((GraphBase)m_arrayGraphs[i]).Stamp == lStamp)
					return (GraphBase)m_arrayGraphs[i];
			}
			return null;
		} // index

		/// <summary> 
		/// This is tactical method.
		/// </summary>
		internal void Add(GraphBase graph)
		{
			// Inserting at 0 places the shape in front of all the others.
			m_arrayGraphs.Insert(0, graph);
		} // Add

		/// <summary> 
		/// This is tactical method.
		/// </summary>
		internal void Add(GraphBase graph, int index)
		{
			// ArrayList.Insert throws when index is negative or above Count; an index equal to
			// Count appends at the back.
			m_arrayGraphs.Insert(index, graph);
		} // Add

		/// <summary> 
		/// This is structural method, which add new member in the array of graphs.
		/// </summary>
		internal void AddToEnd(GraphBase graph)
		{
			// Appending puts the shape behind all the others.
			m_arrayGraphs.Add(graph);
		} // Add

		/// <summary> 
		/// This is structural method, which select all members of array.
		/// </summary>
		internal void SelectAll()
		{
			foreach (GraphBase graph in m_arrayGraphs)
				graph.Selected = true;
		} // SelectAll

		/// <summary> 
		/// This is structural method, which unselect all members of array and clear selection controls.
		/// </summary>
		internal void UnSelect(Canvas canvas)
		{
			foreach (GraphBase graph in m_arrayGraphs)
				graph.Selected = false;
			// Besides clearing every Selected flag, this removes all child controls of the canvas.
			canvas.Controls.Clear();
		} // UnSelectAll

		/// <summary> 
		/// This is structural method to select members of array in selection area.
		/// </summary>
		internal void SelectionOn(Canvas canvas, Rectangle rectangle)
		{
			// The old selection is dropped first, so afterwards only shapes for which IntersectsWith returns
			// true for the rectangle are selected.
			UnSelect(canvas);
			foreach (GraphBase graph in m_arrayGraphs)
				if (graph.IntersectsWith(rectangle))
					graph.Selected = true;
		} // SelectFromRectangle

		/// <summary> 
		/// This is structural method, which select the member of array by stamp.
		/// </summary>
		internal void SelectGraph(Guid stamp)
		{
			// Every shape with the stamp is selected, and shapes that were already selected stay
			// selected.
			int i = m_arrayGraphs.Count;
			for (i --; i >= 0; i --)
			{
				GraphBase tGraph = (GraphBase)m_arrayGraphs[i];
				if (tGraph.Stamp == stamp)
					tGraph.Selected = true;
			}
		} // SelectFromStamp

		/// <summary> 
		/// This method deletes the selected members from array.
		/// </summary>
		internal void DeleteSelected(Canvas canvas)
		{
			// Each undo entry is a two-element list holding the shape and its index before
			// removal.
			ArrayList arrayRemember = new ArrayList(), arrayStamps = new ArrayList();
			int i = m_arrayGraphs.Count;
			// The backward walk records indexes from high to low, and removing at a high index
			// leaves the lower entries still to be visited in place.
			for (i --; i >= 0; i --)
			{
				GraphBase tGraph = (GraphBase)m_arrayGraphs[i];
				if (tGraph.Selected)
				{
					ArrayList graph_property = new ArrayList();
					graph_property.Add(tGraph); graph_property.Add(i);
					arrayRemember.Add(graph_property);
					arrayStamps.Add(tGraph.Stamp);
					// Removal goes by stamp, so every entry with the same stamp is dropped.
					DeleteGraph(canvas, tGraph.Stamp);
				}
			} // for
			// Canvas child controls are cleared whether or not anything was deleted.
			canvas.Controls.Clear();

			// When no shape is selected, no undo data is stored and no delete message is sent.
			if (arrayStamps.Count > 0)
			{
				canvas.setUndoMembersNull();
				// Reversing puts the entries in ascending index order: shapes deleted from
				// positions 3 and 1 are recorded as 3, 1 and stored as 1, 3, the order in which
				// inserting each at its saved index rebuilds the original list.
				arrayRemember.Reverse();
				canvas.UndoDeleteObjects = arrayRemember;
				canvas.SetUndoStatus(true);
				canvas.SendDeleteMessage(arrayStamps);
			}
		} // Delete

		/// <summary> 
		/// This is structural method, which deletes the member of array by stamp.
		/// </summary>
		/// <param id="stamp">
		/// Identifier of deleting object.
		/// </param>
		internal void DeleteGraph(Canvas canvas, Guid stamp)
		{
			// The backward walk keeps RemoveAt from skipping the entry that slides into a removed
			// slot.
			for (int i = m_arrayGraphs.Count - 1; i >= 0; i --)
			{
				if (((GraphBase)m_arrayGraphs[i]).Stamp == stamp)
					m_arrayGraphs.RemoveAt(i);
			}
		} // DeleteFromStamp

		/// <summary> 
		/// This is structural method, which deletes the member of array by stamp.
		/// </summary>
		/// <param id="stamp">
		/// Identifier of deleting object.
		/// </param>
		internal void DeleteGraph(Guid stamp)
		{
			// Removes every entry with the stamp, like DeleteGraph(Canvas, Guid) but without a canvas; a
			// stamp that matches nothing leaves the list unchanged.
			for (int i = m_arrayGraphs.Count - 1; i >= 0; i --)
			{
				if (((GraphBase)m_arrayGraphs[i]).Stamp == stamp)
					m_arrayGraphs.RemoveAt(i);
			}
		} // DeleteFromStamp

		/// <summary> 
		/// This is structural method, which change selected of array via new coordinates.
		/// </summary>
		/// <param id="x1">
		/// x-coordinate of left-up point of rectangular, where object must have located
		/// </param>
		/// <param id="y1">
		/// y-coordinate of left-up point of rectangular, where object must have located
		/// </param>
		/// <param id="x2">
		/// x-coordinate of down-right point of rectangular, where object must have located
		/// </param>
		/// <param id="y2">
		/// y-coordinate of down-right point of rectangular, where object must have located
		/// </param>
		internal void ResizeGraph(Guid stamp, int x1, int y1, int x2, int y2)
		{
			// SetCoordinates is called on every shape with the stamp, and each shape decides how to use the
			// four coordinates; GraphFreeHand, for example, uses only x1 and y1.
			int i = m_arrayGraphs.Count;
			for (i --; i >= 0; i --)
			{
				GraphBase tGraph = (GraphBase)m_arrayGraphs[i];
				if (tGraph.Stamp == stamp)
					tGraph.SetCoordinates(x1, y1, x2, y2);
			}
		} // ResizeGraph

		/// <summary> 
		/// This is structural method, which change colour of selected array.
		/// </summary>
		/// <param name="color">
		/// color for repainting
		/// </param>
		internal void SetPenColor(Canvas canvas, Color color)
		{
			// Old colours are added in the same order as the stamps, so the i-th colour belongs to
			// the i-th stamp.
			ArrayList arrayColors = new ArrayList(), arrayStamps = new ArrayList();
			foreach (GraphBase graph in m_arrayGraphs)
			{
				if (graph.Selected)
				{
					arrayColors.Add(graph.PenColor);
					graph.PenColor = color;
					arrayStamps.Add(graph.Stamp);
				} //if
			} // foreach
			// When no shape is selected, nothing is recorded and the canvas is not called.
			if (arrayStamps.Count > 0)
			{
				canvas.setUndoMembersNull();
				ArrayList t1 = new ArrayList();
				// The undo data is a two-element list: the stamps first, then the previous
				// colours.
				t1.Add(arrayStamps); t1.Add(arrayColors);
				canvas.UndoColor = t1;
				canvas.SetUndoStatus(true);
				canvas.ColorChanged(arrayStamps, color);
			}
		} // SetColor

		/// <summary> 
		/// This is structural method, which change pen widths of selected array.
		/// </summary>
		/// <param name="width">
		/// value of thickness for square pen
		/// </param>
		internal void SetPenWidth(Canvas canvas, int width)
		{
			// Follows the colour change: previous widths are kept in step with the stamps and
			// stored as stamps then widths in UndoWidth.
			ArrayList arrayWidths = new ArrayList(), arrayStamps = new ArrayList();
			foreach (GraphBase graph in m_arrayGraphs)
			{
				if (graph.Selected)
				{
					arrayWidths.Add(graph.PenWidth);
					graph.PenWidth = width;
					arrayStamps.Add(graph.Stamp);
				} //if
			} // foreach
			if (arrayStamps.Count > 0)
			{
				canvas.setUndoMembersNull();
				ArrayList t1 = new ArrayList();
				t1.Add(arrayStamps); t1.Add(arrayWidths);
				canvas.UndoWidth = t1;
				canvas.SetUndoStatus(true);
				canvas.WidthChanged(arrayStamps, width);
			}
		} // SetWidth

		/// <summary> 
		/// This is structural method, which change font family of texts of selected array.
		/// </summary>
		/// <param name="fFamily">
		/// String with name of font family
		/// </param>
		internal void SetFontFamily(Canvas canvas, FontFamily fFamily)
		{
			// Only selected GraphText shapes are changed and recorded; other selected shapes keep
			// their state and are left out of the undo data.
			ArrayList fontFamilies = new ArrayList(), arrayStamps = new ArrayList();
			foreach (GraphBase graph in m_arrayGraphs)
			{
				if (graph.Selected && graph is GraphText)
				{
					GraphText textGraph = (GraphText)graph;
					fontFamilies.Add(textGraph.FontFamily);
					textGraph.FontFamily = fFamily;
					arrayStamps.Add(graph.Stamp);
				} //if
			} // foreach
			if (arrayStamps.Count > 0)
			{
				canvas.setUndoMembersNull();
				ArrayList t1 = new ArrayList();
				t1.Add(arrayStamps); t1.Add(fontFamilies);
				canvas.UndoFontFamily = t1;
				canvas.SetUndoStatus(true);
				canvas.FontFamilyChanged(arrayStamps, fFamily);
			}
		} // SetFontFamily

		/// <summary> 
		/// This is structural method, which change font size of selected array.
		/// </summary>
		/// <param name="fSize">
		/// Font size as float value.
		/// </param>
		internal void SetFontSize(Canvas canvas, float fSize)
		{
			// As with the font family, only selected GraphText shapes change, and their previous
			// sizes are stored in step with the stamps.
			ArrayList fontSizes = new ArrayList(), arrayStamps = new ArrayList();
			foreach (GraphBase graph in m_arrayGraphs)
			{
				if (graph.Selected && graph is GraphText)
				{
					GraphText textGraph = (GraphText)graph;
					fontSizes.Add(textGraph.FontSize);
					textGraph.FontSize = fSize;
					arrayStamps.Add(graph.Stamp);
				} //if
			} // foreach
			if (arrayStamps.Count > 0)
			{
				canvas.setUndoMembersNull();
				ArrayList t1 = new ArrayList();
				t1.Add(arrayStamps); t1.Add(fontSizes);
				canvas.UndoFontSize = t1;
				canvas.SetUndoStatus(true);
				canvas.FontSizeChanged(arrayStamps, fSize);
			}
		} // SetFontSize

		/// <summary> 
		/// This is structural method, which change font style of texts of selected array.
		/// </summary>
		/// <param name="fStyle">
		/// Value of type FontStyle.
		/// </param>
		internal void SetFontStyle(Canvas canvas, FontStyle fStyle)
		{
			// Only selected GraphText shapes are changed; their previous styles are recorded in
			// stamp order for UndoFontStyle.
			ArrayList fontStyles = new ArrayList(), arrayStamps = new ArrayList();
			foreach (GraphBase graph in m_arrayGraphs)
			{
				if (graph.Selected && graph is GraphText)
				{
					GraphText textGraph = (GraphText)graph;
					fontStyles.Add(textGraph.FontStyle);
					textGraph.FontStyle = fStyle;
					arrayStamps.Add(graph.Stamp);
				} //if
			} // foreach
			if (arrayStamps.Count > 0)
			{
				canvas.setUndoMembersNull();
				ArrayList t1 = new ArrayList();
				t1.Add(arrayStamps); t1.Add(fontStyles);
				canvas.UndoFontStyle = t1;
				canvas.SetUndoStatus(true);
				canvas.FontStyleChanged(arrayStamps, fStyle);
			}
		} // SetFontStyle

		/// <summary> 
		/// This is structural method, which change image of pointers of selected array.
		/// </summary>
		/// <param name="img">
		/// Image to draw inside pointer.
		/// </param>
		internal void SetPointerImage(Canvas canvas, Image img)
		{
			// Only selected GraphPointer shapes get the new image; each previous image is kept in
			// step with its stamp for UndoPointerImage.
			ArrayList images = new ArrayList(), arrayStamps = new ArrayList();
			foreach (GraphBase graph in m_arrayGraphs)
			{
				if (graph is GraphPointer && graph.Selected)
				{
					GraphPointer pointer = (GraphPointer)graph;
					images.Add(pointer.PointerImage);
					pointer.PointerImage = img;
					arrayStamps.Add(graph.Stamp);
				} //if
			} // foreach
			if (arrayStamps.Count > 0)
			{
				canvas.setUndoMembersNull();
				ArrayList t1 = new ArrayList();
				t1.Add(arrayStamps); t1.Add(images);
				canvas.UndoPointerImage = t1;
				canvas.SetUndoStatus(true);
				canvas.ImageChanged(arrayStamps, img);
			}
		} // SetPointerImage

		/// <summary> 
		/// This method brings the selected array to depths. 
		/// </summary>
		/// <returns>
		/// true, if depth was changed
		/// </returns> 
		internal bool BringToFront(Canvas canvas)
		{
			// Each undo entry pairs a stamp with the shape's index before the move.
			ArrayList arrayRemember = new ArrayList(), arrayStamps = new ArrayList(), arrayGraphs = new ArrayList();
			int i = m_arrayGraphs.Count;
			// Selected shapes are taken out from back to front, so arrayGraphs holds them in
			// reverse of their list order.
			for (i --; i >= 0; i --)
			{
				if (((GraphBase)m_arrayGraphs[i]).Selected)
				{
					GraphBase tGraph = (GraphBase)m_arrayGraphs[i];
					ArrayList t1 = new ArrayList();
					t1.Add(tGraph.Stamp); t1.Add(i);
					arrayRemember.Add(t1);
					arrayStamps.Add(tGraph.Stamp);
					arrayGraphs.Add(m_arrayGraphs[i]);
					m_arrayGraphs.RemoveAt(i);
				} //if
			} // for all graphs
			// Inserting each at 0 in that reverse order puts them back in their own order at the
			// front: from A, B, C, D with B and D selected, the walk collects D, B, and the
			// inserts give B, D, A, C.
			for (i = 0; i < arrayGraphs.Count; i ++)
				m_arrayGraphs.Insert(0, arrayGraphs[i]);

			if (arrayStamps.Count > 0)
			{
				canvas.setUndoMembersNull();
				canvas.UndoBringToFront = arrayRemember;
				canvas.SetUndoStatus(true);
				canvas.BringToFrontCommandSent(arrayStamps);
			}
			// The canvas is refreshed even when nothing was selected; the return value says
			// whether any shape moved.
			canvas.Refresh();
			return arrayGraphs.Count > 0;
		} // BringToFront

		/// <summary> 
		/// This method sends the selected array to backgrounds. 
		/// </summary>
		/// <returns>
		/// true, if depth was changed
		/// </returns> 
		internal bool SendToBack(Canvas canvas)
		{
			ArrayList arrayRemember = new ArrayList(), arrayStamps = new ArrayList(), arrayGraphs = new ArrayList();
			int i = m_arrayGraphs.Count;
			// As in BringToFront, the selected shapes are taken out from back to front and collected in
			// reverse order.
			for (i --; i >= 0; i --)
			{
				if (((GraphBase)m_arrayGraphs[i]).Selected)
				{
					GraphBase tGraph = (GraphBase)m_arrayGraphs[i];
					ArrayList t1 = new ArrayList();
					t1.Add(tGraph.Stamp); t1.Add(i);
					arrayRemember.Add(t1);
					arrayStamps.Add(tGraph.Stamp);
					arrayGraphs.Add(m_arrayGraphs[i]);
					m_arrayGraphs.RemoveAt(i);
				} //if
			} // for all graphs
			// Appending from the end of the collected list keeps their order at the back: A, B, C,
			// D with B and D selected becomes A, C, B, D.
			for (i = arrayGraphs.Count - 1; i >= 0; i --)
				m_arrayGraphs.Add(arrayGraphs[i]);
			if (arrayStamps.Count > 0)
			{
				canvas.setUndoMembersNull();
				canvas.UndoSendToBack = arrayRemember;
				canvas.SetUndoStatus(true);
				canvas.SendToBackCommandSent(arrayStamps);
			}
			// Refresh runs whether or not any shape moved.
			canvas.Refresh();
			return arrayGraphs.Count > 0;
		} // SendToBack

		/// <summary>
		/// This method fills in SerializationInfo with all necessary data.
		/// </summary>
		/// <param name="info">
		/// SerializationInfo
		/// </param>
		/// <param name="context">
		/// StreamingContext
		/// </param>
		public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// The deserialization constructor uses the type name stored under "Type0" to recreate
			// the list.
			info.AddValue(string.Format("{0}{1}", "Type", 0), this.GetType().FullName);
			SaveToStream(info, 0);
		} // GetObjectData

		/// <summary>
		/// This method fills in SerializationInfo with all necessary data.
		/// </summary>
		/// <param name="info">
		/// SerializationInfo
		/// </param>
		/// <param name="orderNumber">
		/// serial number to separate the objects of 1 type
		/// </param>
		internal void SaveToStream(SerializationInfo info, int orderNumber)
		{
			// The whole ArrayList of shapes is stored under one key, "GArray" followed by the
			// order number.
			info.AddValue(string.Format(CultureInfo.InvariantCulture, "{0}{1}", "GArray", orderNumber), this.m_arrayGraphs);
		} // SaveToStream

		/// <summary>
		/// This method extracts data from SerializationInfo.
		/// </summary>
		/// <param name="info">
		/// SerializationInfo
		/// </param>
		/// <param name="orderNumber">
		/// serial number to separate the objects of 1 type
		/// </param>
		internal void LoadFromStream(SerializationInfo info, int orderNumber)
		{
			// Reads the list back from that same key and replaces the current list object with it.
			this.m_arrayGraphs = (ArrayList)info.GetValue(string.Format(CultureInfo.InvariantCulture, "{0}{1}", "GArray", orderNumber), typeof(ArrayList));
		} // LoadFromStream
	}
}
