/*
 * Checks the INI writer, the password encryption and the log through the files each one writes
 * beside the test binary.
 */
using System;
using System.IO;
using System.Text;
using RPCFTViewer.HelperMaster;
using Xunit;

namespace RPCFTViewer.Tests
{
    public class SessionTests
    {
        [Fact]
        public void HostKeysStandUnderTheirOwnSectionsAndAreReplaced()
        {
            string iniPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "HostDesc.ini");
            // Starts from no file, so keys left by an earlier run cannot change the expected
            // lines.
            File.Delete(iniPath);
            var globalDes = new IniFileForUnicode("HostDesc.ini");

            globalDes.WriteUnicode("FTKP", "a1", "HOST1");
            globalDes.WriteUnicode("FTKP", "b1", "HOST2");
            globalDes.WriteUnicode("IsAllowedUser", "1", "HOST1");
            // Replaces a1 in its own line, so FTKP stays ahead of IsAllowedUser.
            globalDes.WriteUnicode("FTKP", "a2", "HOST1");

            byte[] bytes = File.ReadAllBytes(iniPath);
            // The first two bytes must be the UTF-16 little-endian byte order mark.
            Assert.Equal(Encoding.Unicode.GetPreamble(), new[] { bytes[0], bytes[1] });
            // HOST2 was appended after HOST1. IsAllowedUser was then inserted at the end of HOST1,
            // just before [HOST2].
            Assert.Equal(new[] { "[HOST1]", "FTKP=a2", "IsAllowedUser=1", "[HOST2]", "FTKP=b1" },
                File.ReadAllLines(iniPath, Encoding.Unicode));
        }

        [Fact]
        public void EncryptPasswordsIsRepeatableAndHidesTheHostID()
        {
            string first = "", again = "", other = "";
            W10NotificationDLL.EncryptPasswords("HOST1", ref first);
            W10NotificationDLL.EncryptPasswords("HOST1", ref again);
            W10NotificationDLL.EncryptPasswords("HOST2", ref other);

            // The fixed key and IV make equal input give equal output.
            Assert.Equal(first, again);
            Assert.NotEqual(first, other);
            Assert.DoesNotContain("HOST1", first);
        }

        [Fact]
        public void LogAppendsEachMessageAsALine()
        {
            string logPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "RPCFTViewer.log");
            File.Delete(logPath);

            RPCFTLog.WriteLogFile("first");
            RPCFTLog.WriteLogFile("Shortcut launch Argument : HOST1");

            string[] lines = File.ReadAllLines(logPath);
            Assert.Equal(2, lines.Length);
            // Each line starts with a timestamp and a space before the message.
            Assert.EndsWith(" Shortcut launch Argument : HOST1", lines[1]);

            // A log that can't be written does not throw to its caller.
            File.Delete(logPath);
            // A directory at the log's path makes the append throw, and the exception must be
            // swallowed.
            Directory.CreateDirectory(logPath);
            RPCFTLog.WriteLogFile("lost");
            // Removes the directory so that later runs can create the log file.
            Directory.Delete(logPath);
        }
    }
}
