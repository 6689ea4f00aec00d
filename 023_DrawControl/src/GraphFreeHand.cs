/*
 * Keeps a freehand curve as an ordered list of points plus two corner points that track its
 * bounding box. SetAddPoints adds points one at a time and widens the box as it goes. Move shifts every point
 * and recomputes the box, and C and the handle methods work from the same list. CreateObjects
 * turns the points into a widened GraphicsPath and Region for the area, while Draw paints the same
 * points; both treat a list of exactly two points as a single dot. Saving and loading write the
 * list and both corners under keys that end in an order number.
 */
namespace DrawControl
{
	using System;
	using System.Collections;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using System.Globalization;
	using System.Reflection;
	using System.Runtime.Serialization;

	/// <summary> 
	/// This is a class-inheritor from class GraphLine. It encapsulates a free-lining curve.
	/// </summary>
	/// <remarks>
	/// By inheritance from GraphBase all the methods, which were pure virtual in the class GraphBase, must be redefined here.
	/// </remarks>
	[Serializable]
	public class GraphFreeHand : GraphLine
	{
		/// <summary>
		/// Boxed Point values in drawing order; the first entry serves as handle 1 and the last as
		/// handle 2.
		/// </summary>
		ArrayList m_pointArray;
		/// <summary>
		/// Corners of the bounding box that both MyBounds read; the LeftTop and RightBottom setters only
		/// ever widen them.
		/// </summary>
		Point m_leftTop = Point.Empty, m_rightBottom = Point.Empty;

		/// <summary>
		/// Only the two end points of the curve act as handles.
		/// </summary>
		internal override int HandleCount
		{
			get
			{
				return 2;
			}
		}

		/// <summary>
		/// Returns the live list rather than a copy, so points added through it bypass the corner
		/// updates that SetAddPoints performs.
		/// </summary>
		internal ArrayList PointArray
		{
			get
			{
				return m_pointArray;
			}
		} // PointArray

		Point LeftTop
		{
			set
			{
				// Keeps the smaller coordinate on each axis, so this corner can only move left or
				// up; with (10,20) stored, assigning (15,5) gives (10,5).
				m_leftTop.X = m_leftTop.X < value.X ? m_leftTop.X : value.X;
				m_leftTop.Y = m_leftTop.Y < value.Y ? m_leftTop.Y : value.Y;
			} // set
		} // LeftTop

		Point RightBottom
		{
			set
			{
				// Mirrors LeftTop by keeping the larger coordinate on each axis; with (30,20)
				// stored, assigning (15,40) gives (30,40).
				m_rightBottom.X = m_rightBottom.X > value.X ? m_rightBottom.X : value.X;
				m_rightBottom.Y = m_rightBottom.Y > value.Y ? m_rightBottom.Y : value.Y;
			} // set
		} // RightBottom

		/// <summary>
		/// This is a constructor of GraphFreeHand object.
		/// </summary>
		public GraphFreeHand() : base()
		{
			m_pointArray = new ArrayList();
			m_leftTop = Point.Empty;
			m_rightBottom = Point.Empty;
			Initialize();
		}

		internal GraphFreeHand(int x1, int y1, int x2, int y2) : base()
		{
			m_pointArray = new ArrayList();
			m_pointArray.Add(new Point(x1, y1));
			m_pointArray.Add(new Point(x2, y2));
			// The corners are first set directly to the first point and only then widened with the
			// second; for (30,5) and (10,20) this yields (10,5) and (30,20).
			m_leftTop = (Point)m_pointArray[0];
			LeftTop = (Point)m_pointArray[1];
			m_rightBottom = (Point)m_pointArray[0];
			RightBottom = (Point)m_pointArray[1];
			Initialize();
		} // GraphFreeHand constructor

		protected GraphFreeHand(SerializationInfo info, StreamingContext context)
		{
			GraphFreeHand graph;
			// The name stored under "Type0" is used to create a fresh instance through reflection
			// from the executing assembly, and that instance then reads the fields stored under
			// order number 0.
			graph = (GraphFreeHand)Assembly.GetExecutingAssembly().CreateInstance(info.GetString(string.Format(CultureInfo.InvariantCulture, "{0}{1}", "Type", 0)));
			graph.LoadFromStream(info, 0);

			// Only this class's three fields are taken from the temporary instance; InitSerialized
			// is then given the same info.
			this.m_pointArray = graph.m_pointArray;
			this.m_leftTop = graph.m_leftTop;
			this.m_rightBottom = graph.m_rightBottom;

			this.InitSerialized(info);
		} // GraphFreeHand constructor

		internal void SetAddPoints(Point point)
		{
			// Appends the point and folds it into the bounding box; with corners (10,10) and
			// (40,30), adding (50,5) gives (10,5) and (50,30).
			m_pointArray.Add(point);
			LeftTop = point;
			RightBottom = point;
		}

