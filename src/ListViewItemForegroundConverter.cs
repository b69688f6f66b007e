/*
 * For WPF binding, colours each list row by its result's verdict: red for Fake!, gray for failed.,
 * black otherwise; any other value gives null.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;
using TrueBitRateGui.DataClasses;

namespace TrueBitRateGui
{
	class ListViewItemForegroundConverter : IValueConverter
	{


		public object Convert(object value, Type type, object parameter, System.Globalization.CultureInfo culture) {
			if (!(value is System.Windows.Controls.ListViewItem item && item.DataContext is AnalyzeResult result)) return null;

			return result.Result switch {
				"Fake!" => Brushes.Red,
				"failed." => Brushes.Gray,
				_ => Brushes.Black
			};
		}


		/// <summary>
		/// Only the one-way conversion is supported.
		/// </summary>
		public object ConvertBack(object value, Type type, object parameter, System.Globalization.CultureInfo culture) { throw new NotSupportedException(); }
	}
}
