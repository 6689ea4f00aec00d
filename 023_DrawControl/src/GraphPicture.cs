/*
 * Draws an image stretched into a rectangle shape and carries that image through serialization.
 * Values go into SerializationInfo under keys made of a name plus an order number, and the image
 * entry is written before the base shape's fields. The deserializing constructor reads the stored
 * type name, builds a temporary instance of that type, loads it, and then copies its rectangle and
 * image into the new object before InitSerialized runs.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Reflection;
using System.Runtime.Serialization;

namespace DrawControl
{
    [Serializable()]
	public class GraphPicture : GraphRectangle
	{



		#region Kanta-atribuutit
        private System.Drawing.Image picture;
		#endregion


		#region Rakentaja ja Finalisoija
		public GraphPicture() : base()
		{
			picture = null;
            // A 1x1 rectangle at the origin is the starting size.
            rectangle = new Rectangle(0, 0, 1, 1);
            this.Initialize();
		}


        internal GraphPicture(Image image, int x, int y, int width, int height)
		{
			this.picture = image;
            rectangle = new Rectangle(x, y, width, height);
			this.Initialize();
		}
		#endregion

        protected GraphPicture(SerializationInfo info, StreamingContext context)
		{
            // The type name stored under "Type0" is resolved in the executing assembly, so the
            // saved class must live there. With order number 0, the keys read are "Type0" and then
            // "Bitmap0".
            GraphPicture tempGraph = (GraphPicture)Assembly.GetExecutingAssembly().
                CreateInstance(info.GetString(string.Format(CultureInfo.InvariantCulture, "{0}{1}", "Type", 0)));

            tempGraph.LoadFromStream(info, 0);
            this.SetRectangle(tempGraph.rectangle.X, tempGraph.rectangle.Y,
                tempGraph.rectangle.Width, tempGraph.rectangle.Height);
            this.picture = tempGraph.picture;
            this.InitSerialized(info);
		}
        #region Julkiset Metodit

        internal override void Draw(Canvas canvas, Graphics g)
        {
            g.DrawImage(this.picture, GraphRectangle.Convert(this.rectangle));
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // The type name goes first so the deserializing constructor can rebuild an instance of
            // the same class.
            info.AddValue(string.Format("{0}{1}", "Type", 0), this.GetType().FullName);
            this.SaveToStream(info, 0);
        }


        #endregion

        #region Yksityiset Metodit

        protected override void SaveToStream(SerializationInfo info, int orderNumber)
        {
            info.AddValue(string.Format(CultureInfo.InvariantCulture,
                "{0}{1}", "Bitmap", orderNumber), this.picture);
            base.SaveToStream(info, orderNumber);
        }


        protected override void LoadFromStream(SerializationInfo info, int orderNumber)
        {

            // The stored value is cast to Bitmap, so only a Bitmap entry loads here.
            this.picture = (Bitmap)info.GetValue(string.Format(CultureInfo.InvariantCulture,
                "{0}{1}", "Bitmap", orderNumber), typeof(Bitmap));
            base.LoadFromStream(info, orderNumber);
        }
        #endregion



	}
	
}
