/*
 * Reads a version 0, 1 or 2 session XML document into a Session object. It first checks the
 * document against the embedded schema for that version, then walks every Session element. Each
 * Measurements child becomes one R1 or X2 measurement, built from its items (scaled and unscaled
 * values, and waveforms decoded from base64 float samples), its settings, its session context and
 * its metadata trees. Each PanelLayouts child becomes a panel layout, and each DetectorIcons child
 * becomes a detector icon. ParseValue, ReadMetadata and ExtractError are helpers shared by the
 * measurement level and the item level.
 */
using Seldanor.View.Domain.Properties;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;
using System.Xml.Schema;
using Seldanor.View.Domain.Extensions;
using Seldanor.View.Domain.Session;
using System.Linq;
using Seldanor.View.Domain.Utilities;
using Seldanor.View.Domain.InstrumentCommunication;
using Metadata = Seldanor.View.Domain.Session.Metadata;

namespace Seldanor.View.Domain.FileIO
{
	internal static class SessionReaders
	{
		/// <summary>
		/// Reads the version 0, 1 or 2 session from the given session stream.
		/// </summary>
		/// <param name="xmlDocument">Xml document, containing session</param>
		/// <param name="session">Session to read into.</param>
		/// <param name="version">Version of session file</param>
		internal static void ReadSessionVersion0Or1Or2(XmlDocument xmlDocument, Session.Session session, int version)
		{
			// Any version other than 0–2 has no schema and is refused as a file in the wrong format.
			switch (version)
				{
				case 0:
					// Passing null as the target namespace makes the schema set take the namespace
					// declared in the schema itself.
					xmlDocument.Schemas.Add(null, XmlReader.Create(new StringReader(Resources.Session_v0)));
					break;
				case 1:
					xmlDocument.Schemas.Add(null, XmlReader.Create(new StringReader(Resources.Session_v1)));
					break;
				case 2:
					xmlDocument.Schemas.Add(null, XmlReader.Create(new StringReader(Resources.Session_v2)));
					break;
				default:
					throw new XmlSchemaException("The file provided is in the wrong format.");
			}
			// Validate reports each issue to ValidationEventHandler, which throws on errors. So an
			// invalid file stops here, before any measurement is added to the session.
			xmlDocument.Validate(ValidationEventHandler);
			// GetElementsByTagName matches Session elements at any depth below the root, and all
			// of them are read into the same session object.
			foreach (XmlNode sessionNode in xmlDocument.DocumentElement.GetElementsByTagName("Session"))
			{
				foreach (XmlNode topChildNode in sessionNode.ChildNodes)
				{
					if (topChildNode.Name.Equals("Measurements"))
					{
						foreach (XmlNode measurementNode in topChildNode.ChildNodes)
						{
							// Parse Mandatory
							string id = measurementNode.Attributes["id"].InnerText;
							// Local mode converts the stored timestamp into the machine's local
							// time.
							DateTime dateTime = XmlConvert.ToDateTime(measurementNode.Attributes["dateTime"].InnerText, XmlDateTimeSerializationMode.Local);

							// Any type text other than the three known names leaves the
							// measurement as Template.
							MeasurementType type = MeasurementType.Template;
							string typeString = measurementNode.Attributes["type"].InnerText;
							if (typeString.Equals("Template"))
							{
								type = MeasurementType.Template;
							} else if (typeString.Equals("Progressed"))
							{
								type = MeasurementType.Progressed;
							} else if (typeString.Equals("Completed"))
							{
								type = MeasurementType.Completed;
							}

							string probeKey = measurementNode.Attributes["probeKey"].InnerText;
							string probeName = measurementNode.Attributes["probeName"].InnerText;
							bool tagged = XmlConvert.ToBoolean(measurementNode.Attributes["tagged"].InnerText);
							string comment = measurementNode["Comment"].InnerText;

							string errorValue;
							string errorKey = ExtractError(measurementNode, out errorValue);

							// The error key becomes null only when both the error name and the
							// error text are empty. If just one of them is empty, the pair is
							// kept.
							if (string.IsNullOrEmpty(errorKey) && string.IsNullOrEmpty(errorValue))
							{
								errorKey = null;
							}

                            // Parse optional
                            string sessionIndexString = string.Empty;
							string sessionId = string.Empty;
							// These defaults apply when the measurement has no BaseUnitContext. In
							// that case the start time is the moment of reading.
							DateTime sessionStartTime = DateTime.Now;
							List<MeasurementValue> scaledValues = new List<MeasurementValue>();
							List<MeasurementValue> unscaledValues = new List<MeasurementValue>();
							List<Waveform> waveforms = new List<Waveform>();
							List<KeyValuePair<string, string>> settings = new List<KeyValuePair<string, string>>();
							Metadata metadata = new Metadata();
							Metadata debugMetadata = new Metadata();

							foreach (XmlNode subNode in measurementNode.ChildNodes)
							{
								if (subNode.Name.Equals("Items"))
								{
									foreach (XmlNode item in subNode.ChildNodes)
									{
										foreach (XmlNode valueNode in item.ChildNodes)
										{
											if (valueNode.Name.Equals("ScaledValue"))
											{
												scaledValues.Add(ParseValue(item, valueNode, version));
											}
											else if (valueNode.Name.Equals("UnscaledValue"))
											{
												unscaledValues.Add(ParseValue(item, valueNode, version));
											}
											else if (valueNode.Name.Equals("Waveform"))
											{
												float sampleRate = XmlConvert.ToSingle(valueNode.Attributes["sampleRate"].InnerText);
												float timeOrigin = 0;
												WaveformTimeInfo timeInfo = null;

												if (version >= 2)
												{
													timeOrigin = XmlConvert.ToSingle(valueNode.Attributes["timeOrigin"].InnerText);
												}

												string unit = valueNode.Attributes["unit"].InnerText;
												XmlElement timeInfoNode = valueNode["TimeInfo"];

												if (timeInfoNode != null)
												{
													timeInfo = new WaveformTimeInfo(XmlConvert.ToSingle(timeInfoNode.Attributes["startOffset"].InnerText),
														XmlConvert.ToSingle(timeInfoNode.Attributes["stopOffset"].InnerText),
														XmlConvert.ToSingle(timeInfoNode.Attributes["resolution"].InnerText),
														XmlConvert.ToUInt32(timeInfoNode.Attributes["digits"].InnerText));
												}

												string key = item.Attributes["key"].InnerText;
												string name = item.Attributes["name"].InnerText;

												// Every 4 bytes hold one float, read in machine byte
												// order by BitConverter. If the byte count is not a
												// multiple of 4, the 1 to 3 trailing bytes are
												// ignored by the loop condition below.
												byte[] data = Convert.FromBase64String(valueNode["Samples"].InnerText);
												float[] xSamples = new float[data.Length / 4];
												float[] ySamples = new float[data.Length / 4];

												float bytesPerSecond = sampleRate * 4;
												// R1 rate keys keep time in seconds, and all other
												// keys use milliseconds.
												float timeUnitsPerSecond = (Session.R1MeasurementParser.IsR1Rate(key) ? 1 : 1000);

												//pixel-by-pixel algorithm: let's have one "Sample" per point
												float startOffset = timeInfo?.StartOffset ?? 0f;
												if (Session.R1MeasurementParser.IsR1Rate(key))
												{
													startOffset = -1; // negative - trigger to update waveform Xaxis
												}
												else
												{
													// The file's start offset is multiplied by 1000 only
													// when the rate is above 1 sample per second. At a
													// rate of 1 or below, it is used unscaled.
													if (sampleRate > 1) //this is for >1fps
													{
														startOffset *= 1000f;
													}
												}

												// factor * i equals the sample index divided by the
												// rate, in the chosen time unit. Example: rate 10
												// and a non-R1 key give factor 1000/40 = 25. The
												// bytes at i = 8 (sample 2) then get x = 200 minus
												// startOffset. With a start offset of 0.5 scaled to
												// 500, that gives x = -300. For R1 keys, startOffset
												// -1 adds 1 to every x.
												float factor = timeUnitsPerSecond / bytesPerSecond;
												for (int i = 0; i + 4 <= data.Length; i += 4)
												{
													int sampleIndex = i / 4;
													xSamples[sampleIndex] = factor * i - startOffset;
													ySamples[sampleIndex] = BitConverter.ToSingle(data, i);
												}

												// Digits come from the item's ScaledValue Value
												// element when it exists; otherwise they stay 0.
												int digits = 0;
												if (item["ScaledValue"]["Value"] != null)
												{
													digits = int.Parse(item["ScaledValue"]["Value"].Attributes["digits"].InnerText);
												}

												waveforms.Add(new Waveform(unit, key, name, sampleRate, xSamples, ySamples, digits, timeOrigin, timeInfo));
											}
										}
									}
								}
								else if (subNode.Name.Equals("Settings"))
								{
									foreach (XmlNode settingNode in subNode.ChildNodes)
									{
										// The setting value is the node value of the setting's
										// first child, which is its text content.
										settings.Add(new KeyValuePair<string, string>(settingNode.Attributes["name"].InnerText, settingNode.FirstChild.Value));
									}
								}
								else if (subNode.Name.Equals("BaseUnitContext"))
								{
									// BaseUnitContext supplies the session index, id and start
									// date for this measurement.
									sessionIndexString = subNode["SessionIndex"].InnerText;
									sessionId = subNode["SessionId"].InnerText;
									sessionStartTime = XmlConvert.ToDateTime(subNode["SessionStartDate"].InnerText, XmlDateTimeSerializationMode.Local);
								}
								else if (subNode.Name.Equals("Metadata"))
								{
									// If several Metadata children appear, each one replaces the
									// tree read before it.
									metadata = ReadMetadata(subNode, version);
								}
								else if (subNode.Name.Equals("DebugMetadata"))
								{
									debugMetadata = ReadMetadata(subNode, version);
								}
							}

							int sessionIndex;
							// A missing or non-numeric session index becomes "1". This way the
							// int.Parse calls below cannot fail on it, and the measurement context
							// receives the same text.
							if (!int.TryParse(sessionIndexString, out sessionIndex))
							{
								sessionIndexString = 1.ToString();
							}

							IMeasurement measurement;
							// Detectors whose key maps to R1 get an R1Measurement, with a sample
							// count taken from the first waveform's length, or 0 when there is
							// none. Every other instrument type gets an X2Measurement.
							if (InstrumentTypeHandler.GetInstrumentTypeFromDetectorKey(probeKey) 
								== InstrumentType.R1)
							{
								uint sampleCount = 0;
								var firstWave = waveforms.FirstOrDefault()?.XSamples;
								if (firstWave != null)
								{
									sampleCount = (uint)firstWave.Length;
								}

								measurement = new R1Measurement(id, int.Parse(sessionIndexString), type, dateTime, probeKey,
									probeName, new MeasurementContext(sessionId, sessionIndexString, sessionStartTime),
									scaledValues, unscaledValues, waveforms, metadata, settings, debugMetadata,
									new KeyValuePair<string, string>(errorKey, errorValue), tagged, comment, sampleCount);
							} 
							else
							{
								measurement = new X2Measurement(id, int.Parse(sessionIndexString), type, dateTime, probeKey,
									probeName, new MeasurementContext(sessionId, sessionIndexString, sessionStartTime),
									scaledValues, unscaledValues, waveforms, metadata, settings, debugMetadata,
									new KeyValuePair<string, string>(errorKey, errorValue), tagged, comment);
							}


							// Measurements are appended in document order.
							session.ReadMeasurements.Add(measurement);
						}
					}
					else if (topChildNode.Name.Equals("PanelLayouts"))
					{
						foreach (XmlNode panelLayoutNode in topChildNode.ChildNodes)
						{
							// The text of each child node becomes a key of the layout, in document
							// order.
							PanelLayout panelLayout = new PanelLayout()
							{
								ColumnsPerRow = XmlConvert.ToInt32(panelLayoutNode.Attributes["columnsPerRow"].InnerText),
								DetectorKey = panelLayoutNode.Attributes["probeKey"].InnerText,
								FontScale = XmlConvert.ToSingle(panelLayoutNode.Attributes["fontScale"].InnerText),
								Name = panelLayoutNode.Attributes["name"].InnerText,
							};

							foreach (XmlNode rowData in panelLayoutNode.ChildNodes)
							{
								panelLayout.Keys.Add(rowData.InnerText);
							}

							session.PanelLayouts.Add(panelLayout);
						}
					}
					else if (topChildNode.Name.Equals("DetectorIcons"))
					{
						foreach (XmlNode probeIconNode in topChildNode.ChildNodes)
						{
							// The icon bytes are the base64-decoded value of the node's first
							// child.
							Detector detector = new Detector() { Key = probeIconNode.Attributes["probeKey"].InnerText, Icon = Convert.FromBase64String(probeIconNode.FirstChild.Value) };
							session.AddDetectorIcon(detector);
						}
					}
				}
			}
		}

