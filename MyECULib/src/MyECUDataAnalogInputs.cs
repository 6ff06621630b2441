/*
 * Decodes the data field of a type-0 line into seven sensor readings, each a four-digit
 * little-endian word. Voltages go through MyECUData.hexToVolt, the two temperatures through the
 * thermistor conversion, and throttle stays a raw count. When the data field is not exactly 28 hex
 * digits, only `source` is set and every reading stays zero.
 */
using System;
using System.Text.RegularExpressions;

namespace MyECULib {
    public class MyECUDataAnalogInputs {
        public string source;
        public double WBO2Sensor0;
        public double OilTemp;
        public double AirTemp;
        public double AirPsensorVoltage;
        public uint Throttle;
        public double BatteryVolts;
        public double WBO2Sensor1;

        /// <summary>
        /// WBO2Sensor1 is not included in this text.
        /// </summary>
        public override string ToString() {
            return "SensorInfo " + source +
                "\nO2: " + Math.Round(WBO2Sensor0, 2) + " V" +
                "\nOilT: " + Math.Round(OilTemp, 1) + " °C" +
                "\nAirT: " + Math.Round(AirTemp, 1) + " °C" +
                "\nAirP: " + Math.Round(AirPsensorVoltage, 2) + " V" +
                "\nThr: " + Throttle +
                "\nBat: " + Math.Round(BatteryVolts, 1) + " V" +
                "\n\n"
                ;
        }

        /// <summary>
        /// Anchored at both ends: seven words, 28 hex digits, 14 bytes.
        /// </summary>
        static Regex reg = new Regex("^([0-9A-F]{4})([0-9A-F]{4})([0-9A-F]{4})([0-9A-F]{4})([0-9A-F]{4})([0-9A-F]{4})([0-9A-F]{4})$");

        public MyECUDataAnalogInputs(string line, string data) {
            source = line;

            Match m = reg.Match(data);
            if (m.Success) {
                WBO2Sensor0 = MyECUData.hexToVolt(m.Groups[1].ToString(), MyECUData.voltages.Volt5);
                // Temperatures use the unsigned decode and return degrees Celsius.
                OilTemp = MyECUData.hexToTemp(m.Groups[2].ToString());
                AirTemp = MyECUData.hexToTemp(m.Groups[3].ToString());
                AirPsensorVoltage = MyECUData.hexToVolt(m.Groups[4].ToString(), MyECUData.voltages.Volt5);
                Throttle = MyECUData.hexToUInt(m.Groups[5].ToString());
                // Battery uses Volt12, so the count is multiplied by the 5.7 divider factor.
                BatteryVolts = MyECUData.hexToVolt(m.Groups[6].ToString(), MyECUData.voltages.Volt12);
                WBO2Sensor1 = MyECUData.hexToVolt(m.Groups[7].ToString(), MyECUData.voltages.Volt5);
            }
        }
    }
}