		/// <summary>
		/// This is a virtual method, which is called by constructor to create internal variables of a class.
		/// </summary>
		/// <remarks>
		/// <para>This method must be overriden in the descendant classes.</para>
		/// <para>It can not be called in constructor, because it is a virtual method.</para>
		/// </remarks>
		protected override void CreateObjects()
		{
			int X = 0, Y = 0;

			// An existing path is kept, so the area is built only when areaPath is null.
			if (areaPath != null)
				return;
			areaPath = new GraphicsPath();

			// With exactly two points the area is a square of side penWidth at the first point,
			// matching the dot that Draw paints; the second point is ignored.
			if (m_pointArray.Count == 2)
			{
				IEnumerator ptEnumerator = m_pointArray.GetEnumerator();
				ptEnumerator.MoveNext();
				Point pointPrim = new Point(((Point)ptEnumerator.Current).X, ((Point)ptEnumerator.Current).Y);
				areaPath.AddRectangle(new Rectangle(pointPrim.X, pointPrim.Y, penWidth, penWidth));
				// Widening the outline with a 7-pixel pen gives it a band of that width, and this
				// band becomes the area.
				areaPen = new Pen(Color.Black, 7);
				areaPath.Widen(areaPen);
			} // if
			else
			{
				// Copies the boxed points into a plain array: the enumerator fills index 0 first,
				// then the loop fills the rest in order.
				Point[] pointArray = new Point[m_pointArray.Count];
				int i;
				IEnumerator ptEnumerator = m_pointArray.GetEnumerator();
				if (ptEnumerator.MoveNext())
				{
					X = ((Point)ptEnumerator.Current).X;
					Y = ((Point)ptEnumerator.Current).Y;
					pointArray[0] = new Point(X, Y);
				} // if
				// setting cursor to the next (2nd) position
				for (i = 1; ptEnumerator.MoveNext(); i ++)
				{
					int x = ((Point)ptEnumerator.Current).X, y = ((Point)ptEnumerator.Current).Y;
					pointArray[i] = new Point(x, y);
					X = x; Y = y;
				} // for
				// A tension of 0 makes AddCurve join the points with straight segments, the same
				// shape that Draw draws.
				areaPath.AddCurve(pointArray, 0f);
				// Flatten turns any remaining curve pieces into line segments before the path is
				// widened into a 7-pixel band.
				areaPath.Flatten();
				areaPen = new Pen(Color.Black, 7);
				areaPath.Widen(areaPen);
			} // else
			areaPath.CloseFigure();
			// The closed, widened path becomes areaRegion.
			areaRegion = new Region(areaPath);
		} // CreateObjects

		/// <summary>
		/// This is a virtual method, which is called by method Draw in order to draw some line.
		/// </summary>
		/// <remarks>
		/// This method must be overriden in the descendant classes.
		/// </remarks>
		/// <param name="g">
		/// Image, which it is necessary to draw on.
		/// </param>
		internal override void Draw(Canvas canvas, Graphics g)
		{
			int X = 0, Y = 0;
			// High-quality smoothing is set on the caller's Graphics and stays set after this
			// method returns.
			g.SmoothingMode = SmoothingMode.HighQuality;
			if (m_pointArray.Count == 2)
			{
				SolidBrush b = new SolidBrush(penColor);
				IEnumerator ptEnumerator = m_pointArray.GetEnumerator();
				ptEnumerator.MoveNext();
				Point pointPrim = new Point(((Point)ptEnumerator.Current).X, ((Point)ptEnumerator.Current).Y);
				// Two points are painted as a filled square of side penWidth in penColor, with its
				// top-left corner at the first point.
				g.FillRectangle(b, pointPrim.X, pointPrim.Y, penWidth, penWidth);
				b.Dispose();
			} // if
			else
			{
				Pen p = new Pen(penColor, penWidth);
				Point[] pointArray = new Point[m_pointArray.Count];
				IEnumerator ptEnumerator = m_pointArray.GetEnumerator();
				if (ptEnumerator.MoveNext())
				{
					X = ((Point)ptEnumerator.Current).X;
					Y = ((Point)ptEnumerator.Current).Y;
					pointArray[0] = new Point(X, Y);
				} // if
				// setting cursor to the next (2nd) position
				for (int i = 1; ptEnumerator.MoveNext(); i ++)
				{
					int x = ((Point)ptEnumerator.Current).X, y = ((Point)ptEnumerator.Current).Y;
					pointArray[i] = new Point(x, y);
					X = x; Y = y;
				} // for
				// Tension 0 draws straight segments between consecutive points, matching the path
				// that CreateObjects builds.
				g.DrawCurve(p, pointArray, 0f);
				p.Dispose();
			} // if
		} // Draw

