namespace BasicDisplayControl
{
	/// <summary>
	///    Enum for the different types of controls in the DisplayBasic class.
	/// </summary>
	public enum DBControlType
	{
		None = 0,
		TabulatorLeft,
		TabulatorRight,
		CurPosUpper,
		CurPosLower,
		BothCurPos,
		CurrentTimeLabel,
		Display,
		BackgroundImage,
		PersonalActivityLabel,
		PersonalActivityStateLabel,
		SpeakTimeLabel
	}

	/// <summary>
	///    This enum is used for selection of the DBControl Properties.
	/// </summary>
	public enum DBControlProperty
	{
		None = 0,
		TabulatorLeftTooltip,
		TabulatorRightTooltip,
		Position,
		CurrentTime,
		ResetLeftTabulator,
		ResetRightTabulator,
		Tooltip,
		Width,
		Text,
		Show,
		Hide,
		ResetBothCurPos,
		SpeakTime,
		SpeakTimeVisible,
		SpeakTimeInVisible,
	}
}
