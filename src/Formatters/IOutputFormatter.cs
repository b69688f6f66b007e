using System.IO;
using TrueBitRateGui.DataClasses;

namespace TrueBitRateGui.Formatters {
	/// <summary>
	/// Save calls WriteHeader, WriteEntry per result, then WriteFooter on one writer and reports
	/// the save as failed when any of them returns false.
	/// </summary>
	interface IOutputFormatter {
		public string Name { get; }
		/// <summary>
		/// Given without the leading dot; '*' or '.' is trimmed when building the filter.
		/// </summary>
		public string ExtensionName { get; }

		/// <returns>Write head successfully</returns>
		public bool WriteHeader(StreamWriter sw, Metadata m);
		public bool WriteEntry(StreamWriter sw, Metadata m, AnalyzeResult r);
		public bool WriteFooter(StreamWriter sw, Metadata m);
	}
}