		/// <summary>
		/// This method is a virtual method used to change coordinates of points of object.
		/// </summary>
		/// <remarks>It is called during dragging of object.</remarks>
		/// <param name="shiftX">
		/// shifting of x-coordinate of point
		/// </param>
		/// <param name="shiftY">
		/// shifting of y-coordinate of point
		/// </param>
		internal override void Move(int shiftX, int shiftY)
		{
			// The corners are reseeded before the loop, then every point is shifted in place and
			// folded back into them, so the box follows the move.
			if (m_pointArray.Count > 0)
			{
				m_leftTop = new Point(((Point)m_pointArray[0]).X + shiftX, ((Point)m_pointArray[0]).Y + shiftY);
				m_rightBottom = m_leftTop;
			}
			// For a shift of (5,-3), a point at (10,20) becomes (15,17).
			for (int i = 0; i < m_pointArray.Count; i ++)
			{
				m_pointArray[i] = new Point(((Point)m_pointArray[i]).X + shiftX, ((Point)m_pointArray[i]).Y + shiftY);
				LeftTop = (Point)m_pointArray[i];
				RightBottom = (Point)m_pointArray[i];
			} // for
			Invalidate();
		} // Move

		/// <summary>
		/// This is a virtual method to change the coordinates of object.
		/// </summary>
		/// <param name="x1">
		/// new x-coordinate of the first point of the curve
		/// </param>
		/// <param name="y1">
		/// new y-coordinate of the first point of the curve
		/// </param>
		/// <param name="x2">
		/// not used
		/// </param>
		/// <param name="y2">
		/// not used
		/// </param>
		internal override void SetCoordinates(int x1, int y1, int x2, int y2)
		{
			// Moves the whole curve so its first point lands on (x1, y1); with the first point at
			// (10,20), a call with x1 40 and y1 50 shifts every point by (30,30). x2 and y2 play
			// no part.
			Point g = (Point)m_pointArray[0];
			Move(x1 - g.X, y1 - g.Y);
		} // SetCoordinates

		internal override Point GripPoint(int handleNumber)
		{
			// Handle 1 is the first point; any other number, including 0 or values above
			// HandleCount, gives the last point.
			if (handleNumber == 1)
				return (Point)m_pointArray[0];
			return (Point)m_pointArray[m_pointArray.Count - 1];
		} // GripPoint

		/// <summary>
		/// This override does nothing, so dragging a handle leaves the curve unchanged.
		/// </summary>
		internal override void ChangePoints(Point point, int handleNumber)
		{
		} // ChangePoints

		internal override Rectangle MyBounds()
		{
			// Width and height are the absolute distances between the corners; with (10,10) and
			// (40,30) the result is (10,10,30,20).
			Size size = new Size(Math.Abs(m_rightBottom.X - m_leftTop.X),
				Math.Abs(m_rightBottom.Y - m_leftTop.Y));
			return new Rectangle(m_leftTop, size);
		}

		internal override Rectangle MyBounds(Canvas canvas)
		{
			// The same box grown by 10 on every side: (10,10) and (40,30) give (0,0,50,40).
			Size size = new Size(Math.Abs(m_rightBottom.X - m_leftTop.X) + 20,
				Math.Abs(m_rightBottom.Y - m_leftTop.Y) + 20);
			Point point = m_leftTop;
			point.X -= 10;
			point.Y -= 10;
			return new Rectangle(point, size);
		}

		/// <summary>
		/// This method fills in SerializationInfo with all necessary data.
		/// </summary>
		/// <param name="info">
		/// SerializationInfo
		/// </param>
		/// <param name="context">
		/// StreamingContext
		/// </param>
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// The type name goes under "Type0" so the deserialization constructor can recreate the
			// right class before it reads the rest.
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
		protected override void SaveToStream(SerializationInfo info, int orderNumber)
		{
			// Each key is a fixed name followed by the order number, for example "Array0",
			// "Start0" and "End0" when orderNumber is 0.
			info.AddValue(string.Format(CultureInfo.InvariantCulture, "{0}{1}", "Array", orderNumber), this.m_pointArray);
			info.AddValue(string.Format(CultureInfo.InvariantCulture, "{0}{1}", "Start", orderNumber), this.m_leftTop);
			info.AddValue(string.Format(CultureInfo.InvariantCulture, "{0}{1}", "End", orderNumber), this.m_rightBottom);

			// Base-class data is written after this class's own keys and uses the same order
			// number.
			SaveBaseObjectsToStream(info, orderNumber);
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
		protected override void LoadFromStream(SerializationInfo info, int orderNumber)
		{
			// The keys must match those SaveToStream wrote for the same order number; the point
			// list comes back as an ArrayList.
			this.m_pointArray = (ArrayList)info.GetValue(string.Format(CultureInfo.InvariantCulture, "{0}{1}", "Array", orderNumber), typeof(ArrayList));
			this.m_leftTop = (Point)info.GetValue(string.Format(CultureInfo.InvariantCulture, "{0}{1}", "Start", orderNumber), typeof(Point));
			this.m_rightBottom = (Point)info.GetValue(string.Format(CultureInfo.InvariantCulture, "{0}{1}", "End", orderNumber), typeof(Point));

			LoadBaseObjectsFromStream(info, orderNumber);
		} // LoadFromStream
	}
}
