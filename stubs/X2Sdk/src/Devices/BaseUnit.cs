// Stand-in for the instrument SDK's X2Sdk.Devices.BaseUnit (the SDK is not served): a base unit
// that keeps its state in memory (identity, firmware, sensors and their settings, stored sessions
// and measurements, files) and sends the measurements it is handed through MeasurementReceived.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using X2Sdk.Connections;
using X2Sdk.Exceptions;
using X2Sdk.Interfaces;
using X2Sdk.Models;
using X2Sdk.Translators;

namespace X2Sdk.Devices
{
	public class BaseUnit
	{
		// A blank 1x1 PNG, the unit's icon.
		const string blankPng =
			"iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==";

		readonly object sync = new object();
		readonly List<Sensor> sensors = new List<Sensor>();
		readonly List<MeasurementSession> sessions = new List<MeasurementSession>();
		readonly Dictionary<string, Measurement> stored = new Dictionary<string, Measurement>();
		readonly Dictionary<string, string> openSessions = new Dictionary<string, string>();
		Measurement lastReceived;
		int nextId;

		public BaseUnit(DeviceIdentity identity, Firmware firmware)
		{
			Identity = identity;
			Firmware = firmware;
			Name = identity.Name + " – " + identity.SerialNumber;
			Connection = new BaseUnitConnection(this);
			Files["/meta/BaseUnit/apk.xml"] = Encoding.UTF8.GetBytes(MetaInfoTranslator.ApkXml(firmware));
			Files["/icons/BaseUnit.png"] = Convert.FromBase64String(blankPng);
		}

		public event Action<Measurement> MeasurementReceived;
		public event Action<Sensor> SensorConnected;
		public event Action<Sensor> SensorDisconnected;
		/// <summary>Raised when the connection ends, by Disconnect or from the unit's side.</summary>
		public event Action<BaseUnit> Disconnected;

		/// <summary>The unit's Bluetooth name, e.g. "X2 Base Unit – 1234".</summary>
		public string Name { get; set; }
		public string Address { get; set; }
		public DeviceIdentity Identity { get; }
		public Firmware Firmware { get; }
		/// <summary>The unit's files by path; what is written through Connection lands here.</summary>
		public ConcurrentDictionary<string, byte[]> Files { get; } = new ConcurrentDictionary<string, byte[]>();
		public bool IsConnected { get; private set; }
		public ISdkConnection Connection { get; }

		public ReadOnlyCollection<Sensor> Sensors
		{
			get { lock (sync) return sensors.ToList().AsReadOnly(); }
		}

		/// <summary>Key and name of each attached sensor.</summary>
		public Dictionary<string, string> UnitsKeyValue
		{
			get { lock (sync) return sensors.ToDictionary(x => x.Key, x => x.Name); }
		}

		/// <summary>
		/// A copy of the first attached sensor's settings (null without sensors); assigning a copy
		/// writes it to the sensor of its SensorKey.
		/// </summary>
		public SensorSettings SensorSettings
		{
			get { return Sensors.FirstOrDefault()?.Settings.Copy(); }
			set
			{
				CheckConnected();
				var sensor = Sensors.FirstOrDefault(x => x.Key == value.SensorKey);
				if (sensor == null)
				{
					throw new ArgumentException("No sensor " + value.SensorKey + " is attached.");
				}
				sensor.Settings = value.Copy();
			}
		}

		public ReadOnlyCollection<KeyValuePair<string, DateTime>> ReadSessionList()
		{
			CheckConnected();
			lock (sync)
			{
				return sessions.Select(x => new KeyValuePair<string, DateTime>(x.Id, x.StartDate)).ToList().AsReadOnly();
			}
		}

		/// <summary>The stored session of this id, or null.</summary>
		public MeasurementSession ReadSession(string sessionId)
		{
			CheckConnected();
			lock (sync)
			{
				var session = sessions.FirstOrDefault(x => x.Id == sessionId);
				return session?.Copy();
			}
		}

		public Measurement ReadMeasurement(string sessionId, string measurementId)
		{
			CheckConnected();
			lock (sync)
			{
				Measurement measurement;
				if (!stored.TryGetValue(sessionId + "/" + measurementId, out measurement))
				{
					throw new FileException("No measurement " + measurementId + " in session " + sessionId + ".");
				}
				return measurement;
			}
		}

