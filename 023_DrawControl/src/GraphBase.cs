/*
 * Base of every shape on the Canvas: stamp, pen, selection, the area used for hit testing, the
 * grips drawn around a selected shape, copying and the keys written on serialization. Grip
 * numbers run from 1 to HandleCount; GripNumberGet gives a grip number, 0 for the body and -1
 * for a point off the shape.
 */
namespace DrawControl
{
	using System;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using System.Globalization;
	using System.IO;
	using System.Runtime.Serialization;
	using System.Runtime.Serialization.Formatters.Binary;

	/// <summary>
	/// Part of a shape under a point: None is the body away from the grips; grips are 1 to HandleCount.
	/// </summary>
	public enum HittingPart
	{
		Outside = -1,
		None = 0
	}

	/// <summary>
	/// Context menu that the whiteboard shows for the shapes under a right click.
	/// </summary>
	public enum ContextMenuIndex
	{
		None = 0,
		Binary = 1,
		Pointer = 2,
		Text = 3,
		Drawing = 4
	}

	[Serializable]
	public abstract class GraphBase : ISerializable
	{
		private static Color latestPenColor = Color.Black;
		private static int latestPenWidth = 1;

		protected Color penColor;
		protected int penWidth;
		protected GraphicsPath areaPath;
		protected Pen areaPen;
		protected Region areaRegion;
		private Guid stamp;
		private bool selected;

		internal static Color LatestPenColor
		{
			set { latestPenColor = value; }
		}

		internal static int LatestPenWidth
		{
			set { latestPenWidth = value; }
		}

		public Guid Stamp
		{
			get { return stamp; }
			set { stamp = value; }
		}

		public bool Selected
		{
			get { return selected; }
			set { selected = value; }
		}

		internal Color PenColor
		{
			get { return penColor; }
			set { penColor = value; }
		}

		internal int PenWidth
		{
			get { return penWidth; }
			set { penWidth = value; Invalidate(); }
		}

		internal abstract int HandleCount { get; }

		/// <summary>
		/// Gives the shape a new stamp and the latest pen.
		/// </summary>
		protected void Initialize()
		{
			stamp = Guid.NewGuid();
			penColor = latestPenColor;
			penWidth = latestPenWidth;
		}

		/// <summary>
		/// Reads the stamp and pen written under order number 0.
		/// </summary>
		protected void InitSerialized(SerializationInfo info)
		{
			LoadBaseObjectsFromStream(info, 0);
		}

		/// <summary>
		/// Drops the area so that CreateObjects builds it again from the new coordinates.
		/// </summary>
		protected void Invalidate()
		{
			areaPath = null;
			areaRegion = null;
		}

		protected abstract void CreateObjects();

		internal abstract void Draw(Canvas canvas, Graphics g);

		/// <summary>
		/// Point of the grip with the given number.
		/// </summary>
		internal abstract Point GripPoint(int handleNumber);

		/// <summary>
		/// Drags the grip with the given number to the point.
		/// </summary>
		internal abstract void ChangePoints(Point point, int handleNumber);

		internal abstract void Move(int shiftX, int shiftY);

		/// <summary>
		/// Sets the coordinates: (x, y, width, height) for boxes, (x1, y1, x2, y2) for lines.
		/// </summary>
		internal abstract void SetCoordinates(int x1, int y1, int x2, int y2);

		internal abstract Rectangle MyBounds();

		/// <summary>
		/// Area of the canvas to repaint for this shape, pen and grips included.
		/// </summary>
		internal virtual Rectangle MyBounds(Canvas canvas)
		{
			Rectangle bounds = MyBounds();
			bounds.Inflate(penWidth + 5, penWidth + 5);
			return bounds;
		}

		internal virtual void Normalize()
		{
		}

		internal void SelectionOff()
		{
			selected = false;
		}

		/// <summary>
		/// Draws the grips of a selected shape.
		/// </summary>
		internal void DrawGrips(Graphics g)
		{
			SolidBrush brush = new SolidBrush(Color.Black);
			for (int i = 1; i <= HandleCount; i++)
				g.FillRectangle(brush, GripRectangle(i));
			brush.Dispose();
		}

		private Rectangle GripRectangle(int handleNumber)
		{
			Point point = GripPoint(handleNumber);
			return new Rectangle(point.X - 3, point.Y - 3, 7, 7);
		}

		/// <summary>
		/// Grip number under the point (grips count only on a selected shape), 0 for the body, -1 off the shape.
		/// </summary>
		internal int GripNumberGet(Point point)
		{
			if (selected)
			{
				for (int i = 1; i <= HandleCount; i++)
					if (GripRectangle(i).Contains(point))
						return i;
			}
			CreateObjects();
			// A curve's area is its stroke widened by areaPen; libgdiplus does not widen, so the stroke is tested too.
			if (areaRegion.IsVisible(point) || (areaPen != null && areaPath.IsOutlineVisible(point, areaPen)))
				return 0;
			return -1;
		}

		internal HittingPart HitControl(Point point)
		{
			return (HittingPart)GripNumberGet(point);
		}

		/// <summary>
		/// true when the shape's area meets the rectangle.
		/// </summary>
		internal bool IntersectsWith(Rectangle rectangle)
		{
			CreateObjects();
			return areaRegion.IsVisible(rectangle);
		}

		/// <summary>
		/// A deep copy with the same stamp, made through the shape's own serialization.
		/// </summary>
		internal GraphBase GetCopyOfGraph()
		{
			MemoryStream stream = new MemoryStream();
			BinaryFormatter formatter = new BinaryFormatter();
			formatter.Serialize(stream, this);
			stream.Position = 0;
			GraphBase copy = (GraphBase)formatter.Deserialize(stream);
			copy.selected = selected;
			return copy;
		}

		public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue(string.Format("{0}{1}", "Type", 0), this.GetType().FullName);
			SaveToStream(info, 0);
		}

		protected abstract void SaveToStream(SerializationInfo info, int orderNumber);

		protected abstract void LoadFromStream(SerializationInfo info, int orderNumber);

		protected void SaveBaseObjectsToStream(SerializationInfo info, int orderNumber)
		{
			info.AddValue(string.Format(CultureInfo.InvariantCulture, "{0}{1}", "Stamp", orderNumber), this.stamp);
			info.AddValue(string.Format(CultureInfo.InvariantCulture, "{0}{1}", "PenColor", orderNumber), this.penColor);
			info.AddValue(string.Format(CultureInfo.InvariantCulture, "{0}{1}", "PenWidth", orderNumber), this.penWidth);
		}

		protected void LoadBaseObjectsFromStream(SerializationInfo info, int orderNumber)
		{
			this.stamp = (Guid)info.GetValue(string.Format(CultureInfo.InvariantCulture, "{0}{1}", "Stamp", orderNumber), typeof(Guid));
			this.penColor = (Color)info.GetValue(string.Format(CultureInfo.InvariantCulture, "{0}{1}", "PenColor", orderNumber), typeof(Color));
			this.penWidth = info.GetInt32(string.Format(CultureInfo.InvariantCulture, "{0}{1}", "PenWidth", orderNumber));
		}
	}
}
