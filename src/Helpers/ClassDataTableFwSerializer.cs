/*
 * Turns a DataTable into XML with XmlSerializer, hands that XML as a command-line argument to a
 * separate executable, and returns what it writes to standard output. Processes matching that
 * executable's name are passed to a kill helper before the launch. Output and error lines are
 * collected asynchronously; a timeout, any error text or a nonzero exit code becomes an exception.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using Helpers;

namespace Helpers
{
    public static class ClassDataTableFwSerializer
    {
        /// <summary>
        /// Shared static setting read on every Serialize call; when it holds non-whitespace text it
        /// becomes a second argument after the XML, otherwise only the XML is passed.
        /// </summary>
        public static string Encoding = "";

        public static string Serialize(
            in DataTable table,
            in int waitForExitMillisecs = 15000)
        {
            var xmlSerializer = new XmlSerializer(table.GetType());
            using var sw = new StringWriter();
            xmlSerializer.Serialize(sw, table);
            var xmlString = sw.ToString();

            try
            {
                Predicate<Process> isSerializerProcess = proc => proc.ProcessName == "BinarySerializerFw";
                // Runs before the new process starts, with a predicate matching processes named
                // BinarySerializerFw.
                ClassHelper.KillProcesses(ref isSerializerProcess);

                var exeFn = Path.Combine(ClassFileHelper.ExeFolder, "binarySerializerFw", "BinarySerializerFw.exe");
                var processStartInfo = new ProcessStartInfo
                {
                    FileName = exeFn,
                    WindowStyle = ProcessWindowStyle.Hidden,
                    CreateNoWindow = true,
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true
                };
                // ArgumentList quotes each entry, so the whole XML, spaces included, reaches the
                // executable as one argument.
                processStartInfo.ArgumentList.Add(xmlString);
                if (!string.IsNullOrWhiteSpace(Encoding))
                {
                    processStartInfo.ArgumentList.Add(Encoding);
                }

                using var process = new Process();
                StringBuilder outputSb = new StringBuilder();
                // At stream end e.Data is null and AppendLine still adds a line break, so the
                // returned text ends with an extra newline.
                process.OutputDataReceived += (sender, e) => outputSb.AppendLine(e.Data);

                StringBuilder errorsSb = new StringBuilder();
                process.ErrorDataReceived += (sender, e) => errorsSb.AppendLine(e.Data);

                process.StartInfo = processStartInfo;
                process.Start();
                if (processStartInfo.RedirectStandardOutput)
                {
                    process.BeginOutputReadLine();
                }
                if (processStartInfo.RedirectStandardError)
                {
                    process.BeginErrorReadLine();
                }
                // If the limit passes first, the process is killed and the call fails. After an
                // exit, WaitForExit() waits for the redirected streams to end.
                if (!process.WaitForExit(waitForExitMillisecs))
                {
                    process.Kill(true);
                    throw new TimeoutException($"The process ({processStartInfo.FileName}) did not exit within {waitForExitMillisecs} ms");
                }
                process.WaitForExit();

                string errorsSbString = errorsSb.ToString();
                // Any text on standard error fails the call even when the exit code is 0, and this
                // check runs before the exit code check.
                if (!string.IsNullOrWhiteSpace(errorsSbString))
                {
                    throw new Exception($"The process ({processStartInfo.FileName}) failed with errors: {errorsSbString}");
                }
                if (process.ExitCode != 0)
                {
                    throw new Exception($"The process ({processStartInfo.FileName}) returned exit code: {process.ExitCode}");
                }
                return outputSb.ToString();
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
