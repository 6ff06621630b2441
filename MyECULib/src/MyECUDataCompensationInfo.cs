/*
 * Decodes the data field of a type-3 line. It yields air pressure, barometric and cylinder-offset
 * scale factors, an injector duration, two O2 targets, and two packed words that each hold an O2
 * adjustment, an O2 index and a closed-loop flag, plus an optional ninth word with injector dead
 * time. The constructor reads the words in order and derives InjDuration1 from InjDuration0 and
 * CylinderOffSet instead of reading it. ToString builds a report that divides durations by
 * BaroAdjust and converts O2 targets through voltage2Lambda and lambda2AFR.
 */
using System;
using System.Text.RegularExpressions;

namespace MyECULib {
    public class MyECUDataCompensationInfo {
        public string source;
        public uint AirPressure;
        public double BaroAdjust;
        public double O2Adjust0;
        public uint O2Index0;
        public uint ClosedLoopActive0;
        public double O2Target0;
        public double O2Target1;
        public double CylinderOffSet;
        public uint InjDuration0;
        public uint InjDuration1;
        public double O2Adjust1;
        public uint O2Index1;
        public uint ClosedLoopActive1;
        public uint InjDeadTime;
        public bool InjDeadTimePresent;

        /// <summary>
        /// Bits 0-10 give the adjustment with 1024 meaning 1.0, bits 12-14 give the index, and the
        /// bits from 15 up give the flag; bit 11 is ignored. For example, 0x9400 gives 0x400/1024 =
        /// 1.0, index 9 &amp; 7 = 1, and active 1.
        /// </summary>
        static void unpackOverloadedInfo(uint data, ref double adjust, ref uint index, ref uint active) {
            adjust = (data & 2047);
            adjust = adjust / 1024.0;
            index = (data >> 12) & 0x7;
            active = data >> 15;
        }

        public override string ToString() {
            // The cylinder offset prints as percent above 100. For example, factor 1.05 gives
            // 105.0 - 100 = 5%.
            string ret ="CompensationInfo " + source +
                "\nAirP: " + AirPressure + " mBar" +
                "\nBaroAdj: " + Math.Round(BaroAdjust * 100, 1) + " %" +
                "\nO2Adj0: " + Math.Round(O2Adjust0 * 100, 1) + " %" +
                "\nO2Adj1: " + Math.Round(O2Adjust1 * 100, 1) + " %" +
                "\nCL0: " + ClosedLoopActive0 + ", O2[" + O2Index0 + "], " +
                    Math.Round(O2Target0, 2) + " V => Lambda: " + Math.Round(MyECUData.voltage2Lambda(O2Target0), 2) + " => AFR: " + Math.Round(MyECUData.lambda2AFR(MyECUData.voltage2Lambda(O2Target0)), 2) +
                "\nCL1: " + ClosedLoopActive1 + ", O2[" + O2Index1 + "], " +
                    Math.Round(O2Target1, 2) + " V => Lambda: " + Math.Round(MyECUData.voltage2Lambda(O2Target1), 2) + " => AFR: " + Math.Round(MyECUData.lambda2AFR(MyECUData.voltage2Lambda(O2Target1)), 2) +
                "\nMapInjDur0: " + Math.Round((InjDuration0 / BaroAdjust),0) + " us" +
                "\nMapInjDur1: " + Math.Round((InjDuration1 / BaroAdjust),0) + " us" +
                "\nCylinderOffset: " + (Math.Round((CylinderOffSet * 100), 1) - 100) + "%" +
                "\nInjDur0: " + InjDuration0 + " us";
            // The adjusted duration is appended only when the raw adjustment is not exactly 1024.
            if (O2Adjust0 != 1)
                ret += "  =>  " + Math.Round(InjDuration0 * O2Adjust0, 0) + " us incl O2Adj";
            ret += "\n";
            // When dead time is present it is printed under both duration lines.
            if(InjDeadTimePresent)
                ret += "InjDeadTime: " + InjDeadTime + " us\n";
            ret += "InjDur1: " + InjDuration1 + " us";
            if (O2Adjust1 != 1)
                ret += "  =>  " + Math.Round(InjDuration1 * O2Adjust1, 0) + " us incl O2Adj";
            ret += "\n";
            if (InjDeadTimePresent)
                ret += "InjDeadTime: " + InjDeadTime + " us\n";
            ret += "\n";

            return ret;
        }

        /// <summary>
        /// The pattern is anchored only at the end, so the match starts at the earliest position
        /// that leaves 32 or 36 hex digits. When 36 or more are available, the last 36 are read and
        /// the ninth word is present.
        /// </summary>
        static Regex reg = new Regex("([0-9A-F]{4})([0-9A-F]{4})([0-9A-F]{4})([0-9A-F]{4})([0-9A-F]{4})([0-9A-F]{4})([0-9A-F]{4})([0-9A-F]{4})([0-9A-F]{4})?$");

        public MyECUDataCompensationInfo(string line, string data) {
            source = line;

            Match m = reg.Match(data);
            if (m.Success) {
                AirPressure = MyECUData.hexToUInt(m.Groups[1].ToString());

                // 16384 means a factor of 1.0.
                this.BaroAdjust = (MyECUData.hexToUInt(m.Groups[2].ToString()) / 16384.0);

                // Group 3 is the first packed word. Group 8 holds the second one.
                unpackOverloadedInfo(MyECUData.hexToUInt(m.Groups[3].ToString()), ref O2Adjust0, ref O2Index0, ref ClosedLoopActive0);

                // Targets are decoded signed and converted by magnitude.
                this.O2Target0 = MyECUData.valueToVolt(MyECUData.hexToInt(m.Groups[4].ToString()), MyECUData.voltages.Volt5);
                this.O2Target1 = MyECUData.valueToVolt(MyECUData.hexToInt(m.Groups[5].ToString()), MyECUData.voltages.Volt5);

                // 1024 means 1.0. For example, 1075 gives 1.0498046875.
                this.CylinderOffSet = (MyECUData.hexToUInt(m.Groups[6].ToString()) / 1024.0);

                this.InjDuration0 = MyECUData.hexToUInt(m.Groups[7].ToString());
                // Truncated to a whole microsecond. For example, 2000 * 1.0498046875 = 2099.6,
                // stored as 2099.
                this.InjDuration1 = (uint)(this.InjDuration0 * this.CylinderOffSet);

                unpackOverloadedInfo(MyECUData.hexToUInt(m.Groups[8].ToString()), ref O2Adjust1, ref O2Index1, ref this.ClosedLoopActive1);

                // The optional group yields an empty string when the ninth word is absent.
                string deadTime = m.Groups[9].ToString();
                if (deadTime.Length > 0) {
                    InjDeadTime = MyECUData.hexToUInt(m.Groups[9].ToString());
                    InjDeadTimePresent = true;
                } else {
                    InjDeadTimePresent = false;
                    InjDeadTime = 0;
                }
            }
        }
    }
}
