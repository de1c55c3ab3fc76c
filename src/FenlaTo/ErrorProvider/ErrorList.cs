/*
 * Declares an error record pairing two text fields with an ErrorList code, plus a short-backed
 * enumeration of error codes numbered from 1.
 */
namespace FenlaTo.ErrorProvider
{
    public struct Error
    {
        public string errorSource;
        public string caller;
        public ErrorList error;
    }

    public enum ErrorList : short
    {
        GeneralError = 1,
        Connect_Err = 2,
        Disconnect_Err = 3,
        SetPort_Err = 4,
        GetPort_Err = 5,
        MDIO_W_Err = 6,
        MDIO_R_Err = 7,
        Err_2 = 8,
    }
     
}
