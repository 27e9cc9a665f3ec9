/*
 * Serializes a DataTable to XML with XmlSerializer and passes that XML to BinarySerializerFw.exe
 * under the executable folder, returning whatever the process writes to standard output. Any
 * running process of that name is killed first, and a timeout, any standard-error text or a
 * nonzero exit code each make the call throw.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Xml.Serialization;


namespace Helpers
{
    public static class DataTableFwSerializer
    {
        /// <summary>
        /// A static setting shared by every call; when it is not blank it is passed as a second
        /// argument.
        /// </summary>
        public static string Encoding = "";

        public static string Serialize(in System.Data.DataTable table, in int waitForExitMillisecs = 15000)
        {
            XmlSerializer obSerializer = new(table.GetType());

            string tableXml;
            using (var xmlw = new StringWriter())
            {
                obSerializer.Serialize(xmlw, table);
                tableXml = xmlw.ToString();

                try
                {
                    // Kills every running process with this name, including one started by another
                    // call.
                    ClassHelper.KillProcesses(proc => proc.ProcessName == "BinarySerializerFw");

                    var exePath = Path.Combine(ClassFileHelper.ExeFolder, "binarySerializerFw", "BinarySerializerFw.exe");
                    var startInfo = new ProcessStartInfo(exePath)
                    {
                        WindowStyle = ProcessWindowStyle.Hidden,
                        CreateNoWindow = true,
                        UseShellExecute = false,
                        RedirectStandardOutput = true, RedirectStandardError = true
                    };

                    // ArgumentList passes the whole XML as a single argument with its own quoting.
                    startInfo.ArgumentList.Add(tableXml);
                    if (!string.IsNullOrWhiteSpace(Encoding)) startInfo.ArgumentList.Add(Encoding);

                    using (var p = new Process())
                    {
                        StringBuilder outputSb = new();
                        // Every line adds a line break, and the null Data that marks the end of
                        // the stream adds one more empty line to the result.
                        p.OutputDataReceived += (sender, e) => outputSb.AppendLine(e.Data);

                        StringBuilder errorsSb = new();
                        p.ErrorDataReceived += (sender, e) => errorsSb.AppendLine(e.Data);

                        p.StartInfo = startInfo;
                        p.Start();
                        if (startInfo.RedirectStandardOutput) p.BeginOutputReadLine();
                        if (startInfo.RedirectStandardError) p.BeginErrorReadLine();
                        // On timeout the process is killed and the call fails. After an exit,
                        // WaitForExit() waits for the streams to end.
                        if (!p.WaitForExit(waitForExitMillisecs))
                        {
                            p.Kill(true);
                            throw new TimeoutException($"The process ({startInfo.FileName}) did not exit within {waitForExitMillisecs} ms");
                        }
                        p.WaitForExit();

                        string error = errorsSb.ToString();
                        // Any text on standard error fails the call even if the exit code is zero,
                        // and this check runs before the exit code one.
                        if (!string.IsNullOrWhiteSpace(error))
                            throw new Exception($"The process ({startInfo.FileName}) failed with errors: {error}");

                        if (p.ExitCode != 0)
                            throw new Exception($"The process ({startInfo.FileName}) returned exit code: {p.ExitCode}");

                        return outputSb.ToString();
                    }
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }
    }
}
