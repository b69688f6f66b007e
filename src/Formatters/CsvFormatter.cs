/*
 * Writes results as CSV, with one fixed header row, one row per result and no footer; each write
 * returns false instead of throwing when it fails.
 */
using System.IO;

using TrueBitRateGui.DataClasses;

namespace TrueBitRateGui.Formatters {
	class CsvFormatter : IOutputFormatter {
		public string Name => "CSV";
		public string ExtensionName => "csv";

		public bool WriteHeader(StreamWriter sw, Metadata m) {
			try {
				sw.WriteLine("Path,Bitrate,Frequency,\"Estimate Bitrate\",Matched,Result");
				return true;
			} catch { return false; }
		}

		public bool WriteEntry(StreamWriter sw, Metadata m, AnalyzeResult r) {
			try {
				// The path is quoted so that commas in it stay in one column; a null Matched
				// prints null and an empty verdict prints OK.
				sw.WriteLine($"\"{r.Path}\",{r.BitRate},{r.Frequency},{r.RealRate},{r.Matched?.ToString() ?? "null"},{(r.Result == string.Empty ? "OK" : r.Result)}");
				return true;
			} catch { return false; }
		}

		public bool WriteFooter(StreamWriter sw, Metadata m) { return true; }
	}
}
