namespace SliderControl
{
    public enum PropertySetSlider
    {
        Location,
        Size,
        XLimits,
        YLimits,
        Visible,
        Invisible,
        Transparent,
        NotTransparent,
        LocationSizeLimits,
        SliderLocation,
        SlaveModeOn,
        SlaveModeOff,
        SliderPositionX,
        SliderPositionY,
        AnimationImageUE,
        SliderReset,                // thumb back to the start, no drag offset
        RepositionToBackground,     // drop the drag offset, the thumb is drawn at its settled place
        SliderReposition,           // thumb to the pixel X in PreviousPositionX, no drag offset
        PROGRESS_DATA,              // (x, max): thumb to pixel x of a slider whose travel is max
        // Names the player displays use for the same settings
        SliderHide = Invisible,
        SliderShow = Visible,
        ALIGN = Invisible,
        PROGRESS_UPDATE = Visible,
        Y_DELTA = SlaveModeOn,
        SET_DRAGGIN = SlaveModeOff,
        RepositionToBoundaries = XLimits,
        AdjustBoundaries = LocationSizeLimits,
        AdjustResult = SliderPositionX,
        DELTA_UPDATE = SliderPositionX,
        HighlightImage = AnimationImageUE
    }
}
