namespace MyECULib
{
    // Any class that wishes to receive information about decoded data should 
    // implement this interface. 
    public interface MyECUDataObserver
    {
        void MyECUSourceUpdate(MyECUData data); // This method will be called when new data is received over the serial port.
        /// <summary>
        /// Signals that the data source has closed; no further updates should be expected.
        /// </summary>
        void MyECUSourceClosed();
    }
}
