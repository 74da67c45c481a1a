using System.Diagnostics;
using QuaraNo.Common.IO;

namespace QuaraNo.Common.Mimetypes
{
    /// <summary>
    /// Content sniffing through the Unix `file` command (libmagic). On Windows the command is
    /// looked for in a Cygwin bin directory.
    /// </summary>
    public class FileCommand
    {
        private const int TimeoutMilliseconds = 10000;

        public FileCommand(string windowsCygwinBinPath = null)
        {
            WindowsCygwinBinPathStorage = windowsCygwinBinPath ?? (OS.Current == OS.RunningOS.Windows ? @"C:\cygwin64\bin" : null);
            CommandPath = FindCommand();
        }

        /// <summary>
        /// The Cygwin bin directory searched on Windows.
        /// </summary>
        public string WindowsCygwinBinPathStorage { get; }

        /// <summary>
        /// Full path of the `file` executable, null when not found.
        /// </summary>
        public string CommandPath { get; }

        public bool Available => CommandPath != null;

        /// <summary>
        /// The mimetype `file` reports for the file's content, or null when the command is missing
        /// or fails.
        /// </summary>
        public virtual string Detect(FileInfo file)
        {
            if (!Available || file == null || !file.Exists) return null;

            try
            {
                var startInfo = new ProcessStartInfo(CommandPath)
                {
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    UseShellExecute = false,
                    CreateNoWindow = true
                };
                startInfo.ArgumentList.Add("--brief");
                startInfo.ArgumentList.Add("--mime-type");
                startInfo.ArgumentList.Add("--");
                startInfo.ArgumentList.Add(file.FullName);

                using var process = Process.Start(startInfo);
                if (process == null) return null;

                var output = process.StandardOutput.ReadToEndAsync();
                if (!process.WaitForExit(TimeoutMilliseconds))
                {
                    process.Kill(true);
                    return null;
                }

                var mimetype = output.Result.Trim();
                return process.ExitCode == 0 && mimetype.Contains('/') ? mimetype : null;
            }
            catch (Exception ex) when (ex is System.ComponentModel.Win32Exception || ex is InvalidOperationException || ex is IOException)
            {
                return null;
            }
        }

        private string FindCommand()
        {
            var name = OS.Current == OS.RunningOS.Windows ? "file.exe" : "file";
            var directories = new List<string>();
            if (!string.IsNullOrEmpty(WindowsCygwinBinPathStorage)) directories.Add(WindowsCygwinBinPathStorage);
            directories.AddRange((Environment.GetEnvironmentVariable("PATH") ?? "").Split(Path.PathSeparator, StringSplitOptions.RemoveEmptyEntries));
            if (OS.Current != OS.RunningOS.Windows) directories.Add("/usr/bin");

            return directories.Select(d => Path.Combine(d, name)).FirstOrDefault(File.Exists);
        }
    }
}
