/*
 * Minimal tree view item contract exposing only whether the item is enabled.
 */
namespace ValvoTec.Core.Wrappers
{
    public interface ITreeViewWrapper
    {
        bool IsEnabled { get; set; }
    }
}
