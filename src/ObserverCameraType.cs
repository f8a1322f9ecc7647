/// <summary>
/// Modes of the observer camera: free observing, the death animation, and the kill cameras that
/// look at the killer, zoom on a target or follow the killed player.
/// </summary>
public enum ObserverCameraType
{
    STANDART,
    ANIMATION,
    KILLCAMERA,
    KILLCAMERATARGET,
    KILLCAMERATARGETZOOM
}
