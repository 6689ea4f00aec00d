/*
 * Line shapes from a start point (grip 1) to an end point (grip 2); the arrow carries its head
 * at the end point. The area for hit testing is a band of 7 pixels around the line.
 */
namespace DrawControl
{
	using System;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using System.Globalization;
	using System.Runtime.Serialization;

	[Serializable]
	public class GraphLine : GraphBase
	{
		protected Point startPoint, endPoint;

		public GraphLine()
		{
			Initialize();
		}

		internal GraphLine(int x1, int y1, int x2, int y2)
		{
			startPoint = new Point(x1, y1);
			endPoint = new Point(x2, y2);
			Initialize();
		}

		protected GraphLine(SerializationInfo info, StreamingContext context)
		{
			LoadFromStream(info, 0);
		}

		internal Point StartPoint
		{
			get { return GripPoint(1); }
		}

		internal Point EndPoint
		{
			get { return GripPoint(2); }
		}

		internal override int HandleCount
		{
			get { return 2; }
		}

		internal override Point GripPoint(int handleNumber)
		{
			return handleNumber == 1 ? startPoint : endPoint;
		}

		internal override void ChangePoints(Point point, int handleNumber)
		{
			if (handleNumber == 1)
				startPoint = point;
			else
				endPoint = point;
			Invalidate();
		}

		internal override void Move(int shiftX, int shiftY)
		{
			startPoint.Offset(shiftX, shiftY);
			endPoint.Offset(shiftX, shiftY);
			Invalidate();
		}

		internal override void SetCoordinates(int x1, int y1, int x2, int y2)
		{
			startPoint = new Point(x1, y1);
			endPoint = new Point(x2, y2);
			Invalidate();
		}

		internal override Rectangle MyBounds()
		{
			return GraphRectangle.GetNormalizedRectangle(startPoint, endPoint);
		}

		internal override Rectangle MyBounds(Canvas canvas)
		{
			Rectangle bounds = MyBounds();
			bounds.Inflate(penWidth + 12, penWidth + 12);
			return bounds;
		}

		protected override void CreateObjects()
		{
			if (areaPath != null)
				return;
			areaPath = new GraphicsPath();
			if (startPoint == endPoint)
				areaPath.AddRectangle(new Rectangle(startPoint.X - 3, startPoint.Y - 3, 7, 7));
			else
			{
				// The band is built point by point: libgdiplus does not widen paths.
				double angle = Math.Atan2(endPoint.Y - startPoint.Y, endPoint.X - startPoint.X);
				float xOffset = (float)(3.5 * Math.Sin(angle)), yOffset = (float)(3.5 * Math.Cos(angle));
				areaPath.AddPolygon(new PointF[] {
					new PointF(startPoint.X + xOffset, startPoint.Y - yOffset), new PointF(endPoint.X + xOffset, endPoint.Y - yOffset),
					new PointF(endPoint.X - xOffset, endPoint.Y + yOffset), new PointF(startPoint.X - xOffset, startPoint.Y + yOffset) });
			}
			areaRegion = new Region(areaPath);
		}

		internal override void Draw(Canvas canvas, Graphics g)
		{
			g.SmoothingMode = SmoothingMode.HighQuality;
			Pen pen = new Pen(penColor, penWidth);
			g.DrawLine(pen, startPoint, endPoint);
			pen.Dispose();
		}

		protected override void SaveToStream(SerializationInfo info, int orderNumber)
		{
			info.AddValue(string.Format(CultureInfo.InvariantCulture, "{0}{1}", "Start", orderNumber), this.startPoint);
			info.AddValue(string.Format(CultureInfo.InvariantCulture, "{0}{1}", "End", orderNumber), this.endPoint);
			SaveBaseObjectsToStream(info, orderNumber);
		}

		protected override void LoadFromStream(SerializationInfo info, int orderNumber)
		{
			this.startPoint = (Point)info.GetValue(string.Format(CultureInfo.InvariantCulture, "{0}{1}", "Start", orderNumber), typeof(Point));
			this.endPoint = (Point)info.GetValue(string.Format(CultureInfo.InvariantCulture, "{0}{1}", "End", orderNumber), typeof(Point));
			LoadBaseObjectsFromStream(info, orderNumber);
		}
	}

	[Serializable]
	public class GraphArrow : GraphLine
	{
		internal GraphArrow(int x1, int y1, int x2, int y2) : base(x1, y1, x2, y2)
		{
		}

		protected GraphArrow(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}

		internal override void Draw(Canvas canvas, Graphics g)
		{
			base.Draw(canvas, g);
			// Head: a triangle at the end point, 3 pen widths plus 8 pixels long.
			double angle = Math.Atan2(endPoint.Y - startPoint.Y, endPoint.X - startPoint.X);
			double length = penWidth * 3 + 8;
			PointF[] head = new PointF[3];
			head[0] = endPoint;
			head[1] = new PointF((float)(endPoint.X - length * Math.Cos(angle - 0.4)), (float)(endPoint.Y - length * Math.Sin(angle - 0.4)));
			head[2] = new PointF((float)(endPoint.X - length * Math.Cos(angle + 0.4)), (float)(endPoint.Y - length * Math.Sin(angle + 0.4)));
			SolidBrush brush = new SolidBrush(penColor);
			g.FillPolygon(brush, head);
			brush.Dispose();
		}
	}
}
