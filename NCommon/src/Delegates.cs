namespace NCommon
{
	public delegate TError eventcalldelegate(TEventCall aEventCall);
	public delegate void eventcallbackdelegate(TEventCallback aEventCallback);
	public delegate void annotationcalldelegate(TAnnotationCallType aAnnotationCallType, ref TAnnotation aAnnotation);
	public delegate void annotationcallbackdelegate(TAnnotationCallType aAnnotationCallType, ref TAnnotation aAnnotation);
	public delegate void timelineinfoeventdelegate(TimelineInfo aInfo);

	public delegate long getpropertyintdelegate(TProperty aPropertyType);
	public delegate void setpropertyintdelegate(TProperty aPropertyType, long aValue);
	public delegate string getpropertystringdelegate(TProperty aPropertyType);
	public delegate void setpropertystringdelegate(TProperty aPropertyType, string aValue);
	public delegate TAnnotation getpropertyannotationdelegate(TProperty aPropertyType, TAnnotationPropertyType aType);
	public delegate void setpropertyannotationdelegate(TProperty aPropertyType, TAnnotation aValue, TAnnotationPropertyType aType);
	public delegate TAnnotationGraphInfo getpropertyptgraphinfodelegate(TProperty aPropertyType);
	public delegate TAnnotationGraphInfo getpropertystgraphinfodelegate(TProperty aPropertyType);
	public delegate void setpropertyptgraphinfo(TProperty aPropertyType, TAnnotationGraphInfo aInfo);
	public delegate void setpropertystgraphinfo(TProperty aPropertyType, TAnnotationGraphInfo aInfo);

	public delegate void DirectXCallBack(TError aError, TEventCall aEventCall);
	public delegate void XmlParserCallBack(TError aError, TEventCall aEventCall);
	public delegate void GraphCallBack(TError aError, short aBufferId, short[] aData, double[] aRecaps, TAnnotationGraphInfo aGraphInfo);
	public delegate void ZipCallBack(TError aError);
	public delegate void ZipCallBackWithFile(TError aError, string aFilename);
}
