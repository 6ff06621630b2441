/*
 * Abstract base for ECU line sources. Subclasses supply raw lines through getData, and GetECUdata
 * trims each line, copies it to an optional log file and parses it into a MyECUData. The class
 * also holds process-wide calibration statics, read once from the application settings and used by
 * every decoding class.
 */
using System;
using System.IO;

namespace MyECULib {
    public abstract class MyECUSource {
        public static uint PulsesPer = Properties.Settings.Default.PulsesPer;
        public static uint CylOffs = Properties.Settings.Default.CylOffs;
        public static uint TDCPulse = Properties.Settings.Default.TDCpulse;

        public static double LC1zero = Properties.Settings.Default.LC1zero;
        public static double LC1five = Properties.Settings.Default.LC1five;
        /// <summary>
        /// Lambda per volt. For example, LC1zero 0.5 and LC1five 1.5 give 0.2.
        /// </summary>
        public static double LC1lambdaMultiplier = (LC1five - LC1zero) / 5.0;
        public static double AFRmultiplier = Properties.Settings.Default.AFRmultiplier;

        /// <summary>
        /// The fixed divider resistor in ohms and the battery divider factor, used by valueToTemp
        /// and valueToVolt.
        /// </summary>
        public static int rfix = 1500;
        public static double vccmult = 5.7;

        /// <summary>
        /// Degrees per pulse over a 720° cycle. For example, 24 pulses give 30°.
        /// </summary>
        public static double DegPerPulse = 720.0 / PulsesPer;

        //SH Coefficients for Kelvin
        public static double[] SHCoeffs = { 0.001420572786078488, 0.0002304603277353994, 0.0000008685490657201142, 0.00000006374542662257185 };

        //Members
        private StreamWriter sw;
        public string ECUversionString = "MyECU";

        public abstract int Timeouts();
        public abstract bool Open();
        public abstract void DiscardBuffer();
        public abstract bool isOpen();
        public abstract string getData();

        /// <summary>
        /// Subclasses call this to close the log file before closing their own input.
        /// </summary>
        public virtual void Close() {
            if (sw != null) {
                sw.Close();  // Close stream
                sw = null;
            }
        }

        /// <summary>
        /// Replaces any log already open. On failure it returns false and leaves logging off.
        /// </summary>
        public bool setOutputFile(string filename) {
            if (sw != null) {
                sw.Close();
                sw = null;
            }
            try {
                sw = File.CreateText(filename);
                sw.NewLine = "\r\n"; //override default to be more readable.
                return true;
            } catch {
                return false;
            }
        }

        /// <summary>
        /// Every line, including an empty one from a timeout, is logged and parsed. Empty lines
        /// become Invalid records.
        /// </summary>
        public MyECUData GetECUdata() {
            string line = getData().Trim();

            if (sw != null) {
                sw.WriteLine(line);
            }

            return new MyECUData(line);
        }
    }
}
