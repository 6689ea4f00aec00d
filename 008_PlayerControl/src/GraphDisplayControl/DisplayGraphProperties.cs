namespace GraphDisplayControl
{
	/// <summary>
	///    Type of the different controls.
	/// </summary>
	public enum DGControlType
	{
		None = 0,
		CurrentPositionSlider,
		CurrentPositionSliderUpper,
		CurrentPositionSliderLower,
		CurrentPositionSliderMouseMovedBoth,
		CurrentPositionSliderMouseUpBoth,
		SpeakTimeLabel,
		PersonalActivityLabel
	}

	/// <summary>
	///    This enum is used for selection of the DGControl Properties.
	/// </summary>
	public enum DGControlProperty
	{
		None = 0,
		BackgroundImage,
		CurrentTime,
		LocationX,
		CurrentPosition,
		CurrentPositionGraph,
		GraphDataProgram,
		GraphDataStudent,
		CursorUpper,
		CursorLower,
		StoppedEvent,
		SpeakTime,
		SpeakTimeVisible,
		SpeakTimeInvisible,
		Show,
		Hide,
		Text
	}
}
