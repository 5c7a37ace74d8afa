/*
 * Names two font orientations, Western and FarEast, as plain enum values.
 */
namespace Evvonex.Localization
{
    /// <internal/>
    public enum FontOrientation
    {
        Western, FarEast
    }
}
