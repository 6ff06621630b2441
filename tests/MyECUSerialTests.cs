/*
 * Talks to a real or emulated ECU port named by MYECU_PORT. It reads until four distinct record
 * types have been seen or 300 reads pass, keeping the latest source line per type. It then checks
 * that the raw log has one line per read and contains each kept line. A separate test checks that
 * a nonexistent device path fails to open.
 */
using System;
using System.Collections.Generic;
using System.IO;
using MyECULib;
using Xunit;

namespace Tests {
    public class MyECUSerialTests {
        [Fact]
        public void ReadsLiveRecordsFromTheECUPortAndLogsThem() {
            string port = Environment.GetEnvironmentVariable("MYECU_PORT");
            // Without the variable the test fails with this message rather than being skipped.
            Assert.True(port != null, "MYECU_PORT is not set: run the tests through stubs/ecu-serial.sh");
            string raw = Path.GetTempFileName();
            MyECUSerial serial = new MyECUSerial(port);
            Assert.True(serial.Open());
            serial.DiscardBuffer();
            Assert.True(serial.setOutputFile(raw));

            Dictionary<MyECUData.types, string> seen = new Dictionary<MyECUData.types, string>();
            int reads = 0;
            while (seen.Count < 4 && reads < 300) {
                MyECUData d = serial.GetECUdata();
                reads++;
                // Takes the source line from whichever of the four payloads is set. Version and
                // invalid reads have none, so they are counted in reads but never enter seen.
                string line = d.ai != null ? d.ai.source : d.ti != null ? d.ti.source : d.ci != null ? d.ci.source : d.di != null ? d.di.source : null;
                if (line != null) seen[d.type] = line;
            }
            serial.Close();

            Assert.Equal(4, seen.Count);
            Assert.False(serial.isOpen());
            string[] logged = File.ReadAllLines(raw);
            // Every GetECUdata call, whatever it decoded to, must add exactly one line to the raw
            // log.
            Assert.Equal(reads, logged.Length);
            // Each kept source line must appear somewhere in the log; the first set is the
            // superset.
            Assert.Subset(new HashSet<string>(logged), new HashSet<string>(seen.Values));
        }

        [Fact]
        public void MissingPortDoesNotOpen() {
            Assert.False(new MyECUSerial("/dev/no-such-ecu-port").Open());
        }
    }
}
