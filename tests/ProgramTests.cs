using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace ZeilenFicker.Tests
{
    public class ProgramTests
    {
        private readonly string dir = Directory.CreateTempSubdirectory().FullName;

        private void Write(string name, string text) => File.WriteAllText(Path.Combine(dir, name), text);

        // Starts the built program in the folder as its user does, standard input closed so that
        // the last ReadLine returns.
        private string Run()
        {
            var info = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Program.dll"))
            { WorkingDirectory = dir, RedirectStandardInput = true, RedirectStandardOutput = true };
            // Root reads past file modes, so there the program starts without that right, as a user's does.
            if (Environment.IsPrivilegedProcess)
                (info.FileName, info.Arguments) = ("setpriv", "--bounding-set=-dac_override,-dac_read_search dotnet " + info.Arguments);
            using (Process p = Process.Start(info))
            {
                p.StandardInput.Close();
                return p.StandardOutput.ReadToEnd();
            }
        }

        [Fact]
        public void CountsListedFilesSubfoldersFirst()
        {
            Directory.CreateDirectory(Path.Combine(dir, "sub"));
            Write("sub/a.c", "1\n2\n3\n");
            Write("sub/e.h", "");
            Write("sub/z.cs", "1\n");
            Write("sub/U.CPP", "1\n");
            Write("m.txt", "1\n");

            string output = Run();

            Assert.Contains("[*] /sub/a.c # 3\n", output);
            Assert.Contains("[*] /sub/e.h # 0\n", output);
            Assert.Contains("[*] /m.txt # 1\n", output);
            // An unlisted file's "[-]" line is followed by the next file's.
            Assert.Matches(@"\[-\] /sub/z\.cs\n\[-\] ", output);
            Assert.Matches(@"\[-\] /sub/U\.CPP\n\[-\] ", output);
            Assert.True(output.LastIndexOf("[-] /sub/") < output.IndexOf("[-] /m.txt"));
            // The log being written is listed but not counted.
            Assert.Contains("\nFiles: 03\nLines: 04\n", output);
        }

        [Fact]
        public void MarksUnreadableFileAndGoesOn()
        {
            File.CreateSymbolicLink(Path.Combine(dir, "x.c"), Path.Combine(dir, "missing"));
            Directory.CreateDirectory(Path.Combine(dir, "locked"), UnixFileMode.None);

            string output = Run();

            Assert.Contains("[*] /x.c # Schwuchtel\n", output);
            Assert.Contains("[-] /locked # Schwuchtel\n", output);
            Assert.Contains("\nFiles: 01\nLines: 00\n", output);
        }

        [Fact]
        public void ReplacesOldLogInCountedFolder()
        {
            Write("log.txt", "old\ntext\n");
            Write("a.c", "1\n");

            string output = Run();

            // The log holds the console's report, closed by one more empty line.
            Assert.Equal(output + "\n", File.ReadAllText(Path.Combine(dir, "log.txt")));
        }
    }
}
