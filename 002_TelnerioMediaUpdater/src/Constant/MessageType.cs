/*
 * Message severity levels; ViewModel sets Error for bad command parameters and Warning for caught
 * failures.
 */
namespace Telnerio.Media.Updater.Constant
{
    public enum MessageType
    {
        Info,
        Success,
        Warning,
        Error
    }
}
