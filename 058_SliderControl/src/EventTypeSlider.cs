namespace SliderControl
{
    public enum EventTypeSlider { None, MouseDown, MouseUp, MouseMoved, MouseEnter, MouseLeave, SliderMovingAreaMouseDown, SliderMovingAreaMouseUp,
        SliderMovingAreaDoubleClick, RightMouseUp,TimerMove,
        AdjustBackground,                   // raised after a committed release, once NewPosition is out
        // Names the player displays use for the same events
        MouseDownRight = RightMouseUp, MouseMove = MouseMoved, NewPosition = MouseUp, CurrentPositionMoving = MouseDown,
        PositionReset = MouseDown, SeekStart = MouseMoved, CurrentPositionReset = SliderMovingAreaMouseUp}
}
