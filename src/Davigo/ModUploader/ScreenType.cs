/*
 * Identifies each app screen; AppScreenController keys its screen lookup by these values.
 */
namespace Davigo.ModUploader
{
    public enum ScreenType
    {
        Account = 0,
        SelectMap = 1,
        PreviewMap = 2,
        ProgressBar = 3,
        SelectExistingMap = 4,
    }
}
