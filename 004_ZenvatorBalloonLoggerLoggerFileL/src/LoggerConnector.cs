/*
 * Wraps one shared serial port at 57600 baud, 8 data bits, no parity and one stop bit. Each
 * character the port receives is fed to an NMEA parser, and the port is closed once the parser
 * reports it is done. The constructor is private, so Create is the only way to get the instance,
 * and each call reconfigures it for a new port and parser. Cancel detaches the parser and closes
 * the port.
 */
using System;
using System.IO.Ports;
using System.Windows.Forms;
using NMEAParser = Zenvator.BalloonLogger.LoggerFileLib.NMEA.NMEAParser;

namespace Zenvator.BalloonLogger.LoggerFileLib
{
    public class LoggerConnector
    {
  
        private static LoggerConnector instance;

        private SerialPort port;
        private NMEAParser parser;

        private String comPort;

        private LoggerConnector()
        {
            port = new SerialPort();
            port.BaudRate = 57600;
            port.Parity = Parity.None;
            port.DataBits = 8;
            port.StopBits = StopBits.One;
            // SerialPort raises DataReceived on a thread-pool thread, so parsing runs off the UI
            // thread.
            port.DataReceived += new SerialDataReceivedEventHandler(port_DataReceived);
        }

        /// <summary>
        /// Reuses the one instance: the old port is closed before it is renamed and reopened. The
        /// parser is set before Open, so data arriving at once goes to it; Open throws if the port
        /// is unavailable.
        /// </summary>
        public static LoggerConnector Create(String portName, NMEAParser parser)
        {
            if (instance == null) instance = new LoggerConnector();
            
            instance.Close();
           
            instance.port.PortName = portName;
            instance.comPort = portName;

            instance.parser = parser;
            instance.Open();
            
            return instance;
        }

        public void Close()
        {
            // Errors from closing are swallowed, so Create and Cancel carry on even when the close
            // fails.
            if (port.IsOpen)
            {
                try
                {
                    port.Close();
                }
                catch (Exception)
                {

                }
            }
        }

        public void Cancel()
        {
            // The parser is cleared before closing, so a handler that is already running hits a
            // NullReferenceException and stops at once.
            parser = null;
            this.Close();
        }

        public bool Open()
        {
            port.Open();
            return port.IsOpen;
        }

        public bool isOpen()
        {
            return port.IsOpen;
        }

        public void Write(string cmd)
        {
            // WriteLine appends the port's NewLine, which is a line feed unless it has been
            // changed.
            port.WriteLine(cmd);
        }

        private void port_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            String received = port.ReadExisting();
            bool closePort = false;
            for (int i = 0; i < received.Length; i++)
            {
                try
                {
                    // Parse returns true when the port should close. The flag is OR-ed, so one
                    // true anywhere in the batch closes the port after every character has been
                    // passed on.
                    closePort |= parser.Parse(received[i]);
                }
                catch (NullReferenceException)
                {
                    // This is reached after Cancel has cleared the parser, and the rest of the
                    // batch is dropped.
                    return;
                }
            }

            if (closePort)
            {
                this.Close();
            }
        }
    }
}
