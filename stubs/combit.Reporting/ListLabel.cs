// Stand-in for the reporting engine (combit.Reporting), written for this project: only the members
// that the add-in calls. It renders plainly, as "column: value" lines per row of the data source,
// into text files; it checks no licence. The spool folder is the setting ETIKETTIERUNG_SPOOL
// (default: etikettierung-spool in the temp folder).
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;

namespace combit.Reporting
{
    public enum LlProject { Label = 1, List = 2, Card = 3 }

    public enum LlPrintMode { Normal, Preview }

    /// <summary>Every target is rendered as the same plain text.</summary>
    public enum LlExportTarget { Text, Pdf }

    public class ProjectParameter
    {
        public string Value { get; set; }
    }

    public class ProjectParameterCollection
    {
        private readonly Dictionary<string, ProjectParameter> items = new Dictionary<string, ProjectParameter>();

        public ProjectParameter this[string _Name]
        {
            get
            {
                if (!items.ContainsKey(_Name))
                    items[_Name] = new ProjectParameter();
                return items[_Name];
            }
        }
    }

    public class ExportConfiguration
    {
        public ExportConfiguration(LlExportTarget _Target, string _Path, Stream _Project, Stream _Printer)
        {
            Path = _Path;
        }

        public string Path { get; }
    }

    public class ListLabel : IDisposable
    {
        public string LicensingInfo { get; set; }
        public bool AutoShowSelectFile { get; set; }
        public bool AutoShowPrintOptions { get; set; }
        public LlPrintMode AutoDestination { get; set; }
        public ProjectParameterCollection ProjectParameters { get; } = new ProjectParameterCollection();
        public object DataSource { get; set; }
        public LlProject AutoProjectType { get; set; }
        public Stream AutoProjectStream { get; set; }

        public static string SpoolFolder => Environment.GetEnvironmentVariable("ETIKETTIERUNG_SPOOL")
            ?? System.IO.Path.Combine(System.IO.Path.GetTempPath(), "etikettierung-spool");

        /// <summary>Writes, as the designed project, the table and the columns that a user can place.</summary>
        public void Design(LlProject _ProjectType, Stream _Project, Stream _Printer)
        {
            var text = new StringBuilder("Project=" + _ProjectType + Environment.NewLine);
            foreach (DataTable table in ((DataSet)DataSource).Tables)
                text.AppendLine("Table=" + table.TableName + Environment.NewLine + "Columns="
                    + string.Join(",", table.Columns.Cast<DataColumn>().Select(c => c.ColumnName)));
            byte[] bytes = Encoding.UTF8.GetBytes(text.ToString());
            _Project.SetLength(0);
            _Project.Write(bytes, 0, bytes.Length);
        }

        /// <summary>Adds the rendered copies to the printer's file, or to Preview.txt, in the spool folder.</summary>
        public void Print(string _Printer)
        {
            string name = AutoDestination == LlPrintMode.Preview ? "Preview" : _Printer ?? "Standard";
            Directory.CreateDirectory(SpoolFolder);
            File.AppendAllText(System.IO.Path.Combine(SpoolFolder, string.Join("_", name.Split(System.IO.Path.GetInvalidFileNameChars())) + ".txt"), Render());
        }

        public void Export(ExportConfiguration _Config)
        {
            File.WriteAllText(_Config.Path, Render());
        }

        private string Render()
        {
            var text = new StringBuilder();
            int copies = int.TryParse(ProjectParameters["LL.IssueCount"].Value, out int n) ? n : 1;
            for (int copy = 0; copy < copies; copy++)
                foreach (DataTable table in ((DataSet)DataSource).Tables)
                    foreach (DataRow row in table.Rows)
                    {
                        foreach (DataColumn column in table.Columns)
                            text.AppendLine(column.ColumnName + ": " + row[column]);
                        text.AppendLine();
                    }
            return text.ToString();
        }

        public void Dispose() { }
    }
}