		/// <summary>
		/// Builds a metadata tree recursively, with one Metadata object per XML node and nesting
		/// that follows the XML. Version 0 files have no key attribute, so their keys are empty
		/// strings.
		/// </summary>
		private static Metadata ReadMetadata(XmlNode xmlNode, int version)
		{
			Metadata metaData = new Metadata()
			{
				Name = xmlNode.Attributes["name"].InnerText,
				Text = xmlNode.Attributes["text"].InnerText,
                Key = version == 0 ? "" : xmlNode.Attributes["key"].InnerText
			};

			foreach (var childNode in xmlNode.ChildNodes)
			{
				metaData.Data.Add(ReadMetadata((XmlNode)childNode, version));
			}

			return metaData;
		}

		/// <summary>
		/// Handle validation errors
		/// </summary>
		/// <param name="sender">sender</param>
		/// <param name="validationEventArgs">Errormessage of validator</param>
		private static void ValidationEventHandler(object sender, ValidationEventArgs validationEventArgs)
		{
			// Errors throw the same message used for an unknown version, which aborts Validate.
			// Warnings are only logged, and validation continues.
			switch (validationEventArgs.Severity)
			{
				case XmlSeverityType.Error:
					throw new XmlSchemaException("The file provided is in the wrong format.");

				case XmlSeverityType.Warning:
					RsVLogger.Log(validationEventArgs.Message, validationEventArgs.Exception);
					break;
			}
		}

