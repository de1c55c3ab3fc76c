namespace SFP_GUI.app_code.SFPWrapper
{
    using System;
    using System.Runtime.InteropServices;
    using System.Threading;

    public enum MPResult: int
    {
        MPUSB_FAIL = 0x0,
        MPUSB_SUCCESS = 0x01,
        MPUSB_INVALID_PARAMETER = 0x02,
        MPUSB_ACCESS_DENIED = 0x03,
        MPUSB_TIMEOUT = 0x4,
        MPUSB_BUFFER_TOO_SMALL = 0x05,
        MPUSB_MISC = 0x06,
    }
    /// <summary>
    /// Firmware information structure that is used for the Ping function.
    /// This structure is populated after a successful Ping comamnd is issued
    /// to the SFP board.
    /// </summary>
    public class FWInfo
    {
        public byte FWDeviceID;
        public byte FWRev;
        public string DateAndTime;
    }
    /// <summary>
    /// Represents the SFPHost unmanaged dll importer and wrapper.
    /// </summary>
    public class SFPWrapper
    {
        public bool[] isConnected;
        /// <summary>
        /// deviceCount is the count from the last query; isConnected is resized only
        /// when the count differs.
        /// </summary>
        private uint deviceCount; 
        #region DLL Import Attributes
        //This function is called to open USB port to access the SFP Host for all communications.
        [DllImport("DLL/ML4024 Host.dll", EntryPoint = "OpenUSBPort")]
        private static extern MPResult apiOpenUSBPort(UInt16 Instance);

        //This function is called to Close the USB port.
        [DllImport("DLL/ML4024 Host.dll", EntryPoint = "CloseUSBPort")]
        private static extern bool apiCloseUSBPort(UInt16 Instance);

        //This function is called to check if Port is open or not.
        [DllImport("DLL/ML4024 Host.dll", EntryPoint = "Ping")]
        private static extern MPResult apiPing(UInt16 Instance, byte[] inBuff);

        //This function is called to get connected SFP boards count.
        [DllImport("DLL/ML4024 Host.dll", EntryPoint = "GetDeviceCount")]
        private static extern UInt32 apiGetDeviceCount();

        //This function is called to write the devive ID parameter to the SFP board.
        [DllImport("DLL/ML4024 Host.dll", EntryPoint = "SetDeviceID")]
        private static extern MPResult apiSetDeviceID(UInt16 Instance, byte D_ID);

        //This function is called to set a single port to on or off.
        [DllImport("DLL/ML4024 Host.dll", EntryPoint = "SetPort")]
        private static extern MPResult apiSetPort(UInt16 Instance, byte t_Port, byte Val);

        //This function is called to read a single port value from the SFP board.
        [DllImport("DLL/ML4024 Host.dll", EntryPoint = "GetPort")]
        private static extern MPResult apiGetPort(UInt16 Instance, byte t_Port, ref byte inBuff);

        //This function is called to configure I2C.
        [DllImport("DLL/ML4024 Host.dll", EntryPoint = "I2C_Config")]
        private static extern MPResult apiI2C_Config(UInt16 Instance, UInt16 R);

        //This function is called to write SFP values in I2C.
        [DllImport("DLL/ML4024 Host.dll", EntryPoint = "I2C_Write")]
        private static extern MPResult apiI2C_Write(UInt16 Instance, byte SlaveAddress, byte[] DtBuff, byte Length, byte I2CStart, byte I2CStop);

        //This function is called for reading from SFP module in i2C.
        [DllImport("DLL/ML4024 Host.dll", EntryPoint = "I2C_Read")]
        private static extern MPResult apiI2C_Read(UInt16 Instance, byte SlaveAddress, byte Length, byte[] inBuff, byte I2CStart, byte I2CStop);

        //This function is called to get an ADC value.
        [DllImport("DLL/ML4024 Host.dll", EntryPoint = "GetIntADC")]
        private static extern MPResult apiGetIntADC(UInt16 Instance, byte ADCchannel, ref byte receive_buffer);

        //This function is called to set the power of InADC channel.
        [DllImport("DLL/ML4024 Host.dll", EntryPoint = "SetPower")]
        private static extern MPResult apiSetPower(UInt16 Instance, byte rate);

        //This is used to read the Current.
        [DllImport("DLL/ML4024 Host.dll", EntryPoint = "GetCurrent_sens")]
        private static extern MPResult apiGetCurrent_sens(UInt16 Instance, UInt16 Address, ref double Data);

        //This is used to find voltage.
        [DllImport("DLL/ML4024 Host.dll", EntryPoint = "Get_VCC")]
        private static extern MPResult apiGet_VCC(UInt16 Instance, ref double Data);

        //This is used to get temperature.
        [DllImport("DLL/ML4024 Host.dll", EntryPoint = "Get_temperature")]
        private static extern MPResult apiGet_temperature(UInt16 Instance, ref double Data);
        #endregion
        /// <summary>
        /// Constructor
        /// </summary>
        public SFPWrapper()
        {
            // Only instance 0 can be indexed until GetDeviceCount or OpenUSBPort grows this array.
            // I2C_write and I2C_Read throw IndexOutOfRangeException for any higher instance.
            isConnected = new bool[1];
        }
        /// <summary>
        /// Opens the USBPort with the specified instance.
        /// </summary>
        /// <param name="ClassInstance">USBPort instance to open.</param>
        /// <returns>Returns MPUSB_SUCCESS if function succeeds. Returns MPUSB_FAIL if function fails. Returns MPUSB_INVALID_PARAMETER if given parameter was incorrect.</returns>
        public MPResult OpenUSBPort(UInt16 ClassInstance)
        {
            MPResult ret = apiOpenUSBPort(ClassInstance);
            if (ret == MPResult.MPUSB_SUCCESS)
            {
                // An instance past the counted boards grows the array, so the open port is tracked.
                if (ClassInstance >= isConnected.Length)
                    Array.Resize(ref isConnected, ClassInstance + 1);
                isConnected[ClassInstance] = true;
            }
            return ret;
        }
        /// <summary>
        /// Closes the USBPort with the specified instance if it's open.
        /// </summary>
        /// <param name="ClassInstance">USBPort instance to close.</param>
        /// <returns>Returns true if the port was closed successfully. Else, returns false.</returns>
        public bool CloseUSBPort(UInt16 ClassInstance)
        {
            try
            {
                bool ret = apiCloseUSBPort(ClassInstance);
                // The connected flag is the inverse of the close result, so a failed close leaves
                // the port marked as connected.
                isConnected[ClassInstance] = !ret;
                if (!ret)
                    return false;
                else
                    return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// Gets count of connected SFPHost devices.
        /// </summary>
        /// <returns>Returns the count of the connected SFPHosts in the system.</returns>
        public uint GetDeviceCount()
        {
            try
            {
                uint ret = apiGetDeviceCount();
                if (ret != deviceCount)
                {
                    // When the device count grows, isConnected grows with it. Open ports stay
                    // recorded as connected, and the array never shrinks, so an instance that was
                    // open can still be checked and closed.
                    Array.Resize(ref isConnected, (int)Math.Max(ret, (uint)isConnected.Length));
                    deviceCount = ret;
                }
                return ret;
            }
            catch (Exception)
            {
                return 0;
            }
        }
        /// <summary>
        /// Sends Ping requests to SFP Host.
        /// This function fills FWInfo class given with PingInfo parameter sent to it.
        /// FWInfo must be initialized before.
        /// This function returns MPResult once done with the result code.
        /// </summary>
        /// <param name="ClassInstance">USBPort instance</param>
        /// <param name="PingInfo">FWInfo object address to store ping response information in</param>
        /// <returns>Returns the success/fail status of the ping function in the form of a MPResult</returns>
        public MPResult Ping(UInt16 ClassInstance, ref FWInfo PingInfo)
        {
            MPResult res = MPResult.MPUSB_FAIL;
            try
            {
                byte[] inBuff = new byte[20];
                // A null PingInfo throws here, and the ping is then reported as failed.
                res = apiPing(ClassInstance, inBuff);
                if (res == MPResult.MPUSB_SUCCESS)
                {
                    PingInfo.FWDeviceID = inBuff[0];
                    PingInfo.FWRev = inBuff[1];
                    // Bytes 2 through 19 are 18 characters, each byte mapped directly to a char.
                    // They replace whatever DateAndTime held, so each ping leaves just its date.
                    PingInfo.DateAndTime = "";
                    for (int i = 2; i <= 19; i++)
                    {
                        PingInfo.DateAndTime += ((char)inBuff[i]).ToString();
                    }
                }
            }
            catch
            {
                res = MPResult.MPUSB_FAIL;
            }
            return res;
        }
        /// <summary>
        /// This function sets the SFP host's device ID to the given value.
        /// This function returns MPResult once done with the result code.
        /// </summary>
        /// <param name="ClassInstance">USBPort instance</param>
        /// <param name="D_ID">Device ID to store to the SFP Host.</param>
        /// <returns>Returns the success/failure status of the function in the form of a MPResult</returns>
        public MPResult SetDeviceID(UInt16 ClassInstance, byte D_ID)
        {
            return apiSetDeviceID(ClassInstance, D_ID);
        }
        /// <summary>
        /// This function sets the on-off status of a port.
        /// This function returns MPResult once done with the result code.
        /// </summary>
        /// <param name="ClassInstance">USBPort instance</param>
        /// <param name="t_Port">Number of the port to set.</param>
        /// <param name="port_value">Value to set the port to.</param>
        /// <returns>Returns the success/failure status of the function in the form of a MPResult</returns>
        public MPResult SetPort(UInt16 ClassInstance, byte t_Port, byte port_value)
        {
            return apiSetPort(ClassInstance, t_Port, port_value);
        }
        /// <summary>
        /// This function reads the value of a given port.
        /// This function returns MPResult once done with the result code.
        /// </summary>
        /// <param name="ClassInstance">USBPort instance</param>
        /// <param name="t_Port">Number of the port to read.</param>
        /// <param name="val">Value of the port.</param>
        /// <returns>Returns the success/failure status of the function in the form of a MPResult</returns>
        public MPResult GetPort(UInt16 ClassInstance, byte t_Port, ref byte val)
        {
            return apiGetPort(ClassInstance, t_Port, ref val);
        }
        /// <summary>
        /// Configures the I2C protocol.
        /// This function returns MPResult once done with the result code.
        /// </summary>
        /// <param name="ClassInstance">USBPort instance</param>
        /// <param name="R">Value to configure in respect to the SFP datasheet.</param>
        /// <returns>Returns the success/failure status of the function in the form of a MPResult</returns>
        public MPResult I2C_Config(UInt16 ClassInstance, UInt16 R)
        {
            return apiI2C_Config(ClassInstance, R);
        }
        /// <summary>
        /// Writes a value to a SFP register through I2C.
        /// This function returns MPResult once done with the result code.
        /// </summary>
        /// <param name="ClassInstance">USBPort instance</param>
        /// <param name="SlaveAddress">Slave-Address value (1010000 / 1010001)</param>
        /// <param name="Register">The 8-bit register index to write the value to.</param>
        /// <param name="Val">The 8-bit to write into the register.</param>
        /// <returns>Returns the success/failure status of the function in the form of a MPResult</returns>
        public MPResult I2C_write(UInt16 ClassInstance, byte SlaveAddress, byte Register, byte Val)
        {
            // These calls return a failure without touching the device when the port was not
            // opened through OpenUSBPort.
            if (!isConnected[ClassInstance]) return MPResult.MPUSB_FAIL;
            byte[] buff = new byte[2] 
                {
                    Register,
                    Val
                };
            MPResult result = apiI2C_Write(ClassInstance, SlaveAddress, buff, (byte)buff.Length, 1, 1);
            // The 5 ms pause after each write and each read holds the caller's thread, so every
            // register access costs at least 5 ms on the UI thread if it is called from there.
            Thread.Sleep(5);
            return result;
        }
        /// <summary>
        /// Reads the value from a SFP Host port through I2C.
        /// This function returns MPResult once done with the result code.
        /// </summary>
        /// <param name="ClassInstance">USBPort instance</param>
        /// <param name="SlaveAddress">0x50/0x51</param>
        /// <param name="registerAddress">The 8-bit register to read the value from.</param>
        /// <param name="ReadBuff">Buffer that receives the bytes read.</param>
        /// <returns>Returns the success/failure status of the function in the form of a MPResult</returns>
        public MPResult I2C_Read(UInt16 ClassInstance, byte SlaveAddress,
            byte registerAddress, ref byte[] ReadBuff)
        {
            if (!isConnected[ClassInstance]) return MPResult.MPUSB_FAIL;
            byte[] buff = new byte[32];
            buff[0] = registerAddress;
            // A register read is a one-byte write of the register index with start set and stop
            // cleared, so the following read continues the same I2C transaction. A failed write
            // is returned as it is, without the read.
            MPResult written = apiI2C_Write(ClassInstance, SlaveAddress, buff, 1, 1, 0);
            if (written != MPResult.MPUSB_SUCCESS)
                return written;
            // The read length comes from the caller's buffer, so a 32-byte ReadBuff yields 32
            // bytes. A buffer longer than 255 bytes would wrap in the byte cast.
            MPResult result = apiI2C_Read(ClassInstance, SlaveAddress, (byte)ReadBuff.Length, ReadBuff, 1, 1);
            Thread.Sleep(5);
            return result;
        }
        /// <summary>
        /// Reads the value of an ADC channel.
        /// This function returns MPResult once done with the result code.
        /// </summary>
        /// <param name="ClassInstance">USBPort instance</param>
        /// <param name="ADCchannel">Number of the ADC to get the value from (0,1,2,3,...)</param>
        /// <returns>Returns the success/failure status of the function in the form of a MPResult</returns>
        public MPResult GetInADC(UInt16 ClassInstance, byte ADCchannel, ref byte receive_buffer)
        {
            return apiGetIntADC(ClassInstance, ADCchannel, ref receive_buffer);
        }
        /// <summary>
        /// Setting power value.
        /// This function returns MPResult once done with the result code.
        /// </summary>
        /// <param name="ClassInstance">USBPort instance</param>
        /// <param name="rate">Rate</param>
        /// <returns>Returns the success/failure status of the function in the form of a MPResult</returns>
        public MPResult SetPower(UInt16 ClassInstance, byte rate)
        {
            return apiSetPower(ClassInstance, rate);
        }
        /// <summary>
        /// Current sensor.
        /// This function returns MPResult once done with the result code.
        /// </summary>
        /// <param name="ClassInstance">USBPort instance</param>
        /// <param name="data"></param>
        /// <returns>Returns the success/failure status of the function in the form of a MPResult</returns>
        public MPResult GetCurrent_sens(UInt16 ClassInstance,UInt16 Address, ref double Data)
        {
            //0-default address - getting value from potentiometer(current sensor)
            return apiGetCurrent_sens(ClassInstance,Address, ref Data);
        }
        /// <summary>
        /// Potentiometer VCC
        /// This function returns MPResult once done with the result code.
        /// </summary>
        /// <param name="ClassInstance">USBPort instance</param>
        /// <param name="Data"></param>
        /// <returns>Returns the success/failure status of the function in the form of a MPResult</returns>
        public MPResult Get_VCC(ushort ClassInstance, ref double Data)
        {
            return apiGet_VCC(ClassInstance, ref Data);
        }
        /// <summary>
        /// Get temperature.
        /// This function returns MPResult once done with the result code.
        /// </summary>
        /// <param name="ClassInstance">USBPort instance</param>
        /// <param name="Data"></param>
        /// <returns>Returns the success/failure status of the function in the form of a MPResult</returns>
        public MPResult Get_temperature(ushort ClassInstance, ref double Data)
        {
            return apiGet_temperature(ClassInstance, ref Data);
        }
    }
}
