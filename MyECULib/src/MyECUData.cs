/*
 * Parses one text line from an ECU source into a typed record. A framed hex line has its checksum
 * checked and, by its type digit, is handed to the analog, timing, compensation or diagnostic
 * parser. A line starting with "~My" becomes version info. The static helpers decode
 * four-hex-digit little-endian words and turn raw ADC counts into volts, lambda, AFR and
 * thermistor temperature, using calibration statics from MyECUSource. After construction, `type`
 * names the one record field that was set; otherwise `type` stays Invalid and every record field
 * stays null.
 */
using System;
using System.Text.RegularExpressions;
using System.Globalization;

namespace MyECULib {
    public class MyECUData {
        //state information:  
        public types type;
        public enum types { Invalid, CompensationInfo, AnalogInputs, TimingInfo, DiagnosticInfo, VersionInfo };

        /// <summary>
        /// At most one of these five is non-null, and it is the one that `type` names.
        /// </summary>
        public MyECUDataCompensationInfo ci;
        public MyECUDataAnalogInputs ai;
        public MyECUDataTimingInfo ti;
        public MyECUDataDiagnosticInfo di;
        public MyECUDataVersionInfo vi;

        /// <summary>
        /// Volt12 readings are scaled by the external divider factor MyECUSource.vccmult.
        /// </summary>
        public enum voltages { Volt5, Volt12 };

        /// <summary>
        /// Linear map: 0 V gives LC1zero and 5 V gives LC1five. For example, with LC1zero 0.5 and
        /// LC1five 1.5, 2.5 V gives 0.5 + 2.5 * 0.2 = 1.0.
        /// </summary>
        public static double voltage2Lambda(double volt) {
            return ((volt * MyECUSource.LC1lambdaMultiplier) + MyECUSource.LC1zero);
        }

        public static double lambda2AFR(double lambda) {
            return lambda * MyECUSource.AFRmultiplier;
        }

        /// <summary>
        /// Reads exactly four hex digits with the low byte first, so "3412" is swapped to "1234"
        /// and gives 0x1234 = 4660. Any other length throws, and non-hex digits throw from
        /// uint.Parse.
        /// </summary>
        public static uint hexToUInt(string str) {
            if (str.Length != 4) throw new Exception("Wrong length");
            return uint.Parse(str.Substring(2, 2) + str.Substring(0, 2), NumberStyles.HexNumber);
        }

        /// <summary>
        /// Uses the same byte swap, but hex parsing into Int16 is two's complement, so "FFFF" gives
        /// -1 and "0080" gives -32768.
        /// </summary>
        public static Int16 hexToInt(string str) {
            if (str.Length != 4) throw new Exception("Wrong length");
            return Int16.Parse(str.Substring(2, 2) + str.Substring(0, 2), NumberStyles.HexNumber);
        }

        /// <summary>
        /// Decodes as signed, and valueToVolt then folds the sign away.
        /// </summary>
        public static double hexToVolt(string str, voltages volt) {
            return valueToVolt(hexToInt(str), volt);
        }

        /// <summary>
        /// Scales a 10-bit count at 5/1024 V per count after taking its magnitude. For example, 512
        /// gives 2.5 V, and with Volt12 it gives 2.5 * 5.7 = 14.25 V.
        /// </summary>
        public static double valueToVolt(int val, voltages volt) {
            if (val < 0) val = -val;
            switch (volt) { //rounding errors due to volt -> lambda -> AFR.. easier to show in AFR.
                case voltages.Volt5: return (0.0048828125 /*5.0 / 1024.0*/ * (val));
                case voltages.Volt12:
                    return (0.0048828125 /*5.0 / 1024.0*/ * (val) * MyECUSource.vccmult);
                default:
                    throw new Exception("Unhandled voltage");
            }
        }

        //first divide the voltage by the supply voltage (5v), to get the ratio, then insert the ratio in the following equation to give resistance;
        //Rt = 1500 / ((1/ratio) - 1)
        public static double hexToTemp(string str) {
            // Decodes unsigned, unlike hexToVolt, so the count is never negative here.
            return valueToTemp(hexToUInt(str));
        }

