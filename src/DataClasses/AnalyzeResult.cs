/*
 * Parses one line of analyser output into a result record and derives its verdict from the parsed
 * values, and separately holds the GUI and kernel version strings used by the window and the
 * formatters.
 */
using System;
using System.Linq;

namespace TrueBitRateGui.DataClasses {
	class AnalyzeResult {

		public string Path { get; init; }
		public int BitRate { get; init; }
		public int Frequency { get; init; }
		public int RealRate { get; init; }
		public bool? Matched { get; init; }

		/// <summary>
		/// A null Matched gives "failed."; an estimate below the stated bitrate with Matched false
		/// gives "Fake!"; any other result gives an empty string.
		/// </summary>
		public string Result => Matched == null ? "failed." : (RealRate < BitRate && !((bool) Matched) ? "Fake!" : string.Empty);


		// <s> := path,\d+,\d+,\d+,(true|false|null)
		public AnalyzeResult(string s) {
			var e = s.Split(",");

			// Fields beyond five come from commas inside the path, so the first n+1 pieces are
			// rejoined: for "a,b.mp3",128,44100,96,false, n is 1 and Path becomes a,b.mp3.
			var n = e.Length - 5;
			if (n > 0) Path = string.Join(",", e, 0, n + 1).Trim('"');
			else Path = e[0].Trim('"');

			BitRate = int.Parse(e[n + 1]);
			Frequency = int.Parse(e[n + 2]);
			RealRate = int.Parse(e[n + 3]);
			Matched = e[e.Length - 1] == "null" ? null : bool.Parse(e[e.Length - 1]);
		}
	}

	class Metadata {
		public string GuiVersion { get; init; }
		public string KernelVersion { get; init; }

		public Metadata(string kernel, string gui) {
			GuiVersion = gui;
			KernelVersion = kernel;
		}
	}

}
