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
        AnimationImageUE
    }
}
