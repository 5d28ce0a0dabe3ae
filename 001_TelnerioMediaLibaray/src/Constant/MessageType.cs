/*
 * Severity of a view model message; ViewModel defaults to Info and reports failures as Warning.
 */
namespace Telnerio.Media.Libaray.Constant
{
    public enum MessageType
    {
        Info,
        Success,
        Warning,
        Error
    }
}
