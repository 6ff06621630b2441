/*
 * Handles three commands: listing serial port names, replaying a log file, or reading the ECU's
 * serial port. For the two reading modes it opens the source and registers itself as the
 * dispatcher's only observer. It then prints each record until the reader thread ends and closes
 * the source after that thread is joined. deadTime is shared state between record types: timing
 * lines are formatted with the dead time from the latest compensation record, so their output
 * depends on record order.
 */
using System;
using System.Threading;
using MyECULib;

namespace MyECUExample {
    /// <summary>
    /// Prints every record that the dispatcher hands on, from a replayed log or the ECU's serial port.
    /// </summary>
    class Program : MyECUDataObserver {
        /// <summary>
        /// Holds zero until the first compensation record arrives, so any timing line printed
        /// before that is formatted with a dead time of 0.
        /// </summary>
        private uint deadTime;
        private int records;
        private int invalid;

        /// <summary>
        /// Only the five listed types are printed and counted in records; every other type falls
        /// through to default.
        /// </summary>
        public void MyECUSourceUpdate(MyECUData data) {
            switch (data.type) {
                case MyECUData.types.AnalogInputs: Console.Write(data.ai); break;
                case MyECUData.types.TimingInfo: Console.Write(data.ti.ToString(deadTime)); break;
                case MyECUData.types.CompensationInfo:
                    deadTime = data.ci.InjDeadTime;
                    Console.Write(data.ci);
                    break;
                case MyECUData.types.DiagnosticInfo: Console.Write(data.di); break;
                case MyECUData.types.VersionInfo: Console.Write(data.vi); break;
                // Lines that decoded to no known type are counted separately and return before
                // records++, so each record adds to exactly one of the two tallies.
                default:
                    invalid++;
                    return;
            }
            records++;
        }

        /// <summary>
        /// Prints the summary once the source has closed; with a log of 3 good lines and 1 bad one
        /// it reads "3 records, 1 invalid lines".
        /// </summary>
        public void MyECUSourceClosed() {
            Console.WriteLine("Source closed: " + records + " records, " + invalid + " invalid lines");
        }

        /// <summary>
        /// Returns 0 after listing ports or after a completed read, and 1 on a usage error or when
        /// the source fails to open.
        /// </summary>
        static int Main(string[] args) {
            if (args.Length == 1 && args[0] == "ports") {
                foreach (string port in MyECUSerial.getPortNames()) {
                    Console.WriteLine(port);
                }
                return 0;
            }
            bool serial = args.Length >= 2 && args[0] == "serial";
            // Accepts only 2 or 3 arguments whose first is "serial" or "file". "file run.log 10"
            // passes, while "file" alone, four arguments, or "ports" with extra arguments print
            // the usage text.
            if (args.Length < 2 || args.Length > 3 || !(serial || args[0] == "file")) {
                Console.Error.WriteLine("Usage: MyECUExample file <log> [delayMs]");
                Console.Error.WriteLine("       MyECUExample serial <port> [rawlog]");
                Console.Error.WriteLine("       MyECUExample ports");
                return 1;
            }

            MyECUSource source;
            if (serial) {
                source = new MyECUSerial(args[1]);
            } else {
                // The optional third argument is the replay delay in milliseconds and defaults to
                // 0. int.Parse throws FormatException on text that is not a number, before the
                // file is opened.
                source = new MyECUFile(args[1], args.Length == 3 ? int.Parse(args[2]) : 0);
            }
            if (!source.Open()) {
                Console.Error.WriteLine("Could not open " + args[1]);
                return 1;
            }
            if (serial) {
                // Runs only for serial, after a successful Open and before the dispatcher starts
                // reading. A third serial argument names the raw log, which is set here so it is
                // in place before the first read.
                source.DiscardBuffer();
                if (args.Length == 3) {
                    source.setOutputFile(args[2]);
                }
            }

            MyECUDataDispatcher dispatcher = new MyECUDataDispatcher(source);
            // The observer is added before startup so it cannot miss records read at once.
            dispatcher.addObserver(new Program());
            dispatcher.startup();
            if (serial) {
                // Enter stops the reader; the port closing ends it too.
                Thread enter = new Thread(() => { Console.ReadLine(); dispatcher.stop(); });
                // As a background thread it does not keep the process alive when the port closes
                // while it is still blocked in Console.ReadLine.
                enter.IsBackground = true;
                enter.Start();
            }
            // Blocks until the reader ends. File mode has no stop path here, so a replay always
            // runs to the end of the log.
            dispatcher.readThread.Join();
            source.Close();
            if (serial) {
                // The timeout count is reported only for the serial port.
                Console.WriteLine("Timeouts: " + source.Timeouts());
            }
            return 0;
        }
    }
}
