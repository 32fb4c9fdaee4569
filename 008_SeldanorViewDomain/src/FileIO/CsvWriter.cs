using Seldanor.View.Domain.ExcelConnection;
using Seldanor.View.Domain.Session;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Seldanor.View.Domain.FileIO
{
	/// <summary>
	/// Builds a CSV where each run of measurements sharing a session start date becomes one block:
	/// a header row followed by one row per measurement.
	/// </summary>
	internal class CsvWriter
	{
		public static void WriteSession(string filename, Session.Session session)
		{
			List<List<string>> rows = new List<List<string>>();
			List<List<string>> sessionRows = new List<List<string>>();
			List<string> headerRow = new List<string>();
			Dictionary<string, List<string>> settings = new Dictionary<string, List<string>>();
			Dictionary<string, List<string>> metaData = new Dictionary<string, List<string>>();
			// Every row gets the columns of the sensor with the most expanded keys, so that S/N,
			// Comment, settings and metadata stay in the same columns when sensors are mixed.
			int keyColumns = session.Measurements.Select(m => session.PanelLayouts.FirstOrDefault(it => it.DetectorKey == m.DetectorKey).ExpandedKeys.Count(it => !string.IsNullOrEmpty(it))).DefaultIfEmpty().Max();

			for (int i = 0; i < session.Measurements.Count; ++i)
			{
				var measurement = session.Measurements[i];
				var panel = session.PanelLayouts.FirstOrDefault(it => it.DetectorKey == measurement.DetectorKey);
				var expandedKeys = panel.ExpandedKeys.Where(it => !string.IsNullOrEmpty(it)).ToList();

				// Four fixed columns (No, Sensor, Date, Time) plus a value and a unit column per
				// expanded key of the widest sensor. With 3 keys that is 4 + 3*2 = 10 cells before
				// S/N and Comment are appended.
				List<string> sessionRow = Enumerable.Repeat(string.Empty, 2 + 2 + keyColumns * 2).ToList();
				List<string> measurementRow = new List<string>(sessionRow);
				// A change of session start date closes the current block, so rows must be ordered
				// by session for blocks to stay together.
				if ((i > 0) && (session.Measurements[i - 1].MeasurementContext.SessionStartDate != session.Measurements[i].MeasurementContext.SessionStartDate))
				{
					OrginizeCollectedData(ref settings, ref metaData, rows, ref sessionRows, ref headerRow);
				}

				// The header is rebuilt after each block flush, because OrginizeCollectedData
				// replaces headerRow with an empty list.
				if (!headerRow.Any())
				{
					headerRow.AddRange(sessionRow);
					headerRow[0] = "No";
					headerRow[1] = "Sensor";
					headerRow[2] = "Date";
					headerRow[3] = "Time";
					headerRow.Add("S/N");
					headerRow.Add("Comment");
				}

				// Collect Settings and Metadata
				foreach (var measurementSetting in measurement.Settings)
				{
					var setting = settings.FirstOrDefault(it => it.Key == measurementSetting.Key);
					if (setting.Equals(default(KeyValuePair<string, List<string>>)))
					{
						settings.Add(measurementSetting.Key, PaddedList(sessionRows.Count, measurementSetting.Value));
					}
					else
					{
						setting.Value.Add(measurementSetting.Value);
					}
				}
				// A key first seen on this row gets empty entries for the earlier rows above, and every
				// setting column is padded to this row, so that index j in each list lines up with
				// session row j, even when a measurement lacks a setting.
				NormalizeAddEmptySpace(settings, sessionRows.Count + 1);
            
				foreach (var measurementMetaData in measurement.Metadata.Data)
				{
					foreach (var data in measurementMetaData.Data)
					{
						if (data.Key == "SerialNumber")
						{
							continue;
						}
						var key = string.Format(measurementMetaData.Name + " " + data.Name);
						var metadata = metaData.FirstOrDefault(it => it.Key == key);
						if (metadata.Equals(default(KeyValuePair<string, List<string>>)))
						{
							metaData.Add(key, PaddedList(sessionRows.Count, data.Text));
						}
						else
						{
							metadata.Value.Add(data.Text);
						}
					}
				}
				NormalizeAddEmptySpace(metaData, sessionRows.Count + 1);

				// Prepare and fill sensor's values
				sessionRow[0] = measurement.Number.ToString();
				sessionRow[1] = measurement.DetectorName;
				sessionRow[2] = measurement.DateTime.ToShortDateString();
				sessionRow[3] = measurement.DateTime.ToLongTimeString();

				for (int j = 0; j < expandedKeys.Count; j++)
				{
					string valueKey = expandedKeys[j];
					var mVal = measurement.UnscaledValues.SingleOrDefault(it => it.Key == valueKey);
					if (mVal != null)
					{
						// Header labels are taken from whichever measurement has the value; a key
						// no measurement has keeps an empty header cell.
						headerRow[j * 2 + 4] = mVal.Label;
						sessionRow[j * 2 + 4] = mVal.Value == null ? "---" : mVal.Value.ToString();
						sessionRow[j * 2 + 1 + 4] = mVal.Unit ?? "---";
					}
				}
				var sn = X2FormatRowLogic.GetFormattedSerialNo(measurement);
				sessionRow.Add(string.IsNullOrEmpty(sn) ? string.Empty : sn);
				var comment = string.IsNullOrEmpty(measurement.DisplayError) ? measurement.Comment :
							string.IsNullOrEmpty(measurement.Comment) ? measurement.DisplayError :
							measurement.DisplayError + Environment.NewLine + measurement.Comment;
				sessionRow.Add(string.IsNullOrEmpty(comment) ? string.Empty : comment);

				sessionRows.Add(sessionRow);
			}

			// Flushes the last block. The headerRow and sessionRows added after this are new empty
			// lists, so they add an empty row at the end.
			OrginizeCollectedData(ref settings, ref metaData, rows, ref sessionRows, ref headerRow);

			rows.Add(headerRow);
			rows.AddRange(sessionRows);
			// Code page 1252 cannot hold every character, so characters outside it are replaced
			// when encoded.
			File.WriteAllText(filename, DataToCsv(rows), Encoding.GetEncoding(1252)); // the code page of Excel 2016 used to open a csv 
		}

		/// <summary>
		/// Appends settings and metadata columns to the block, writes it into rows, then resets
		/// every accumulator for the next block. The ref parameters let the caller see the new
		/// instances.
		/// </summary>
		private static void OrginizeCollectedData(ref Dictionary<string, List<string>> settings, ref Dictionary<string, List<string>> metaData, List<List<string>> rows, ref List<List<string>> sessionRows, ref List<string> headerRow)
		{
			AddSettingsOrMetaDataToOutput(settings, sessionRows, headerRow);
			AddSettingsOrMetaDataToOutput(metaData, sessionRows, headerRow);

			rows.Add(headerRow);
			headerRow = new List<string>();
			settings = new Dictionary<string, List<string>>();
			metaData = new Dictionary<string, List<string>>();
			rows.AddRange(sessionRows);
			sessionRows = new List<List<string>>();
		}

		private static void AddSettingsOrMetaDataToOutput(Dictionary<string, List<string>> metaData, List<List<string>> sessionRows, List<string> headerRow)
		{
			// Assumes each list has one entry per session row, which PaddedList and
			// NormalizeAddEmptySpace ensure.
			foreach (var metaDateTypes in metaData)
			{
				for (int j = 0; j < sessionRows.Count; j++)
				{
					var sessionRow = sessionRows[j];
					// The header cell is added once per key, together with the first row.
					if (j < 1)
					{
						headerRow.Add(metaDateTypes.Key);
					}
					sessionRow.Add(metaDateTypes.Value[j]);
				}
			}
		}

		private static List<string> PaddedList(int emptyEntries, string value)
		{
			return Enumerable.Repeat(string.Empty, emptyEntries).Concat(new[] { value }).ToList();
		}

		private static void NormalizeAddEmptySpace(Dictionary<string, List<string>> data, int maxElements)
		{
			foreach (var elements in data)
			{
				var difference = maxElements - elements.Value.Count;
				if (difference >= 1)
				{
					elements.Value.AddRange(Enumerable.Repeat(string.Empty, difference));
				}
			}
		}

		private static string DataToCsv(IEnumerable<List<string>> data)
		{
			var output = new List<string>();
			foreach (var row in data)
			{
				// Every cell is quoted and inner quotes are doubled, so separators and line breaks
				// inside a value stay in one cell. A null cell becomes an empty quoted cell.
				var rowItem = row.Select(x => $"\"{x?.Replace("\"", "\"\"")}\"");
				// Uses the culture's list separator (for example ';' in many European cultures) so
				// that a spreadsheet program in the same culture splits the columns.
				output.Add(string.Join(System.Globalization.CultureInfo.CurrentCulture.TextInfo.ListSeparator, rowItem));
			}
			return string.Join(Environment.NewLine, output);
		}
	}
}
