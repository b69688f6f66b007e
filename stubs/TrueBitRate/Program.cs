// Stand-in for the analyser TrueBitRate.exe, which is no part of this code and can't be had.
// It does no spectral analysis: it walks the MPEG-1 Layer III frame headers and takes the
// average bitrate of all the frames as the estimate, so a file whose later frames carry less
// than its first header claims comes out as not matched.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace TrueBitRate {
	static class Program {
		private static readonly int[] BITRATES = [0, 32, 40, 48, 56, 64, 80, 96, 112, 128, 160, 192, 224, 256, 320];
		private static readonly int[] FREQUENCIES = [44100, 48000, 32000];

		static void Main(string[] args) {
			Console.OutputEncoding = new UTF8Encoding(false);

			// A folder stands for every *.mp3 below it; anything else is taken as a file.
			var files = args.SelectMany(a => Directory.Exists(a) ? Directory.EnumerateFiles(a, "*.mp3", SearchOption.AllDirectories) : [a]).ToList();
			Console.WriteLine($"Count:{files.Count}");

			foreach (var f in files) {
				var r = Analyze(f);
				Console.WriteLine(r == null ? $"\"{f}\",0,0,0,null" : $"\"{f}\",{r.Value.BitRate},{r.Value.Frequency},{r.Value.Estimate},{r.Value.Estimate >= r.Value.BitRate}");
			}
		}

		/// <summary>
		/// Null when the file can't be read or holds no MPEG-1 Layer III frame.
		/// </summary>
		private static (int BitRate, int Frequency, int Estimate)? Analyze(string file) {
			byte[] d;
			try { d = File.ReadAllBytes(file); } catch { return null; }

			// ID3v2 tag: "ID3", version, flags, then a syncsafe size that excludes the 10-byte header.
			var i = 0;
			if (d.Length >= 10 && d[0] == 'I' && d[1] == 'D' && d[2] == '3') i = 10 + (d[6] << 21 | d[7] << 14 | d[8] << 7 | d[9]);

			var rates = new List<int>();
			var frequency = 0;
			while (i + 4 <= d.Length) {
				// Frame sync, then MPEG-1 (11) and Layer III (01), whatever the CRC bit.
				if (d[i] != 0xFF || (d[i + 1] & 0xFE) != 0xFA) break;
				int b = d[i + 2] >> 4, f = (d[i + 2] >> 2) & 3, pad = (d[i + 2] >> 1) & 1;
				if (b == 0 || b == 15 || f == 3) break;

				if (rates.Count == 0) frequency = FREQUENCIES[f];
				rates.Add(BITRATES[b]);
				i += 144000 * BITRATES[b] / FREQUENCIES[f] + pad;
			}

			if (rates.Count == 0) return null;
			return (rates[0], frequency, (int) rates.Average());
		}
	}
}