        /// <summary>
        /// Only counts giving a voltage strictly between 0 and 5 V yield a finite resistance and
        /// therefore a usable temperature.
        /// </summary>
        public static double valueToTemp(uint vbridge) {
            double inval = valueToVolt((int)vbridge, voltages.Volt5);
            // Divider with fixed resistor rfix: r = 1500 * V / (5 - V). For example, count 512
            // gives 2.5 V, which gives r = 1500 ohm.
            double r = inval / ((5.0 - inval) / MyECUSource.rfix);
            // Steinhart-Hart cubic in ln(r); the result is 1/T in kelvin, despite the variable
            // name.
            double kelvin = MyECUSource.SHCoeffs[0] + MyECUSource.SHCoeffs[1] * Math.Log(r)
                + MyECUSource.SHCoeffs[2] * Math.Pow(Math.Log(r), 2) + MyECUSource.SHCoeffs[3] * Math.Pow(Math.Log(r), 3);
            // Inverts to kelvin, then shifts to Celsius.
            double celcius = (1 / kelvin) - 273.15;
            return celcius;
        }

        //this is what the string should look like;
        // 0   = type of string
        // 1-2 = #bytes in data field
        // then the data field, followed by the checksum (sum of data bytes)

        public MyECUData(string line) {
            // Optional leading '=', one type character (0, 1, 3 or lowercase d), a two-digit byte
            // count, a greedy data field, then the last two hex digits as the checksum. For
            // example, "002112233" gives type 0, length 02, data 1122, checksum 33.
            string expression = "^=?([013d])([0-9A-F]{2})([0-9A-F]+)([0-9A-F]{2})$";
            Regex reg = new Regex(expression);
            Match m = reg.Match(line);
            if (m.Success) {
                string type = m.Groups[1].ToString();
                string len = m.Groups[2].ToString();
                string data = m.Groups[3].ToString();
                string checksum = m.Groups[4].ToString();

                // Two hex digits, so the byte count is 0 to 255.
                int bytes = Int16.Parse(len, NumberStyles.HexNumber);
                int checksumInt = Int16.Parse(checksum, NumberStyles.HexNumber);
                int typeI = Int16.Parse(type, NumberStyles.HexNumber);

                // The sum is kept modulo 256. For the example above, 0x11 + 0x22 = 0x33, which
                // matches.
                int calcSum = 0;
                // A data field whose length disagrees with the count is dropped silently, leaving
                // `type` Invalid.
                if (bytes * 2 == data.Length) {
                    for (int i = 0; i < bytes; i++) {
                        int aByte = Int16.Parse(data.Substring(i * 2, 2), NumberStyles.HexNumber);
                        calcSum = (calcSum + aByte) & 0xFF;             // Sum all bytes into single byte
                    }
                    // A checksum mismatch returns early with `type` Invalid.
                    if (calcSum == checksumInt) {
                        // The type digit was parsed as hex, so 'd' is 0x0D. A type digit with no
                        // case here also leaves `type` Invalid. Each sub-parser gets both the
                        // whole line, kept as `source`, and the data field, which it matches.
                        switch (typeI) {
                            case 0x00:  //analog inputs
                                ai = new MyECUDataAnalogInputs(line, data);
                                this.type = types.AnalogInputs;
                                break;

                            case 0x01:  //timing info
                                ti = new MyECUDataTimingInfo(line, data);
                                this.type = types.TimingInfo;
                                break;

                            case 0x03:  //comp info
                                ci = new MyECUDataCompensationInfo(line, data);
                                this.type = types.CompensationInfo;
                                break;

                            case 0x0D:  //diag info
                                di = new MyECUDataDiagnosticInfo(line, data);
                                this.type = types.DiagnosticInfo;
                                break;
                        }
                    } else return;
                }
            } else {
                // Tried only when the framed pattern fails. Group 1 keeps the text after the '~',
                // including the "My" prefix.
                expression = "^~(My.*)$";
                reg = new Regex(expression);
                m = reg.Match(line);
                if (m.Success) {
                    vi = new MyECUDataVersionInfo(line, m.Groups[1].ToString());
                    this.type = types.VersionInfo;
                }
            }
        }
    }
}
