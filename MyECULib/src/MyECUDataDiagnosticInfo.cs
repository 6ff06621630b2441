/*
 * Decodes a type-0x0D data field into diagnostic counters. It reads ten single hex digits, each
 * either split into a low two-bit part and an upper part or used whole, followed by three
 * four-digit little-endian words. The digits are read in pairs with the second digit of each pair
 * taken first: Alert and res come from digit 2, BadPulse and BadSyncs from digit 1, xSpk0 from
 * digit 8 and xSpk1 from digit 7. When the pattern fails, only `source` is set.
 */
using System.Text.RegularExpressions;
using System.Globalization;

namespace MyECULib {
    public class MyECUDataDiagnosticInfo {
        public string source;
        public uint Alert;
        public uint res;
        public uint BadPulse;
        public uint BadSyncs;
        public uint MissedPulse;
        public uint InvSync;
        public uint Noise;
        public uint Noise1;
        public uint InvSpk0;
        public uint InvSpk1;
        public uint InvInj0;
        public uint InvInj1;
        public uint xSpk0;
        public uint xSpk1;
        public uint xInj0;
        public uint xInj1;
        public uint p0;
        public uint p1;
        public uint p2;

        static void unpackOverloadedInfo(uint data, ref double adjust, ref uint index, ref uint active) {
            adjust = (data & 2047);
            adjust = adjust / 1024.0 * 100.0;
            index = (data >> 12) & 0x7;
            active = data >> 15;
        }

        public override string ToString() {
            return "DiagnosticInfo " + source +
                   "\nAlert: " + Alert +
                   "\nres: " + res +
                   "\nBadPulse: " + BadPulse +
                   "\nBadSyncs: " + BadSyncs +
                   "\nMissedPulse: " + MissedPulse +
                   "\nInvSync: " + InvSync +
                   "\nNoise: " + Noise +
                   "\nNoise1: " + Noise1 +
                   "\nInvSpk0: " + InvSpk0 +
                   "\nInvSpk1: " + InvSpk1 +
                   "\nInvInj0: " + InvInj0 +
                   "\nInvInj1: " + InvInj1 +
                   "\nxSpk0: " + xSpk0 +
                   "\nxSpk1: " + xSpk1 +
                   "\nxInj0: " + xInj0 +
                   "\nxInj1: " + xInj1 +
                   "\np0: " + p0 +
                   "\np1: " + p1 +
                   "\np2: " + p2 + "\n\n";
        }

        /// <summary>
        /// Anchored only at the end, so the last 22 hex digits are used (ten single digits plus
        /// three words) and any leading digits are skipped.
        /// </summary>
        static Regex reg = new Regex("([0-9A-F])([0-9A-F])([0-9A-F])([0-9A-F])([0-9A-F])([0-9A-F])([0-9A-F])([0-9A-F])([0-9A-F])([0-9A-F])([0-9A-F]{4})([0-9A-F]{4})([0-9A-F]{4})$");

        public MyECUDataDiagnosticInfo(string line, string data) {
            source = line;

            Match m = reg.Match(data);
            if (m.Success) {
                // Bit 0 of digit 2 gives Alert, and bits 1-3 give res, which ranges from 0 to 7.
                Alert = uint.Parse(m.Groups[2].ToString(), NumberStyles.HexNumber) & 0x01;
                res = uint.Parse(m.Groups[2].ToString(), NumberStyles.HexNumber) >> 1;

                // The low two bits and the high two bits of one digit. For example, 'B' (1011)
                // gives BadPulse 3 and BadSyncs 2.
                BadPulse = uint.Parse(m.Groups[1].ToString(), NumberStyles.HexNumber) & 0x03;
                BadSyncs = uint.Parse(m.Groups[1].ToString(), NumberStyles.HexNumber) >> 2;

                MissedPulse = uint.Parse(m.Groups[4].ToString(), NumberStyles.HexNumber) & 0x03;
                InvSync = uint.Parse(m.Groups[4].ToString(), NumberStyles.HexNumber) >> 2;

                Noise = uint.Parse(m.Groups[3].ToString(), NumberStyles.HexNumber) & 0x03;
                Noise1 = uint.Parse(m.Groups[3].ToString(), NumberStyles.HexNumber) >> 2;

                InvSpk0 = uint.Parse(m.Groups[6].ToString(), NumberStyles.HexNumber) & 0x03;
                InvSpk1 = uint.Parse(m.Groups[6].ToString(), NumberStyles.HexNumber) >> 2;
                InvInj0 = uint.Parse(m.Groups[5].ToString(), NumberStyles.HexNumber) & 0x03;
                InvInj1 = uint.Parse(m.Groups[5].ToString(), NumberStyles.HexNumber) >> 2;
                // These four counters take a whole digit each, from 0 to 15, again with each pair
                // swapped.
                xSpk0 = uint.Parse(m.Groups[8].ToString(), NumberStyles.HexNumber);
                xSpk1 = uint.Parse(m.Groups[7].ToString(), NumberStyles.HexNumber);
                xInj0 = uint.Parse(m.Groups[10].ToString(), NumberStyles.HexNumber);
                xInj1 = uint.Parse(m.Groups[9].ToString(), NumberStyles.HexNumber);

                // The last three words use the same byte-swapped decode as the other parsers.
                p0 = MyECUData.hexToUInt(m.Groups[11].ToString());
                p1 = MyECUData.hexToUInt(m.Groups[12].ToString());
                p2 = MyECUData.hexToUInt(m.Groups[13].ToString());
            }
        }
    }
}
