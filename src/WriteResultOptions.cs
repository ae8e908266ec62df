namespace B2CGraphClientCore
{
    public class WriteResultOptions
    {
        // Write the rows to the console as well
        public bool WriteConsole { get; set; }

        // Number of the last row written
        public int Number { get; set; }

        /// <summary>
        /// Number starts at 0, so the first row written gets 1.
        /// </summary>
        public WriteResultOptions(bool writeConsole)
        {
            WriteConsole = writeConsole;
        }
    }
}
