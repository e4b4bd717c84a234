// Stand-in for the gong-wpf-dragdrop package, which NuGet does not serve here:
// only the two interfaces that FileTransferMainUI declares. The window calls none of their members.
namespace GongSolutions.Wpf.DragDrop
{
    public interface IDragSource { }

    public interface IDropTarget { }
}
