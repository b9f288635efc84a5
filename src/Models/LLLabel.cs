/*
 * Wraps one stored label, identified by AddIn, Category and LabelName, and runs the combit
 * ListLabel engine to design, print or export it. Assigning LabelName, or calling Load, reads the
 * default printer and the remaining label data such as Query and ProjectType through
 * AppCore.DBLayer. The overloads without streams fetch the label and printer streams from DBLayer,
 * pass them to overloads that build a DataSet from Query, Category and the parameters, and then
 * dispose the streams. Each engine call uses a fresh ListLabel instance that is disposed when the
 * call ends.
 */
using System;
using System.Text;
using System.IO;
using System.Data;

using combit.Reporting;

using Sagede.OfficeLine.Interop90;
using System.Runtime.InteropServices;

using zenlera.Etikettierung.Core;
using zenlera.Etikettierung.Properties;
using zenlera.Etikettierung.Models.Interfaces;

namespace zenlera.Etikettierung.Models
{
	/// <summary>
	/// Label
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	[System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
	public class LLLabel : ILLLabel
	{
		#region Properties
		/// <summary>
		/// Licence string from the resources, assigned to every ListLabel instance before it is
		/// used.
		/// </summary>
		private string LL_Licence = Resources.LL26_LicensingInfo;
		private string labelName = null;
		public string LabelName
		{
			get
			{
				return labelName;
			}
			set
			{
				labelName = value;
				// Every assignment reloads the default printer and label data. An empty name or
				// AddIn resets them instead.
				this.LoadLabelData();
			}
		}
		public string AddIn { get; private set; }
		public string Category { get; private set; }
		public LlProject ProjectType { get; set; }
		public string DefaultPrinter { get; private set; }
		public string Printer { get; set; }
		public string Query { get; set; }
		public int Quantity { get; set; }
		#endregion

		public LLLabel()
		{ }

		public LLLabel(string _AddIn, string _Category, string _LabelName, int _Quantity = 1)
		{
			this.Load(_AddIn, _Category, _LabelName, _Quantity);
		}

		public void InitOL(Mandant _Mandant)
		{
			// Stores the client's underlying object in the shared AppCore.Mandant.
			AppCore.Mandant = _Mandant.GetRealObject;
		}

		public void Load(string _AddIn, string _Category, string _LabelName, int _Quantity = 1)
		{
			this.AddIn = _AddIn;
			this.Category = _Category;
			// The LabelName setter already runs LoadLabelData, and AddIn and Category are set
			// first so that load can see them. The call at the end of this method then loads the
			// same data again.
			this.LabelName = _LabelName;
			this.Quantity = _Quantity;

			this.LoadLabelData();
		}

		private void LoadLabelData()
		{
			// Without AddIn or a label name nothing can be looked up, so printer, project type and
			// query are reset rather than left over from an earlier label. Printer itself is not
			// cleared.
			if (string.IsNullOrWhiteSpace(this.AddIn) || string.IsNullOrWhiteSpace(this.LabelName))
			{
				DefaultPrinter = null;
				// The enum's zero value.
				ProjectType = (LlProject)0;
				Query = null;
				return;
			}

			// LoadDefaultPrinter also overwrites Printer when it finds a device, so a printer
			// chosen earlier is replaced on every reload.
			this.LoadDefaultPrinter();

			///Alle Labelinformationen laden
			AppCore.DBLayer.GetLabelData(this);
		}

		/// <summary>
		/// Ermitteln des Standarddruckers anhand des Labels
		/// </summary>
		private void LoadDefaultPrinter()
		{
			string driver = null;
			string line = null;

			using (MemoryStream ms = AppCore.DBLayer.GetPrinter(this))
			{
				// Encoding.Unicode reads the printer stream as UTF-16 little endian.
				using (StreamReader reader = new StreamReader(ms, System.Text.Encoding.Unicode))
				{
					//erste Zeile ist "[ELP]". Alle leeren und Zeilen überspringen. Zeilenumbruch ist mehrzeitig im wide, daher jede einzelne Zeile trimmen. 
					while ((line = reader.ReadLine()) != null)
					{
						line = line.Trim();

						if (line.StartsWith("DeviceName="))
						{
							// "DeviceName=" plus the opening quote are 12 characters, and Length -
							// 13 also drops the closing quote. For example, DeviceName="P1" has 15
							// characters and gives Substring(12, 2) = "P1".
							driver = line.Substring(12, line.Length - 13); //DeviceName="..." ==> Substring weil '=' und '"' wegmachen
							break;
						}
					}
				}
			}

			// If no DeviceName line is found, DefaultPrinter and Printer keep their previous
			// values.
			if (driver == null)
				return;

			DefaultPrinter = driver;
			Printer = driver;
		}

		public bool DesignLabel(CommandParameterList _Params)
		{
			MemoryStream _Label = null;
			MemoryStream _Printer = null;
			bool result = false;

			// Both streams are filled by DBLayer for this label. The designer works on them, and
			// SaveLabelPrinter then writes them back. An exception from the designer skips the
			// save and the disposal.
			AppCore.DBLayer.GetLabelPrinter(ref _Label, ref _Printer, this);
			result = DesignLabel(ref _Label, ref _Printer, this.ProjectType, _Params);
			AppCore.DBLayer.SaveLabelPrinter(_Label, _Printer, this);

			_Label.Dispose();
			_Printer.Dispose();

			return result;
		}

		public bool DesignLabel(ref MemoryStream _Label, ref MemoryStream _Printer, LlProject _ProjectType, CommandParameterList _Params)
		{
			// Uses the label's own Query, with Category passed as the table name.
			DataSet ds = AppCore.DBLayer.GetDataSet(this.Query, this.Category, _Params, false);
			return DesignLabel(ref _Label, ref _Printer, _ProjectType, ds);
		}

		/// <summary>
		/// Same as the overload above, but with a caller-supplied query and table name instead of
		/// the label's own.
		/// </summary>
		public bool DesignLabel(ref MemoryStream _Label, ref MemoryStream _Printer, LlProject _ProjectType, string _Query, string _TableName, CommandParameterList _Params)
		{
			DataSet ds = AppCore.DBLayer.GetDataSet(_Query, _TableName, _Params, false);
			return DesignLabel(ref _Label, ref _Printer, _ProjectType, ds);
		}

		public bool DesignLabel(ref MemoryStream _Label, ref MemoryStream _Printer, LlProject _ProjectType, DataSet _DataSet)
		{
			using (ListLabel ll = new ListLabel())
			{
				ll.LicensingInfo = this.LL_Licence;
				ll.AutoShowSelectFile = false;

				// The check runs inside the using block, so the ListLabel instance is still
				// disposed when it throws. The method returns true whenever no exception occurs.
				if (_DataSet == null)
					throw new Exception("DataSet is null");
				ll.DataSource = _DataSet;
				ll.Design(_ProjectType, _Label, _Printer);

				return true;
			}
		}

		/// <summary>
		/// Uses the quantity argument, not the Quantity property. The overload that takes
		/// CommandParameterList uses the property.
		/// </summary>
		public bool PrintLabel(DataSet _DataSet, bool _Preview, int _Quantity=1)
		{
			MemoryStream _Label = null;
			MemoryStream _Printer = null;
			bool result = false;

			AppCore.DBLayer.GetLabelPrinter(ref _Label, ref _Printer, this);
			result = PrintLabel(_Label, _Printer,  this.ProjectType, _DataSet, _Quantity, _Preview);

			_Label.Dispose();
			_Printer.Dispose();

			return result;
		}

		public bool PrintLabel(CommandParameterList _Params, bool _Preview)
		{
			MemoryStream _Label = null;
			MemoryStream _Printer = null;
			bool result = false;

			AppCore.DBLayer.GetLabelPrinter(ref _Label, ref _Printer, this);
			result = PrintLabel(_Label, _Printer, this.ProjectType, _Params, this.Quantity, _Preview);

			_Label.Dispose();
			_Printer.Dispose();

			return result;
		}

		public bool PrintLabel(MemoryStream _Label, MemoryStream _Printer, LlProject _ProjectType, CommandParameterList _Params, int _Quantity, bool _Preview)
		{
			DataSet ds = AppCore.DBLayer.GetDataSet(this.Query, this.Category, _Params, false);
			return PrintLabel(_Label, _Printer, _ProjectType, ds, _Quantity, _Preview);
		}
		public bool PrintLabel(MemoryStream _Label, MemoryStream _Printer, LlProject _ProjectType, DataSet _DataSet, int _Quantity, bool _Preview)
		{
			try
			{
				using (ListLabel ll = new ListLabel())
				{
					TraceLogger.LogDebug("PrintLabel started. Usercontext: " + Environment.UserDomainName + @"\" + Environment.UserName);

					ll.LicensingInfo = this.LL_Licence;
					ll.AutoShowPrintOptions = false;
					ll.AutoShowSelectFile = false;
					// Both dialogs are switched off, so the job goes straight to the preview or to
					// the printer.
					ll.AutoDestination = _Preview ? LlPrintMode.Preview : LlPrintMode.Normal;
					// The copy count is passed as text through the LL.IssueCount project
					// parameter; for example, 3 becomes "3".
					ll.ProjectParameters["LL.IssueCount"].Value = _Quantity.ToString();

					if (_DataSet == null)
						throw new Exception("DataSet is null");
					ll.DataSource = _DataSet;
					ll.AutoProjectType = _ProjectType;
					ll.AutoProjectStream = _Label;

					// Prints to the Printer property, which LoadDefaultPrinter fills from the
					// stored printer data unless a caller changed it.
					ll.Print(this.Printer);
					return true;
				}
			}
			catch (Exception exp)
			{
				TraceLogger.LogError(exp);
				// Rethrows after logging, so the caller still gets the original exception with its
				// stack trace.
				throw;
			}
		}

		public bool ExportLabel(CommandParameterList _Params, LlExportTarget _Format, string _ExportPath)
		{
			MemoryStream _Label = null;
			MemoryStream _Printer = null;
			bool result = false;

			AppCore.DBLayer.GetLabelPrinter(ref _Label, ref _Printer, this);
			result = ExportLabel(_Label, _Printer, this.ProjectType, _Params, _Format, _ExportPath);

			_Label.Dispose();
			_Printer.Dispose();

			return result;
		}

		public bool ExportLabel(MemoryStream _Label, MemoryStream _Printer, LlProject _ProjectType, CommandParameterList _Params, LlExportTarget _Format, string _ExportPath)
		{
			DataSet ds = AppCore.DBLayer.GetDataSet(this.Query, this.Category, _Params, false);
			return ExportLabel(_Label, _Printer, _ProjectType, ds, _Format, _ExportPath);
		}

		public bool ExportLabel(MemoryStream _Label, MemoryStream _Printer, LlProject _ProjectType, string _Query, string _TableName, CommandParameterList _Params, LlExportTarget _Format, string _ExportPath)
		{
			DataSet ds = AppCore.DBLayer.GetDataSet(_Query, _TableName, _Params, false);
			return ExportLabel(_Label, _Printer, _ProjectType, ds, _Format, _ExportPath);
		}

		public bool ExportLabel(MemoryStream _Label, MemoryStream _Printer, LlProject _ProjectType, DataSet _DataSet, LlExportTarget _Format, string _ExportPath)
		{
			using (ListLabel ll = new ListLabel())
			{
				ll.LicensingInfo = this.LL_Licence;
				ll.AutoShowPrintOptions = false;
				ll.AutoShowSelectFile = false;

				if (_DataSet == null)
					throw new Exception("DataSet is null");
				ll.DataSource = _DataSet;
				ll.AutoProjectType = _ProjectType;
				ll.AutoProjectStream = _Label;

				// Format, target path and both streams go into one ExportConfiguration, which
				// Export then runs.
				ExportConfiguration exportConfig = new ExportConfiguration(_Format, _ExportPath, _Label, _Printer);

				ll.Export(exportConfig);
				return true;
			}
		}

	}
}
