/*
 * Checks that AnalyzeResult turns one analyser output line (quoted path, bitrate, frequency,
 * estimate, then True, False or null) into typed fields and a result text.
 */
using TrueBitRateGui.DataClasses;
using Xunit;

namespace TrueBitRateGui.Tests {
	public class AnalyzeResultTests {
		[Fact]
		public void ResultLineBecomesRow() {
			var r = new AnalyzeResult("\"C:\\m\\a.mp3\",320,44100,320,True");

			Assert.Equal("C:\\m\\a.mp3", r.Path);
			Assert.Equal(320, r.BitRate);
			Assert.Equal(44100, r.Frequency);
			Assert.Equal(320, r.RealRate);
			Assert.True(r.Matched);
			Assert.Equal(string.Empty, r.Result);
		}

		[Fact]
		public void CommasInPathAndResultKinds() {
			// Commas inside the quoted path must not split the fields.
			var fake = new AnalyzeResult("\"C:\\m\\a,b,c.mp3\",320,44100,128,False");
			Assert.Equal("C:\\m\\a,b,c.mp3", fake.Path);
			Assert.Equal((320, 44100, 128), (fake.BitRate, fake.Frequency, fake.RealRate));
			Assert.Equal("Fake!", fake.Result);

			// Result follows the flag, not the numbers: an estimate of 128 under 320 still gives
			// an empty Result when the flag is True.
			Assert.Equal(string.Empty, new AnalyzeResult("\"C:\\m\\a.mp3\",320,44100,128,True").Result);

			var failed = new AnalyzeResult("\"C:\\m\\a.mp3\",0,0,0,null");
			Assert.Null(failed.Matched);
			Assert.Equal("failed.", failed.Result);
		}
	}
}
