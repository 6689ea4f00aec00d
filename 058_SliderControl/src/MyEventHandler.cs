/*
 * Callback shape taking the raising object and a MyEventArgs value.
 */
namespace SliderControl
{
    public delegate void MyEventHandler(object sender, MyEventArgs e);
        
    

}
