/*
 * Window code-behind for a file-transfer screen. Its session button either brings an already
 * running viewer process for the current host to the front, or launches a shortcut executable with
 * a pipe-delimited argument string. The host, user, key and scheduler values it uses come from
 * static fields on App, plus OwnerTopicID and IsAllowedUser on this window. Before starting the
 * executable it writes Base64 values for the current host into HostDesc.ini, so those writes
 * always happen before the launch. The other handlers only switch the mouse cursor between hand
 * and arrow.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using GongSolutions.Wpf.DragDrop;
using Newtonsoft.Json;
using RPCFTViewer.HelperMaster;
using System.Windows.Controls;
using System.Security.Permissions;
using System.Windows.Markup;
using System.Collections.Generic;
using System.Data;

using System.Windows.Controls.Primitives;
using System.Security.Cryptography;
using System.CodeDom;
using System.Web.UI.WebControls;
using System.Drawing;

using Point = System.Drawing.Point;
using Color = System.Windows.Media.Color;
using Brushes = System.Windows.Media.Brushes;
using ListView = System.Windows.Controls.ListView;
using MessageBox = System.Windows.MessageBox;
using static RPCFTViewer.W10NotificationDLL;
using WebSocketSharp;

namespace RPCFTViewer
{
    public partial class FileTransferMainUI : System.Windows.Window, IDragSource, INotifyPropertyChanged, IDropTarget
    {
        /// <summary>
        /// Decides whether "1" or "0" is written under the IsAllowedUser key before launch; a bool
        /// field starts as false, which gives "0".
        /// </summary>
        bool IsAllowedUser;

        public event PropertyChangedEventHandler PropertyChanged;

        public FileTransferMainUI()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Win32 calls used by btnSession_Click to restore and focus a matching viewer window.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);
        [DllImport("user32.dll")]
        private static extern bool ShowWindowAsync(IntPtr hWnd, int nCmdShow);

        /// <summary>
        /// Inserted as the third pipe-separated field of the launch arguments.
        /// </summary>
        public string OwnerTopicID = "";
        /// <summary>
        /// The Enter and Leave handlers set Mouse.OverrideCursor, which applies across the whole
        /// application, not just this button.
        /// </summary>
        private void btnSave_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            Mouse.OverrideCursor = System.Windows.Input.Cursors.Hand;
        }
        private void btnSave_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            Mouse.OverrideCursor = System.Windows.Input.Cursors.Arrow;
        }
        private void btnConnect_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            Mouse.OverrideCursor = System.Windows.Input.Cursors.Hand;
        }

        private void btnConnect_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            Mouse.OverrideCursor = System.Windows.Input.Cursors.Arrow;
        }        
        /// <summary>
        /// Queries WMI for the process's full command line and returns the first row's value. It
        /// returns an empty string when the value is null or no row comes back, so callers can run
        /// Contains on it without a null check.
        /// </summary>
        private static string GetCommandLine(Process process)
        {
            using (var searcher = new ManagementObjectSearcher(
                $"SELECT CommandLine FROM Win32_Process WHERE ProcessId = {process.Id}"))
            {
                foreach (var obj in searcher.Get())
                {
                    return obj["CommandLine"]?.ToString() ?? string.Empty;
                }
            }

            return string.Empty;
        }

        private int SW_RESTORE = 9;  // Command to restore the window
        /// <summary>
        /// Reuses an existing viewer window when one matches this host; otherwise launches a new
        /// session. Failures are logged rather than thrown.
        /// </summary>
        private void btnSession_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                bool ProcessFound = false;
                string _encPassword = string.Empty;
                var runningProcesses = new List<Process>();
                // Processes under any of the three names are pooled and checked with the same
                // matching rule.
                var coreViewerProcesses = Process.GetProcessesByName("RPCCoreViewer").ToList();
                var coreViewerLProcesses = Process.GetProcessesByName("RPCCoreViewerL").ToList();
                var codecEngineProcesses = Process.GetProcessesByName("RPCCodecEngine").ToList();

                runningProcesses.AddRange(coreViewerProcesses);
                runningProcesses.AddRange(coreViewerLProcesses);
                runningProcesses.AddRange(codecEngineProcesses);

                if (runningProcesses.Count() > 0)
                {
                    // The encrypted form of the host id is computed once, only when some candidate
                    // process exists, and is then used as a substring to search for in each
                    // command line.
                    EncryptPasswords(App.hostMacID, ref _encPassword);

                    foreach (var process in runningProcesses)
                    {
                        string cmdLine = GetCommandLine(process);
                        string winTitle = process.MainWindowTitle;
                        
                        bool hasEncPass = cmdLine.Contains(_encPassword);
                        bool isInstantProcess = cmdLine.Contains("LAUNCH_INSTANT");
                        bool hasHostID = cmdLine.Contains(App.hostMacID);
                        bool sameHostName = winTitle.Contains(App.hostdesc);

                        // A process matches when its command line has the encrypted value and no
                        // LAUNCH_INSTANT marker, or contains the raw host id. An instant launch
                        // carrying the encrypted value also matches, but only if its window title
                        // contains the host description.
                        if ((hasEncPass && !isInstantProcess) || hasHostID || (hasEncPass && isInstantProcess && sameHostName))
                        {
                            RPCFTLog.WriteLogFile($"Found CoreViewer process with hostid={App.hostMacID} (PID: {process.Id})");

                            IntPtr hWnd = process.MainWindowHandle;

                            // A process with no main window gives a zero handle; the loop then
                            // moves on to the next candidate.
                            if (hWnd == IntPtr.Zero)
                            {
                                RPCFTLog.WriteLogFile("No window handle found for the process.");
                            }
                            else
                            {
                                // The window is restored first so a minimized window becomes
                                // visible before it is focused.
                                ShowWindowAsync(hWnd, SW_RESTORE);

                                if (!SetForegroundWindow(hWnd))
                                {
                                    RPCFTLog.WriteLogFile("Failed to bring the window to the foreground.");
                                }
                                else
                                {
                                    RPCFTLog.WriteLogFile($"Window with hostid={App.hostMacID} brought to the front successfully.");
                                    ProcessFound = true;
                                    // Returning here ends the whole handler, so no second session
                                    // is launched. If focusing fails, the loop continues and may
                                    // end in a new launch.
                                    return;
                                }
                            }
                        }
                    }

                    if(!ProcessFound)
                    {
                        RPCFTLog.WriteLogFile($"No CoreViewer process with hostid={App.hostMacID} found.");
                    }
                }

                // The shortcut executable is expected in the same folder as the running program's
                // main module.
                var CurrentDir = Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName);
                var _ShortcutFilePath = Path.Combine(CurrentDir, "CalvaBexShortcut.exe");

                if (!File.Exists(_ShortcutFilePath))
                {
                    RPCFTLog.WriteLogFile($"Error: CalvaBexShortcut.exe not found in {CurrentDir}.");

                    return;
                }

                // Example: host id AB, description Office PC, topic T1, user u gives AB|"Office
                // PC"|T1|u|RA|FTConnect. The quotes keep a description containing spaces together
                // in one token.
                string shortcutArgs = App.hostMacID + "|\""+ App.hostdesc +"\""+ "|" + OwnerTopicID + "|" + App.username + "|RA" + "|FTConnect";


                if (App.IsSchedulerHost)
                {
                    // The suffix is added only when both ids are non-empty. For example, R1 and S1
                    // append |R1_S1.
                    if (!string.IsNullOrEmpty(App.ResourceUid) && !string.IsNullOrEmpty(App.SchedulerUid))
                        shortcutArgs = shortcutArgs + "|" + App.ResourceUid + "_" + App.SchedulerUid;
                }
                    

                RPCFTLog.WriteLogFile("Shortcut launch Argument : " + shortcutArgs);

                // Each WriteUnicode call below passes App.hostMacID along with its key and value.
                IniFileForUnicode globalDes = new IniFileForUnicode("HostDesc.ini");

                string global_PersonalKey = App.OrginalHostkey;

                // The command-line module takes precedence over the default-key check; either case
                // writes an empty key.
                if (App.ViewerModule == ModuleType.CommandLine)
                {
                    global_PersonalKey = string.Empty;
                    RPCFTLog.WriteLogFile("CommandLine - No PK");
                }
                else if (App.IsPersonalKeyDefault)
                {
                    global_PersonalKey = string.Empty;
                    RPCFTLog.WriteLogFile("FT - No PK");
                }
              
                // Base-64 Encoded Personal key : FTKP
                
                globalDes.WriteUnicode("FTKP", Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(global_PersonalKey)), App.hostMacID);

                // Base-64 Encoded Windows account details

                globalDes.WriteUnicode("FTWAU", Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(App.hostOSUser)), App.hostMacID);

                globalDes.WriteUnicode("FTWAP", Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(App.hostOSPass)), App.hostMacID);

                if (IsAllowedUser)
                {
                    globalDes.WriteUnicode("IsAllowedUser", "1", App.hostMacID);
                }
                else
                {
                    globalDes.WriteUnicode("IsAllowedUser", "0", App.hostMacID);
                }

                // With UseShellExecute false, FileName runs directly with Arguments and no shell
                // association lookup.
                var startInfo = new ProcessStartInfo
                {
                    FileName = _ShortcutFilePath,
                    Arguments = shortcutArgs,
                    UseShellExecute = false,
                    RedirectStandardOutput = false,
                    CreateNoWindow = false
                };

                try
                {
                    // Disposing the Process object releases only the local handle; the launched
                    // program keeps running and is not waited on.
                    using (Process process = Process.Start(startInfo))
                    {
                        RPCFTLog.WriteLogFile("Coreviewer process started successfully!");
                    }
                }
                catch (Exception Ex1)
                {
                    // Start failures are logged here, separately from errors raised earlier in the
                    // handler.
                    RPCFTLog.WriteLogFile("Error starting coreviewer process: " + Ex1.ToString());
                }

            }
            catch (Exception ex)
            {
                // Catches errors from the process scan, the WMI query or the path lookup, so a
                // failure leaves the window open with only a log entry.
                RPCFTLog.WriteLogFile("E @ btnSession_Click : " + ex.ToString());
            }
        }


        private void btnSession_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            btnSession.Cursor = System.Windows.Input.Cursors.Hand;
            // ForceCursor makes the hand cursor win over cursors set on the button's child
            // elements.
            this.btnSession.ForceCursor = true;
        }

        private void btnSession_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            Mouse.OverrideCursor = System.Windows.Input.Cursors.Hand;
        }

        private void btnSession_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            Mouse.OverrideCursor = System.Windows.Input.Cursors.Arrow;
        }
       
    }
}
