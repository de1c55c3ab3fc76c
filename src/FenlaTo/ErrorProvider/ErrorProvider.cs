namespace FenlaTo.ErrorProvider
{
    /// <summary>
    /// Holds the last error of its owner in TempError and turns it into the line shown in the
    /// status list.
    /// </summary>
    public class ErrorProvider
    {
        public Error TempError;

        /// <summary>
        /// The number names the owner of the provider; every owner passes 0.
        /// </summary>
        public ErrorProvider(int owner)
        {
        }

        /// <summary>
        /// Names the error, its number, its source and its caller, e.g.
        /// "Connect_Err (2) in Connect: Connect to SFP Host".
        /// </summary>
        public string CatchError()
        {
            return TempError.error + " (" + (short)TempError.error + ") in " + TempError.errorSource + ": " + TempError.caller;
        }
    }
}
