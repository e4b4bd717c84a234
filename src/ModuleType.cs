/*
 * Selects the viewer's mode; App parses it from argument 8.
 */
namespace RPCFTViewer
{
    public enum ModuleType
    {
        FileTransfer,
        CommandLine
    }
}
