/*
 * Runs MSAManager, built as MainWindow builds it, against the board behind its wrapper: board
 * counting, firmware ping, I2C reads and writes on slaves 0xA0 and 0xA2, port pins, control bits,
 * measurements and power. Each test gets its own manager from OpenBoard, except the last one,
 * which keeps a manager unopened to check the failing path. The expected board count is
 * ML4024_HOST_BOARDS, read as "1" when unset.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using SFP_GUI.app_code.MSA;
using SFP_GUI.app_code.SFPWrapper;
using Xunit;

namespace SFP_GUI.Tests
{
    /// <summary>
    /// The jobs through MSAManager, as MainWindow makes it, down to the board's stand-in.
    /// </summary>
    public class BoardTests
    {
        /// <summary>
        /// The manager as MainWindow makes it, with a log writer.
        /// </summary>
        private static MSAManager NewManager()
        {
            // StreamWriter.Null discards whatever the manager logs; the constructor takes the
            // writer by ref, so it must sit in a local first.
            StreamWriter sw = StreamWriter.Null;
            return new MSAManager(ref sw);
        }

        /// <summary>
        /// MainWindow's start: the boards are counted, then board 0 is opened as Connect opens it.
        /// </summary>
        private static MSAManager OpenBoard()
        {
            MSAManager msa = NewManager();
            msa.GetDeviceCount();
            // The port is opened on the wrapper reached through msa.cn, and the test stops here
            // unless it reports MPUSB_SUCCESS.
            Assert.Equal(MPResult.MPUSB_SUCCESS, msa.cn.wrapper.OpenUSBPort(0));
            return msa;
        }

        [Fact]
        public void InitializeCountsBoardsPushesIdAndPingsFirmwareInfo()
        {
            int boards = int.Parse(Environment.GetEnvironmentVariable("ML4024_HOST_BOARDS") ?? "1");
            Assert.Equal(boards, NewManager().GetDeviceCount());

            MSAManager msa = OpenBoard();
            FWInfo fwinfo = new FWInfo();
            // The device id pushed here is what the next Ping reports back in FWDeviceID.
            Assert.True(msa.SetDeviceID(7));
            Assert.True(msa.Ping(ref fwinfo));
            Assert.Equal(7, fwinfo.FWDeviceID);
            Assert.Equal(1, fwinfo.FWRev);
            Assert.Equal(18, fwinfo.DateAndTime.Length);

            // The monitor pings the same FWInfo again: it keeps one date.
            string date = fwinfo.DateAndTime;
            Assert.True(msa.Ping(ref fwinfo));
            Assert.Equal(date, fwinfo.DateAndTime);
        }

        /// <summary>
        /// The board count as the stand-in reads it, from its own process environment.
        /// </summary>
        [DllImport("libc")]
        private static extern int setenv(string name, string value, int overwrite);

        [Fact]
        public void RecountAfterTheBoardCountChangesKeepsTheOpenBoardConnected()
        {
            string boards = Environment.GetEnvironmentVariable("ML4024_HOST_BOARDS") ?? "1";
            MSAManager msa = OpenBoard();
            // Swaps the count so the recount sees a change: "1" becomes "2", any other value
            // becomes "1"; overwrite 1 replaces the existing value.
            setenv("ML4024_HOST_BOARDS", boards == "1" ? "2" : "1", 1);
            try
            {
                msa.GetDeviceCount();
                Assert.True(msa.IsConnected());
                Assert.True(msa.I2CWrite_WithManySlaves(0xA0, 0, 0x03));
            }
            finally
            {
                // Puts back the count read at the start, so later tests see the same board count
                // even when an assertion above fails.
                setenv("ML4024_HOST_BOARDS", boards, 1);
            }
        }

        [Fact]
        public void MonitorReadsFlagsAndMeasurements()
        {
            MSAManager msa = OpenBoard();
            // Fourteen bytes go to slave 0xA2 at addresses 96 through 109, one write each; the
            // measurements below read them back.
            byte[] values = { 0xE7, 0x80, 0x80, 0xE8, 0x05, 0xDC, 0x13, 0x88, 0x27, 0x10, 0x19, 0x80, 0xFF, 0x38 };
            for (int i = 0; i < values.Length; i++)
                Assert.True(msa.I2CWrite_WithManySlaves(0xA2, (byte)(96 + i), values[i]));
            byte[] flags = { 0x81, 0x24, 0, 0, 0x42, 0x18 };
            for (int i = 0; i < flags.Length; i++)
                msa.I2CWrite_WithManySlaves(0xA2, (byte)(112 + i), flags[i]);

            byte[] readBuff = new byte[1];
            // The one-byte buffer is passed by ref and the slice below reads six bytes, so
            // ReadAddresses must hand back a longer array.
            msa.ReadAddresses(112, 0, ref readBuff);
            Assert.Equal(flags, readBuff[0..6]);
            Assert.Equal(-24.5f, msa.TemperatureMeasurement());
            Assert.Equal(3.3f, msa.SupplyVoltageMeasurements());
            Assert.Equal(1500, msa.ReadXBuffer(100, 2));
            Assert.Equal(25.5f, msa.OLTMeasurement());
            Assert.Equal(-200f, msa.TECcurMeasurement());

            // Power setting 2 gives a VCC of 3.45; setting 1 is put back afterwards.
            Assert.True(msa.SetPower(2));
            Assert.Equal(3.45, msa.Get_VCC());
            Assert.True(msa.SetPower(1));
        }

        [Fact]
        public void ModulePinsChangeOneBitOfPortAAndPortD()
        {
            MSAManager msa = OpenBoard();
            byte port = 0;
            Assert.True(msa.SetPort(0x00, 0x01));
            Assert.True(msa.GetPort(0x00, ref port));
            // Read-modify-write of one pin: 0x01 read back, ORed with 0x02, gives 0x03, keeping
            // the bit already set.
            Assert.True(msa.SetPort(0x00, (byte)(port | 0x02)));
            Assert.True(msa.GetPort(0x00, ref port));
            Assert.Equal(0x03, port);

            Assert.True(msa.SetPort(0x03, 0x0C));
            Assert.True(msa.GetPort(0x03, ref port));
            // Same on port 0x03: 0x0C | 0x01 gives 0x0D, and the port is zeroed at the end.
            Assert.True(msa.SetPort(0x03, (byte)(port | 0x01)));
            Assert.True(msa.GetPort(0x03, ref port));
            Assert.Equal(0x0D, port);
            Assert.True(msa.IsBitSet(port, BITS.BIT3));
            Assert.True(msa.SetPort(0x03, 0x00));
        }

        [Fact]
        public void AdvancedAndMemoryMapWriteAndReadBlocksAndPages()
        {
            MSAManager msa = OpenBoard();
            for (int i = 0; i < 32; i++)
                Assert.True(msa.I2CWrite_WithManySlaves(0xA0, (byte)(32 + i), (byte)(0x40 + i)));
            // One read returns a 32-byte block from address 32, matching the 0x40..0x5F written
            // above.
            byte[] block = msa.I2CRead_WithManySlaves(0xA0, 32);
            Assert.Equal(32, block.Length);
            for (int i = 0; i < 32; i++)
                Assert.Equal(0x40 + i, block[i]);

            // Byte 127 of 0xA2 selects a page: 130 holds 0x11 under page 0 and 0x22 under page 1,
            // and going back to page 0 reads 0x11 again.
            msa.I2CWrite_WithManySlaves(0xA2, 127, 0);
            msa.I2CWrite_WithManySlaves(0xA2, 130, 0x11);
            msa.I2CWrite_WithManySlaves(0xA2, 127, 1);
            msa.I2CWrite_WithManySlaves(0xA2, 130, 0x22);
            Assert.Equal(0x22, msa.I2CRead_WithManySlaves(0xA2, 130)[0]);
            msa.I2CWrite_WithManySlaves(0xA2, 127, 0);
            Assert.Equal(0x11, msa.I2CRead_WithManySlaves(0xA2, 130)[0]);
        }

        [Fact]
        public void ControlsSetAndClearOneBitOfByte110()
        {
            MSAManager msa = OpenBoard();
            msa.I2CWrite_WithManySlaves(0xA2, 110, 0x81);
            // Setting BIT6 of 0x81 gives 0xC1 and clearing it returns 0x81, so controlsChecks
            // leaves the other bits alone.
            msa.controlsChecks(110, BITS.BIT6, true);
            Assert.Equal(0xC1, msa.ReadAddress(110, 0));
            msa.controlsChecks(110, BITS.BIT6, false);
            Assert.Equal(0x81, msa.ReadAddress(110, 0));
        }

        [Fact]
        public void BoardNotOpenFailsAndReadsZerosAndBadAddressesAreRefused()
        {
            OpenBoard().I2CWrite_WithManySlaves(0xA0, 0, 0x03);
            // This manager never opens a port: its write fails and its read returns 32 zeros
            // without throwing, though another manager has the board open.
            MSAManager closed = NewManager();
            Assert.False(closed.I2CWrite_WithManySlaves(0xA0, 0, 0x05));
            Assert.Equal(new byte[32], closed.I2CRead_WithManySlaves(0xA0, 0));

            // An empty address and one above 255 are both refused.
            string empty = "", tooLarge = "256";
            Assert.False(closed.VerifyAddress(ref empty));
            Assert.False(closed.VerifyAddress(ref tooLarge));
        }
    }
}
