namespace SliderControl
{
    public enum EventTypeSlider { None, MouseDown, MouseUp, MouseMoved, MouseEnter, MouseLeave, SliderMovingAreaMouseDown, SliderMovingAreaMouseUp,
        SliderMovingAreaDoubleClick, RightMouseUp,TimerMove}
}
