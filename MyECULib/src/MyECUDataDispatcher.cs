/*
 * Runs a background thread that pulls parsed records from a MyECUSource and passes each to every
 * registered observer. When the loop ends, it tells every observer that the source has closed. The
 * observer list is shared between addObserver and the worker with no lock, so observers are added
 * before startup. stop only sets a flag that is checked between reads, so the loop ends after the
 * current GetECUdata returns.
 */
using System.Collections.Generic;
using System.Threading;

namespace MyECULib {
    public class MyECUDataDispatcher {
        private List<MyECUDataObserver> observers = new List<MyECUDataObserver>();
        public Thread readThread;
        public MyECUSource source;
        public bool quitting;

        public MyECUDataDispatcher(MyECUSource _source) {
            source = _source;
            // The thread is created here and started in startup. A Thread can be started once, so
            // startup is called once per dispatcher.
            readThread = new Thread(startProcessing);
        }

        /// <summary>
        /// Runs on the read thread in registration order, and passes on every record, including
        /// Invalid ones from empty or bad lines.
        /// </summary>
        private void dataRecieved(MyECUData data) {
            foreach (MyECUDataObserver observer in observers) {
                observer.MyECUSourceUpdate(data);
            }
        }

        private void dataClosed() { 
            foreach (MyECUDataObserver observer in observers) {
                observer.MyECUSourceClosed();
            }
        }

        public void addObserver(MyECUDataObserver observer) {
            observers.Add(observer);
        }

        public void startup() {
            readThread.Start(this);
        }

        public void stop() {
            quitting = true;
        }

        /// <summary>
        /// Exits when stop was called or the source reports closed (end of file, or a serial port
        /// dropped after an error). dataClosed then fires exactly once.
        /// </summary>
        protected void BlockingReadLine() {
            while (!quitting && source.isOpen()) {
                MyECUData data = source.GetECUdata();
                dataRecieved(data);
            }
            dataClosed();
        }

        /// <summary>
        /// The dispatcher arrives as the thread argument passed by startup.
        /// </summary>
        private static void startProcessing(object data) {
            MyECUDataDispatcher dispatcher = (MyECUDataDispatcher)data;
            dispatcher.BlockingReadLine();
        }
    }
}
