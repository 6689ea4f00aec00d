/*
 * Draws a marker image inside a rectangle shape, by default 32 by 32 pixels, and carries that
 * image through serialization. Every new marker takes the image last set through the static
 * LatestPointerImage, so the caller picks the image before creating markers. Saving writes the
 * type name and a "Bitmap" entry, then the base shape's fields. Loading rebuilds a temporary
 * instance from the stored type name and copies its rectangle and image into the new object.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Reflection;
using System.Runtime.Serialization;

namespace DrawControl
{
    [Serializable()]
	public class GraphPointer : GraphRectangle
	{

		#region Kanta-atribuutit
        private System.Drawing.Image pointer;
        /// <summary>
        /// Shared by all instances and read only in the constructors, so changing it affects
        /// markers created later but not existing ones.
        /// </summary>
        private static System.Drawing.Image latestPointer;
		#endregion

		#region Property-metodit
        internal System.Drawing.Image PointerImage
        {
            get 
            { 
                return this.pointer; 
            }
            set 
            { 
                this.pointer = value; 
            }
        }

        internal static System.Drawing.Image LatestPointerImage
        {
            set 
            { 
                latestPointer = value; 
            }
        }

		#endregion

		#region Rakentaja ja Finalisoija
		public GraphPointer() : base()
		{
            this.pointer = latestPointer;
            rectangle = new Rectangle(0, 0, 32, 32);
            this.Initialize();
		}


        internal GraphPointer(int x, int y, int width, int height)
		{
            this.pointer = latestPointer;
            // Moves the rectangle up and left by 16 pixels, which centres the 32-pixel size
            // UtilPointer passes on the click. A click at (40, 10) gives a rectangle at (24, 1),
            // because any coordinate of 16 or less clamps to 1.
            int newX = x > 16 ? x - 16 : 1;
            int newY = y > 16 ? y - 16 : 1;
            rectangle = new Rectangle(newX , newY, width, height);
            this.Initialize();
		}
		#endregion

        protected GraphPointer(SerializationInfo info, StreamingContext context)
		{
            // Reads "Type0" and builds that class from the executing assembly. Its LoadFromStream
            // fills the image and rectangle, which are then copied into this object.
            GraphPointer tempGraph = (GraphPointer)
                Assembly.GetExecutingAssembly().CreateInstance(info.GetString(
                string.Format(CultureInfo.InvariantCulture, "{0}{1}", "Type", 0)));

            tempGraph.LoadFromStream(info, 0);
            this.SetRectangle(tempGraph.rectangle.X, tempGraph.rectangle.Y,
                tempGraph.rectangle.Width, tempGraph.rectangle.Height);
            this.PointerImage = tempGraph.PointerImage;
            this.InitSerialized(info);
		}

        #region Julkiset Metodit

        internal override void Draw(Canvas canvas, Graphics g)
        {
            g.DrawImage(this.pointer, GraphRectangle.Convert(this.rectangle));
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // The class name is saved so the deserializing constructor can recreate the same type.
            info.AddValue(string.Format("{0}{1}", "Type", 0), this.GetType().FullName);
            this.SaveToStream(info, 0);
        }

        #endregion

        #region Yksityiset Metodit

        protected override void SaveToStream(SerializationInfo info, int orderNumber)
        {
            // With order number 0 the key is "Bitmap0". The image is written before the base
            // fields, and LoadFromStream reads them in that same order.
            info.AddValue(string.Format(CultureInfo.InvariantCulture,"{0}{1}", 
                "Bitmap", orderNumber), this.PointerImage);
            base.SaveToStream(info, orderNumber);
        }


        protected override void LoadFromStream(SerializationInfo info, int orderNumber)
        {

            // The stored value is cast to Bitmap, so only a Bitmap entry loads here.
            this.PointerImage = (Bitmap)info.GetValue(string.Format(CultureInfo.InvariantCulture,
                "{0}{1}", "Bitmap", orderNumber), typeof(Bitmap));
            base.LoadFromStream(info, orderNumber);
        }
        #endregion
	}
}
