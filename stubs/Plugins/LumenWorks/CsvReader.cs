// Stand-in for LumenWorks' CsvReader: the members the game calls; the parsing is done by the CsvHelper package.
using System;
using System.Collections.Generic;
using System.IO;
using CsvHelper;

namespace LumenWorks.Framework.IO.Csv
{
	/// <summary>
	/// Reads comma-separated records one at a time. As the original's defaults: '"' quotes, lines
	/// starting with '#' are comments, empty lines are skipped, spaces around unquoted values are trimmed.
	/// </summary>
	public class CsvReader : IDisposable
	{
		private readonly CsvHelper.CsvReader _reader;
		private readonly string[] _headers;

		public CsvReader(TextReader reader_, bool hasHeaders_)
		{
			CsvReaderOptions options = new CsvReaderOptions
			{
				Separator = ',',
				HasHeader = hasHeaders_,
				CommentPrefix = '#',
				TrimWhitespace = true,
			};
			_reader = CsvHelper.CsvReader.Create(reader_, options, false);
			_headers = new List<string>(_reader.Headers).ToArray();
		}

		/// <summary>The header row's fields, or none when the reader was made without headers.</summary>
		public string[] GetFieldHeaders() { return _headers; }

		/// <summary>Moves to the next record; false at the end of the text.</summary>
		public bool ReadNextRecord() { return _reader.Read(); }

		/// <summary>The field at that index in the current record.</summary>
		public string this[int field_] { get { return _reader.GetString(field_); } }

		public void Dispose() { _reader.Dispose(); }
	}
}
