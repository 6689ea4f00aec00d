/*
 * Box shapes. The rectangle may hold a negative width or height while a grip is dragged;
 * Convert and Normalize turn it into a box with its corner at top left. Grips 1 to 8 run
 * clockwise from the top left corner: top left, top, top right, right, bottom right, bottom,
 * bottom left, left.
 */
namespace DrawControl
{
	using System;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using System.Globalization;
	using System.Runtime.Serialization;

	[Serializable]
	public class GraphRectangle : GraphBase
	{
		protected Rectangle rectangle;

		public GraphRectangle()
		{
			rectangle = new Rectangle(0, 0, 1, 1);
			Initialize();
		}

		internal GraphRectangle(int x, int y, int width, int height)
		{
			rectangle = new Rectangle(x, y, width, height);
			Initialize();
		}

		protected GraphRectangle(SerializationInfo info, StreamingContext context)
		{
			LoadFromStream(info, 0);
		}

		internal static Rectangle GetNormalizedRectangle(Point p1, Point p2)
		{
			return new Rectangle(Math.Min(p1.X, p2.X), Math.Min(p1.Y, p2.Y), Math.Abs(p2.X - p1.X), Math.Abs(p2.Y - p1.Y));
		}

		internal static Rectangle Convert(Rectangle r)
		{
			return GetNormalizedRectangle(r.Location, new Point(r.Right, r.Bottom));
		}

		internal void SetRectangle(int x, int y, int width, int height)
		{
			rectangle = new Rectangle(x, y, width, height);
			Invalidate();
		}

		internal override int HandleCount
		{
			get { return 8; }
		}

		internal override Point GripPoint(int handleNumber)
		{
			int xCenter = rectangle.X + rectangle.Width / 2, yCenter = rectangle.Y + rectangle.Height / 2;
			switch (handleNumber)
			{
				case 1: return new Point(rectangle.Left, rectangle.Top);
				case 2: return new Point(xCenter, rectangle.Top);
				case 3: return new Point(rectangle.Right, rectangle.Top);
				case 4: return new Point(rectangle.Right, yCenter);
				case 5: return new Point(rectangle.Right, rectangle.Bottom);
				case 6: return new Point(xCenter, rectangle.Bottom);
				case 7: return new Point(rectangle.Left, rectangle.Bottom);
				default: return new Point(rectangle.Left, yCenter);
			}
		}

		internal override void ChangePoints(Point point, int handleNumber)
		{
			int left = rectangle.Left, top = rectangle.Top, right = rectangle.Right, bottom = rectangle.Bottom;
			if (handleNumber == 1 || handleNumber == 7 || handleNumber == 8)
				left = point.X;
			if (handleNumber == 3 || handleNumber == 4 || handleNumber == 5)
				right = point.X;
			if (handleNumber == 1 || handleNumber == 2 || handleNumber == 3)
				top = point.Y;
			if (handleNumber == 5 || handleNumber == 6 || handleNumber == 7)
				bottom = point.Y;
			SetRectangle(left, top, right - left, bottom - top);
		}

		internal override void Move(int shiftX, int shiftY)
		{
			SetRectangle(rectangle.X + shiftX, rectangle.Y + shiftY, rectangle.Width, rectangle.Height);
		}

		internal override void SetCoordinates(int x, int y, int width, int height)
		{
			SetRectangle(x, y, width, height);
		}

		internal override Rectangle MyBounds()
		{
			return Convert(rectangle);
		}

		internal override void Normalize()
		{
			rectangle = Convert(rectangle);
			Invalidate();
		}

		protected override void CreateObjects()
		{
			if (areaPath != null)
				return;
			areaPath = new GraphicsPath();
			areaPath.AddRectangle(Convert(rectangle));
			areaRegion = new Region(areaPath);
		}

		/// <summary>
		/// Draws the outline of the area.
		/// </summary>
		internal override void Draw(Canvas canvas, Graphics g)
		{
			CreateObjects();
			Pen pen = new Pen(penColor, penWidth);
			g.DrawPath(pen, areaPath);
			pen.Dispose();
		}

		protected override void SaveToStream(SerializationInfo info, int orderNumber)
		{
			info.AddValue(string.Format(CultureInfo.InvariantCulture, "{0}{1}", "Rectangle", orderNumber), this.rectangle);
			SaveBaseObjectsToStream(info, orderNumber);
		}

		protected override void LoadFromStream(SerializationInfo info, int orderNumber)
		{
			this.rectangle = (Rectangle)info.GetValue(string.Format(CultureInfo.InvariantCulture, "{0}{1}", "Rectangle", orderNumber), typeof(Rectangle));
			LoadBaseObjectsFromStream(info, orderNumber);
		}
	}

	[Serializable]
	public class GraphEllipse : GraphRectangle
	{
		internal GraphEllipse(int x, int y, int width, int height) : base(x, y, width, height)
		{
		}

		protected GraphEllipse(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}

		protected override void CreateObjects()
		{
			if (areaPath != null)
				return;
			areaPath = new GraphicsPath();
			areaPath.AddEllipse(Convert(rectangle));
			areaRegion = new Region(areaPath);
		}
	}
}
