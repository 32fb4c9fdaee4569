/*
 * Reads an IGC flight log line by line into track state inherited from Track: header and logbook
 * text, B-record positions keyed by a running point index, event marks and goal declarations. Read
 * resets every field and passes each non-empty line to parse, which dispatches on the first
 * letter. It then verifies the signature according to the logger type found in the A record, and
 * finally calls Analyze. Header records must come before the records they shape: the date (HFDTE
 * or K) and the I, HFXII and D records set state that later B and E lines read. Point indices
 * count B records even when points are not stored.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.IO;
using Zenvator.BalloonLogger.SignatureLib;

namespace Zenvator.BalloonLogger.LoggerFileLib.IGC
{
	public class IgcTrack : Track
	{
		public class ExtensionField
		{
			string field;
			int start, end;
			/// <summary>
			/// Expects four leading digits, since int.Parse throws on anything else; the code is
			/// whatever follows the fourth character.
			/// </summary>
			public ExtensionField(string data)
			{
				this.start = int.Parse(data.Substring(0, 2));
				this.end = int.Parse(data.Substring(2, 2));
				this.field = data.Substring(4);
			}
			public string Field
			{
				get
				{
					return this.field;
				}
			}
			public int Start
			{
				get
				{
					return start;
				}
			}
			/// <summary>
			/// Descriptor columns are 1-based and inclusive, so this converts Start for use with
			/// Substring.
			/// </summary>
			public int StartZeroBased
			{
				get
				{
					return start - 1;
				}
			}
			public int End
			{
				get
				{
					return end;
				}
			}
			/// <summary>
			/// The range is inclusive, so start 36 and end 38 give 3.
			/// </summary>
			public int Length
			{
				get
				{
					return (end - start) + 1;
				}
			}
		}

		/// <summary>
		/// When false, B records only advance currentPID and no Position objects are built.
		/// </summary>
		bool loadPoints;
		string formatBRecord;
		string formatKRecord;
		string formatEXX0Record;
		string formatEXL1Record;
		/// <summary>
		/// Zero-based index in XL1 event lines where the declared goal text begins; it is taken
		/// from the last field listed in the HFXII XL1 header.
		/// </summary>
		int declBeginEXL1;

		/// <summary>
		/// Number of B records seen so far. The next B record is stored under this index, and marks
		/// and declarations keep it as their point reference.
		/// </summary>
		protected int currentPID;
		/// <summary>
		/// Date applied to B and E record times. It comes from HFDTE or a K record and stays at
		/// DateTime's default until one of these is read.
		/// </summary>
		protected DateTime currentDate;

		protected Dictionary<string, ExtensionField> extensionsBRecord;
		/// <summary>
		/// Null until an HFXII XX0 header is read; while it is null, XX0 events reuse the B-record
		/// columns shifted by five.
		/// </summary>
		protected Dictionary<string, ExtensionField> extensionsEXX0Record;
		/// <summary>
		/// Null until an HFXII XL1 header is read. An XL1 event before that throws, and XX1 events
		/// are parsed only while it is null.
		/// </summary>
		protected Dictionary<string, ExtensionField> extensionsEXL1Record;
		/// <summary>
		/// DGPS age applied to every following position until the next D record changes it.
		/// </summary>
		protected int currentDGPS = Position.DGPS_UNKNOWN;

		public IgcTrack()
		{
		}

		public IgcTrack(AnalyzeSettings analyzeSettings)
			: base(analyzeSettings)
		{
		}

		/// <summary>
		/// Parses the file immediately, so any exception from Read escapes the constructor.
		/// </summary>
		public IgcTrack(String filename, AnalyzeSettings analyzeSettings, bool loadPoints)
			: this(analyzeSettings)
		{
			this.signatureState = Verifier.SignatureState.Invalid;
			Read(filename, loadPoints);
		}

		/// <summary>
		/// Resets all parsed state first so the same instance can read a file again, then parses,
		/// verifies and analyses. Throws when the file is missing or a record is malformed. Unless
		/// signatures are ignored, it also throws when no recognised A record set the logger type.
		/// </summary>
		public void Read(String filename, bool loadPoints)
		{
			this.filename = filename;
			this.loadPoints = loadPoints;

			extensionsBRecord = new Dictionary<string, ExtensionField>();
			extensionsEXX0Record = null;
			extensionsEXL1Record = null;

			currentDGPS = Position.DGPS_UNKNOWN;
			currentPID = 0;
			currentDate = new DateTime();
			header = new StringBuilder();
			logbook = new StringBuilder();
			points = new Dictionary<int, Position>();
			marks = new List<EventMark>();
			declarations = new List<EventDeclaration>();
			pilotId = 0;
			pilotQNH = 0;
			instrError = 0;
			loggingInterval = 1;
			version = null;
			loggerId = null;
			signatureState = Verifier.SignatureState.Invalid;
			trackLoaded = false;
			pointsLoaded = false;
			groundSpeedAvailable = false;

			// Set logger type to unkown
			this.loggerType = LoggerTypeEnum.Unknown;

			if (!File.Exists(filename))
			{
				throw new Exception("IGC file not found!");
			}
			// ISO-8859-1 decodes every byte to exactly one character, so the column offsets used
			// by the parsers stay byte offsets.
			Encoding igcEncoding = Encoding.GetEncoding("iso-8859-1");

			using (StreamReader reader = new StreamReader(new FileStream(filename, FileMode.Open, FileAccess.Read), igcEncoding))
			{
				while (!reader.EndOfStream)
				{
					String line = reader.ReadLine();
					// Empty lines are skipped because parse reads the first character.
					if (line.Length > 0)
					{
						parse(line);
					}
				}
			}

			// The signature verification based on the logger type
			if (!analyzeSettings.IgnoreSignature)
			{
				switch (this.loggerType)
				{
					// Both logger types use the same Verifier, and its result is stored directly.
					case LoggerTypeEnum.BalloonCompetitionLogger:
					case LoggerTypeEnum.BalloonLiveApp:
						{
							Verifier verifier = new Verifier();
							this.signatureState = verifier.VerifyEx(filename);
						}
						break;
					// This verifier returns a bool, which is mapped onto Ok or Invalid.
					case LoggerTypeEnum.BalloonLiveSensor:
						{
							Galvetec.SensorBox.SignatureLibBl.Verifier sboxVerifier = new Galvetec.SensorBox.SignatureLibBl.Verifier();
							this.signatureState = sboxVerifier.Verify(filename) ? Verifier.SignatureState.Ok : Verifier.SignatureState.Invalid;
						}
						break;
					// Reached when no A record matched a known prefix, so loggerType is still
					// Unknown.
					default:
						throw new Exception("Unknown IGC logger type, cannot verify signature");
				}
			}

			// Everything seems to be OK, the file was parsed and the signature was verified
			// now we can set the flag which indicates that we are ready for extensive analysis
			this.trackLoaded = true;
			// Reached only when parsing and verification did not throw, so both flags stay false
			// after a failed Read. pointsLoaded also requires that B records were stored.
			if (this.loadPoints)
			{
				this.pointsLoaded = true;
			}

			this.Analyze();
		}

		/// <summary>
		/// Lines whose first character is not one of the nine record letters are ignored. The line
		/// has at least one character because Read skips empty ones.
		/// </summary>
		void parse(string line)
		{
			switch (line.Substring(0, 1))
			{
				case "A":
				case "H":
				case "I":
				case "J":
				case "B":
				case "E":
				case "K":
				case "L":
				case "D":
					switch (line.Substring(0, 1))
					{
						case "A":
							parseLoggerId(line);
							break;
						case "H":
							parseHeaderInfo(line);
							break;
						case "I":
						case "J":
							parseRecordFormat(line);
							break;
						case "B":
							parsePosition(line);
							break;
						case "E":
							parseEvent(line);
							break;
						case "K":
							parseDate(line);
							break;
						case "L":
							parseLogbook(line);
							break;
						case "D":
							parseDGPS(line);
							break;
					}
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// Only the three known prefixes set the type and the three-character id at indices 4 to 6;
		/// any other A record leaves loggerType Unknown.
		/// </summary>
		void parseLoggerId(string line)
		{
			if (line.Substring(0, 4) == "AXXX")
			{
				this.loggerType = LoggerTypeEnum.BalloonCompetitionLogger;
				loggerId = line.Substring(4, 3);
			}
			else if (line.Substring(0, 4) == "AXFY")
			{
				this.loggerId = line.Substring(4, 3);
				this.loggerType = LoggerTypeEnum.BalloonLiveSensor;
			}
			else if (line.Substring(0, 4) == "AXBL")
			{
				this.loggerId = line.Substring(4, 3);
				this.loggerType = LoggerTypeEnum.BalloonLiveApp;
			}
		}

		/// <summary>
		/// Decodes the header tags this class uses, each checked on the first five characters.
		/// Every H line, recognised or not, is appended to header once it has parsed without
		/// throwing.
		/// </summary>
		void parseHeaderInfo(string line)
		{
			if (line.Substring(0, 5) == "HFPID")
			{
				pilotId = 0;
				// TryParse leaves pilotId at 0 when the text is not an integer.
				int.TryParse(line.Substring(5), out pilotId);
			}
			if (line.Substring(0, 5) == "HFATS")
			{
				pilotQNH = int.Parse(line.Substring(5));
			}
			// Expects DDMMYY right after the tag. Years above 69 become 19xx and the rest 20xx, so
			// "HFDTE150623" gives 15 June 2023.
			if (line.Substring(0, 5) == "HFDTE")
			{
				int year = int.Parse(line.Substring(9, 2));
				if (year > 69)
				{
					year = year + 1900;
				}
				else
				{
					year = year + 2000;
				}
				int month = int.Parse(line.Substring(7, 2));
				int day = int.Parse(line.Substring(5, 2));
				currentDate = new DateTime(year, month, day);
			}
			if (line.Substring(0, 5) == "HFINT")
			{
				loggingInterval = int.Parse(line.Substring(5));
			}
			if (line.Substring(0, 5) == "HFRFW")
			{
				version = line.Substring(5);
			}
			if (line.Substring(0, 5) == "HFIER")
			{
				// The value is in tenths, so "HFIER25" yields 2.5.
				instrError = decimal.Parse(line.Substring(5)) / 10;
			}
			// Characters 5 and 9 are skipped. Characters 6 to 8 select the event kind, and the
			// descriptor list starts at character 10 with a two-digit count followed by that many
			// 7-character blocks.
			if (line.Substring(0, 5) == "HFXII")
			{
				if (line.Substring(6, 3) == "XX0")
				{
					this.formatEXX0Record = line.Substring(10);
					this.extensionsEXX0Record = new Dictionary<string, ExtensionField>();
					int count = int.Parse(this.formatEXX0Record.Substring(0, 2));

					// The length must match exactly, so a count of 2 needs 16 characters; a
					// duplicate field code makes Dictionary.Add throw.
					if (this.formatEXX0Record.Length != 2 + (count * 7))
					{
						throw new Exception("Unexpected HFXII record format. Cannot load file");
					}

					for (int i = 0; i < count; i++)
					{
						ExtensionField field = new ExtensionField(this.formatEXX0Record.Substring(2 + (i * 7), 7));
						this.extensionsEXX0Record.Add(field.Field, field);
					}
				}

				if (line.Substring(6, 3) == "XL1")
				{
					this.formatEXL1Record = line.Substring(10);
					this.extensionsEXL1Record = new Dictionary<string, ExtensionField>();
					int count = int.Parse(this.formatEXL1Record.Substring(0, 2));

					if (this.formatEXL1Record.Length != 2 + (count * 7))
					{
						throw new Exception("Unexpected HFXII record format. Cannot load file");
					}

					for (int i = 0; i < count; i++)
					{
						ExtensionField field = new ExtensionField(this.formatEXL1Record.Substring(2 + (i * 7), 7));
						this.extensionsEXL1Record.Add(field.Field, field);
						// Overwritten on each pass, so the declared text begins right after the
						// last listed field. StartZeroBased plus Length equals End, so a last
						// block "4143LOD" gives index 43.
						this.declBeginEXL1 = field.StartZeroBased + field.Length;
					}
				}
			}
			this.header.AppendLine(line);
		}

		void parseRecordFormat(string line)
		{
			if (line.Substring(0, 1) == "I")
			{
				this.formatBRecord = line.Substring(1);
				try
				{
					int count = int.Parse(this.formatBRecord.Substring(0, 2));
					if (this.formatBRecord.Length != 2 + (count * 7))
					{
						throw new Exception("Unexpected I record format. Cannot load file");
					}
					for (int i = 0; i < count; i++)
					{
						ExtensionField field = new ExtensionField(this.formatBRecord.Substring(2 + (i * 7), 7));
						this.extensionsBRecord.Add(field.Field, field);
					}
				}
				catch (Exception ex)
				{
					throw new Exception($"Error loading IGC File:\n{ex.Message}", ex);
				}
			}
			if (line.Substring(0, 1) == "J")
			{
				this.formatKRecord = line.Substring(1);
				// Only one K layout is accepted. In the descriptor format above it reads as a
				// single DTE field in columns 8 to 13, which is where parseDate reads the date.
				if (this.formatKRecord.Length < 9 || this.formatKRecord.Substring(0, 9) != "010813DTE")
				{
					throw new Exception("Unexpected K record format. Cannot load file");
				}
			}
			this.header.AppendLine(line);
		}

		/// <summary>
		/// L lines are kept verbatim without interpretation.
		/// </summary>
		void parseLogbook(string line)
		{
			this.logbook.AppendLine(line);
		}

		/// <summary>
		/// B records use fixed indices: time 1 to 6, latitude 7 to 14, longitude 15 to 23, validity
		/// 24, pressure altitude 25 to 29 and GPS altitude 30 to 34. Optional values come from the
		/// I-record columns.
		/// </summary>
		void parsePosition(string line)
		{
			if (this.loadPoints)
			{
				int hh = int.Parse(line.Substring(1, 2));
				int mm = int.Parse(line.Substring(3, 2));
				int ss = int.Parse(line.Substring(5, 2));
				// The time is combined with currentDate as UTC. A track crossing midnight moves to
				// the next day only if a K record updates currentDate.
				DateTime dt = new DateTime(this.currentDate.Year, this.currentDate.Month, this.currentDate.Day, hh, mm, ss, DateTimeKind.Utc);
				double posLat = double.Parse(line.Substring(7, 2), NumberFormatInfo.InvariantInfo);
				double minLat = double.Parse(line.Substring(9, 2), NumberFormatInfo.InvariantInfo);
				double minLatDec = double.Parse(line.Substring(11, 3), NumberFormatInfo.InvariantInfo);
				if (this.extensionsBRecord.ContainsKey("LAD"))
				{
					minLatDec += double.Parse(line.Substring(this.extensionsBRecord["LAD"].StartZeroBased, this.extensionsBRecord["LAD"].Length), NumberFormatInfo.InvariantInfo) / 10;
				}
				// For example, "5206343N" gives 52 degrees, 06 minutes and 343 thousandths, so 52
				// + 6.343 / 60, about 52.10572. A LAD digit of 5 would first add 0.5 thousandths.
				minLat = minLat + (minLatDec / 1000);
				posLat = posLat + (minLat / 60);
				if (line.Substring(14, 1) == "S")
				{
					posLat = posLat * -1;
				}
				double posLon = double.Parse(line.Substring(15, 3), NumberFormatInfo.InvariantInfo);
				double minLon = double.Parse(line.Substring(18, 2), NumberFormatInfo.InvariantInfo);
				double minLonDec = double.Parse(line.Substring(20, 3), NumberFormatInfo.InvariantInfo);
				if (this.extensionsBRecord.ContainsKey("LOD"))
				{
					minLonDec += double.Parse(line.Substring(this.extensionsBRecord["LOD"].StartZeroBased, this.extensionsBRecord["LOD"].Length), NumberFormatInfo.InvariantInfo) / 10;
				}
				minLon = minLon + (minLonDec / 1000);
				posLon = posLon + (minLon / 60);
				if (line.Substring(23, 1) == "W")
				{
					posLon = posLon * -1;
				}
				bool validity = line.Substring(24, 1) == "A";
				double pressAlt = double.Parse(line.Substring(25, 5), NumberFormatInfo.InvariantInfo);
				if (this.extensionsBRecord.ContainsKey("PAD"))
				{
					double pad = double.Parse(line.Substring(this.extensionsBRecord["PAD"].StartZeroBased, this.extensionsBRecord["PAD"].Length), NumberFormatInfo.InvariantInfo) / 10;
					// PAD adds tenths away from zero, so it deepens negative altitudes. With a
					// pressure altitude of exactly 0, Math.Sign is 0 and the extra digit is
					// dropped.
					pressAlt += Math.Sign(pressAlt) * pad;
				}
				double gpsAlt = double.Parse(line.Substring(30, 5), NumberFormatInfo.InvariantInfo);
				// Stays 0 when no SIU column is declared.
				int satellites = 0;
				if (this.extensionsBRecord.ContainsKey("SIU"))
				{
					satellites = int.Parse(line.Substring(this.extensionsBRecord["SIU"].StartZeroBased, this.extensionsBRecord["SIU"].Length));
				}
				// Records with a VAR column become PositionVario with the value in tenths. The
				// post-increment stores the first B record under index 0.
				if (this.extensionsBRecord.ContainsKey("VAR"))
				{
					double vario = double.Parse(line.Substring(this.extensionsBRecord["VAR"].StartZeroBased, this.extensionsBRecord["VAR"].Length), NumberFormatInfo.InvariantInfo) / 10;
					points[this.currentPID++] = new PositionVario(dt, posLat, posLon, pressAlt, gpsAlt, validity, satellites, this.currentDGPS, vario);
				}
				else
				{
					points[this.currentPID++] = new Position(dt, posLat, posLon, pressAlt, gpsAlt, validity, satellites, this.currentDGPS);
				}
			}
			else
			{
				// Counted even when not stored, so mark and declaration indices are the same
				// whether or not points are loaded.
				this.currentPID++;
			}
		}

		/// <summary>
		/// Reads DDMMYY from indices 7 to 12 with the same 1970 to 2069 window as HFDTE; later B
		/// and E records use the new date.
		/// </summary>
		void parseDate(string line)
		{
			int year = int.Parse(line.Substring(11, 2));
			if (year > 69)
			{
				year = year + 1900;
			}
			else
			{
				year = year + 2000;
			}
			int month = int.Parse(line.Substring(9, 2));
			int day = int.Parse(line.Substring(7, 2));
			this.currentDate = new DateTime(year, month, day);
		}

		/// <summary>
		/// Character 1 is the method and characters 2 to 5 the age. Only method 2 stores the age,
		/// so "D20012" sets 12; any other method switches DGPS off for the following points.
		/// </summary>
		void parseDGPS(string line)
		{
			int navMethod = int.Parse(line.Substring(1, 1));
			int navAge = int.Parse(line.Substring(2, 4));
			if (navMethod == 2)
			{
				this.currentDGPS = navAge;
			}
			else
			{
				this.currentDGPS = Position.DGPS_OFF;
			}
		}

		/// <summary>
		/// Handles three event kinds found at indices 7 to 9. The checks are independent ifs, and
		/// unrecognised events are ignored.
		/// </summary>
		void parseEvent(string line)
		{
			// An XX0 event has the B-record body shifted five characters right, behind the
			// three-letter code and a two-digit marker number.
			if (line.Substring(7, 3) == "XX0")
			{
				int hh = int.Parse(line.Substring(1, 2));
				int mm = int.Parse(line.Substring(3, 2));
				int ss = int.Parse(line.Substring(5, 2));
				DateTime dt = new DateTime(this.currentDate.Year, this.currentDate.Month, this.currentDate.Day, hh, mm, ss, DateTimeKind.Utc);
				int markerNo = int.Parse(line.Substring(10, 2));
				double posLat = double.Parse(line.Substring(12, 2), NumberFormatInfo.InvariantInfo);
				double minLat = double.Parse(line.Substring(14, 2), NumberFormatInfo.InvariantInfo);
				double minLatDec = double.Parse(line.Substring(16, 3), NumberFormatInfo.InvariantInfo);
				// Columns from an HFXII XX0 header are positions in the E line itself and are used
				// with no offset. Only without that header are B-record columns reused plus five.
				// A header that lacks a given code gives no fallback.
				if (this.extensionsEXX0Record != null)
				{
					if (this.extensionsEXX0Record.ContainsKey("LAD"))
					{
						minLatDec += double.Parse(line.Substring(this.extensionsEXX0Record["LAD"].StartZeroBased, this.extensionsEXX0Record["LAD"].Length), NumberFormatInfo.InvariantInfo) / 10;
					}
				}
				else if (this.extensionsBRecord.ContainsKey("LAD"))
				{
					minLatDec += double.Parse(line.Substring(this.extensionsBRecord["LAD"].StartZeroBased + 5, this.extensionsBRecord["LAD"].Length), NumberFormatInfo.InvariantInfo) / 10;
				}
				minLat = minLat + (minLatDec / 1000);
				posLat = posLat + (minLat / 60);
				if (line.Substring(19, 1) == "S")
				{
					posLat = posLat * -1;
				}
				double posLon = double.Parse(line.Substring(20, 3), NumberFormatInfo.InvariantInfo);
				double minLon = double.Parse(line.Substring(23, 2), NumberFormatInfo.InvariantInfo);
				double minLonDec = double.Parse(line.Substring(25, 3), NumberFormatInfo.InvariantInfo);
				if (this.extensionsEXX0Record != null)
				{
					if (this.extensionsEXX0Record.ContainsKey("LOD"))
					{
						minLonDec += double.Parse(line.Substring(this.extensionsEXX0Record["LOD"].StartZeroBased, this.extensionsEXX0Record["LOD"].Length), NumberFormatInfo.InvariantInfo) / 10;
					}
				}
				else if (this.extensionsBRecord.ContainsKey("LOD"))
				{
					minLonDec += double.Parse(line.Substring(this.extensionsBRecord["LOD"].StartZeroBased + 5, this.extensionsBRecord["LOD"].Length), NumberFormatInfo.InvariantInfo) / 10;
				}
				minLon = minLon + (minLonDec / 1000);
				posLon = posLon + (minLon / 60);
				if (line.Substring(28, 1) == "W")
				{
					posLon = posLon * -1;
				}
				bool validity = line.Substring(29, 1) == "A";
				double pressAlt = double.Parse(line.Substring(30, 5), NumberFormatInfo.InvariantInfo);
				if (this.extensionsEXX0Record != null)
				{
					if (this.extensionsEXX0Record.ContainsKey("PAD"))
					{
						double pad = double.Parse(line.Substring(this.extensionsEXX0Record["PAD"].StartZeroBased, this.extensionsEXX0Record["PAD"].Length), NumberFormatInfo.InvariantInfo) / 10;
						pressAlt += Math.Sign(pressAlt) * pad;
					}
				}
				else if (this.extensionsBRecord.ContainsKey("PAD"))
				{
					double pad = double.Parse(line.Substring(this.extensionsBRecord["PAD"].StartZeroBased + 5, this.extensionsBRecord["PAD"].Length), NumberFormatInfo.InvariantInfo) / 10;
					pressAlt += Math.Sign(pressAlt) * pad;
				}
				double gpsAlt = double.Parse(line.Substring(35, 5), NumberFormatInfo.InvariantInfo);
				int satellites = 0;
				if (this.extensionsEXX0Record != null)
				{
					if (this.extensionsEXX0Record.ContainsKey("SIU"))
					{
						satellites = int.Parse(line.Substring(this.extensionsEXX0Record["SIU"].StartZeroBased, this.extensionsEXX0Record["SIU"].Length));
					}
				}
				else if (this.extensionsBRecord.ContainsKey("SIU"))
				{
					satellites = int.Parse(line.Substring(this.extensionsBRecord["SIU"].StartZeroBased + 5, this.extensionsBRecord["SIU"].Length));
				}
				// isVario follows the same source choice as the other extensions, so an XX0 header
				// without VAR yields a plain Position even when B records carry VAR.
				Position p = null;
				bool isVario = false;
				double vario = 0;
				if (this.extensionsEXX0Record != null)
				{
					if (this.extensionsEXX0Record.ContainsKey("VAR"))
					{
						vario = double.Parse(line.Substring(this.extensionsEXX0Record["VAR"].StartZeroBased, this.extensionsEXX0Record["VAR"].Length), NumberFormatInfo.InvariantInfo) / 10;
						isVario = true;
					}
				}
				else if (this.extensionsBRecord.ContainsKey("VAR"))
				{
					vario = double.Parse(line.Substring(this.extensionsBRecord["VAR"].StartZeroBased + 5, this.extensionsBRecord["VAR"].Length), NumberFormatInfo.InvariantInfo) / 10;
					isVario = true;
				}
				if (isVario)
				{
					p = new PositionVario(dt, posLat, posLon, pressAlt, gpsAlt, validity, satellites, this.currentDGPS, vario);
				}
				else
				{
					p = new Position(dt, posLat, posLon, pressAlt, gpsAlt, validity, satellites, this.currentDGPS);
				}
				// The mark keeps currentPID, which is the index the next B record will get,
				// together with its own decoded position.
				this.marks.Add(new EventMark(this.currentPID, markerNo, p));
			}
			// XX1 lines are declarations without coordinates and are used only when no XL1 header
			// exists. Otherwise only XL1 events become declarations.
			if (line.Substring(7, 3) == "XX1" && this.extensionsEXL1Record == null)
			{
				int hh = int.Parse(line.Substring(1, 2));
				int mm = int.Parse(line.Substring(3, 2));
				int ss = int.Parse(line.Substring(5, 2));
				DateTime dt = new DateTime(this.currentDate.Year, this.currentDate.Month, this.currentDate.Day, hh, mm, ss, DateTimeKind.Utc);
				int goalNo = 0;
				// A non-numeric goal number leaves goalNo at 0.
				int.TryParse(line.Substring(10, 2), out goalNo);
				int idxComma = line.IndexOf(",", 12);
				// The text after position 12 must contain a comma; it splits into the declared goal
				// and the declared altitude.
				string declaredGoal = line.Substring(12, idxComma - 12);
				string declaredAltitude = line.Substring(idxComma + 1);
				Position declPosition = null;
				// The position is the previous B record's point, or null when there is none yet or
				// points are not loaded.
				if (this.points.ContainsKey(this.currentPID - 1))
				{
					declPosition = this.points[this.currentPID - 1];
				}
				this.declarations.Add(new EventDeclaration(this.currentPID, dt, goalNo, declaredGoal, declaredAltitude, analyzeSettings, declPosition));
			}
			// XL1 has the same coordinate layout as XX0 but takes its extension columns only from
			// the HFXII XL1 header.
			if (line.Substring(7, 3) == "XL1")
			{
				// Here are the declarations received via XL1 records, the declPosition is generated from the last GPS position
				if (this.extensionsEXL1Record == null)
				{
					throw new Exception("Cannot load IGC file. XL1 event without relevant header");
				}
				int hh = int.Parse(line.Substring(1, 2));
				int mm = int.Parse(line.Substring(3, 2));
				int ss = int.Parse(line.Substring(5, 2));
				DateTime dt = new DateTime(this.currentDate.Year, this.currentDate.Month, this.currentDate.Day, hh, mm, ss, DateTimeKind.Utc);
				int goalNo = 0;
				int.TryParse(line.Substring(10, 2), out goalNo);
				double posLat = double.Parse(line.Substring(12, 2), NumberFormatInfo.InvariantInfo);
				double minLat = double.Parse(line.Substring(14, 2), NumberFormatInfo.InvariantInfo);
				double minLatDec = double.Parse(line.Substring(16, 3), NumberFormatInfo.InvariantInfo);
				if (this.extensionsEXL1Record.ContainsKey("LAD"))
				{
					minLatDec += double.Parse(line.Substring(this.extensionsEXL1Record["LAD"].StartZeroBased, this.extensionsEXL1Record["LAD"].Length), NumberFormatInfo.InvariantInfo) / 10;
				}
				minLat = minLat + (minLatDec / 1000);
				posLat = posLat + (minLat / 60);
				if (line.Substring(19, 1) == "S")
				{
					posLat = posLat * -1;
				}
				double posLon = double.Parse(line.Substring(20, 3), NumberFormatInfo.InvariantInfo);
				double minLon = double.Parse(line.Substring(23, 2), NumberFormatInfo.InvariantInfo);
				double minLonDec = double.Parse(line.Substring(25, 3), NumberFormatInfo.InvariantInfo);
				if (this.extensionsEXL1Record.ContainsKey("LOD"))
				{
					minLonDec += double.Parse(line.Substring(this.extensionsEXL1Record["LOD"].StartZeroBased, this.extensionsEXL1Record["LOD"].Length), NumberFormatInfo.InvariantInfo) / 10;
				}
				minLon = minLon + (minLonDec / 1000);
				posLon = posLon + (minLon / 60);
				if (line.Substring(28, 1) == "W")
				{
					posLon = posLon * -1;
				}
				bool validity = line.Substring(29, 1) == "A";
				double pressAlt = double.Parse(line.Substring(30, 5), NumberFormatInfo.InvariantInfo);
				if (this.extensionsEXL1Record.ContainsKey("PAD"))
				{
					double pad = double.Parse(line.Substring(this.extensionsEXL1Record["PAD"].StartZeroBased, this.extensionsEXL1Record["PAD"].Length), NumberFormatInfo.InvariantInfo) / 10;
					pressAlt += Math.Sign(pressAlt) * pad;
				}
				double gpsAlt = double.Parse(line.Substring(35, 5), NumberFormatInfo.InvariantInfo);
				int satellites = 0;
				// Without an SIU column, the satellite count is copied from the previous stored
				// point, or stays 0 if there is none.
				if (this.extensionsEXL1Record.ContainsKey("SIU"))
				{
					satellites = int.Parse(line.Substring(this.extensionsEXL1Record["SIU"].StartZeroBased, this.extensionsEXL1Record["SIU"].Length));
				}
				else if (this.points.ContainsKey(this.currentPID - 1))
				{
					satellites = this.points[this.currentPID - 1].Satellites;
				}
				Position declPosition = new Position(dt, posLat, posLon, pressAlt, gpsAlt, validity, satellites, this.currentDGPS);
				// The declared text starts at declBeginEXL1 and is split at the first comma after
				// it into goal and altitude.
				int idxCommaStart = line.IndexOf(",", this.declBeginEXL1);
				string declaredGoal = line.Substring(this.declBeginEXL1, idxCommaStart - this.declBeginEXL1);
				string declaredAltitude = line.Substring(idxCommaStart + 1);
				this.declarations.Add(new EventDeclaration(this.currentPID, dt, goalNo, declaredGoal, declaredAltitude, analyzeSettings, declPosition));
			}
		}
	}
}
