/*
 * Holds one crank event as a pulse number plus a wait in microseconds after that pulse, parsed
 * from a little-endian word and one byte, and converts it to degrees before TDC for the current
 * pulse period.
 */
using System.Globalization;

namespace MyECULib {
    public class MyECUDataTimingInfoFullPulse {
        public uint TimeWait;
        public byte Pulse;

        public MyECUDataTimingInfoFullPulse(string _timeWait, string _Pulse) {
            TimeWait = MyECUData.hexToUInt(_timeWait);
            Pulse = byte.Parse(_Pulse, NumberStyles.HexNumber);
        }

        public double fullPulseToBTDC(uint PulsePeriod) {
            // For example, with TDCPulse 20, Pulse 18, TimeWait 1250, PulsePeriod 2500 and 30° per
            // pulse: 20 - 18.5 = 1.5 pulses, which gives 45°.
            double BTDC = (MyECUSource.TDCPulse - (Pulse + 1.0 * TimeWait / PulsePeriod)) * MyECUSource.DegPerPulse;
            // Adds one cycle at most, so a result can only be pulled up from the range -720 to 0.
            if (BTDC < 0.0) { //normalize to a full cycle.
                BTDC += 720;
            }
            return BTDC;
        }

        public override string ToString() {
            return ToPulseString() + " plus TimeWait of " + TimeWait + " us";
        }

        public string ToPulseString() {
            return "Pulse " + Pulse;
        }
    }
}
