/*
 * Replays a recorded log as a MyECUSource, returning one line per getData call after an optional
 * delay. Open has to succeed first, because isOpen and getData both use the reader it creates.
 * isOpen turns false at end of file, which ends the dispatcher loop.
 */
using System.IO;
using System.Threading;


namespace MyECULib {
    public class MyECUFile : MyECUSource {
        private string fileName;
        private int LineDelay;
        private StreamReader sr;

        public MyECUFile(string _fileName, int _LineDelay) {
            fileName = _fileName;
            LineDelay = _LineDelay;
        }

        public override bool isOpen() {
            if (sr.EndOfStream) {
                return false;
            } else {
                return true;
            }
        }

        public override void Close() {
            base.Close();
            sr.Close();
        }

        /// <summary>
        /// File reads never time out.
        /// </summary>
        public override int Timeouts() {
            return 0;
        }

        /// <summary>
        /// Returns false when the file cannot be opened, and the reader then stays null.
        /// </summary>
        public override bool Open() {
            try {
                sr = File.OpenText(fileName);
                return true;
            } catch {
                return false;
            }
        }

        public override void DiscardBuffer() {}

        /// <summary>
        /// LineDelay is in milliseconds (Thread.Sleep). At end of file it returns "", which parses
        /// as an Invalid record.
        /// </summary>
        public override string getData() {
            if (sr.EndOfStream) {
                return "";
            } else {
                if (LineDelay > 0) {
                    Thread.Sleep(LineDelay);
                }
                return sr.ReadLine();
            }
        }
    }
}
