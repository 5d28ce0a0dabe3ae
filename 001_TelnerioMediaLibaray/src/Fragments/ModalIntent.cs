/*
 * Purpose a modal fragment is opened for; setting ModalViewModel.Intent gives an untitled model a
 * title.
 */
namespace Telnerio.Media.Libaray.Fragments
{
    /// <summary>
    /// 操作碎片的意图
    /// </summary>
    public enum ModalIntent
    {
        None,
        Add,
        Edit,
        View
    }
}
