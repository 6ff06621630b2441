/*
 * Covers record decoding in MyECUData and replay through MyECUFile and MyECUDataDispatcher. Record
 * builds well-formed lines, so each decoder test controls only the data bytes. Corrupt lines must
 * decode as Invalid with no payload. A replay must deliver every line, invalid ones included, to
 * observers in file order, copy each raw line to the output file, and signal close exactly once,
 * whether the log runs out or stop is called. Also covered: a missing log failing to open, and the
 * byte order of hexToUInt.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using MyECULib;
using Xunit;

namespace Tests {
    public class MyECULibTests {
        // A record as the ECU sends it: type, byte count, data, then the sum of the data bytes modulo 256.
        static string Record(char type, string data) {
            // Worked example: Record('1', "FF02") has sum 0xFF + 0x02 = 0x101, so the checksum is
            // 0x01 and the line is "102FF0201". Data of odd length makes the last Substring throw
            // ArgumentOutOfRangeException.
            int sum = 0;
            for (int i = 0; i < data.Length; i += 2) sum += Convert.ToInt32(data.Substring(i, 2), 16);
            return type + (data.Length / 2).ToString("X2") + data + (sum & 0xFF).ToString("X2");
        }

        [Fact]
        public void AnalogInputsRecordIsDecoded() {
            // 512 counts, a throttle of 0x0123, -512 counts (folded), 512 on the battery divider, 256.
            MyECUData d = new MyECUData(Record('0', "0002" + "0002" + "0001" + "00FE" + "2301" + "0002" + "0001"));
            Assert.Equal(MyECUData.types.AnalogInputs, d.type);
            Assert.Equal(2.5, d.ai.WBO2Sensor0, 6);
            Assert.Equal(41.576, d.ai.OilTemp, 3); // thermistor at 1500 ohms
            Assert.True(d.ai.AirTemp > d.ai.OilTemp); // a lower reading is a warmer thermistor
            Assert.Equal(2.5, d.ai.AirPsensorVoltage, 6);
            Assert.Equal(0x123u, d.ai.Throttle);
            Assert.Equal(14.25, d.ai.BatteryVolts, 6);
            Assert.Equal(1.25, d.ai.WBO2Sensor1, 6);
            Assert.Contains("Bat: 14.2", d.ai.ToString());
        }

        [Fact]
        public void TimingRecordIsDecoded() {
            // Spark off at pulse 20 + half a period, on at pulse 18, period 1250 us, injector 2500 us and 0 us,
            // end of injection at pulse 30, map cell (5 + 0x40/256, 3 + 0x80/256).
            string data = "710214" + "000012" + "E204" + "C409" + "0000" + "00001E" + "35" + "8040";
            MyECUData d = new MyECUData(Record('1', data));
            Assert.Equal(MyECUData.types.TimingInfo, d.type);
            Assert.Equal(2000u, d.ti.RPM());
            Assert.Equal(22.5, d.ti.SkpAdv(), 6);
            Assert.Equal(60.0, d.ti.SpkChargeStart(), 6);
            Assert.Equal(600.0, d.ti.InjEnd(), 6); // (22 - 30) * 15 degrees, normalized into the cycle
            Assert.Equal(636.0, d.ti.InjStart0(500), 6);
            Assert.Equal(600.0, d.ti.InjStart1(500), 6);
            Assert.Equal(100.0 * 2500 / (1250 * 48), d.ti.DutyCycle0(), 6);
            Assert.Equal(5.25, d.ti.MapThr_x(), 6);
            Assert.Equal(3.5, d.ti.MapRpm_y(), 6);
            Assert.Contains("SoI0: 636 ", d.ti.ToString(500));

            // Only the four characters of the period field change; with the new period the decoder
            // must report RPM 0.
            MyECUData stopped = new MyECUData(Record('1', data.Replace("E204", "D330")));
            Assert.Equal(0u, stopped.ti.RPM());
        }

        [Fact]
        public void CompensationRecordIsDecodedWithAndWithoutDeadTime() {
            string data = "F503" + "0030" + "0094" + "0002" + "0001" + "0005" + "D007" + "0002";
            // The trailing "F401" is an optional dead-time field. Record recomputes count and sum,
            // so the line without it at 266 is also valid and must decode the other fields the
            // same way.
            MyECUData d = new MyECUData(Record('3', data + "F401"));
            Assert.Equal(MyECUData.types.CompensationInfo, d.type);
            MyECUDataCompensationInfo ci = d.ci;
            Assert.Equal(1013u, ci.AirPressure);
            Assert.Equal(0.75, ci.BaroAdjust, 6);
            Assert.Equal(new object[] { 1.0, 1u, 1u }, new object[] { ci.O2Adjust0, ci.O2Index0, ci.ClosedLoopActive0 });
            Assert.Equal(new object[] { 0.5, 0u, 0u }, new object[] { ci.O2Adjust1, ci.O2Index1, ci.ClosedLoopActive1 });
            Assert.Equal(2.5, ci.O2Target0, 6);
            Assert.Equal(1.25, ci.O2Target1, 6);
            // The expected value spells out the voltage-to-lambda mapping the decoder must follow.
            Assert.Equal(0.5 + 2.5 * (1.523 - 0.5) / 5.0, MyECUData.voltage2Lambda(ci.O2Target0), 6);
            Assert.Equal(14.7, MyECUData.lambda2AFR(1.0), 6);
            Assert.Equal(2000u, ci.InjDuration0);
            Assert.Equal(2500u, ci.InjDuration1); // times the cylinder offset 1.25
            Assert.True(ci.InjDeadTimePresent);
            Assert.Equal(500u, ci.InjDeadTime);
            Assert.Contains("InjDeadTime: 500 us", ci.ToString());

            MyECUDataCompensationInfo without = new MyECUData(Record('3', data)).ci;
            Assert.False(without.InjDeadTimePresent);
            Assert.Equal(0u, without.InjDeadTime);
            Assert.Equal(2000u, without.InjDuration0);
            Assert.DoesNotContain("InjDeadTime", without.ToString());
        }

        [Fact]
        public void DiagnosticRecordUnpacksSwappedNibblesAndWords() {
            MyECUData d = new MyECUData(Record('d', "E5697D1234" + "3412" + "0100" + "FFFF"));
            Assert.Equal(MyECUData.types.DiagnosticInfo, d.type);
            MyECUDataDiagnosticInfo di = d.di;
            Assert.Equal(new uint[] { 2, 3, 1, 2, 2, 1, 1, 2, 3, 1, 1, 3, 2, 1, 4, 3 },
                new uint[] { di.BadPulse, di.BadSyncs, di.Alert, di.res, di.Noise, di.Noise1, di.MissedPulse, di.InvSync,
                    di.InvInj0, di.InvInj1, di.InvSpk0, di.InvSpk1, di.xSpk0, di.xSpk1, di.xInj0, di.xInj1 });
            Assert.Equal(new uint[] { 0x1234, 1, 0xFFFF }, new uint[] { di.p0, di.p1, di.p2 });
            Assert.Contains("BadSyncs: 3", di.ToString());
        }

        [Fact]
        public void VersionLineIsRead() {
            MyECUData d = new MyECUData("~MyECU v2.1");
            Assert.Equal(MyECUData.types.VersionInfo, d.type);
            Assert.Equal("MyECU v2.1", d.vi.Version);
        }

        [Fact]
        public void CorruptLinesStayInvalid() {
            string good = Record('0', "0002000200010002230100020001");
            // The good line's bytes sum to 46 (0x2E), so a checksum of "00" is wrong.
            string badSum = good.Substring(0, good.Length - 2) + "00";
            // The good line carries 14 data bytes, so its count reads "0E"; "06" in its place must
            // be rejected.
            string badCount = "006" + good.Substring(3);
            string unknownType = "2" + good.Substring(1);
            // Every corrupt line, including an empty string, must decode as Invalid and leave ai
            // null.
            foreach (string line in new[] { badSum, badCount, unknownType, "", "garbage" }) {
                MyECUData d = new MyECUData(line);
                Assert.Equal(MyECUData.types.Invalid, d.type);
                Assert.Null(d.ai);
            }
        }

        /// <summary>
        /// Keeps every record delivered, in order, and counts close notifications so a double close
        /// would show.
        /// </summary>
        class Observer : MyECUDataObserver {
            public List<MyECUData> records = new List<MyECUData>();
            public int closed;
            public void MyECUSourceUpdate(MyECUData data) { records.Add(data); }
            public void MyECUSourceClosed() { closed++; }
        }

        [Fact]
        public void ReplayedLogReachesObserversInOrderThenClosesOnce() {
            // The "bad" line sits between good ones to show that invalid lines are still delivered
            // in place rather than dropped.
            string[] lines = { "~MyECU v2.1", Record('0', "0002000200010002230100020001"), "bad", Record('d', "E5697D1234" + "3412" + "0100" + "FFFF") };
            string log = Path.GetTempFileName(), raw = Path.GetTempFileName();
            // Lines end in CRLF; both the record types and the raw copy must come through without
            // the line ends.
            File.WriteAllText(log, string.Join("\r\n", lines) + "\r\n");
            MyECUFile file = new MyECUFile(log, 0);
            Assert.True(file.Open());
            // The raw output file must receive every line read, the invalid one included, matching
            // the input line for line.
            Assert.True(file.setOutputFile(raw));
            MyECUDataDispatcher dispatcher = new MyECUDataDispatcher(file);
            Observer observer = new Observer();
            dispatcher.addObserver(observer);
            dispatcher.startup();
            // The 5000 ms limit makes a hung reader fail the test instead of blocking it.
            Assert.True(dispatcher.readThread.Join(5000));
            file.Close();

            Assert.Equal(new[] { MyECUData.types.VersionInfo, MyECUData.types.AnalogInputs, MyECUData.types.Invalid, MyECUData.types.DiagnosticInfo },
                observer.records.Select(r => r.type).ToArray());
            Assert.Equal(1, observer.closed);
            Assert.Equal(lines, File.ReadAllLines(raw));
        }

        [Fact]
        public void StopEndsTheReaderBeforeTheEndOfALongReplay() {
            string log = Path.GetTempFileName();
            File.WriteAllLines(log, Enumerable.Repeat("~MyECU", 500));
            // At a 10 ms delay, 500 lines take at least 5000 ms, so stopping after 100 ms must cut
            // the replay short. The bound of 100 records leaves room for scheduling slack.
            MyECUFile file = new MyECUFile(log, 10);
            Assert.True(file.Open());
            MyECUDataDispatcher dispatcher = new MyECUDataDispatcher(file);
            Observer observer = new Observer();
            dispatcher.addObserver(observer);
            dispatcher.startup();
            Thread.Sleep(100);
            dispatcher.stop();
            Assert.True(dispatcher.readThread.Join(1000));
            Assert.InRange(observer.records.Count, 0, 100);
            // Stopping must still produce exactly one close notification.
            Assert.Equal(1, observer.closed);
            file.Close();
        }

        [Fact]
        public void MissingLogFileDoesNotOpen() {
            // A path inside a nonexistent directory makes Open return false instead of throwing.
            Assert.False(new MyECUFile(Path.Combine(Path.GetTempPath(), "no-such-dir", "none.log"), 0).Open());
        }

        [Fact]
        public void HexToUIntSwapsBytesAndRejectsWrongLength() {
            // The first hex byte is the low one, so "3412" reads as 0x1234. Assert.Throws requires
            // the exact type Exception for the 3-character input.
            Assert.Equal(0x1234u, MyECUData.hexToUInt("3412"));
            Assert.Throws<Exception>(() => MyECUData.hexToUInt("123"));
        }
    }
}
