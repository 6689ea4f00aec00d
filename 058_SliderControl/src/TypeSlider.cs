/*
 * Slider orientation; HorizontalInherited is the same value as Horizontal.
 */
namespace SliderControl
{
    public enum TypeSlider { None, Horizontal, Vertical, HorizontalInherited = Horizontal }
}
