namespace SliderControl
{
    public enum PropertyGetSlider
        {
            None,
            LocationX,
            LocationY,
            Width,
            Height,
            LowLimit,
            HighLimit,
            EdgeRight,
            EdgeLeft,

            SliderLocationX,
            SliderLocationY,
            SliderPositionX,
            SliderPositionY,
            SliderCurrentPositionX,
            SliderCurrentPositionY,
            MouseDownPositionX

        }
}
