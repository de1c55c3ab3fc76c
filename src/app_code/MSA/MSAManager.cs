/*
 * Binds a ConnectionManager to one adapter instance held in MSAUsbInstance, so most methods simply
 * forward to the connection and return its result. Above that it adds register helpers:
 * single-byte reads, 8- and 16-bit mask operations driven by BITS, two's-complement conversion,
 * and big-endian 16-bit reads scaled into temperature, voltage and current values. Port 3 is read,
 * modified and written back for the TX_DIS control and the module-presence check. Fields such as
 * tempInt, tempPort, tempReadBuff1 and data are scratch state reused across calls, so concurrent
 * calls on one instance overwrite each other's intermediate values.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows.Controls;
using SFP_GUI.app_code.SFPConnection;
using SFP_GUI.app_code.SFPWrapper;
using FenlaTo.ErrorProvider;

namespace SFP_GUI.app_code.MSA
{
    class MSAManager
    {
        public ConnectionManager cn;
        public ErrorProvider MSAErr;
        private StreamWriter sw;
        private int tempPort;
        public bool autolog;
        private int tempInt;
        public bool isTX_Dis = true;
        private byte[] tempReadBuff1 = new byte[32];
        /// <summary>
        /// Passed to nearly every connection call, so it must hold the intended adapter before
        /// Connect; it defaults to 0.
        /// </summary>
        public UInt16 MSAUsbInstance;
        private double data;
        private double vccdata;
        private double tempSense;

        /// <summary>
        /// The field keeps the writer object passed in; later reassigning the caller's variable
        /// does not reach it.
        /// </summary>
        public MSAManager( ref StreamWriter sw) 
        {
            this.cn = new ConnectionManager();
            this.MSAErr = new ErrorProvider(0);
            this.sw = sw;
        }
        public bool Connect()
        {
            return cn.Connect(this.MSAUsbInstance);
        }
        public bool Disconnect()
        {
            return cn.Disconnect(this.MSAUsbInstance);
        }
        public bool IsConnected()
        {
            // Any exception from the connection is reported as not connected, indistinguishable
            // from a normal false.
            try
            {
                return cn.IsConnected(this.MSAUsbInstance);
            }
            catch (Exception)
            {
                return false;
            }
        }
        public int GetDeviceCount()
        {
            return cn.GetDeviceCount();
        }

        public bool Ping(ref FWInfo PingInfo)
        {
            return cn.Ping(this.MSAUsbInstance, ref PingInfo);
        }

        public bool SetDeviceID(int D_ID)
        {
            return cn.SetDeviceID(this.MSAUsbInstance, (byte)D_ID);
        }
        public bool SetPort(byte t_Port, byte port_value)
        {
            return cn.SetPort(this.MSAUsbInstance, t_Port, port_value);
        }
        public bool GetPort(byte t_Port, ref byte val)
        {
            return cn.GetPort(this.MSAUsbInstance, t_Port, ref val);
        }

        public bool I2C_Config(UInt16 R) 
        {
            return cn.I2C_Config(this.MSAUsbInstance, R);
        }

        public bool GetInADC(byte ADCchannel, ref byte receive_buffer) 
        {
            return cn.GetInADC(this.MSAUsbInstance,ADCchannel,ref receive_buffer);
        }
        public bool SetPower(byte rate) 
        {
            return cn.SetPower(this.MSAUsbInstance, rate);
        }

        public double GetCurrent_sens() 
        {
            // A failed read returns -1, which callers cannot tell apart from a genuine reading of
            // -1.
            if (cn.GetCurrent_sens(this.MSAUsbInstance, ref data) == true)
            {
                return data;
            }
            else 
            {
                return -1;
            }
        }

        public double Get_VCC()
        {
            if (cn.Get_VCC(this.MSAUsbInstance, ref vccdata) == true)
            {
                return vccdata;
            }
            else
            {
                return -1;
            }
        }

        public double Get_temperature()
        {
            if (cn.Get_temperature(this.MSAUsbInstance,ref tempSense) == true)
            {
                return tempSense;
            }
            else
            {
                return -1;
            }
        }

        /// <summary>
        /// Reads a block starting at address and returns the byte at index as 0–255; an index past
        /// the returned array throws.
        /// </summary>
        public Int32 ReadAddress(int address,int index)
        {
           return ReadBuffer(cn.I2CRead(this.MSAUsbInstance,address),index);
        }
     
        public Int32 ReadAddresses(int address,int index, ref byte[] ReadBuff )
        {
            // The caller's variable is pointed at a fresh 32-byte array before the read, so the
            // array originally passed in is never written.
            ReadBuff = new byte[32];
            return ReadBuffer(cn.I2CRead(this.MSAUsbInstance, address, ref ReadBuff), index);
        }

        public byte[] I2CRead(int registerAdress)
        {
            return cn.I2CRead(this.MSAUsbInstance, registerAdress);
        }
        public bool I2CWrite(int registerAdress, int registerValue)
        {
           return cn.I2CWrite(this.MSAUsbInstance, registerAdress, registerValue);
        }

        /// <summary>
        /// Formats the byte as two hex digits and parses them back, so the result equals the byte
        /// value: 0xAF becomes "AF" and then 175.
        /// </summary>
        public Int32 ReadBuffer(byte[] tempReadBuff, int index )
        {
            return StringIntoValue(tempReadBuff[index].ToString("X2"));
        }

        public Int32 StringIntoValue(string textvalue)
        {
          return Int32.Parse(textvalue, NumberStyles.HexNumber);
        }

        /// <summary>
        /// The mask is cut to a byte, so BIT8 and above become 0 and leave val unchanged; SetBit16
        /// covers bits up to 15.
        /// </summary>
        public void SetBit(ref int val, BITS bitToSet)
        {
                val = val | (byte)bitToSet;
        }
        public void SetBit16(ref int val, BITS bitToSet)
        {
            val = val | (UInt16)bitToSet;
        }
        /// <summary>
        /// ~(byte)mask is an int with all upper bits set, so bits above 7 of val survive: 0x1FF
        /// cleared at BIT0 gives 0x1FE.
        /// </summary>
        public void ClearBit(ref int val, BITS bitToClr)
        {
                val = val & ~(byte)bitToClr;
        }
        public void ClearBit16(ref int val, BITS bitToClr)
        {
            val = val & ~(UInt16)bitToClr;
        }
        /// <summary>
        /// For BIT8 and above the byte mask is 0, and (val &amp; 0) == 0 holds, so the result is
        /// true for any val.
        /// </summary>
        public bool IsBitSet(int val, BITS bitToCheck)
        {
            if ((val & (byte)bitToCheck) == (byte)bitToCheck)
            {
                return true;
            }
            return false;
        }
        public bool IsBitSet16(int val, BITS bitToCheck)
        {
            if ((val & (UInt16)bitToCheck) == (UInt16)bitToCheck)
            {
                return true;
            }
            return false;
        }
        public byte[] I2CRead_WithManySlaves(byte slaveAdd, byte DecAddr)
        {
            return cn.I2CRead_WithManySlaves(this.MSAUsbInstance, slaveAdd, DecAddr);
           
        }
        /// <summary>
        /// Leading zeros are dropped: "1A" is 26, which gives "11010".
        /// </summary>
        public string hex2binary(string hexvalue)
        {
            return Convert.ToString(Convert.ToInt32(hexvalue, 16), 2);
        }

        /// <summary>
        /// Empty input returns false, and non-numeric text makes Convert.ToInt32 throw a
        /// FormatException; only decimal values 0–255 pass.
        /// </summary>
        public bool VerifyAddress(ref string textEntry)
        {
            int tempsrc = 0;
            if (textEntry.Length < 1)
            { 
                return false;
            }
            tempsrc = Convert.ToInt32(textEntry);
            if (tempsrc < 0 || tempsrc>255) 
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Keeps the leftmost characters when too long ("ABCDE" at 3 gives "ABC") and pads with '0'
        /// on the left when too short ("7" gives "007").
        /// </summary>
        public string ReturnStringWithSpecificLength(string str, int length)
        {
             if(str.Length > length)
             { 
                    str = str.Remove(length, (str.Length - length));
             }
            else if (str.Length < length)
             {
                 for (int i = str.Length; i < length ; i++)
                 {
                     str = str.Insert(0, "0");
                 }
             }
             return str;
        }

        /// <summary>
        /// Compares character codes, so anything outside '0'..'f' becomes '0', and Replace changes
        /// every occurrence of it: "1g2" becomes "102".
        /// </summary>
        public string HexString(string str)
        {
            for (int k = 0; k < str.Length; k++)
            {
                if (str[k] < '0' || str[k] > 'f')
                {
                    str = str.Replace(str[k], '0');
                }
            } 
          return str;
        }

        /// <summary>
        /// For 0xFE, ~254 + 1 is -254, the byte cast gives 2, and negating it returns -2; 0x80
        /// yields -128.
        /// </summary>
        public int Calculate2sComplement8(byte value)//compliment of the val
        {
            if ((value & 0x80) != 0)
            {
                return -(byte)(~value + 1);

            }
            return value;
        }
        /// <summary>
        /// For 0xFF00, ~65280 + 1 cast to UInt16 gives 256, so the result is -256.
        /// </summary>
        public int Calculate2sComplement16(UInt16 value)//compliment of the val
        {
            if ((value & 0x8000) != 0)
            {
                return -(UInt16)(~value + 1);

            }
            return value;
        }
        public bool IsModulePresent()
        {
            // A set bit 3 on port 3 means no module; a -1 read result also has bit 3 set and
            // therefore reports no module.
            tempPort = cn.GetPort(this.MSAUsbInstance,3);
            if(IsBitSet(tempPort, BITS.BIT3))
            {
                return false;
            }
            return true;
        }
        public bool TX_DIS(bool asserted)
        {
            // -1 marks a failed port read. Asserting sets bit 0, while deasserting masks with
            // 0xFE, which also clears bits above 7. isTX_Dis changes only after a successful
            // write.
            tempPort = cn.GetPort(this.MSAUsbInstance, 3);
            if (tempPort != -1)
            {
                if (asserted)
                {
                    tempPort |= 0x01;
                    if (cn.SetPort(this.MSAUsbInstance, 0x03, tempPort))
                    {
                        isTX_Dis = true;
                        return true;
                    }
                }
                else
                {
                    tempPort &= 0xFE;
                    if (cn.SetPort(this.MSAUsbInstance, 0x03, tempPort))
                    {
                        isTX_Dis = false;
                        return true;
                    }
                }
            }           
            return false;
        }
        public float TemperatureMeasurement()
        {
            // Signed 16-bit value in 1/256 units: 0x1980 is 6528, which gives 25.5.
            tempInt = ReadXBuffer(0x60, 2);
            return (float)Calculate2sComplement16((UInt16)tempInt) / 256;
        }
        public float OLTMeasurement()
        {
            tempInt = ReadXBuffer(0x6A, 2);
            return (float)Calculate2sComplement16((UInt16)tempInt) / 256;
        }
        public float TECcurMeasurement()
        {
            tempInt = ReadXBuffer(0x6C, 2);
            // Returned as the signed raw count, without scaling.
            return Calculate2sComplement16((UInt16)tempInt);
        }
        public UInt16 ReadXBuffer(int address, int length )
        {
            // The returned array replaces tempReadBuff1, and its first two bytes are combined
            // big-endian: [0x19, 0x80] gives 0x1980.
            tempReadBuff1 = cn.I2CRead(this.MSAUsbInstance, address);
            return (UInt16)((tempReadBuff1[0] << 8) | tempReadBuff1[1]);
        }
        public float SupplyVoltageMeasurements()
        {
            // Read as unsigned with 10000 counts per unit: 0x80E8 is 33000, which gives 3.3.
            tempInt = ReadXBuffer(0x62, 2);
            return ((float)(tempInt) / 10000);
        }
        public bool I2CWrite_WithManySlaves(byte slave, byte DecAddr, byte Data)
        {
            return cn.I2CWrite_WithManySlaves(this.MSAUsbInstance, slave, DecAddr, Data);
        }
        public void controlsChecks(int Address,BITS bit, bool isChboxChecked)
        {
            // Read-modify-write of the byte at Address; because SetBit and ClearBit mask through a
            // byte, only BIT0–BIT7 have any effect.
            tempInt = ReadAddress(Address, 0); 
            if (isChboxChecked)
            {
                SetBit(ref tempInt, bit);
                I2CWrite(Address, tempInt);
             }
            else
            {
                ClearBit(ref tempInt, bit);
                I2CWrite(Address, tempInt);
            }
        }
    }
}
