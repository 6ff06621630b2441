/*
 * Reads carriage-return-terminated lines from a serial port at 38400 baud, 8N1, without handshake,
 * one line per getData call. A read that waits a full second without a line is counted as a
 * timeout and yields an empty string. I/O or invalid-operation errors close the port and null the
 * SerialPort object. isOpen is then false, and a later Open catches the failure and returns false.
 */
using System;
using System.IO;
using System.IO.Ports;
using System.Threading;


namespace MyECULib {
    public class MyECUSerial : MyECUSource {
        private string portName;
        private SerialPort serialPort;
        int timeouts;

        public MyECUSerial(string _portName) {
            portName = _portName;
            serialPort = new SerialPort(portName);
            serialPort.BaudRate = 38400;
            serialPort.DataBits = 8;
            serialPort.Parity = Parity.None;
            serialPort.StopBits = StopBits.One;
            serialPort.Handshake = Handshake.None;
            // ReadLine splits on '\r' alone.
            serialPort.NewLine = "\r";
            // In milliseconds, so each getData waits at most one second.
            serialPort.ReadTimeout = 1000;
        }

        static public string[] getPortNames() {
            return SerialPort.GetPortNames();
        }

        public override bool isOpen() {
            return serialPort != null && serialPort.IsOpen;
        }

        public override bool Open() {
            try {
                serialPort.Open();
                GC.SuppressFinalize(serialPort.BaseStream);
                return serialPort.IsOpen;
            } catch {
                return false;
            }
        }

        /// <summary>
        /// The base class closes any log file first. The port field ends up null whether or not the
        /// port closes cleanly, because of the finally block.
        /// </summary>
        public override void Close() {
            base.Close();
            if (serialPort != null) {
                try {
                    serialPort.Close();
                    serialPort = null;
                } catch {
                    Console.Error.WriteLine("Error closing serial port!?");
                } finally {
                    throwAwaySerialPort();
                }
            }
        }

        public override int Timeouts() {
            return timeouts;
        }

        public void throwAwaySerialPort() {
            try {
                serialPort = null;
            } catch {
                Console.Error.WriteLine("doh! Could not discard serialPort object!?");
            }
        }

        /// <summary>
        /// Needs an open port. It resets the timeout count and drops pending input twice over,
        /// first the driver buffer and then whatever ReadExisting still finds.
        /// </summary>
        public override void DiscardBuffer() {
            timeouts = 0;
            serialPort.DiscardInBuffer();
            serialPort.ReadExisting();
        }

        /// <summary>
        /// After a timeout it waits 15 ms before returning "". After an I/O or state error the port
        /// is closed, so the dispatcher loop stops on its next isOpen check.
        /// </summary>
        public override string getData() {
            try {
                return serialPort.ReadLine();
            } catch (TimeoutException) {
                timeouts++;
                Thread.Sleep(15);
                return "";
            } catch (InvalidOperationException) {
                //Discard the Serial Port
                Close();
                return "";
            } catch (IOException) {
                //Discard the Serial Port
                Close();
                return "";
            }
        }
    }
}
