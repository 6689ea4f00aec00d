/*
 * Keeps at most one MarkerToolCanvas built for the owner: Start replaces any running canvas, Stop
 * ends and releases it, and property calls reach the canvas only between those calls.
 */
using EvbeVel;

namespace MarkerTool 
{
    public class Marker 
    {
        IMarkerOwner fOwner;
        MarkerToolCanvas fCanvas = null;

        public Marker(IMarkerOwner aOwner) 
        {
            fOwner = aOwner;
        }

        public void Start()
        {
            // An existing canvas is stopped before being replaced, so the old one is not left
            // running.
            if (fCanvas != null)
            {
                Stop();
            }
            fCanvas = new MarkerToolCanvas(fOwner);
            fCanvas.Start();
        }

        public void Stop()
        {
            if (fCanvas == null)
            {
                return;
            }
            fCanvas.Stop();
            fCanvas = null;
        }

        public long SetProperty(MarkerToolCanvas.Property property, object propertyValue)
        {
            if (fCanvas == null)
            {
                // Without a started canvas, -1 is returned instead.
                return -1;
            }
            return fCanvas.SetProperty(property, propertyValue);
        }

        public object GetProperty(MarkerToolCanvas.Property property, object propertyValue)
        {
            if (fCanvas == null)
            {
                // Returns null while stopped.
                return null;
            }
            return fCanvas.GetProperty(property, propertyValue);
        }
    }
}
