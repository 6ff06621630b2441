/*
 * Decodes a type-1 data field into three crank events (spark off, spark on and injection end),
 * each a pulse number plus a wait time. It also reads the pulse period, two injector durations and
 * a map cell position, and derives RPM, duty cycle and degrees before top dead centre from them.
 * Every angle goes through MyECUDataTimingInfoFullPulse.fullPulseToBTDC with this record's
 * PulsePeriod, so the derived figures need a non-zero PulsePeriod. The ToString overload takes an
 * injector dead time, which it adds to each duration when placing the start of injection.
 */
using System;
using System.Text.RegularExpressions;
using System.Globalization;

namespace MyECULib {
    public class MyECUDataTimingInfo {
        public string source;
        public MyECUDataTimingInfoFullPulse SparkOff;
        public MyECUDataTimingInfoFullPulse SparkOn;
        public uint PulsePeriod;
        public uint InjDuration0; // Leading injector in us
        public uint InjDuration1; // Trailing injector in us
        public MyECUDataTimingInfoFullPulse InjAdvance;
        public byte MapIdx;
        public byte MapIdy;
        public byte fy;
        public byte fx;

        /// <summary>
        /// Copied from the static value when the record is created.
        /// </summary>
        public double DegPerPulse = MyECUSource.DegPerPulse;

        /// <summary>
        /// Anchored at both ends: 36 hex digits, 18 bytes. The two single-digit groups are the
        /// whole map indexes, and the last two bytes are their fractions.
        /// </summary>
        static Regex reg = new Regex("^([0-9A-F]{4})([0-9A-F]{2})([0-9A-F]{4})([0-9A-F]{2})([0-9A-F]{4})([0-9A-F]{4})([0-9A-F]{4})([0-9A-F]{4})([0-9A-F]{2})([0-9A-F])([0-9A-F])([0-9A-F]{2})([0-9A-F]{2})$");

        public MyECUDataTimingInfo(string line, string data) {
            source = line;

            Match m = reg.Match(data);
            if (m.Success) {
                
                string SparkOffTimeWait = m.Groups[1].ToString();
                string SparkOffPulse = m.Groups[2].ToString();
                SparkOff = new MyECUDataTimingInfoFullPulse(SparkOffTimeWait, SparkOffPulse);

                string SparkOnTimeWait = m.Groups[3].ToString();
                string SparkOnPulse = m.Groups[4].ToString();
                SparkOn = new MyECUDataTimingInfoFullPulse(SparkOnTimeWait, SparkOnPulse);

                PulsePeriod = MyECUData.hexToUInt(m.Groups[5].ToString());

                InjDuration0 = MyECUData.hexToUInt(m.Groups[6].ToString());
                InjDuration1 = MyECUData.hexToUInt(m.Groups[7].ToString());

                string InjTimeWait = m.Groups[8].ToString();
                string InjPulse = m.Groups[9].ToString();
                InjAdvance = new MyECUDataTimingInfoFullPulse(InjTimeWait, InjPulse);

                // MapIdy comes from the digit before MapIdx.
                MapIdy = byte.Parse(m.Groups[10].ToString(), NumberStyles.HexNumber);
                MapIdx = byte.Parse(m.Groups[11].ToString(), NumberStyles.HexNumber);
                fy = byte.Parse(m.Groups[12].ToString(), NumberStyles.HexNumber);
                fx = byte.Parse(m.Groups[13].ToString(), NumberStyles.HexNumber);
            }
        }


