namespace SFP_GUI.app_code.SFPConnection
{
    using System;
    using System.Windows.Controls;
    using FenlaTo.ErrorProvider;
    using SFP_GUI.app_code.SFPWrapper;

    /// <summary>
    /// Wraps SFPWrapper and logs failed connect, disconnect and port calls to lb_MainWindow, which
    /// must be assigned for those messages to appear.
    /// </summary>
    internal class ConnectionManager
    {
        #region Attributes, events, delegates
        public SFP_GUI.app_code.SFPWrapper.SFPWrapper wrapper;
        private byte tempValue;
        private byte[] ReadBuff = new byte[32];
        private byte slaveAddress = 0xA2;
        public ErrorProvider ConErr;
        public ListBox lb_MainWindow;
        #endregion

        public ConnectionManager()
        {
            wrapper = new app_code.SFPWrapper.SFPWrapper();
            ConErr = new ErrorProvider(0);
        }

        //Slave address of SFP module to communicate with. One Host can comunicate only with one SFP module for example .A0 in decimal is 160. Forexample, if you want to access à0 1A you have to enter A0 1A to wrapper.
        public byte SlaveAddress
        {
            get
            {
                return slaveAddress;
            }
            set
            {
                slaveAddress = value;
            }
        }

        /// <summary>
        /// Inquires about the validity of the usbPort.
        /// </summary>
        /// <param name="instance">USBPort instance.</param>
        /// <returns>Returns true/false if the instance is valid/invalid.</returns>
        public bool IsConnected(ushort instance)
        {
            return wrapper.isConnected[instance];
        }
        /// <summary>
        /// Disconnects from a USBPort.
        /// </summary>
        /// <param name="instance">USBPort instance</param>
        /// <returns>Returns true/false depending on whether the disconnection was successful or not.</returns>
        public bool Disconnect(ushort instance)
        {
            if(wrapper.CloseUSBPort(instance)){
                return true;
            }
            else
            {
                ConErr.TempError = new Error{ errorSource = "Disconnect", caller = "Disconnect from SFP Host", error = ErrorList.Disconnect_Err };
                try
                {
                    // A null lb_MainWindow or a list box accessed from another thread makes this
                    // throw, and the empty catch drops the message while still returning false.
                    lb_MainWindow.Items.Insert(0, ConErr.CatchError());
                }
                catch {}
                return false;
            }

        }
        /// <summary>
        /// Connect to a USBPort.
        /// </summary>
        /// <param name="instance">USBPort instance</param>
        /// <returns>Returns true/false depending on whether the connection was successful or not.</returns>
        public bool Connect(ushort instance)
        {
            // An instance already marked open is closed first, so a second Connect reopens the
            // port rather than failing.
            if (IsConnected(instance))
            {
                Disconnect(instance);
            }
            if (wrapper.OpenUSBPort(instance) == MPResult.MPUSB_SUCCESS )
            {
                return true;
            }
            else
            {
                ConErr.TempError = new Error { errorSource = "Connect", caller = "Connect to SFP Host", error = ErrorList.Connect_Err };
                try
                {
                    lb_MainWindow.Items.Insert(0, ConErr.CatchError());
                }
                catch { }
                return false;
            }
        }
        /// <summary>
        /// Sets the state of the port ON or OFF.
        /// </summary>
        /// <param name="instance">USBPort instance</param>
        /// <param name="port">Port to set</param>
        /// <param name="value">Value of the port (1/0) to set</param>
        /// <returns>Returns true/false depending on whether the command was successful or not.</returns>
        public bool SetPort(ushort instance, int port, int value)
        {
            // The wrapper call runs before the connection check, so a command is sent even when
            // the port is not marked open. The failure is still logged when the call succeeds but
            // the port is not connected.
            if (wrapper.SetPort(instance, (byte)port, (byte)value) != MPResult.MPUSB_SUCCESS || !IsConnected(instance))
            {
                ConErr.TempError = new Error { errorSource = "SetPort", caller = "Set Port "+port, error = ErrorList.SetPort_Err };
                try
                {
                    lb_MainWindow.Items.Insert(0, ConErr.CatchError());
                }
                catch { }
                return false;
            }
            return true;
        }
        /// <summary>
        /// Gets the state of a given port.
        /// </summary>
        /// <param name="instance">USBPort instance</param>
        /// <param name="port">Port to get</param>
        /// <returns>Returns the port value (1/0)</returns>
        public int GetPort(ushort instance, int port)
        {
            // On failure -1 is returned, which callers can tell apart from the 0 and 1 port
            // states. The value comes through the shared tempValue field, so concurrent calls can
            // overwrite each other.
            if (wrapper.GetPort(instance, (byte)port, ref tempValue) != MPResult.MPUSB_SUCCESS || !IsConnected(instance))
            {
                ConErr.TempError = new Error { errorSource = "GetPort", caller = "Get Port " + port, error = ErrorList.GetPort_Err };
                try
                {
                    lb_MainWindow.Items.Insert(0, ConErr.CatchError());
                }
                catch { }
                return -1;
            }
            return tempValue;
        }
        /// <summary>
        /// Get the count of SFPHosts connected to PC
        /// </summary>
        /// <returns>Returns the SFPHost count</returns>
        public int GetDeviceCount()
        {
            return (int)wrapper.GetDeviceCount();
        }
        /// <summary>
        /// Pings the SFP host.
        /// </summary>
        /// <param name="instance">USBPort instance</param>
        /// <param name="PingInfo">Ping packet details will be saved into this FWInfo object.</param>
        /// <returns>Returns true/false depending on whether ping the command was successful or failed.</returns>
        public bool Ping(ushort instance, ref FWInfo PingInfo)
        {
            if (wrapper.Ping(instance, ref PingInfo) != MPResult.MPUSB_SUCCESS)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Sets the device ID of the SFP host.
        /// </summary>
        /// <param name="instance">USBPort instance</param>
        /// <param name="D_ID">Device ID</param>
        /// <returns>True/False depending on whether the change was successful or not</returns>
        public bool SetDeviceID(ushort instance, byte D_ID)
        {
            if (wrapper.SetDeviceID(instance, D_ID) != MPResult.MPUSB_SUCCESS)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Sets the state of the port ON or OFF.
        /// </summary>
        /// <param name="instance">USBPort instance</param>
        /// <param name="t_Port">Port to set</param>
        /// <param name="port_value">Value of the port (1/0) to set</param>
        /// <returns>Returns true/false depending on whether the command was successful or not.</returns>
        public bool SetPort(ushort instance, byte t_Port, byte port_value)
        {
            if (wrapper.SetPort(instance, t_Port, port_value) != MPResult.MPUSB_SUCCESS)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Gets the state of a given port.
        /// </summary>
        /// <param name="instance">USBPort instance</param>
        /// <param name="t_Port">Port to get</param>
        /// <returns>Returns true/false depending on whether the command was successful or not.</returns>
        public bool GetPort(ushort instance, byte t_Port, ref byte val)
        {
            if (wrapper.GetPort(instance, t_Port, ref val) != MPResult.MPUSB_SUCCESS)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// I2C configuration.
        /// </summary>
        /// <param name="instance">USBPort instance</param>
        /// <param name="R"></param>
        /// <returns>Returns true/false depending on whether the command was successful or not.</returns>
        public bool I2C_Config(ushort instance, ushort R)
        {
            
            if (wrapper.I2C_Config(instance, R) != MPResult.MPUSB_SUCCESS)
            {
                
                return false;
            }
            return true;
        }
        /// <summary>
        /// Current sensor.
        /// </summary>
        /// <param name="instance">USBPort instance</param>
        /// <param name="data"></param>
        /// <returns>Returns true/false depending on whether the command was successful or not.</returns>
        public bool GetCurrent_sens(ushort instance, ref double data)
        {
            //0-default address - getting value from potentiometer(current sensor)
            if (wrapper.GetCurrent_sens(instance,0, ref data) != MPResult.MPUSB_SUCCESS)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Reads the value of an ADC channel.
        /// </summary>
        /// <param name="instance">USBPort instance</param>
        /// <param name="ADCchannel">ADC to getState(0,1,2,3,...)</param>
        /// <param name="receive_buffer"></param>
        /// <returns>Returns true/false depending on whether the command was successful or not.</returns>
        public bool GetInADC(ushort instance, byte ADCchannel, ref byte receive_buffer)
        {
            if (wrapper.GetInADC(instance, ADCchannel, ref receive_buffer) != MPResult.MPUSB_SUCCESS)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Setting power value.
        /// </summary>
        /// <param name="instance">USBPort instance</param>
        /// <param name="rate"></param>
        /// <returns>Returns true/false depending on whether the command was successful or not </returns>
        public bool SetPower(ushort instance, byte rate)
        {
            if (wrapper.SetPower(instance, rate) != MPResult.MPUSB_SUCCESS)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Potentiometer VCC
        /// </summary>
        /// <param name="instance">USBPort instance</param>
        /// <param name="Data"></param>
        /// <returns>Returns true/false depending on whether the command was successful or not</returns>
        public bool Get_VCC(ushort instance, ref double Data)
        {
            if (wrapper.Get_VCC(instance, ref Data) != MPResult.MPUSB_SUCCESS)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Get temperature.
        /// </summary>
        /// <param name="instance">USBPort instance</param>
        /// <param name="Data"></param>
        /// <returns>Returns true/false depending on whether the command was successful or not</returns>
        public bool Get_temperature(ushort instance, ref double Data)
        {
            if (wrapper.Get_temperature(instance, ref Data) != MPResult.MPUSB_SUCCESS)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Reads the properties of the SFP module - modified for largest slave address.
        /// </summary>
        /// <param name="instance">USBPort instance</param>
        /// <param name="registerAdress">1-byte register address</param>
        /// <returns>Byte array containing response to read request</returns>
        public byte[] I2CRead_WithManySlaves(ushort instance,byte slaveAdd, byte DecAddr)
        {
            // ReadBuff is a shared field filled by the native read, so the returned clone keeps
            // each caller's result apart from later reads.
            if (wrapper.I2C_Read(instance, slaveAdd, DecAddr, ref ReadBuff) == MPResult.MPUSB_SUCCESS && IsConnected(instance))
            {
                return (byte[])ReadBuff.Clone();
            }
            // A failed read returns 32 zero bytes rather than null, which callers cannot tell
            // apart from a module that holds zeros.
            return new byte[32];
        }
        /// <summary>
        /// Writes properties to the SFP module.
        /// </summary>
        /// <param name="instance">USBPort instance</param>
        /// <param name="registerAdress">1-byte register address</param>
        /// <param name="registerValue">1-byte register address</param>
        /// <returns>Returns true/false depending on whether the command was successful or not.</returns>
        public bool I2CWrite(ushort instance, int registerAdress, int registerValue)
        {
            // This uses the slave address held in SlaveAddress, 0xA2 by default; the
            // WithManySlaves methods take the address per call.
            if (wrapper.I2C_write(instance, slaveAddress, (byte)registerAdress, (byte)registerValue) == MPResult.MPUSB_SUCCESS && IsConnected(instance))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Writes properties to the SFP module.
        /// </summary>
        /// <param name="instance">USBPort instance</param>
        /// <param name="registerAdress">1-byte register address</param>
        /// <param name="registerValue">1-byte register address</param>
        /// <returns>Returns true/false depending on whether the command was successful or not.</returns>
        public bool I2CWrite_WithManySlaves(ushort instance,byte slave, byte DecAddr, byte Data)
        {
            if (wrapper.I2C_write(instance, slave, DecAddr, Data) == MPResult.MPUSB_SUCCESS && IsConnected(instance))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Reads the properties of the SFP module.
        /// </summary>
        /// <param name="instance">USBPort instance</param>
        /// <param name="registerAdress">1-byte register address</param>
        /// <returns>Byte array containing response to read request</returns>
        public byte[] I2CRead(ushort instance, int registerAdress)
        {
            if (wrapper.I2C_Read(instance, slaveAddress, (byte)registerAdress, ref ReadBuff) == MPResult.MPUSB_SUCCESS 
                && IsConnected(instance))
            {
                return (byte[])ReadBuff.Clone();
            }
            return new byte[32];
        }
        /// <summary>
        /// General read.
        /// </summary>
        /// <param name="instance">USBPort instance</param>
        /// <param name="registerAdress">1-byte register address</param>
        /// <returns>Byte array containing response to read request</returns>
        public byte[] I2CRead(ushort instance, int registerAdress, ref byte[] ReadBfr)
        {
            ReadBfr = new byte[32];
            if (wrapper.I2C_Read(instance, slaveAddress, (byte)registerAdress, ref ReadBfr) == MPResult.MPUSB_SUCCESS
                && IsConnected(instance))
            {
                return (byte[])ReadBfr.Clone();
            }
            return new byte[32];
        }
    }
}
