/*
 * Names the values a slider can report, with a second set of names mapped onto the same underlying
 * numbers.
 */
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
            MouseDownPositionX,

            // Names the player displays use for the same values
            LeftLimit = LowLimit,
            RightLimit = HighLimit,
            LeftBoundary = EdgeLeft,
            RightBoundary = EdgeRight,
            /// <summary>
            /// Position and RightBoundary both equal EdgeRight, so receiving code cannot tell which
            /// name was used.
            /// </summary>
            Position = EdgeRight,
            DefaultPosition = SliderLocationX,
            PROGRESS_DATA = SliderLocationX,
            PROGRESS_MAX_DATA = HighLimit,
            Range = SliderPositionX,
            DELTA_VALUE = SliderPositionX,
            /// <summary>
            /// Result equals MouseDownPositionX, 15, counting from None at 0.
            /// </summary>
            Result = MouseDownPositionX

        }
}
