using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Xunit;

// Message boxes and the parser's working-directory change are process-wide.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CDISC_DataPalette.Tests
{
    /// <summary>
    /// Runs the parser while a timer closes each message box it shows and records the box's caption.
    /// </summary>
    internal static class ParseRunner
    {
        public static OperationalDataModel Parse(string path, List<string> captions)
        {
            Timer timer = new Timer();
            timer.Interval = 50;
            timer.Tick += (sender, e) =>
            {
                if (Application.OpenForms.Count > 0)
                {
                    Form box = Application.OpenForms[0];
                    captions.Add(box.Text);
                    box.Close();
                }
            };
            timer.Start();
            try
            {
                return new CDISC_XMLparser().parse(path);
            }
            finally
            {
                timer.Dispose();
            }
        }

        //writes the text to a new file in a folder of its own and returns its full path
        public static string Write(string xml)
        {
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string path = Path.Combine(folder, "study.xml");
            File.WriteAllText(path, xml);
            return path;
        }

        //an ODM root with every required attribute around the given content
        public static string Odm(string content)
        {
            return "<ODM FileOID=\"F.1\" FileType=\"Snapshot\" Description=\"d\" CreationDateTime=\"2026-01-01\">"
                + content + "</ODM>";
        }
    }
}
