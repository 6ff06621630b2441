/*
 * Holds the version text from a "~My..." line. Both `source` and Version receive the text after
 * the '~'.
 */
using System;

namespace MyECULib {
    public class MyECUDataVersionInfo {
        public string source;
        public string Version;

        public override string ToString() {
            return "VersionInfo: " + Version + "\n\n";
        }
        public MyECUDataVersionInfo(string line, string data) {
            source = data;
            Version = data;
        }
    }
}
