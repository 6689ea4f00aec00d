/*
 * Event data pairing an annotation with its kind of annotation call; the constructor sets both,
 * and either can be replaced later.
 */
namespace VisualPlayer
{
	using System;
	using System.Windows.Forms;

	public class PlayerAnnotationEventArgs : EventArgs
	{
		private NCommon.TAnnotationCallType type;
		private NCommon.TAnnotation annotation;

		public PlayerAnnotationEventArgs(NCommon.TAnnotationCallType typeParameter, NCommon.TAnnotation annotationParameter)
		{
			type = typeParameter;
			annotation = annotationParameter;
		}

		/// <summary>
		/// Read-write, so any holder of this object can replace the call type.
		/// </summary>
		public NCommon.TAnnotationCallType Event
		{
			get { return type; }
			set	{ type = value; }
		}

		public NCommon.TAnnotation Annotation
		{
			get { return annotation; }
			set { annotation = value; }
		}
	}
}
