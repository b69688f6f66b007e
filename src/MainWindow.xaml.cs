/*
 * Runs the external analyser on chosen MP3 files or a folder, reads its standard output line by
 * line, and shows the parsed results in a list sorted by path with a progress bar. StartAnalysis
 * sets IsRunning and launches the process. Output arrives on a background thread in
 * TrueBitRate_OutputDataReceived, which sends every list and progress update to the UI thread
 * through Dispatcher.Invoke, and EndAnalysis clears IsRunning when the run ends. While a run is
 * active, IsRunning blocks new runs and saving, and closing the window asks before killing the
 * process.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;

using TrueBitRateGui.DataClasses;
using TrueBitRateGui.Formatters;

namespace TrueBitRateGui;

public partial class MainWindow {
	private const string EXE = "TrueBitRate.exe";
	/// <summary>
	/// Save maps the save dialog's 1-based FilterIndex back to this list by subtracting one, so the
	/// order here must match the dialog filter built from it.
	/// </summary>
	private static readonly List<IOutputFormatter> FMTS = [
		new CsvFormatter(),
		new HtmlFormatter()
	];

	private static readonly OpenFolderDialog OPEN_FOLDER_DIALOG = new OpenFolderDialog();
	private static readonly OpenFileDialog OPEN_FILE_DIALOG = new OpenFileDialog {
		Filter = "MP3|*.mp3",
		Multiselect = true
	};

	/// <summary>
	/// Each formatter adds a Name|*.ext pair, with any leading * or . stripped from the extension,
	/// so CsvFormatter adds CSV|*.csv.
	/// </summary>
	private static readonly SaveFileDialog SAVE_DIALOG = new SaveFileDialog {
		Filter = string.Join('|', FMTS.Select(f => f.Name + "|*." + f.ExtensionName.TrimStart('*', '.')))
	};

	private readonly Metadata META;

	private System.Collections.ObjectModel.ObservableCollection<AnalyzeResult> _results = [];
	private System.Diagnostics.Process _p = null;
	public bool IsRunning { get; private set; } = false;


	public MainWindow() {
		InitializeComponent();

		// Cache metadata
		META = InitializeMetadata();

		// Setup UI
		InitializeListView();
		Title += " v" + META.GuiVersion;
	}
	private void InitializeListView() {
		// Keey the display order
		list.Items.SortDescriptions.Add(new SortDescription("Path", ListSortDirection.Ascending));
	}
	private Metadata InitializeMetadata() {

		// When the executable is missing, the window is closed but empty version strings are still
		// returned so that META is assigned.
		if (!File.Exists(EXE)) {
			MessageBox.Show($"{EXE} is not found!", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
			Close();
			return new Metadata(string.Empty, string.Empty);
		}

		else return new Metadata(System.Diagnostics.FileVersionInfo.GetVersionInfo(EXE).FileVersion ?? "Unknown", System.Diagnostics.FileVersionInfo.GetVersionInfo(Environment.ProcessPath).FileVersion ?? "Unknown");
	}


	// Input files and analyze
	private void OpenFolder_Click(object sender, RoutedEventArgs e) {
		if (IsRunning || !OPEN_FOLDER_DIALOG.ShowDialog().GetValueOrDefault()) return;
		StartAnalysis([OPEN_FOLDER_DIALOG.FolderName]);
	}

	private void OpenFile_Click(object sender, RoutedEventArgs e) {
		if (IsRunning || !OPEN_FILE_DIALOG.ShowDialog().GetValueOrDefault()) return;
		StartAnalysis(OPEN_FILE_DIALOG.FileNames);
	}

	private void SaveFile_Click(object sender, RoutedEventArgs e) {
		// Saving is refused during a run or when there are no results.
		if (IsRunning || _results.Count == 0 || !SAVE_DIALOG.ShowDialog().GetValueOrDefault()) return;
		Save(SAVE_DIALOG.FilterIndex - 1, SAVE_DIALOG.FileName);
	}

	private void About_Click(object sender, RoutedEventArgs e) {
		MessageBox.Show($"TrueBitRate GUI v{META.GuiVersion}\nTrueBitRate (Kernel) v{META.KernelVersion}\n\nSample Works\nhttps://sample-works.example", "About", MessageBoxButton.OK, MessageBoxImage.Information);

	}

	/// <summary>
	/// Closing is allowed at once when idle; during a run it kills the process only on Yes and is
	/// cancelled otherwise.
	/// </summary>
	private void Window_Closing(object sender, CancelEventArgs e) {
		if (!IsRunning) return;

		if (MessageBox.Show("TrueBitRate is still running, force exit anyway?", "Exit", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes) {
			ShowProgress(-1, "Force exiting...");
			StopAnalysis();
		} else e.Cancel = true;
	}

	// Handle kernel output
	private void TrueBitRate_OutputDataReceived(object sender, System.Diagnostics.DataReceivedEventArgs e) {
		// Data is null once the stream closes, after every line: that ends the run. Blank lines
		// are dropped before s[0] is read.
		if (e.Data == null) { Dispatcher.Invoke(EndAnalysis); return; }
		if (string.IsNullOrWhiteSpace(e.Data)) return;

		var s = e.Data;
		// The first character picks the line type: a quote starts a result line, C a count line
		// whose number is read from index 6 onward, and F or anything else is ignored.
		switch (s[0]) {
			case '"':
				// Parsing and adding both happen on the UI thread, because the bound collection is
				// changed there.
				lock (_results) Dispatcher.Invoke(() => {
					_results.Add(new AnalyzeResult(s));
					IncreaseProgress();
				});
				break;

			case 'C':
				if (int.TryParse(s.AsSpan(6), out var c)) Dispatcher.Invoke(() => SetProgressMax(c));
				break;
			case 'F':
			default:
				return;
		}

		// After a result or count line, EndAnalysis also runs if the analyser has exited by then;
		// the closing of the stream ends the run in any case.
		if (_p?.HasExited ?? false) Dispatcher.Invoke(EndAnalysis);
	}


	// Utilities
	private void StartAnalysis(IEnumerable<string> paths) {
		if (IsRunning) return;

		// re-check before running...
		if (!File.Exists(EXE)) {
			MessageBox.Show($"{EXE} is not found!", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
			Close();
			return;
		}

		// Each run gets a new collection, which drops earlier results. The sort set at startup
		// keeps the rebound list ordered by Path.
		_results = [];
		list.ItemsSource = _results;
		IsRunning = true;
		ShowProgress(-1, "Running ...");
		var si = new System.Diagnostics.ProcessStartInfo(EXE) {
			CreateNoWindow = true,
			UseShellExecute = false,
			RedirectStandardOutput = true,
			StandardOutputEncoding = Encoding.UTF8,
		};
		foreach (var path in paths) si.ArgumentList.Add(path);
		// The previous run's process object is disposed before it is replaced.
		_p?.Dispose();
		_p = new System.Diagnostics.Process { StartInfo = si };
		_p.OutputDataReceived += TrueBitRate_OutputDataReceived;
		_p.Start();
		_p.BeginOutputReadLine();
	}

	/// <summary>
	/// This does nothing when no run is active or the process has already exited. After the kill,
	/// the closing output stream ends the run through the handler.
	/// </summary>
	private void StopAnalysis() {
		if (!IsRunning || _p == null || _p.HasExited) return;
		_p.Kill();
	}

	private void EndAnalysis() {
		IsRunning = false;
		ShowProgress(0, "Completed.");
	}

	/// <summary>
	/// Results are written sorted by Path to match the list. Any exception, including the one
	/// thrown on a false return, becomes a warning box.
	/// </summary>
	private void Save(int formatterIndex, string file) {
		try {
			var fmt = FMTS[formatterIndex];
			using (var sw = new StreamWriter(file)) {

				var ok = fmt.WriteHeader(sw, META);
				// &= still writes every entry after an earlier failure.
				foreach (var r in _results.OrderBy(r => r.Path)) ok &= fmt.WriteEntry(sw, META, r);
				ok &= fmt.WriteFooter(sw, META);
				// A formatter returns false when a write failed, so the save is reported as failed.
				if (!ok) throw new IOException("the report could not be written in full");
			}
			MessageBox.Show($"Save to {file} was successful!", "Done", MessageBoxButton.OK, MessageBoxImage.Information);
		} catch (Exception e) {
			MessageBox.Show($"Save to {file} failed since {e.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Warning);
		}
	}

	private void SetProgressMax(int max) {
		progress.Maximum = max;
		ShowProgress(0);
	}
	/// <summary>
	/// A negative value makes the bar indeterminate and shows loading. Otherwise the value is set,
	/// and text such as 3 / 10 is shown only while running.
	/// </summary>
	private void ShowProgress(int progress, string message = null) {
		if (progress < 0) {
			this.progress.IsIndeterminate = true;
			progressText.Text = "loading";

		} else {
			this.progress.IsIndeterminate = false;
			this.progress.Value = progress;
			progressText.Text = IsRunning ? $"{progress} / {this.progress.Maximum}" : string.Empty;
		}

		if (message != null) ShowStatus(message);

	}
	private void IncreaseProgress() {
		// If a result arrives before any count line, the bar is still indeterminate, so counting
		// starts at 1.
		if (progress.IsIndeterminate) ShowProgress(1);
		else ShowProgress((int) progress.Value + 1);
	}

	private void ShowStatus(string message) { status.Text = message; }
}