		/// <summary>
		/// Stores the last measurement received in the open session of its sensor and sends the
		/// stored (Completed) measurement, under the id of the one it stores.
		/// </summary>
		public void StoreMeasurement()
		{
			CheckConnected();
			Measurement completed;
			lock (sync)
			{
				if (lastReceived == null)
				{
					throw new InvalidOperationException("There is no measurement to store.");
				}
				string sessionId;
				if (!openSessions.TryGetValue(lastReceived.SensorKey, out sessionId))
				{
					sessionId = "S" + ++nextId;
					openSessions[lastReceived.SensorKey] = sessionId;
				}
				completed = lastReceived.Copy();
				completed.State = MeasurementState.Completed;
				completed.SessionId = sessionId;
				completed.SessionStartDate = sessions.FirstOrDefault(x => x.Id == sessionId)?.StartDate ?? completed.DateTime;
				AddStoredMeasurement(completed);
			}
			MeasurementReceived?.Invoke(completed);
		}

		public void StartRecordSurvey()
		{
			CheckConnected();
			AttachedSurveySensor().SetState(SurveySensor.RecordState.Measuring);
		}

		public void StopRecordSurvey()
		{
			CheckConnected();
			AttachedSurveySensor().SetState(SurveySensor.RecordState.Idle);
		}

		public void ZeroAdjustSurvey()
		{
			CheckConnected();
			AttachedSurveySensor().SetZero(true);
		}

		public void ZeroResetSurvey()
		{
			CheckConnected();
			AttachedSurveySensor().SetZero(false);
		}

		/// <summary>
		/// A layout listing the items of the sensor's latest measurement.
		/// </summary>
		public SensorPanelLayout GetPanelLayout(string sensorKey)
		{
			CheckConnected();
			var sensor = Sensors.FirstOrDefault(x => x.Key == sensorKey);
			Measurement latest;
			lock (sync)
			{
				latest = stored.Values.Concat(new[] { lastReceived })
					.Where(x => x != null && x.SensorKey == sensorKey)
					.OrderBy(x => x.DateTime).LastOrDefault();
			}
			var layout = new SensorPanelLayout
			{
				Name = sensor?.Name ?? latest?.SensorName ?? sensorKey,
				SensorKey = sensorKey,
				ColumnsPerRow = 2,
				FontScale = 1
			};
			if (latest != null) layout.Keys.AddRange(latest.Items.Select(x => x.Key));
			return layout;
		}

		public void Disconnect()
		{
			lock (sync)
			{
				if (!IsConnected) return;
				IsConnected = false;
			}
			Disconnected?.Invoke(this);
		}

		// The device side, driven by tests and the viewer's start.

		/// <summary>Attaches a sensor and raises SensorConnected.</summary>
		public void ConnectSensor(Sensor sensor)
		{
			lock (sync)
			{
				sensors.RemoveAll(x => x.Key == sensor.Key);
				sensors.Add(sensor);
			}
			SensorConnected?.Invoke(sensor);
		}

		/// <summary>Hands the unit a live measurement; a connected unit sends it on.</summary>
		public void SendMeasurement(Measurement measurement)
		{
			lock (sync)
			{
				lastReceived = measurement;
			}
			if (IsConnected)
			{
				MeasurementReceived?.Invoke(measurement);
			}
		}

		/// <summary>
		/// Files a measurement in the stored session of its SessionId, creating the session.
		/// </summary>
		public void AddStoredMeasurement(Measurement measurement)
		{
			lock (sync)
			{
				var session = sessions.FirstOrDefault(x => x.Id == measurement.SessionId);
				if (session == null)
				{
					session = new MeasurementSession
					{
						Id = measurement.SessionId,
						StartDate = measurement.SessionStartDate == default(DateTime)
							? measurement.DateTime : measurement.SessionStartDate,
						SensorKey = measurement.SensorKey,
						SensorName = measurement.SensorName
					};
					sessions.Add(session);
				}
				session.Measurements.Add(measurement.Id);
				if (measurement.SessionIndex == 0) measurement.SessionIndex = session.Measurements.Count;
				if (measurement.DateTime > session.StopDate) session.StopDate = measurement.DateTime;
				stored[measurement.SessionId + "/" + measurement.Id] = measurement;
			}
		}

		internal void Open()
		{
			IsConnected = true;
		}

		internal void CheckConnected()
		{
			if (!IsConnected)
			{
				throw new FileException("Base unit " + Name + " is not connected.");
			}
		}

		SurveySensor AttachedSurveySensor()
		{
			var sensor = Sensors.OfType<SurveySensor>().FirstOrDefault();
			if (sensor == null)
			{
				throw new InvalidOperationException("No survey sensor is attached.");
			}
			return sensor;
		}
	}
}