        /// <summary>
        /// The microseconds-per-degree figure uses integer division. For example, PulsesPer 24
        /// gives 720/24 = 30, and PulsePeriod 2500 gives 83. The injection angle printed is start
        /// minus end.
        /// </summary>
        public string ToString(uint DeadTime) {
            return "TimingInfo " + source +
                "\nRPM: " + RPM() +
                "\nPulsePeriod: " + PulsePeriod + " us between pulses (" + PulsePeriod / (720 / MyECUSource.PulsesPer) + " us per degree of rotation)" +
                "\nInjduration0: " + InjDuration0 + " us (" + Math.Round(InjStart0(DeadTime) - InjEnd(), 1) + "°), Duty Cycle: " + Math.Round(DutyCycle0(), 1) + "%" +
                "\nInjduration1: " + InjDuration1 + " us (" + Math.Round(InjStart1(DeadTime) - InjEnd(), 1) + "°), Duty Cycle: " + Math.Round(DutyCycle1(), 1) + "%" +
                "\nSoI0: " + Math.Round(InjStart0(DeadTime), 1) + " °BTDC" +
                "\nSoI1: " + Math.Round(InjStart1(DeadTime), 1) + " °BTDC" +
                "\nEoI: " + Math.Round(InjEnd(), 1) + " °BTDC" +
                "\nSparkOn: " + Math.Round(SpkChargeStart(), 1) + " °BTDC" +
                "\nSparkOff: " + Math.Round(SkpAdv(), 1) + " °BTDC" +
                "\nMap: (" + Math.Round(MapThr_x(), 1) + " , " + Math.Round(MapRpm_y(), 1) + ")" +
                "\n\n"
                ;
        }

        /// <summary>
        /// The fraction of one 720° cycle (PulsesPer pulses) that the injector is open. For
        /// example, 6000 us over 2500 * 24 = 60000 us gives 10%.
        /// </summary>
        public double DutyCycle0() {
            return (100.0 * InjDuration0) / (PulsePeriod * MyECUSource.PulsesPer);
        }

        public double DutyCycle1() {
            return (100.0 * InjDuration1) / (PulsePeriod * MyECUSource.PulsesPer);
        }

        /// <summary>
        /// 12499 is the stopped marker. Otherwise PulsesPer/2 pulses make one revolution, so 2500
        /// us * 12 = 30000 us gives 60000000 / 30000 = 2000 RPM, truncated.
        /// </summary>
        public uint RPM() {
            if (PulsePeriod == 12499) return 0; //special case - engine stopped.

            return 60000000 / (PulsePeriod * (MyECUSource.PulsesPer / 2));
        }

        public double SpkChargeStart() {
            return SparkOn.fullPulseToBTDC(this.PulsePeriod);
        }

        public double SkpAdv() {
            return SparkOff.fullPulseToBTDC(this.PulsePeriod);
        }

        public double InjEnd() {
            return InjAdvance.fullPulseToBTDC(this.PulsePeriod);
        }

        /// <summary>
        /// For example, with 2500 us per pulse and 30° per pulse, 5000 us gives 60°.
        /// </summary>
        public double usToDegrees(uint us) {
            return (double)us / PulsePeriod * DegPerPulse;
        }

        /// <summary>
        /// The start is the end angle plus the open time plus dead time, in degrees, and it is not
        /// wrapped at 720. A zero duration returns the end angle without adding dead time.
        /// </summary>
        public double InjStart0(uint DeadTime) {
            if (InjDuration0 == 0)
                return InjAdvance.fullPulseToBTDC(this.PulsePeriod);
            else
                return InjAdvance.fullPulseToBTDC(this.PulsePeriod) + usToDegrees(InjDuration0 + DeadTime);
        }

        public double InjStart1(uint DeadTime) {
            if (InjDuration1 == 0)
                return InjAdvance.fullPulseToBTDC(this.PulsePeriod);
            else
                return InjAdvance.fullPulseToBTDC(this.PulsePeriod) + usToDegrees(InjDuration1 + DeadTime);        
        }

        /// <summary>
        /// Adds the fraction byte over 256, so index 3 with fraction 0x80 gives 3.5.
        /// </summary>
        public double MapThr_x() {
            return MapIdx + (fx / 256.0);
        }

        public double MapRpm_y() {
            return MapIdy + (fy / 256.0);
        }
    }
}
