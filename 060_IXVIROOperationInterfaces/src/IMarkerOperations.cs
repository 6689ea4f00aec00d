namespace IXVIRO.OperationInterfaces
{
    /// <summary>
    /// Interface for marker operations.
    /// </summary>
    public interface IMarkerOperations
    {
        IXVIRO.Events.IMarkerEvents Events { get; }

			
        /// <summary>
        /// Marks the start of a marker.
        /// </summary>
        /// <param name="a_pClassRoom">Marker Classroom item.</param>
        /// <param name="a_pUser">Marker user item.</param>
        /// <param name="a_pDestination">Marker destination item.</param>
        bool StartMarker(IXVIRO.Objects.IClassRoom a_pClassRoom, IXVIRO.Objects.IUser a_pUser,
                        IXVIRO.Objects.IItem a_pDestination);
        
        /// <summary>
        /// Mark the end of the marker.
        /// </summary>
        /// <param name="a_pClassRoom">Marker Classroom item.</param>
        /// <param name="a_pUser">Marker user item.</param>
        /// <param name="a_pDestination">Marker destination item.</param>
        bool EndMarker(IXVIRO.Objects.IClassRoom a_pClassRoom, IXVIRO.Objects.IUser a_pUser,
                        IXVIRO.Objects.IItem a_pDestination);

        /// <summary>
        /// Set the property.
        /// </summary>
        /// <param name="a_pClassRoom">Marker Classroom item.</param>
        /// <param name="a_pUser">Marker user item.</param>
        /// <param name="a_pDestination">Marker destination item.</param>
        /// <param name="a_pProperties">Marker properties.</param>
        void SetProperty(IXVIRO.Objects.IClassRoom a_pClassRoom, IXVIRO.Objects.IUser a_pUser,
                        IXVIRO.Objects.IItem a_pDestination, IXVIRO.Objects.IPropertyBag a_pProperties);
    }
}
