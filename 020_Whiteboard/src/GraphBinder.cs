/*
 * The types that a .swb file and a whiteboard message hold: the shapes and their list, the
 * canvas's commands and the values they carry (stamps, points, boxes, colours, font styles,
 * pictures). Reading any other type stops with a SerializationException.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Reflection;
using System.Runtime.Serialization;
using DrawControl;

namespace WhiteboardClientGUI
{
	public class GraphBinder : SerializationBinder
	{
		private static readonly Type[] types = new Type[] {
			typeof(GraphList), typeof(GraphLine), typeof(GraphArrow), typeof(GraphRectangle), typeof(GraphEllipse),
			typeof(GraphFreeHand), typeof(GraphText), typeof(GraphPicture), typeof(GraphPointer),
			typeof(Canvas.CommandType), typeof(Canvas).GetNestedType("BackgroundCommand", BindingFlags.NonPublic),
			typeof(ArrayList), typeof(Guid), typeof(Point), typeof(Rectangle), typeof(Color), typeof(FontStyle), typeof(Bitmap)};

		public override Type BindToType(string assemblyName, string typeName)
		{
			foreach (Type type in types)
			{
				if (type.FullName == typeName)
					return type;
			}
			throw new SerializationException("Not a whiteboard type: " + typeName);
		}
	}
}
