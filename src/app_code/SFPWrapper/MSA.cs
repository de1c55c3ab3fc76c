namespace SFP_GUI.app_code.SFPWrapper
{
    public struct FWInfo
    {
        public int FWDeviceID;
        public int FWRev;
        public string DateAndTime;
    }

    /// <summary>
    /// Numbered from 0 for failure; a partial transfer has its own value, 2.
    /// </summary>
    public enum MPResult : int
    {
        MPUSB_FAIL = 0x00,
        MPUSB_SUCCESS = 0x01,
        MPUSB_SUCCESS_LESS_DATA = 0x02,
    }
}