		/// <summary>
		/// measurementItem is the Item element and item is its ScaledValue or UnscaledValue child.
		/// Without a Value element, both the value and the digits stay null. The invariant culture
		/// makes "1.5" parse the same way under any locale.
		/// </summary>
		private static MeasurementValue ParseValue(XmlNode measurementItem, XmlNode item, int version)
		{
			string key = measurementItem.Attributes["key"].InnerText;
			string name = measurementItem.Attributes["name"].InnerText;
			string unit = item.Attributes["unit"].InnerText;
			decimal? value = null;
			int? digits = null;
			if (item["Value"] != null)
			{
				value = decimal.Parse(item["Value"].InnerText, CultureInfo.InvariantCulture);
				digits = int.Parse(item["Value"].Attributes["digits"].InnerText);
			}

			string errorValue;
			// The error is taken from the Item element, not from the value node, so the scaled and
			// unscaled values of one item carry the same error.
			string errorKey = ExtractError(measurementItem, out errorValue);
			Metadata metaData = new Metadata();
			if (measurementItem["Metadata"] != null)
			{
				metaData = SessionReaders.ReadMetadata(measurementItem["Metadata"], version);
			}

			return new MeasurementValue(name, key, unit, value, digits, 
				new KeyValuePair<string, string>(errorKey, errorValue), metaData, false);
		}

		/// <summary>
		/// Returns the Error element's name attribute as the key and puts its text in errorValue.
		/// When there is no Error child, both are empty strings.
		/// </summary>
		private static string ExtractError(XmlNode measurementItem, out string errorValue)
		{
			string errorKey = string.Empty;
			errorValue = string.Empty;
			if (measurementItem["Error"] != null)
			{
				errorKey = measurementItem["Error"].Attributes["name"].Value;
				errorValue = measurementItem["Error"].InnerText;
			}

			return errorKey;
		}
	}
}
