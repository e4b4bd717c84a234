/*
 * Reads the viewer's positional command-line arguments into static fields that the rest of the app
 * reads, then opens the file-transfer window. Argument 3 is not kept in a static field; it goes
 * straight to the window as its owner topic ID.
 */
using System;
using System.Windows;

namespace RPCFTViewer
{
    public partial class App : Application
    {
        public static string hostMacID = "", hostdesc = "", username = "", hostOSUser = "", hostOSPass = "", OrginalHostkey = "", ResourceUid = "", SchedulerUid = "";
        public static bool IsPersonalKeyDefault, IsSchedulerHost;
        public static ModuleType ViewerModule;

        // Arguments: hostMacID hostdesc username OwnerTopicID hostOSUser hostOSPass OrginalHostkey IsPersonalKeyDefault ViewerModule ResourceUid SchedulerUid
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // A missing trailing argument reads as "", so a short command line never throws on
            // indexing.
            string Arg(int index) => index < e.Args.Length ? e.Args[index] : "";

            hostMacID = Arg(0);
            hostdesc = Arg(1);
            username = Arg(2);
            hostOSUser = Arg(4);
            hostOSPass = Arg(5);
            OrginalHostkey = Arg(6);
            IsPersonalKeyDefault = Arg(7) == "1";
            // If parsing fails, TryParse leaves ViewerModule at FileTransfer, its default. A
            // numeric string also parses: "1" gives CommandLine.
            Enum.TryParse(Arg(8), out ViewerModule);
            ResourceUid = Arg(9);
            SchedulerUid = Arg(10);
            // Only a non-empty resource UID in argument 9 marks this host as a scheduler host.
            IsSchedulerHost = ResourceUid != "";

            new FileTransferMainUI { OwnerTopicID = Arg(3) }.Show();
        }
    }
}
