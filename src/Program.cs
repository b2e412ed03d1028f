/*
 * Counts the lines of text and source files under the current working directory, walking every
 * subfolder. Each file is reported on the console and appended to log.txt in that directory. The
 * recursive walker and the per-file reader both update the static Files and Lines totals, which
 * Main prints after the walk ends. Log reopens the file in append mode on every call, so the old
 * log must be deleted before the first Log call.
 */
using System;
using System.IO;

namespace ZeilenFicker
{
    class Program
    {
        private static string path;
        /// <summary>
        /// Counts only files whose extension is in the reader's list, not every file visited.
        /// </summary>
        private static ulong Files = 0;
        private static ulong Lines = 0;

        static void Main(string[] args)
        {
            Console.Title = "LineCounter";
            path = Environment.CurrentDirectory;
            // Removed before logging starts, because Log only appends.
            if (File.Exists(Path.Combine(path, "log.txt"))) File.Delete(Path.Combine(path, "log.txt"));
            Console.WriteLine("Path: " + path);
            Log("Path: " + path);
            RekursivReader(path);
            Console.WriteLine();
            Log();
            // "0,0" groups thousands and pads to at least two digits, so 5 becomes "05" and 12345
            // becomes "12,345" (the separator depends on the culture).
            Log("Files: " + string.Format("{0:0,0}", Files));
            Log("Lines: " + string.Format("{0:0,0}", Lines));
            Log();
            Console.WriteLine("Files: " + string.Format("{0:0,0}", Files));
            Console.WriteLine("Lines: " + string.Format("{0:0,0}", Lines));
            Console.ReadLine();
        }

        static void RekursivReader(string p)
        {
            // Subfolders are walked before this folder's files, so deeper files are listed first. A
            // folder that can't be listed is marked and the walk goes on.
            try
            {
                foreach (string s in Directory.GetDirectories(p)) RekursivReader(s);
                foreach (string g in Directory.GetFiles(p)) LineReader(g);
            }
            catch (Exception) { Console.WriteLine("[-] " + p.Replace(path, "") + " # Schwuchtel"); Log("[-] " + p.Replace(path, "") + " # Schwuchtel"); }
        }

        static void LineReader(string f)
        {
            // Replace strips the root prefix so paths print relative to the start folder.
            Console.WriteLine("[-] " + f.Replace(path, ""));
            Log("[-] " + f.Replace(path, ""));
            // The log being written is the program's own report: listed, not counted.
            if (f == Path.Combine(path, "log.txt")) return;
            long line = 0;
            // Matching is exact and case-sensitive, so ".TXT" or ".hpp" files are listed but not
            // counted.
            switch (Path.GetExtension(f))
            {
                case ".txt":
                case ".h":
                case ".cpp":
                case ".php":
                case ".css":
                case ".html":
                case ".js":
                case ".c":
                case ".fx":
                    Console.Write("[*] " + f.Replace(path, ""));
                    // Counted before reading, so an unreadable file still adds to Files while its
                    // partial lines are subtracted again.
                    Files++;
                    try
                    {

                        using (StreamReader r = new StreamReader(f))
                        {
                            // Peek returns -1 at end of stream, so a trailing newline adds no
                            // empty line: "a\nb\n" counts 2.
                            while (r.Peek() > -1)
                            {
                                r.ReadLine();
                                Lines++;
                                line++;
                            }
                        }
                    }
                    catch (Exception) { Lines -= (ulong)line; Console.WriteLine(" # Schwuchtel"); Log("[*] " + f.Replace(path, "") + " # Schwuchtel"); return; }
                    // Finishes the console line started by Write above.
                    Console.WriteLine(" # " + line);
                    Log("[*] " + f.Replace(path, "") + " # " + line);
                    break;
            }
        }

        private static void Log(string s = null)
        {
            using (StreamWriter w = new StreamWriter(Path.Combine(path, "log.txt"), true))
            {
                // With no argument, s is null and only an empty line is written.
                w.WriteLine(s);
            }
        }
    }
}
