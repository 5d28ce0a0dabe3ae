/*
 * Outcomes of an update check, with UpToDate pinned to zero and Error following as one.
 */
namespace Telnerio.Media.Updater.Constant
{
    public enum CheckStatus
    {
        UpToDate = 0,
        Error
    }
}
