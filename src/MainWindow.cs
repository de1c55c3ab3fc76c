/*
 * Runs the main window of a desktop host for SFP modules reached through a USB adapter. It shows
 * live monitor readings, edits the module's A0h and A2h memory in a grid, decodes the A0h identity
 * bytes and drives the adapter's port bits. A background thread started in the constructor calls
 * Monitor in a loop with a 100 ms sleep; Monitor pings the board, reads flag bytes and
 * measurements through MSAManager and pushes them to the UI with synchronous Dispatcher.Invoke
 * calls. Every handler that touches the hardware brackets its work with PauseMonitor and
 * ResumeMonitor: the shared running list counts pause requests, and threadIsSleep reports that the
 * monitor thread is parked in WaitExecution. The combo_pages index picks the description table,
 * the address labels, and the slave address and page that b_refreshLoad_Click reads and
 * b_writeToHW_Click writes. Editing the hex column of either grid runs a CellValueChanged handler
 * that trims and checks the text.
 */
using System;
using System.Collections.Generic;

using System.IO;
using System.Text;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;
using System.Threading;

using SFP_GUI.app_code.MSA;
using SFP_GUI.app_code.SFPWrapper;

using System.Text.RegularExpressions;
using System.Windows.Input;

namespace SFP_GUI
{
    public partial class MainWindow : Window
    {

        #region Members

        cls_ID ID = new cls_ID();    // an array of instances for identifier values.

        /// <summary>
        /// Slave address used by the single-byte and multi-byte read and write handlers. It starts
        /// at A0h to match rb_A0h and changes only through rb_slaveAddress_Click (A0h or A2h) or
        /// b_setSlaveAd_Click (any hex text).
        /// </summary>
        private byte slaveAdd = 0xA0;         // stores the current slave address.
        /// <summary>
        /// Passed by ref to msaManager.ReadAddresses and read after it returns. Monitor reads
        /// offsets 0, 1, 4 and 5 of it, and the pin-state handlers read offset 0.
        /// </summary>
        byte[] ReadBuff = new byte[1];  // an array for reading from.

        /// <summary>
        /// Gate for cb_usb_SelectionChanged. It is false while the device list is rebuilt, so the
        /// selection changes raised by Items.Clear are ignored. It is set back to true just before
        /// index 0 is selected.
        /// </summary>
        private bool isDetectHWdone;
        /// <summary>
        /// Number of adapters last counted. cb_usb_DropDownOpened and Window_Loaded rebuild the
        /// list only when GetDeviceCount returns a different number. It starts at 0, so with no
        /// adapter attached neither handler rebuilds anything.
        /// </summary>
        private int deviceCount;
        /// <summary>
        /// Set at the end of the constructor. The device-list rebuilds check it before they use
        /// msaManager.
        /// </summary>
        private bool initialized;
        /// <summary>
        /// Page number written to A2h byte 127, which the A2h description table labels the page
        /// select byte. It is written before each single-byte read and before each multi-byte read
        /// or write, and set by rb_memPag_Click (0, 1 or 2) or btn_setPageNum_Click.
        /// </summary>
        public byte MemPage;
        /// <summary>
        /// Two-slot argument array reused by every FlagAsserted call: slot 0 holds the Ellipse and
        /// slot 1 the bool.
        /// </summary>
        private object[] FlagParameters;
        private MSAManager msaManager;
        /// <summary>
        /// One switch per adapter instance, indexed by msaManager.MSAUsbInstance. Monitor works
        /// only while the entry for the current instance is true. The array starts with one false
        /// entry and is reallocated, all false, whenever the device list is rebuilt, so monitoring
        /// stays off until Initialize.
        /// </summary>
        private bool[] enableMonitor;
        /// <summary>
        /// LED fills shared by ChangeLedStatus, FlagAssertedLed and b_refreshPage_Click. On has a
        /// lime centre, Off a red centre and Disabled a transparent centre, each fading to light
        /// grey at the edge.
        /// </summary>
        private RadialGradientBrush Ellipse_On;
        private RadialGradientBrush Ellipse_Off;
        private RadialGradientBrush Ellipse_Disabled;
        /// <summary>
        /// Static log writer on SFPLog.log. It is passed by ref into MSAManager and written by
        /// Monitor, SetTextBox and ChangeLedStatus while autolog is on, with a flush after each
        /// write.
        /// </summary>
        public static StreamWriter sw;
        private FileStream fs;
        /// <summary>
        /// Bound in the constructor to ChangeLedStatus and FlagAssertedLed, so the monitor thread
        /// can hand them to Dispatcher.Invoke.
        /// </summary>
        private SetActionDelegate SetActionChangeLedStatus;
        private SetActionDelegate SetActionFlagAssertedLed;
        /// <summary>
        /// Device ID applied on connect when at least one adapter is counted. Monitor accepts a
        /// ping only when the firmware reports this same ID.
        /// </summary>
        private int devId;
        /// <summary>
        /// Filled by msaManager.Ping. Monitor compares its FWDeviceID with devId, and
        /// btn_Initialize_Click shows its ID, revision and build time.
        /// </summary>
        private FWInfo fwinfo;
        /// <summary>
        /// Set by the monitor thread while it is parked in WaitExecution. PauseMonitor pumps the
        /// dispatcher until this flag is true, and btn_PauseMonitor_Click reads it to tell whether
        /// the monitor is paused.
        /// </summary>
        public bool threadIsSleep;
        /// <summary>
        /// When true, SetTextBox drops its update unless the monitor thread is already parked.
        /// </summary>
        public bool requestSleep;
        private SetTextBoxDelegate UpdateTextBox;
        /// <summary>
        /// Pause requests. PauseMonitor adds one entry and ResumeMonitor removes one, and the
        /// monitor thread stays in WaitExecution while any entry remains. Each PauseMonitor must be
        /// matched by one ResumeMonitor on every path, or the monitor stays parked.
        /// </summary>
        public List<bool> running = new List<bool>();

        /// <summary>
        /// Memory grid hosted in wfh_DataGridView. It has 512 rows and five columns (address label,
        /// hex, decimal, ASCII, description), and only the hex column takes edits.
        /// </summary>
        private DataGridViewUserControl dgv_MemoryContent = new DataGridViewUserControl();
        /// <summary>
        /// Multi-byte grid hosted in wfh_DataGridViewMultiB. It has an address column and a hex
        /// value column, and b_ReadMultiByte_Click sizes its rows to the requested range.
        /// </summary>
        private System.Windows.Forms.DataGridView dgv_MultiByteContent = new System.Windows.Forms.DataGridView();

        /// <summary>
        /// Both delegates take the single object[] that Dispatcher.Invoke passes through.
        /// </summary>
        private delegate void SetActionDelegate(object[] objects);
        private delegate void SetTextBoxDelegate(object[] objects);
        #endregion

        #region main routine
        // The constructor for the main window; called once after initializing the 'mainwindow.xaml'
        public MainWindow()
        {
            // The named XAML elements, such as lb_DisplayStatus and the grid hosts, exist only
            // after this call, so everything below must follow it.
            InitializeComponent();

            isDetectHWdone = false;
            deviceCount = 0;
            enableMonitor = new bool[1];

            // The log is opened for shared read and write access so that it can be read while the
            // tool runs. Append keeps the existing content and adds each run after it.
            fs = new FileStream("SFPLog.log", FileMode.Append, FileAccess.Write, FileShare.ReadWrite);
            // The header records the start time, the working set, the OS platform and version, the
            // working directory and a title line. The flush puts the header in the file before
            // anything else runs.
            sw = new StreamWriter(fs, System.Text.Encoding.ASCII);
            sw.WriteLine(DateTime.Now);
            sw.WriteLine(Environment.WorkingSet);
            sw.WriteLine(Environment.OSVersion.Platform);
            sw.WriteLine(Environment.OSVersion.VersionString);
            sw.WriteLine(Environment.CurrentDirectory);
            sw.WriteLine("SFP Host");
            sw.Flush();

            // MSAManager receives the same writer by ref, so its own log lines go to the same
            // file.
            msaManager = new MSAManager(ref sw);

            SetActionChangeLedStatus = ChangeLedStatus;
            msaManager.cn.lb_MainWindow = this.lb_DisplayStatus;

            Ellipse_On = new RadialGradientBrush(Colors.Lime, Colors.LightGray);
            Ellipse_Off = new RadialGradientBrush(Colors.Red, Colors.LightGray);
            Ellipse_Disabled = new RadialGradientBrush(Colors.Transparent, Colors.LightGray);

            fwinfo = new FWInfo();
            // Binds the object[] overload of SetTextBox, which runs on the UI thread. The
            // (TextBox, string) overload hands this delegate to Dispatcher.Invoke.
            UpdateTextBox = SetTextBox;

            // Allocated once and reused for every flag. FlagAsserted relies on the synchronous
            // Invoke finishing with the array before the next call fills it.
            FlagParameters = new object[2];
            SetActionFlagAssertedLed = FlagAssertedLed;

            //----------------------------------------------------------------
            wfh_DataGridView.Child = dgv_MemoryContent;
            // Both WinForms grids sit in WindowsFormsHost elements. The memory grid is wrapped in
            // a DataGridViewUserControl and reached through its DataGridView property.
            wfh_DataGridViewMultiB.Child = dgv_MultiByteContent;




            // 512 rows hold the combined A0h plus A2h view of combo index 3; the single-device
            // views use the first 256 rows.
            dgv_MemoryContent.DataGridView.RowCount = 512;
            dgv_MemoryContent.DataGridView.ColumnCount = 5;
            dgv_MultiByteContent.ColumnCount = 2;
            dgv_MultiByteContent.RowHeadersVisible = false;
            dgv_MultiByteContent.AutoResizeColumns();
            dgv_MultiByteContent.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;

            // Sorting is turned off because the row index is the memory offset. The handlers read
            // and write row i as byte i, so a re-sorted grid would send values to the wrong
            // addresses.
            foreach (System.Windows.Forms.DataGridViewColumn column in dgv_MemoryContent.DataGridView.Columns)
                column.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;

            foreach (System.Windows.Forms.DataGridViewColumn column in dgv_MultiByteContent.Columns)
                column.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;

            dgv_MemoryContent.DataGridView.Columns[0].HeaderText = "Address";
            dgv_MemoryContent.DataGridView.Columns[1].HeaderText = "Data (Hex)";
            dgv_MemoryContent.DataGridView.Columns[2].HeaderText = "Data (Dec)";
            dgv_MemoryContent.DataGridView.Columns[3].HeaderText = "Data (Ascii)";
            dgv_MemoryContent.DataGridView.Columns[4].HeaderText = "MSA Description";

            dgv_MultiByteContent.Columns[0].HeaderText = "Address";
            dgv_MultiByteContent.Columns[1].HeaderText = "Value (Hex)";

            // The address, decimal, ASCII and description columns are derived or fixed, so only
            // column 1 (hex) takes edits. DataGridView_CellValueChanged fills columns 2 and 3 from
            // it.
            dgv_MemoryContent.DataGridView.Columns[0].ReadOnly = true;
            dgv_MemoryContent.DataGridView.Columns[2].ReadOnly = true;
            dgv_MemoryContent.DataGridView.Columns[3].ReadOnly = true;
            dgv_MemoryContent.DataGridView.Columns[4].ReadOnly = true;

            // Only the address column is locked in the multi-byte grid. The values in column 1 are
            // edited here and written back by b_SaveMultiByte_Click.
            dgv_MultiByteContent.Columns[0].ReadOnly = true;

            // Columns 1 and 2 of all 512 rows start as the string "00". The CellValueChanged
            // handlers are attached below, after this fill, so these assignments are not checked
            // and do not fill the ASCII column.
            for (int i = 1; i < 3; i++)
            {
                for (int j = 0; j < 512; j++)
                {
                    dgv_MemoryContent.DataGridView[i, j].Value = 0x00.ToString("X2");
                }
            }
            // Grey backgrounds mark the read-only columns. The ASCII and description columns start
            // empty until a view is chosen and data is loaded.
            for (int i = 0; i < 512; i++)
            {
                dgv_MemoryContent.DataGridView[3, i].Value = "";
                dgv_MemoryContent.DataGridView[4, i].Value = "";
                dgv_MemoryContent.DataGridView[0, i].Style.BackColor = System.Drawing.Color.LightGray;
                dgv_MemoryContent.DataGridView[2, i].Style.BackColor = System.Drawing.Color.LightGray;
                dgv_MemoryContent.DataGridView[3, i].Style.BackColor = System.Drawing.Color.LightGray;
                dgv_MemoryContent.DataGridView[4, i].Style.BackColor = System.Drawing.Color.LightGray;
            }
            dgv_MemoryContent.DataGridView.RowHeadersVisible = false;

            dgv_MemoryContent.DataGridView.Columns[0].Width = 100;
            dgv_MemoryContent.DataGridView.Columns[1].Width = 50;
            dgv_MemoryContent.DataGridView.Columns[2].Width = 50;
            dgv_MemoryContent.DataGridView.Columns[3].Width = 50;
            dgv_MemoryContent.DataGridView.Columns[4].Width = 80;



            // Attached only after the initial fill. From here on, every assignment to a hex cell,
            // by the user or by code, runs the matching handler.
            dgv_MultiByteContent.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(DataGridViewMultiB_CellValueChanged);
            dgv_MemoryContent.DataGridView.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(DataGridView_CellValueChanged);

            // Checked by the device-list rebuilds, which can run once the window exists.
            initialized = true;

            // The monitor loop: one pass a turn until Window_Closing, held at WaitExecution while
            // a pause is requested. The short sleep keeps a pass that returns at once (monitoring
            // off, module absent) from spinning a core.
            new Thread(() =>
            {
                // Window_Closing clears softwareRunning, and the loop ends after the pass in
                // progress. IsBackground lets the process exit without waiting for this thread.
                while (softwareRunning)
                {
                    // Parks here while any pause request is pending, so a handler that called
                    // PauseMonitor has the hardware to itself until ResumeMonitor.
                    WaitExecution();
                    Monitor();
                    Thread.Sleep(100);
                }
            }) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Checks an edit to the multi-byte value column. The text is cut to its first two
        /// characters and must parse as a hex byte; otherwise a message is shown and "00" is
        /// stored. Example: "1F7" becomes "1F", and "G1" becomes "00". Any exception, such as from
        /// an empty cell whose Value is null, is swallowed.
        /// </summary>
        private void DataGridViewMultiB_CellValueChanged(object sender, System.Windows.Forms.DataGridViewCellEventArgs e)
        {
            try
            {

                // Only the value column is checked, because the address column is read-only.
                if (e.ColumnIndex == 1)
                {
                    if (e.RowIndex < 512)
                    {
                        string val = dgv_MultiByteContent[1, e.RowIndex].Value.ToString();
                        // Text longer than two characters keeps only its first two, so a pasted
                        // "1234" becomes "12".
                        if (val.Length > 2)
                            val = val.Remove(2, val.Length - 2);
                        byte vv = 0;
                        // NumberStyles.HexNumber allows leading and trailing white space but no
                        // "0x" prefix, so "0x1F", cut to "0x", is rejected.
                        if (!Byte.TryParse(val, System.Globalization.NumberStyles.HexNumber, null, out vv))
                        {
                            System.Windows.MessageBox.Show("Please Enter the Memory Content in the Correct Format");
                            val = "00";
                        }

                        dgv_MultiByteContent[1, e.RowIndex].Value = val;

                    }
                }

            }
            catch
            {
            }
        }



        /// <summary>
        /// Fills the description column for the 512-row combined view. Rows 0 to 255 carry the same
        /// A0h labels as FillMSADescriptionSaA0. Rows 256 to 511 carry the A2h labels of
        /// FillMSADescriptionSaA2 shifted by 256, so row 256 + n describes A2h byte n; row 383, for
        /// example, is A2h byte 127, the page select byte.
        /// </summary>
        private void FillMSADescriptionSaA0andA2()
        {
            dgv_MemoryContent.DataGridView[4, 0].Value = "Identifier";
            dgv_MemoryContent.DataGridView[4, 1].Value = "Ext. Identifier";
            dgv_MemoryContent.DataGridView[4, 2].Value = "Connector";
            for (int i = 3; i < 11; i++)
                dgv_MemoryContent.DataGridView[4, i].Value = "Transceiver";
            dgv_MemoryContent.DataGridView[4, 11].Value = "Encoding";
            dgv_MemoryContent.DataGridView[4, 12].Value = "BR, Nominal";
            dgv_MemoryContent.DataGridView[4, 13].Value = "Rate Identifier";
            dgv_MemoryContent.DataGridView[4, 14].Value = "Length(SMF,km)";
            dgv_MemoryContent.DataGridView[4, 15].Value = "Length(SMF)";
            dgv_MemoryContent.DataGridView[4, 16].Value = "Length";
            dgv_MemoryContent.DataGridView[4, 17].Value = "Length";
            dgv_MemoryContent.DataGridView[4, 18].Value = "Length";
            dgv_MemoryContent.DataGridView[4, 19].Value = "Length";
            for (int i = 20; i < 36; i++)
                dgv_MemoryContent.DataGridView[4, i].Value = "Vendor Name";
            dgv_MemoryContent.DataGridView[4, 36].Value = "Transceiver";
            for (int i = 37; i < 40; i++)
                dgv_MemoryContent.DataGridView[4, i].Value = "Vendor OUI";
            for (int i = 40; i < 56; i++)
                dgv_MemoryContent.DataGridView[4, i].Value = "Vendor PN";
            for (int i = 56; i < 60; i++)
                dgv_MemoryContent.DataGridView[4, i].Value = "Vendor rev";
            dgv_MemoryContent.DataGridView[4, 60].Value = "Wavelength";
            dgv_MemoryContent.DataGridView[4, 61].Value = "Wavelength";
            dgv_MemoryContent.DataGridView[4, 62].Value = "Unallocated";
            dgv_MemoryContent.DataGridView[4, 63].Value = "CC_BASE";
            dgv_MemoryContent.DataGridView[4, 64].Value = "Options";
            dgv_MemoryContent.DataGridView[4, 65].Value = "Options";
            dgv_MemoryContent.DataGridView[4, 66].Value = "BR,max";
            dgv_MemoryContent.DataGridView[4, 67].Value = "BR,min";
            for (int i = 68; i < 84; i++)
                dgv_MemoryContent.DataGridView[4, i].Value = "Vendor SN";
            for (int i = 84; i < 92; i++)
                dgv_MemoryContent.DataGridView[4, i].Value = "Date code";
            dgv_MemoryContent.DataGridView[4, 92].Value = "Diagnostic Monitoring Type";
            dgv_MemoryContent.DataGridView[4, 93].Value = "Enhanced Options";
            dgv_MemoryContent.DataGridView[4, 94].Value = "SFF-8472 Compliance";
            dgv_MemoryContent.DataGridView[4, 95].Value = "CC_EXT";
            for (int i = 96; i < 128; i++)
                dgv_MemoryContent.DataGridView[4, i].Value = "Vendor Specific";

            // Rows 128 to 255 of the A0h half are all labelled Reserved.
            for (int i = 128; i < 256; i++)
                dgv_MemoryContent.DataGridView[4, i].Value = "Reserved";

            // The A2h half starts here: A2h byte n is row 256 + n, so rows 256 to 295 are A2h
            // bytes 0 to 39.
            for (int i = 256; i < 296; i++)
                dgv_MemoryContent.DataGridView[4, i].Value = "Alarm and Warning Thresholds";

            for (int i = 296; i < 312; i++)
                dgv_MemoryContent.DataGridView[4, i].Value = "Optional A/W Thresholds";

            for (int i = 312; i < 348; i++)
                dgv_MemoryContent.DataGridView[4, i].Value = "Ext Cal Constants";


            for (int i = 348; i < 351; i++)
                dgv_MemoryContent.DataGridView[4, i].Value = "Unallocated";

            dgv_MemoryContent.DataGridView[4, 351].Value = "CC_DMI";
            for (int i = 352; i < 362; i++)
                dgv_MemoryContent.DataGridView[4, i].Value = "Diagnostics";

            for (int i = 362; i < 366; i++)
                dgv_MemoryContent.DataGridView[4, i].Value = "Optional Diagnostics";
            dgv_MemoryContent.DataGridView[4, 366].Value = "Status/Control";
            dgv_MemoryContent.DataGridView[4, 367].Value = "Reserved";
            dgv_MemoryContent.DataGridView[4, 368].Value = "Alarm flags";
            dgv_MemoryContent.DataGridView[4, 369].Value = "Alarm flags";
            dgv_MemoryContent.DataGridView[4, 370].Value = "Unallocated";
            dgv_MemoryContent.DataGridView[4, 371].Value = "CDR Unlocked";
            dgv_MemoryContent.DataGridView[4, 372].Value = "Warning flags";
            dgv_MemoryContent.DataGridView[4, 373].Value = "Warning flags";
            dgv_MemoryContent.DataGridView[4, 374].Value = "Ext status/control";
            dgv_MemoryContent.DataGridView[4, 375].Value = "Ext status/control";
            for (int i = 376; i < 383; i++)
                dgv_MemoryContent.DataGridView[4, i].Value = "Vendor Specific";
            dgv_MemoryContent.DataGridView[4, 383].Value = "Page Select Byte";
            // Rows 384 to 503 are A2h bytes 128 to 247.
            for (int i = 384; i < 504; i++)
                dgv_MemoryContent.DataGridView[4, i].Value = "User Writable EEPROM";

            for (int i = 504; i < 512; i++)
                dgv_MemoryContent.DataGridView[4, i].Value = "Vendor control";
        }

        /// <summary>
        /// Labels rows 0 to 255 with the A2h map used for combo indices 1 and 2. Both pages share
        /// this table, so page 01 shows the same descriptions as page 00. Rows 256 to 511 keep the
        /// labels they already had.
        /// </summary>
        private void FillMSADescriptionSaA2()
        {
            for (int i = 0; i < 40; i++)
                dgv_MemoryContent.DataGridView[4, i].Value = "Alarm and Warning Thresholds";

            for (int i = 40; i < 56; i++)
                dgv_MemoryContent.DataGridView[4, i].Value = "Optional A/W Thresholds";

            for (int i = 56; i < 92; i++)
                dgv_MemoryContent.DataGridView[4, i].Value = "Ext Cal Constants";


            for (int i = 92; i < 95; i++)
                dgv_MemoryContent.DataGridView[4, i].Value = "Unallocated";

            dgv_MemoryContent.DataGridView[4, 95].Value = "CC_DMI";
            for (int i = 96; i < 106; i++)
                dgv_MemoryContent.DataGridView[4, i].Value = "Diagnostics";

            for (int i = 106; i < 110; i++)
                dgv_MemoryContent.DataGridView[4, i].Value = "Optional Diagnostics";
            dgv_MemoryContent.DataGridView[4, 110].Value = "Status/Control";
            dgv_MemoryContent.DataGridView[4, 111].Value = "Reserved";
            // Bytes 112, 113, 116 and 117 are the ones Monitor decodes into the alarm and warning
            // LEDs.
            dgv_MemoryContent.DataGridView[4, 112].Value = "Alarm flags";
            dgv_MemoryContent.DataGridView[4, 113].Value = "Alarm flags";
            dgv_MemoryContent.DataGridView[4, 114].Value = "Unallocated";
            dgv_MemoryContent.DataGridView[4, 115].Value = "CDR Unlocked";
            dgv_MemoryContent.DataGridView[4, 116].Value = "Warning flags";
            dgv_MemoryContent.DataGridView[4, 117].Value = "Warning flags";
            dgv_MemoryContent.DataGridView[4, 118].Value = "Ext status/control";
            dgv_MemoryContent.DataGridView[4, 119].Value = "Ext status/control";
            for (int i = 120; i < 127; i++)
                dgv_MemoryContent.DataGridView[4, i].Value = "Vendor Specific";
            // Byte 127 is where the handlers write MemPage, or a fixed page number, before they
            // access A2h.
            dgv_MemoryContent.DataGridView[4, 127].Value = "Page Select Byte";
            for (int i = 128; i < 248; i++)
                dgv_MemoryContent.DataGridView[4, i].Value = "User Writable EEPROM";

            for (int i = 248; i < 256; i++)
                dgv_MemoryContent.DataGridView[4, i].Value = "Vendor control";


        }



        /// <summary>
        /// Labels rows 0 to 255 with the A0h map used for combo index 0. b_refreshPage_Click
        /// decodes many of the same bytes, such as the vendor strings at 20 to 35, 40 to 55 and 68
        /// to 83 and the check bytes at 63 and 95.
        /// </summary>
        private void FillMSADescriptionSaA0()
        {
            dgv_MemoryContent.DataGridView[4, 0].Value = "Identifier";
            dgv_MemoryContent.DataGridView[4, 1].Value = "Ext. Identifier";
            dgv_MemoryContent.DataGridView[4, 2].Value = "Connector";
            for (int i = 3; i < 11; i++)
                dgv_MemoryContent.DataGridView[4, i].Value = "Transceiver";
            dgv_MemoryContent.DataGridView[4, 11].Value = "Encoding";
            dgv_MemoryContent.DataGridView[4, 12].Value = "BR, Nominal";
            dgv_MemoryContent.DataGridView[4, 13].Value = "Rate Identifier";
            dgv_MemoryContent.DataGridView[4, 14].Value = "Length(SMF,km)";
            dgv_MemoryContent.DataGridView[4, 15].Value = "Length(SMF)";
            dgv_MemoryContent.DataGridView[4, 16].Value = "Length";
            dgv_MemoryContent.DataGridView[4, 17].Value = "Length";
            dgv_MemoryContent.DataGridView[4, 18].Value = "Length";
            dgv_MemoryContent.DataGridView[4, 19].Value = "Length";
            for (int i = 20; i < 36; i++)
                dgv_MemoryContent.DataGridView[4, i].Value = "Vendor Name";
            dgv_MemoryContent.DataGridView[4, 36].Value = "Transceiver";
            for (int i = 37; i < 40; i++)
                dgv_MemoryContent.DataGridView[4, i].Value = "Vendor OUI";
            for (int i = 40; i < 56; i++)
                dgv_MemoryContent.DataGridView[4, i].Value = "Vendor PN";
            for (int i = 56; i < 60; i++)
                dgv_MemoryContent.DataGridView[4, i].Value = "Vendor rev";
            dgv_MemoryContent.DataGridView[4, 60].Value = "Wavelength";
            dgv_MemoryContent.DataGridView[4, 61].Value = "Wavelength";
            dgv_MemoryContent.DataGridView[4, 62].Value = "Unallocated";
            dgv_MemoryContent.DataGridView[4, 63].Value = "CC_BASE";
            dgv_MemoryContent.DataGridView[4, 64].Value = "Options";
            dgv_MemoryContent.DataGridView[4, 65].Value = "Options";
            dgv_MemoryContent.DataGridView[4, 66].Value = "BR,max";
            dgv_MemoryContent.DataGridView[4, 67].Value = "BR,min";
            for (int i = 68; i < 84; i++)
                dgv_MemoryContent.DataGridView[4, i].Value = "Vendor SN";
            for (int i = 84; i < 92; i++)
                dgv_MemoryContent.DataGridView[4, i].Value = "Date code";
            // Bytes 92 and 93 are the ones b_refreshPage_Click shows bit by bit on the elps_92_*
            // and elps_93_* LEDs.
            dgv_MemoryContent.DataGridView[4, 92].Value = "Diagnostic Monitoring Type";
            dgv_MemoryContent.DataGridView[4, 93].Value = "Enhanced Options";
            dgv_MemoryContent.DataGridView[4, 94].Value = "SFF-8472 Compliance";
            dgv_MemoryContent.DataGridView[4, 95].Value = "CC_EXT";
            for (int i = 96; i < 128; i++)
                dgv_MemoryContent.DataGridView[4, i].Value = "Vendor Specific";

            for (int i = 128; i < 256; i++)
                dgv_MemoryContent.DataGridView[4, i].Value = "Reserved";
        }


        /// <summary>
        /// Keeps the derived columns of the memory grid in step with its hex column. An edit to
        /// column 1 is trimmed to two characters and checked as hex; invalid text becomes "00"
        /// after a message. Column 2 then gets the value as an int and column 3 the character with
        /// that code. Example: typing "4A7" leaves "4A", 74 and "J". Loads from the hardware and
        /// from file also assign column 1, so they pass through here. Exceptions are swallowed.
        /// </summary>
        public void DataGridView_CellValueChanged(object sender, System.Windows.Forms.DataGridViewCellEventArgs e)
        {

            try
            {

                if (e.ColumnIndex == 1)
                {
                    //Update ascii value
                    if (e.RowIndex < 512)
                    {
                        string val = dgv_MemoryContent.DataGridView[1, e.RowIndex].Value.ToString();
                        if (val.Length > 2)
                            val = val.Remove(2, val.Length - 2);
                        byte vv = 0;
                        if (!Byte.TryParse(val, System.Globalization.NumberStyles.HexNumber, null, out vv))
                        {
                            System.Windows.MessageBox.Show("Please Enter the Memory Content in the Correct Format");
                            val = "00";
                        }

                        dgv_MemoryContent.DataGridView[1, e.RowIndex].Value = val;

                    }
                    // Reads the trimmed text back from the cell, so column 2 matches what column 1
                    // now shows, including the "00" fallback.
                    dgv_MemoryContent.DataGridView[2, e.RowIndex].Value = int.Parse(dgv_MemoryContent.DataGridView[1, e.RowIndex].Value.ToString(), System.Globalization.NumberStyles.HexNumber);
                    // Convert.ToChar on the boxed int gives the character with that code. Bytes
                    // below 0x20, such as 00, produce control characters rather than visible text.
                    dgv_MemoryContent.DataGridView[3, e.RowIndex].Value = Convert.ToChar(dgv_MemoryContent.DataGridView[2, e.RowIndex].Value).ToString();

                }



            }
            catch
            {
            }
        }

        /// <summary>
        /// Same reuse pattern as SetTextBox: FlagParameters is a single shared array. It relies on
        /// the synchronous Invoke, so the ellipse and the status are consumed before the next flag
        /// overwrites them.
        /// </summary>
        public void FlagAsserted(ref Ellipse ellipse, bool status)
        {

            FlagParameters[0] = ellipse;
            FlagParameters[1] = status;
            Dispatcher.Invoke(DispatcherPriority.Normal, SetActionFlagAssertedLed, FlagParameters);

        }

        /// <summary>
        /// Runs on the UI thread. An asserted flag turns the LED red (Ellipse_Off), and a clear
        /// flag makes it transparent (Ellipse_Disabled); the lime brush is not used here.
        /// </summary>
        public void FlagAssertedLed(Object[] objects)
        {
            Ellipse ellipse = (Ellipse)objects[0];
            if ((bool)objects[1])
                ellipse.Fill = Ellipse_Off;
            else
                ellipse.Fill = Ellipse_Disabled;
        }

        /// <summary>
        /// One monitoring pass, run on the background thread. It checks that monitoring is on for
        /// the selected adapter, pings the board and counts failures, and checks that a module is
        /// present. It then reads the alarm and warning flag bytes and ten measurements and pushes
        /// them to the UI. All UI work goes through synchronous Dispatcher.Invoke calls, which is
        /// why PauseMonitor must keep pumping the dispatcher while it waits.
        /// </summary>
        public void Monitor()
        {
            if (autolog)
            {
                sw.WriteLine("Monitor()");
                sw.Flush();
            }
            // Length != 0 covers the empty array left when a rebuild counts zero adapters. In that
            // case, or when this instance is switched off, the pass does nothing.
            if (enableMonitor.Length != 0 && enableMonitor[msaManager.MSAUsbInstance] == true)
            {
                // A ping counts as good only if it succeeds and the firmware's device ID equals
                // devId. A good ping clears Warning, lights OK and resets the failure counter.
                if (msaManager.Ping(ref fwinfo) && fwinfo.FWDeviceID == devId)
                {
                    // In ChangeStatus, 2 blanks the LED, 1 lights it lime and 0 lights it red.
                    ChangeStatus(ref elps_Warning, 2);
                    ChangeStatus(ref elps_OK, 1);
                    usbConTimesLost = 0;
                }
                else
                {

                    // Allows three failed pings before giving up. On the fourth consecutive
                    // failure the counter exceeds 3, the monitor is disabled for this instance,
                    // and the board is disconnected. A good ping resets the counter.
                    if (usbConTimesLost > 3)
                    {
                        ChangeStatus(ref elps_Warning, 0);
                        ChangeStatus(ref elps_OK, 2);
                        ChangeStatus(ref elps_ModuleFound, 2);
                        ChangeStatus(ref elps_ModuleNotFound, 2);
                        enableMonitor[msaManager.MSAUsbInstance] = false;
                        msaManager.Disconnect();
                        // After the disconnect, the button text, the connection dot and the status
                        // list are reset on the UI thread, the same way btn_Initialize_Click
                        // resets them after a manual disconnect.
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            btn_Initialize.Content = "Initialize";
                            elps_connection.Fill = Brushes.Red;
                            lb_DisplayStatus.Items.Clear();
                            lb_DisplayStatus.Items.Add("Disconnected.");
                        }));
                        MessageBox.Show("USB connection lost. SFP host disconnected.", "SFP Host", MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }
                    else
                    {
                        // A failed ping under the limit does not end the pass; the module check
                        // and the reads below still run.
                        usbConTimesLost++;
                    }
                }
                // With no module present, the LEDs show Not Found and the pass ends before any
                // memory read. The loop tries again after its 100 ms sleep.
                if (msaManager.IsModulePresent() == false)
                {
                    ChangeStatus(ref elps_ModuleFound, 2);
                    ChangeStatus(ref elps_ModuleNotFound, 0);
                    return;
                }

                // While msaManager reports isTX_Dis, each pass calls TX_DIS(false).
                if (msaManager.isTX_Dis)
                    msaManager.TX_DIS(false);

                ChangeStatus(ref elps_ModuleFound, 1);
                ChangeStatus(ref elps_ModuleNotFound, 2);

                // Reads from address 112 into ReadBuff. Offsets 0, 1, 4 and 5 are then bytes 112,
                // 113, 116 and 117, which the A2h table labels alarm flags and warning flags.
                msaManager.ReadAddresses(112, 0, ref ReadBuff);


                // Each bit drives one LED. Byte 112 bits 7 to 0 go to elps_tempHA down to
                // elps_txpwrLA, and byte 113 bits 7 to 2 go to elps_rxpwrHA down to elps_otcLA.
                // Bits 1 and 0 of byte 113 are not shown.
                FlagAsserted(ref elps_tempHA, msaManager.IsBitSet(ReadBuff[0], BITS.BIT7));
                FlagAsserted(ref elps_tempLA, msaManager.IsBitSet(ReadBuff[0], BITS.BIT6));
                FlagAsserted(ref elps_vccHA, msaManager.IsBitSet(ReadBuff[0], BITS.BIT5));
                FlagAsserted(ref elps_vccLA, msaManager.IsBitSet(ReadBuff[0], BITS.BIT4));
                FlagAsserted(ref elps_txbiasHA, msaManager.IsBitSet(ReadBuff[0], BITS.BIT3));
                FlagAsserted(ref elps_txbiasLA, msaManager.IsBitSet(ReadBuff[0], BITS.BIT2));
                FlagAsserted(ref elps_txpwrHA, msaManager.IsBitSet(ReadBuff[0], BITS.BIT1));
                FlagAsserted(ref elps_txpwrLA, msaManager.IsBitSet(ReadBuff[0], BITS.BIT0));
                FlagAsserted(ref elps_rxpwrHA, msaManager.IsBitSet(ReadBuff[1], BITS.BIT7));
                FlagAsserted(ref elps_rxpwrLA, msaManager.IsBitSet(ReadBuff[1], BITS.BIT6));
                FlagAsserted(ref elps_oltHA, msaManager.IsBitSet(ReadBuff[1], BITS.BIT5));
                FlagAsserted(ref elps_oltLA, msaManager.IsBitSet(ReadBuff[1], BITS.BIT4));
                FlagAsserted(ref elps_otcHA, msaManager.IsBitSet(ReadBuff[1], BITS.BIT3));
                FlagAsserted(ref elps_otcLA, msaManager.IsBitSet(ReadBuff[1], BITS.BIT2));


                // The warning LEDs use the same bit layout: byte 116 matches byte 112, and byte
                // 117 matches byte 113.
                FlagAsserted(ref elps_tempHW, msaManager.IsBitSet(ReadBuff[4], BITS.BIT7));
                FlagAsserted(ref elps_tempLW, msaManager.IsBitSet(ReadBuff[4], BITS.BIT6));
                FlagAsserted(ref elps_vccHW, msaManager.IsBitSet(ReadBuff[4], BITS.BIT5));
                FlagAsserted(ref elps_vccLW, msaManager.IsBitSet(ReadBuff[4], BITS.BIT4));
                FlagAsserted(ref elps_txbiasHW, msaManager.IsBitSet(ReadBuff[4], BITS.BIT3));
                FlagAsserted(ref elps_txbiasLW, msaManager.IsBitSet(ReadBuff[4], BITS.BIT2));
                FlagAsserted(ref elps_txpwrHW, msaManager.IsBitSet(ReadBuff[4], BITS.BIT1));
                FlagAsserted(ref elps_txpwrLW, msaManager.IsBitSet(ReadBuff[4], BITS.BIT0));
                FlagAsserted(ref elps_rxpwrHW, msaManager.IsBitSet(ReadBuff[5], BITS.BIT7));
                FlagAsserted(ref elps_rxpwrLW, msaManager.IsBitSet(ReadBuff[5], BITS.BIT6));
                FlagAsserted(ref elps_oltHW, msaManager.IsBitSet(ReadBuff[5], BITS.BIT5));
                FlagAsserted(ref elps_oltLW, msaManager.IsBitSet(ReadBuff[5], BITS.BIT4));
                FlagAsserted(ref elps_otcHW, msaManager.IsBitSet(ReadBuff[5], BITS.BIT3));
                FlagAsserted(ref elps_otcLW, msaManager.IsBitSet(ReadBuff[5], BITS.BIT2));




                // Temperature is formatted to at most two decimals; the other readings use the
                // default ToString.
                SetTextBox(txt_temp, string.Format("{0:0.##}", msaManager.TemperatureMeasurement()));
                // The raw two-byte values are scaled here: the value at 100 is doubled, and the
                // values at 102 and 104 are divided by 10000. Example: a raw 3000 at 100 shows as
                // 6000, and a raw 5000 at 102 shows as 0.5.
                SetTextBox(txt_txbias, ((double)msaManager.ReadXBuffer(100, 2) * 2).ToString());
                SetTextBox(txt_txpwr, ((double)msaManager.ReadXBuffer(102, 2) / 10000).ToString());
                SetTextBox(txt_vcc, (msaManager.SupplyVoltageMeasurements()).ToString());
                SetTextBox(txt_rxpwr, ((double)msaManager.ReadXBuffer(104, 2) / 10000).ToString());
                SetTextBox(txt_olt, (msaManager.OLTMeasurement()).ToString());
                // The TECcurMeasurement result is multiplied by 0.1, so 125 shows as 12.5.
                SetTextBox(txt_tec, (msaManager.TECcurMeasurement() * 0.1).ToString());
                SetTextBox(txt_hostcurrent, msaManager.GetCurrent_sens().ToString());
                SetTextBox(txt_vccHost, msaManager.Get_VCC().ToString());
                SetTextBox(txt_tempSense, msaManager.Get_temperature().ToString());
                // With a module present, a pass plus the loop's 100 ms sleep lasts at least 1.1 s.
                // A PauseMonitor call made during this sleep waits it out.
                Thread.Sleep(1000);
            }

        }


        /// <summary>
        /// Argument array shared by every SetTextBox call. It can be reused because each Invoke
        /// completes before the next call fills it.
        /// </summary>
        Object[] parameters = new object[2];
        

        /// <summary>
        /// Hands a text update from the monitor thread to the UI thread. When requestSleep is set
        /// and the monitor has not yet parked, the update is dropped and nothing is logged.
        /// </summary>
        private void SetTextBox(TextBox tx, string text)
        {
            if (requestSleep && !threadIsSleep)
                return;

            parameters[0] = tx;
            parameters[1] = text;
            if (autolog)
            {
                sw.WriteLine("SetTextBox(" + tx + "," + text + ")");
                sw.Flush();
            }
            // Invoke is synchronous, so the monitor thread waits here until the UI thread has set
            // the text.
            Dispatcher.Invoke(DispatcherPriority.Normal, UpdateTextBox, parameters);


        }

        /// <summary>
        /// UI-thread half of SetTextBox: it unpacks the TextBox and the text from the shared array
        /// and assigns the text.
        /// </summary>
        private void SetTextBox(Object[] objects)
        {
            TextBox tb_Box = (TextBox)objects[0];
            tb_Box.Text = (string)objects[1];
            if (autolog)
            {
                sw.WriteLine("SetTextBox(" + tb_Box + "," + tb_Box.Text + ")");
                sw.Flush();
            }
        }



        /// <summary>
        /// Monitor-thread side of the pause handshake. When a pause is pending, it raises
        /// threadIsSleep, polls every 50 ms until the running list is empty, then clears the flag.
        /// With no pause pending, it returns at once and leaves the flag alone.
        /// </summary>
        public void WaitExecution()
        {
            if (running.Count > 0)
            {
                threadIsSleep = true;
                while (running.Count > 0)
                    Thread.Sleep(50);
                threadIsSleep = false;
            }
        }

        /// <summary>
        /// UI-thread handler behind ChangeStatus. Status 0 paints Ellipse_Off (red), 1 paints
        /// Ellipse_On (lime), and any other value paints Ellipse_Disabled.
        /// </summary>
        public void ChangeLedStatus(object[] objects)
        {
            Ellipse pEllipse = (Ellipse)objects[0];
            int pStatus = (int)objects[1];
            if (autolog)
            {
                sw.WriteLine("ChangeLedStatus(" + pEllipse + "," + pStatus + ")");
                sw.Flush();
            }
            switch (pStatus)
            {
                case 0:
                    pEllipse.Fill = Ellipse_Off;
                    break;
                case 1:
                    pEllipse.Fill = Ellipse_On;
                    break;
                default:
                    pEllipse.Fill = Ellipse_Disabled;
                    break;
            }
        }

        /// <summary>
        /// Sets an LED from any thread. Unlike FlagAsserted, it builds a fresh two-slot array for
        /// each call, and Invoke waits for ChangeLedStatus to finish. The ref parameter passes the
        /// field's current Ellipse, and this method does not reassign it.
        /// </summary>
        public void ChangeStatus(ref Ellipse ellipse, int status)
        {
            object[] ledParameters = new object[2];
            ledParameters[0] = ellipse;
            ledParameters[1] = status;
            Dispatcher.Invoke(DispatcherPriority.Normal, SetActionChangeLedStatus, ledParameters);
        }







        /// <summary>
        /// Only clears the status list, or replaces it with a prompt when no adapter is connected.
        /// </summary>
        private void btn_Refresh_Click(object sender, RoutedEventArgs e)
        {
            if (!msaManager.IsConnected())
            {
                lb_DisplayStatus.Items.Clear();
                lb_DisplayStatus.Items.Insert(0, "Please connect to Device");
                return;
            }
            else
                lb_DisplayStatus.Items.Clear();
        }

        /// <summary>
        /// Toggles the monitor. A pause adds a request and waits, pumping the dispatcher, until the
        /// monitor thread parks; a resume removes one request. If another handler still has its own
        /// pause pending, the monitor stays parked until that handler resumes too.
        /// </summary>
        private void btn_PauseMonitor_Click(object sender, RoutedEventArgs e)
        {
            if (!threadIsSleep)
            {
                PauseMonitor();
                btn_PauseMonitor.Content = "Resume Monitor";
                lb_DisplayStatus.Items.Clear();
                lb_DisplayStatus.Items.Insert(0, "Monitor is paused");
            }
            else
            {
                btn_PauseMonitor.Content = "Pause Monitor";
                ResumeMonitor();
                lb_DisplayStatus.Items.Clear();
                lb_DisplayStatus.Items.Insert(0, "Monitor is running");
            }
        }

        /// <summary>
        /// Runs the dispatcher queue for one round on the calling thread. A nested DispatcherFrame
        /// is pushed, and it ends when the queued callback, posted at Normal priority, clears
        /// Continue. Work queued before it at Normal or higher priority is processed during this
        /// call, including the monitor thread's pending Invoke calls.
        /// </summary>
        public void DoEvents()
        {
            DispatcherFrame frame = new DispatcherFrame();
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Normal,
                new SendOrPostCallback(delegate (object arg)
                {
                    var f = arg as DispatcherFrame;
                    f.Continue = false;

                }), frame);
            Dispatcher.PushFrame(frame);
        }

        /// <summary>
        /// UI side of the handshake. It adds a pause request, then pumps the dispatcher until the
        /// monitor thread sets threadIsSleep. The pumping is needed because the monitor thread may
        /// be blocked in Dispatcher.Invoke; a plain wait here would leave both threads waiting on
        /// each other. Other UI events can also run while it waits. If the monitor is already
        /// parked from an earlier request, it returns at once.
        /// </summary>
        public void PauseMonitor()
        {

            running.Add(true);
            while (!threadIsSleep)
            {
                DoEvents();
            }

        }

        /// <summary>
        /// Removes one pause request. The monitor thread leaves WaitExecution only when the list is
        /// empty. A call with no request pending does nothing.
        /// </summary>
        public void ResumeMonitor()
        {
            if (running.Count > 0)
                running.RemoveAt(0);

        }

        /// <summary>
        /// Sets both the window's static autolog and msaManager's own flag, so both start and stop
        /// logging to SFPLog.log together.
        /// </summary>
        private void chk_AutoLog_Click(object sender, RoutedEventArgs e)
        {
            if (chk_AutoLog.IsChecked.Value)
            {
                autolog = true;
                msaManager.autolog = true;
            }
            else
            {
                autolog = false;
                msaManager.autolog = false;
            }
        }

        /// <summary>
        /// Toggles the connection of the selected adapter. Connecting enables the monitor for that
        /// instance, applies devId, pings for firmware data, lights OK and sets host power index 1,
        /// matching rb_33. Disconnecting turns the monitor off for the instance and blanks all four
        /// status LEDs. The monitor is paused throughout, so no pass runs against a half-open
        /// connection.
        /// </summary>
        private void btn_Initialize_Click(object sender, RoutedEventArgs e)
        {
            PauseMonitor();
            // Reset so that a new connection starts with the full allowance of failed pings.
            usbConTimesLost = 0;
            if (!msaManager.IsConnected())
            {
                if (msaManager.Connect() == true)
                {
                    enableMonitor[msaManager.MSAUsbInstance] = true;
                    btn_PauseMonitor.IsEnabled = true;
                    lb_DisplayStatus.Items.Clear();

                    if (msaManager.GetDeviceCount() > 0)
                    {
                        // devId is also copied into fwinfo, so the device ID is in place before
                        // the Ping below.
                        msaManager.SetDeviceID(devId);
                        fwinfo.FWDeviceID = (byte)devId;
                    }


                    // A failed ping here only shows a message. The connection stays open, and the
                    // monitor's own failure count decides whether it is dropped later.
                    if (!msaManager.Ping(ref fwinfo))
                    {
                        lb_DisplayStatus.Items.Insert(0, "Unable to get boad Firmware Information");
                    }
                    else
                    {
                        // Each line is inserted at index 0, so the list reads in reverse order:
                        // Connected to Host, Board Firmware Info:, Device ID, FW Rev., Compiled
                        // on.
                        lb_DisplayStatus.Items.Insert(0, "Compiled on : " + fwinfo.DateAndTime);
                        lb_DisplayStatus.Items.Insert(0, "FW Rev. : " + fwinfo.FWRev.ToString());
                        lb_DisplayStatus.Items.Insert(0, "Device ID : " + fwinfo.FWDeviceID.ToString());
                        lb_DisplayStatus.Items.Insert(0, "Board Firmware Info:");
                    }
                    lb_DisplayStatus.Items.Insert(0, "Connected to Host");

                    ChangeStatus(ref elps_Warning, 2);
                    ChangeStatus(ref elps_OK, 1);

                    elps_connection.Fill = Brushes.LimeGreen;
                    btn_Initialize.Content = "Disconnect";


                    // Setting rb_33.IsChecked in code does not raise its Click event, so SetPower
                    // is called directly to keep the hardware and the radio button in step.
                    msaManager.SetPower(1);
                    rb_33.IsChecked = true;
                }
                else
                {
                    // A failed Connect leaves the monitor off for this instance and lights Warning
                    // red.
                    enableMonitor[msaManager.MSAUsbInstance] = false;
                    ChangeStatus(ref elps_Warning, 0);
                    ChangeStatus(ref elps_OK, 2);
                }


            }
            else //Else of if !isConnected
            {
                enableMonitor[msaManager.MSAUsbInstance] = false;
                btn_PauseMonitor.IsEnabled = false;
                elps_connection.Fill = Brushes.Red;

                btn_Initialize.Content = "Initialize";
                msaManager.Disconnect();
                lb_DisplayStatus.Items.Clear();
                lb_DisplayStatus.Items.Add("Disconnected.");
                ChangeStatus(ref elps_Warning, 2);
                ChangeStatus(ref elps_OK, 2);
                ChangeStatus(ref elps_ModuleFound, 2);
                ChangeStatus(ref elps_ModuleNotFound, 2);

            }

            ResumeMonitor();

        }

        /// <summary>
        /// Opens the About window without blocking, because Show is used rather than ShowDialog.
        /// </summary>
        private void btn_About_Click(object sender, RoutedEventArgs e)
        {
            About ab = new About();
            ab.Show();
        }

        /// <summary>
        /// Read-modify-write of port 0x03, where only bit 0, driven by cbox_txdis, changes.
        /// Example: port 0x0E with the box checked becomes 0x0F, and port 0x0F with the box cleared
        /// becomes 0x0E. Every exit path calls ResumeMonitor, including the exception handler.
        /// </summary>
        private void chkPortDControls_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                PauseMonitor();

                byte portValue = 0x00;
                CheckBox chk = (CheckBox)sender;



                if (!msaManager.GetPort(0x03, ref portValue))
                {

                    MessageBox.Show("could not read port D.");
                    ResumeMonitor();
                    return;

                }
                // Any other sender leaves the value unchanged, so the port is written back with
                // the value just read.
                switch (chk.Name)
                {
                    case "cbox_txdis":
                        if (cbox_txdis.IsChecked.Value)
                            portValue |= 0x01;   //xxxx xxx X          read from least right.
                        else
                            portValue &= 0xFE;   //xxxx xxx O
                        break;
                    default:
                        break;
                }
                if (!msaManager.SetPort(0x03, portValue))
                {
                    MessageBox.Show("Could not Set Port.");
                    ResumeMonitor();
                    return;

                }

                ResumeMonitor();
            }
            catch (Exception ee)
            {
                ResumeMonitor();
                MessageBox.Show(ee.Message);
            }
        }

        /// <summary>
        /// The same read-modify-write on port 0x00, where cbox_rs0 drives bit 0 and cbox_rs1 drives
        /// bit 1. Example: 0x01 with cbox_rs1 checked becomes 0x03, and clearing cbox_rs0 then
        /// gives 0x02.
        /// </summary>
        private void chkPortAControls_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                PauseMonitor();

                byte portValue = 0x00;
                CheckBox chk = (CheckBox)sender;



                if (!msaManager.GetPort(0x00, ref portValue))
                {

                    MessageBox.Show("could not read port A.");
                    ResumeMonitor();
                    return;

                }
                switch (chk.Name)
                {
                    case "cbox_rs0":
                        if (cbox_rs0.IsChecked.Value)
                            portValue |= 0x01;   //xxxx xxx X          read from least right.
                        else
                            portValue &= 0xFE;   //xxxx xxx O
                        break;
                    case "cbox_rs1":
                        if (cbox_rs1.IsChecked.Value)
                            portValue |= 0x02;   //xxxx xxX x          read from least right.
                        else
                            portValue &= 0xFD;   //xxxx xxO x
                        break;
                    default:
                        break;
                }
                if (!msaManager.SetPort(0x00, portValue))
                {
                    MessageBox.Show("Could not Set Port A.");
                    ResumeMonitor();
                    return;

                }

                ResumeMonitor();
            }
            catch (Exception ee)
            {
                ResumeMonitor();
                MessageBox.Show(ee.Message);
            }


        }
        #endregion

        #region advance memory content functions

        /// <summary>
        /// Writes one byte to slaveAdd. The address box is read as decimal, and the value box as
        /// hex from its first two characters, so "3F" and "3F12" both write 0x3F. A one-character
        /// value such as "5" is refused and must be typed as "05". VerifyAddress checks a copy of
        /// the address text, and the conversion uses the box text itself.
        /// </summary>
        private void btn_write_Click(object sender, RoutedEventArgs e)
        {
            if (!msaManager.IsConnected())
            {
                lb_DisplayStatus.Items.Clear();
                lb_DisplayStatus.Items.Add("Please Connect to the device");
            }

            else
            {

                byte add = 0;
                byte val = 0x00;
                PauseMonitor();

                string regAdd = tbox_registerAdd.Text;
                if (tbox_value.Text.Length > 1)
                {
                    if (msaManager.VerifyAddress(ref regAdd))
                    {
                        add = Convert.ToByte(tbox_registerAdd.Text);
                        val = Convert.ToByte(tbox_value.Text.Substring(0, 2), 16);
                        msaManager.I2CWrite_WithManySlaves(slaveAdd, add, val);
                    }
                    else
                    {
                        tbox_registerAdd.Text = "";
                        MessageBox.Show("Error: Address Required (0 to 255)");
                    }
                }
                else
                    MessageBox.Show("Error: Insufficient Data to Write");
                ResumeMonitor();
            }
        }

        /// <summary>
        /// Sets the slave address from the radio buttons. A0h and A2h set slaveAdd at once, while
        /// the other button only blanks the text box and leaves slaveAdd as it was until
        /// b_setSlaveAd_Click. The page controls are disabled while the box shows A0 and enabled
        /// for anything else.
        /// </summary>
        private void rb_slaveAddress_Click(object sender, RoutedEventArgs e)
        {
            switch (((RadioButton)sender).Name)
            {
                case "rb_A0h":
                    tbox_slaveadd.Text = "A0";
                    slaveAdd = 0xA0;
                    break;

                case "rb_A2h":
                    tbox_slaveadd.Text = "A2";
                    slaveAdd = 0xA2;
                    break;

                case "rb_other":
                    tbox_slaveadd.Text = " ";
                    break;

                default:
                    tbox_slaveadd.Text = "Select a slave address";
                    break;
            }

            if (tbox_slaveadd.Text.Trim() == "A0" || tbox_slaveadd.Text.Trim() == "a0")
            {
                rb_Page00.IsEnabled = false;
                rb_Page01.IsEnabled = false;
                rb_Page02.IsEnabled = false;
                rb_otherPage.IsEnabled = false;
                tbox_pageNum.IsEnabled = false;
                btn_setPageNum.IsEnabled = false;
            }
            else
            {
                rb_Page00.IsEnabled = true;
                rb_Page01.IsEnabled = true;
                rb_Page02.IsEnabled = true;
                rb_otherPage.IsEnabled = true;
                tbox_pageNum.IsEnabled = true;
                btn_setPageNum.IsEnabled = true;
            }

        }

        /// <summary>
        /// Parses the text box as hex into slaveAdd, so "A2" gives 0xA2 and "50" gives 0x50. Text
        /// that is not hex, or is above FF, throws from Convert.ToByte. The page controls are then
        /// enabled for every address except A0.
        /// </summary>
        private void b_setSlaveAd_Click(object sender, RoutedEventArgs e)
        {
            if (tbox_slaveadd.Text.Trim() == "")
            {
                MessageBox.Show("Enter a slave address.", "SFP", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            slaveAdd = Convert.ToByte(tbox_slaveadd.Text.Trim(), 16);

            if (tbox_slaveadd.Text.Trim() == "A0" || tbox_slaveadd.Text.Trim() == "a0")
            {
                rb_Page00.IsEnabled = false;
                rb_Page01.IsEnabled = false;
                rb_Page02.IsEnabled = false;
                rb_otherPage.IsEnabled = false;
                tbox_pageNum.IsEnabled = false;
                btn_setPageNum.IsEnabled = false;
            }
            else
            {
                rb_Page00.IsEnabled = true;
                rb_Page01.IsEnabled = true;
                rb_Page02.IsEnabled = true;
                rb_otherPage.IsEnabled = true;
                tbox_pageNum.IsEnabled = true;
                btn_setPageNum.IsEnabled = true;
            }



        }

        /// <summary>
        /// Reads one byte and shows it as two hex digits. Before the read it writes MemPage to A2h
        /// byte 127 to select the page, whatever slaveAdd is. The address box is parsed as decimal,
        /// so "100" reads byte 0x64. Only element 0 of the returned array is used.
        /// </summary>
        private void btn_read_Click(object sender, RoutedEventArgs e)
        {
            if (!msaManager.IsConnected())
            {
                lb_DisplayStatus.Items.Clear();
                lb_DisplayStatus.Items.Add("Please Connect to the device");
            }

            else
            {

                PauseMonitor();

                byte add;

                byte[] val = new byte[1];
                string regAdd = tbox_registerAdd.Text;
                if (msaManager.VerifyAddress(ref regAdd) == false)
                {
                    tbox_registerAdd.Text = "";
                    MessageBox.Show("Error: Address Required (0 to 255)");
                }
                else
                {
                    msaManager.I2CWrite_WithManySlaves(0xA2, 127, MemPage);
                    add = Convert.ToByte(Convert.ToInt32(tbox_registerAdd.Text));
                    val = msaManager.I2CRead_WithManySlaves(slaveAdd, add);
                    tbox_value.Text = val[0].ToString("X2");

                }

                ResumeMonitor();

            }
        }

        /// <summary>
        /// The page box is parsed as decimal, so "10" means page 10, not 0x10; values above 255
        /// throw.
        /// </summary>
        private void btn_setPageNum_Click(object sender, RoutedEventArgs e)
        {
            if (tbox_pageNum.Text.Trim() == "")
            {
                MessageBox.Show("Enter a page number.", "SFP", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            MemPage = Convert.ToByte(tbox_pageNum.Text.Trim());
        }

        /// <summary>
        /// Pages 0, 1 and 2 set MemPage at once. The other-page button only blanks the box for
        /// btn_setPageNum_Click.
        /// </summary>
        private void rb_memPag_Click(object sender, RoutedEventArgs e)
        {
            switch (((RadioButton)sender).Name)
            {
                case "rb_Page00":
                    tbox_pageNum.Text = "00"; MemPage = 0x00;
                    break;

                case "rb_Page01":
                    tbox_pageNum.Text = "01"; MemPage = 0x01;
                    break;

                case "rb_Page02":
                    tbox_pageNum.Text = "02"; MemPage = 0x02;
                    break;

                case "rb_otherPage":
                    tbox_pageNum.Text = " ";
                    break;

                default:
                    tbox_pageNum.Text = "Select a Memory Page";
                    break;
            }
        }

        /// <summary>
        /// Reads a range of single bytes into the multi-byte grid, one row per address, using the
        /// decimal start and end boxes. The count is end − start + 1 and must be 1 to 256. Example:
        /// start 96 and end 105 give 10 rows for bytes 96 to 105, while an end below the start
        /// gives a count of zero or less and only an error message. The page is written to A2h byte
        /// 127 before each read.
        /// </summary>
        private void b_ReadMultiByte_Click(object sender, RoutedEventArgs e)
        {
            if (!msaManager.IsConnected())
            {
                lb_DisplayStatus.Items.Clear();
                lb_DisplayStatus.Items.Add("Please Connect to the device");
            }

            else
            {
                byte startingAdd;
                byte[] val = new byte[32];
                int numOfReading, endAdd, i;


                string tbStrAdd = tb_StartingAddressDec.Text;
                string tbEndAdd = tb_EndAddressDec.Text;
                PauseMonitor();

                if (msaManager.VerifyAddress(ref tbStrAdd) == true && msaManager.VerifyAddress(ref tbEndAdd) == true)
                {
                    numOfReading = Convert.ToInt32(tb_EndAddressDec.Text) - Convert.ToInt32(tb_StartingAddressDec.Text) + 1;
                    if (numOfReading > 0 && numOfReading < 257)
                    {
                        // The grid is cleared and sized to exactly the range before filling, so no
                        // rows from an earlier, larger range remain.
                        dgv_MultiByteContent.Rows.Clear();
                        dgv_MultiByteContent.Rows.Add(numOfReading);
                        dgv_MultiByteContent.RowCount = numOfReading;
                        startingAdd = Convert.ToByte(Convert.ToUInt32(tb_StartingAddressDec.Text));

                        for (i = 0; i < numOfReading; i++)
                        {
                            // Despite its name, endAdd is the current address, start + i; the
                            // modulo keeps it within a byte.
                            endAdd = ((startingAdd + i) % 256);
                            msaManager.I2CWrite_WithManySlaves(0xA2, 127, MemPage);
                            val = msaManager.I2CRead_WithManySlaves(slaveAdd, Convert.ToByte(endAdd));
                            dgv_MultiByteContent[0, i].Value = endAdd.ToString();
                            dgv_MultiByteContent[1, i].Value = val[0].ToString("X2");
                        }
                    }
                    else
                    {
                        MessageBox.Show("Error: Address Required (0 to 255)");
                    }
                }
                else
                {
                    // When an address is rejected, only the start box is cleared.
                    tb_StartingAddressDec.Text = "";
                }
                ResumeMonitor();
            }
        }

        /// <summary>
        /// Holds an address together with a byte array.
        /// </summary>
        class Add_Val
        {
            public Add_Val(int add, byte[] val)
            {
                address = add;
                value = val;
            }
            public int address { get; set; }
            public byte[] value { get; set; }
        }


        public List<string> listAddVal = new List<string>();


        /// <summary>
        /// Loads the view chosen in combo_pages from the module into the hex column of the memory
        /// grid. Index 0 reads A0h. Indices 1 and 2 read A2h after writing page 0 or 1 to byte 127.
        /// Index 3 reads A0h into rows 0 to 255 and A2h page 0 into rows 256 to 511. Reads go in
        /// 32-byte blocks, each copied whole at its offset, so eight blocks fill 256 bytes. Each
        /// cell assignment runs DataGridView_CellValueChanged, which fills the decimal and ASCII
        /// columns.
        /// </summary>
        private void b_refreshLoad_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!msaManager.IsConnected())
                {
                    lb_DisplayStatus.Items.Clear();
                    lb_DisplayStatus.Items.Add("Please Connect to the device");
                    return;
                }

                {
                    
                    this.Cursor = Cursors.Wait;

                    PauseMonitor();
                    Thread.Sleep(100);

                    if (combo_pages.SelectedIndex == 0)
                    {
                        byte[] val = new byte[32];
                        byte[] address = new byte[256];

                        for (int i = 0; i < 256; i += 32)
                        {
                            // Index 0 writes no page byte before reading A0h.
                            val = msaManager.I2CRead_WithManySlaves(0xA0, Convert.ToByte(i));
                            val.CopyTo(address, i);

                        }
                        for (int i = 0; i < 256; i++)
                        {
                            dgv_MemoryContent.DataGridView[1, i].Value = address[i].ToString("X2");
                        }

                    }




                    if (combo_pages.SelectedIndex == 1)
                    {

                        byte[] val = new byte[32];
                        byte[] address = new byte[256];
                        msaManager.I2CWrite_WithManySlaves(0xA2, 127, 0);

                        for (int i = 0; i < 256; i += 32)
                        {
                            val = msaManager.I2CRead_WithManySlaves(0xA2, Convert.ToByte(i));
                            val.CopyTo(address, i);
                        }
                        for (int i = 0; i < 256; i++)
                        {
                            dgv_MemoryContent.DataGridView[1, i].Value = address[i].ToString("X2");
                        }

                    }
                    if (combo_pages.SelectedIndex == 2)
                    {

                        byte[] val = new byte[32];
                        byte[] address = new byte[256];
                        msaManager.I2CWrite_WithManySlaves(0xA2, 127, 1);

                        for (int i = 0; i < 256; i += 32)
                        {
                            val = msaManager.I2CRead_WithManySlaves(0xA2, Convert.ToByte(i));
                            val.CopyTo(address, i);
                        }
                        for (int i = 0; i < 256; i++)
                        {
                            dgv_MemoryContent.DataGridView[1, i].Value = address[i].ToString("X2");
                        }

                    }
                    if (combo_pages.SelectedIndex == 3)
                    {
                        byte[] val = new byte[32];
                        byte[] address = new byte[512];
                        msaManager.I2CWrite_WithManySlaves(0xA2, 127, 0);

                        for (int i = 0; i < 256; i += 32)
                        {
                            val = msaManager.I2CRead_WithManySlaves(0xA0, Convert.ToByte(i));
                            val.CopyTo(address, i);
                        }
                        for (int i = 256; i < 512; i += 32)
                        {
                            // (byte)i wraps the row number to the A2h address: i = 256 reads byte
                            // 0, i = 288 reads byte 32, and so on up to i = 480 for byte 224.
                            val = msaManager.I2CRead_WithManySlaves(0xA2, (byte)i);
                            val.CopyTo(address, i);
                        }
                        // All 512 hex cells are filled, so the change handler runs 512 times.
                        for (int i = 0; i < 512; i++)
                        {
                            dgv_MemoryContent.DataGridView[1, i].Value = address[i].ToString("X2");
                        }
                    }

                    // With nothing selected, the monitor resumes and the cursor is restored before
                    // the return.
                    if (combo_pages.SelectedIndex == -1)
                    {
                        MessageBox.Show("Select a memory value from the drop down list.", "SFP", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        ResumeMonitor();
                        this.Cursor = Cursors.Arrow;
                        return;
                    }

                    // Reached after any of the four views: the monitor is resumed and the cursor
                    // restored.
                    ResumeMonitor();
                    this.Cursor = Cursors.Arrow;
                }
            }
            catch (Exception ee)
            {
                // An exception from any read or copy still resumes the monitor and restores the
                // cursor before the message is shown.
                ResumeMonitor();
                this.Cursor = Cursors.Arrow;
                MessageBox.Show(ee.Message);
            }
        }

        /// <summary>
        /// Writes every grid row of the selected view to the module, one byte per transaction. The
        /// page is selected first for the A2h views. Grid cells must hold valid hexadecimal, or
        /// byte.Parse throws and the error is shown.
        /// </summary>
        private void b_writeToHW_Click(object sender, RoutedEventArgs e)
        {
            if (!msaManager.IsConnected())
            {
                lb_DisplayStatus.Items.Clear();
                lb_DisplayStatus.Items.Add("Please Connect to the device");
            }

            else
            {
                PauseMonitor();

                byte Add = 0xA0;


                try
                {
                    switch (combo_pages.SelectedIndex)
                    {
                        case 0:
                            {
                                Add = 0xA0;
                                // All 256 rows are written, whether or not they differ from the
                                // module's contents.
                                for (int i = 0; i < 256; i++)
                                    msaManager.I2CWrite_WithManySlaves(Add, (byte)i, byte.Parse(dgv_MemoryContent.DataGridView[1, i].Value.ToString(), System.Globalization.NumberStyles.HexNumber));

                                break;
                            }
                        case 1:
                            {
                                Add = 0xA2;
                                // Page 0 is selected before the 256 writes, and case 2 selects
                                // page 1. Row 127 is written as well, so afterwards the page
                                // select byte holds whatever that grid row shows.
                                msaManager.I2CWrite_WithManySlaves(0xA2, 127, 0);
                                for (int i = 0; i < 256; i++)
                                    msaManager.I2CWrite_WithManySlaves(Add, (byte)i, byte.Parse(dgv_MemoryContent.DataGridView[1, i].Value.ToString(), System.Globalization.NumberStyles.HexNumber));

                                break;
                            }

                        case 2:
                            {
                                Add = 0xA2;
                                msaManager.I2CWrite_WithManySlaves(0xA2, 127, 1);
                                for (int i = 0; i < 256; i++)
                                    msaManager.I2CWrite_WithManySlaves(Add, (byte)i, byte.Parse(dgv_MemoryContent.DataGridView[1, i].Value.ToString(), System.Globalization.NumberStyles.HexNumber));

                                break;
                            }

                        case 3:
                            {
                                msaManager.I2CWrite_WithManySlaves(0xA2, 127, 0);
                                for (int i = 0; i < 256; i++)
                                    msaManager.I2CWrite_WithManySlaves(0xA0, (byte)i, byte.Parse(dgv_MemoryContent.DataGridView[1, i].Value.ToString(), System.Globalization.NumberStyles.HexNumber));
                                // (byte)i maps rows 256 to 511 onto A2h bytes 0 to 255, so row 383
                                // writes A2h byte 127.
                                for (int i = 256; i < 512; i++)
                                    msaManager.I2CWrite_WithManySlaves(0xA2, (byte)i, byte.Parse(dgv_MemoryContent.DataGridView[1, i].Value.ToString(), System.Globalization.NumberStyles.HexNumber));
                                break;
                            }
                        // With nothing selected, no write happens, and the monitor is resumed
                        // before the return.
                        case -1:
                            {
                                MessageBox.Show("Select a memory value from the drop down list.", "SFP", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                                ResumeMonitor();
                                return;
                            }

                    }
                }
                catch (Exception ee)
                {
                    // A parse or write error stops the loop at that row; the rows before it have
                    // already been written.
                    MessageBox.Show(ee.Message);
                }
                ResumeMonitor();
            }
        }

        /// <summary>
        /// Saves the memory grid as CSV. Three header lines (time, title, column names) are
        /// followed by one line per row with the address label, the hex value with a 0x prefix, the
        /// decimal value, the ASCII value and the description. All 512 rows are written for index
        /// 3, and the first 256 otherwise. The file is created or overwritten, and
        /// b_loadMSAfromFile_Click reads this layout back.
        /// </summary>
        private void b_saveMSAToFile_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.SaveFileDialog sfd = new System.Windows.Forms.SaveFileDialog();
            sfd.DefaultExt = ".csv";
            sfd.Filter = "Comma Separated Values (.csv)|*.csv";
            if (sfd.ShowDialog() == System.Windows.Forms.DialogResult.Cancel)
                return;

            // Every ".csv" in the chosen name is removed and one is added back at the end, so
            // "dump.csv" and "dump" both give dump.csv.
            fGrid = new FileStream(sfd.FileName.Replace(".csv", "") + ".csv", FileMode.Create, FileAccess.Write, FileShare.ReadWrite);
            sGrid = new StreamWriter(fGrid, System.Text.Encoding.ASCII);

            sGrid.WriteLine(DateTime.Now);

            sGrid.WriteLine("SFP Host: MSA");
            sGrid.WriteLine("Address, Hex, Decimal, ASCII, MSA Description");

            string line;
            if (combo_pages.SelectedIndex == 3)
            {
                for (int i = 0; i < 512; i++)
                {
                    line =
                    dgv_MemoryContent.DataGridView[0, i].Value.ToString() + ',' +
                    "0x" + dgv_MemoryContent.DataGridView[1, i].Value.ToString() + ',' +
                    dgv_MemoryContent.DataGridView[2, i].Value.ToString() + ',' +
                    dgv_MemoryContent.DataGridView[3, i].Value.ToString() + ',' +
                    dgv_MemoryContent.DataGridView[4, i].Value.ToString();

                    // Line breaks and double quotes are replaced by spaces so each row stays on
                    // one line. Commas inside values are kept, and the loader only uses the second
                    // field.
                    sGrid.WriteLine(line.Replace('\n', ' ').Replace('\r', ' ').Replace('\"', ' '));
                }
            }
            else
            {
                for (int i = 0; i < 256; i++)
                {
                    line =
                    dgv_MemoryContent.DataGridView[0, i].Value.ToString() + ',' +
                    "0x" + dgv_MemoryContent.DataGridView[1, i].Value.ToString() + ',' +
                    dgv_MemoryContent.DataGridView[2, i].Value.ToString() + ',' +
                    dgv_MemoryContent.DataGridView[3, i].Value.ToString() + ',' +
                    dgv_MemoryContent.DataGridView[4, i].Value.ToString();

                    sGrid.WriteLine(line.Replace('\n', ' ').Replace('\r', ' ').Replace('\"', ' '));
                }

            }


            sGrid.Flush();       // Clean the buffer.
            sGrid.Close();       // Release the file.
        }

        /// <summary>
        /// Static logging switch read by Monitor, SetTextBox and ChangeLedStatus; chk_AutoLog_Click
        /// sets it.
        /// </summary>
        public static bool autolog = false;
        System.IO.FileStream fGrid;
        /// <summary>
        /// Static writer for the CSV export, opened and closed within b_saveMSAToFile_Click.
        /// </summary>
        public static System.IO.StreamWriter sGrid = null;
        /// <summary>
        /// Loads hex values from a saved CSV into rows 0 to 255 of the memory grid only; nothing is
        /// written to the module until b_writeToHW_Click. The three header lines are skipped, and
        /// field 1 of each row loses its first two characters, the "0x" that the saver adds. Each
        /// assignment runs DataGridView_CellValueChanged, which checks the hex and refreshes the
        /// decimal and ASCII columns. From a 512-row file, only the first 256 rows are read.
        /// </summary>
        private void b_loadMSAfromFile_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult result = MessageBox.Show("This opertaion may take a few minutes, press OK to proceed.", "SFP Host", MessageBoxButton.OKCancel);
            if (result == MessageBoxResult.OK)
            {


                System.Windows.Forms.OpenFileDialog fo = new System.Windows.Forms.OpenFileDialog();
                fo.Filter = "Comma Separated Values (.csv)|*.csv";
                if (fo.ShowDialog() == System.Windows.Forms.DialogResult.Cancel)
                {
                    return;
                }


                sr = new StreamReader(fo.FileName);
                this.Cursor = Cursors.Wait;
                string[] line;
                sr.ReadLine();
                sr.ReadLine();
                sr.ReadLine();


                try
                {
                    for (int i = 0; i < 256; i++)
                    {
                        line = sr.ReadLine().Split(',');
                        dgv_MemoryContent.DataGridView[1, i].Value = line[1].Remove(0, 2);
                    }
                }
                catch (Exception)
                {
                    // A file cut short, or a row without its "0x" Hex column, ends the load here.
                    MessageBox.Show("Error: The file does not hold 256 rows of memory content.");
                }

                sr.Close();
                this.Cursor = Cursors.Arrow;
            }
        }
        /// <summary>
        /// Reader for the CSV import, opened and closed within b_loadMSAfromFile_Click.
        /// </summary>
        public static System.IO.StreamReader sr;

        /// <summary>
        /// Writes the multi-byte grid back: the hex value in row i goes to address start + i at
        /// slaveAdd, with the page written to A2h byte 127 before each byte. The range rules match
        /// b_ReadMultiByte_Click, so the grid should hold the rows that a read of the same start
        /// and end produced. A rejected address clears both boxes.
        /// </summary>
        private void b_SaveMultiByte_Click(object sender, RoutedEventArgs e)
        {
            if (!msaManager.IsConnected())
            {
                lb_DisplayStatus.Items.Clear();
                lb_DisplayStatus.Items.Add("Please Connect to the device");
            }

            else
            {
                byte startingAdd;
                int numOfReading, endAdd;


                string tbStrAdd = tb_StartingAddressDec.Text;
                string tbEndAdd = tb_EndAddressDec.Text;
                PauseMonitor();

                if (msaManager.VerifyAddress(ref tbStrAdd) == true && msaManager.VerifyAddress(ref tbEndAdd) == true)
                {
                    // Example: start 10 and end 12 give a count of 3, and bytes 10, 11 and 12 are
                    // written from rows 0, 1 and 2.
                    numOfReading = Convert.ToInt32(tbEndAdd) - Convert.ToInt32(tbStrAdd) + 1;
                    if (numOfReading > 0 && numOfReading < 257)
                    {
                        dgv_MultiByteContent.RowCount = numOfReading;
                        startingAdd = Convert.ToByte(Convert.ToUInt32(tb_StartingAddressDec.Text));

                        for (int i = 0; i < numOfReading; i++)
                        {
                            endAdd = ((startingAdd + i) % 256);
                            msaManager.I2CWrite_WithManySlaves(0xA2, 127, MemPage);
                            msaManager.I2CWrite_WithManySlaves(slaveAdd, Convert.ToByte(endAdd), byte.Parse(dgv_MultiByteContent[1, i].Value.ToString(), System.Globalization.NumberStyles.HexNumber));
                        }
                    }
                    else
                    {
                        MessageBox.Show("Error: Address Required (0 to 255)");
                    }
                }
                else
                {
                    tb_StartingAddressDec.Text = "";
                    tb_EndAddressDec.Text = "";
                }
                ResumeMonitor();
            }
        }

        #endregion

        #region control checks

        /// <summary>
        /// Clearing softwareRunning ends the monitor loop after its current pass. The thread is a
        /// background thread, so it does not keep the process open.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            softwareRunning = false;
        }

        /// <summary>
        /// Polled by the loop of the monitor thread.
        /// </summary>
        public bool softwareRunning = true;

        /// <summary>
        /// Sets or clears bit 6 of byte 110 through msaManager.controlsChecks; the A2h table labels
        /// byte 110 Status/Control. The monitor is paused around the access.
        /// </summary>
        private void chk_softtxdis_Click(object sender, RoutedEventArgs e)
        {
            PauseMonitor();
            msaManager.controlsChecks(110, BITS.BIT6, chk_softtxdis.IsChecked.Value);
            ResumeMonitor();
        }

        /// <summary>
        /// Same as the handler above, for bit 3 of byte 110.
        /// </summary>
        private void chk_softRS0select_Click(object sender, RoutedEventArgs e)
        {
            PauseMonitor();
            msaManager.controlsChecks(110, BITS.BIT3, chk_softRS0select.IsChecked.Value);
            ResumeMonitor();
        }

        /// <summary>
        /// Reads byte 110 and shows bits 7, 5, 4, 2, 1 and 0 on the state LEDs. Through
        /// FlagAsserted, a set bit shows red and a clear bit transparent. Bits 6 and 3, the two
        /// soft-control bits the check boxes write, are not shown.
        /// </summary>
        private void b_showPinsState_Click(object sender, RoutedEventArgs e)
        {
            PauseMonitor();
            msaManager.ReadAddresses(110, 0, ref ReadBuff);
            FlagAsserted(ref elps_txdisState, (msaManager.IsBitSet(ReadBuff[0], BITS.BIT7)));
            FlagAsserted(ref elps_rs1State, (msaManager.IsBitSet(ReadBuff[0], BITS.BIT5)));
            FlagAsserted(ref elps_rs0State, (msaManager.IsBitSet(ReadBuff[0], BITS.BIT4)));

            FlagAsserted(ref elps_txfaultState, (msaManager.IsBitSet(ReadBuff[0], BITS.BIT2)));
            FlagAsserted(ref elps_rxlosState, (msaManager.IsBitSet(ReadBuff[0], BITS.BIT1)));
            FlagAsserted(ref elps_datareadybarState, (msaManager.IsBitSet(ReadBuff[0], BITS.BIT0)));
            ResumeMonitor();


        }

        #endregion

        /// <summary>
        /// Writes both soft-control bits from the check boxes first, then reads byte 110 back, so
        /// the LEDs show the state after the writes.
        /// </summary>
        private void b_RefreshControls_Click(object sender, RoutedEventArgs e)
        {
            PauseMonitor();

            msaManager.controlsChecks(110, BITS.BIT6, chk_softtxdis.IsChecked.Value);
            msaManager.controlsChecks(110, BITS.BIT3, chk_softRS0select.IsChecked.Value);
            msaManager.ReadAddresses(110, 0, ref ReadBuff);
            FlagAsserted(ref elps_txdisState, (msaManager.IsBitSet(ReadBuff[0], BITS.BIT7)));
            FlagAsserted(ref elps_rs1State, (msaManager.IsBitSet(ReadBuff[0], BITS.BIT5)));
            FlagAsserted(ref elps_rs0State, (msaManager.IsBitSet(ReadBuff[0], BITS.BIT4)));

            FlagAsserted(ref elps_txfaultState, (msaManager.IsBitSet(ReadBuff[0], BITS.BIT2)));
            FlagAsserted(ref elps_rxlosState, (msaManager.IsBitSet(ReadBuff[0], BITS.BIT1)));
            FlagAsserted(ref elps_datareadybarState, (msaManager.IsBitSet(ReadBuff[0], BITS.BIT0)));
            ResumeMonitor();
        }

        /// <summary>
        /// Switches the memory view. It fills the descriptions and address labels for the chosen
        /// layout, then reloads the data through b_refreshLoad_Click, which only shows a prompt
        /// when no adapter is connected. In the 256-row views, rows 256 to 511 keep their earlier
        /// contents. Example label for index 0, row 10: "S.A. A0  Byte 10  (0Ah)".
        /// </summary>
        private void combo_pages_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.Cursor = Cursors.Wait;
            switch (combo_pages.SelectedIndex)
            {
                case 0:
                    {
                        FillMSADescriptionSaA0();
                        for (int i = 0; i < 256; i++)
                            dgv_MemoryContent.DataGridView[0, i].Value = "S.A. A0  Byte " + i.ToString() + "  (" + i.ToString("X2") + "h)";
                        b_refreshLoad_Click(sender, e);
                    }
                    break;
                case 1:
                    {
                        FillMSADescriptionSaA2();
                        for (int i = 0; i < 256; i++)
                            dgv_MemoryContent.DataGridView[0, i].Value = "S.A. A2 Page00  Byte " + i.ToString() + "  (" + i.ToString("X2") + "h)";
                        b_refreshLoad_Click(sender, e);
                    }
                    break;
                case 2:
                    {
                        FillMSADescriptionSaA2();
                        for (int i = 0; i < 256; i++)
                            dgv_MemoryContent.DataGridView[0, i].Value = "S.A. A2 Page01  Byte " + i.ToString() + "  (" + i.ToString("X2") + "h)";
                        b_refreshLoad_Click(sender, e);
                    }
                    break;
                case 3:
                    {
                        FillMSADescriptionSaA0andA2();
                        for (int i = 0; i < 256; i++)
                            dgv_MemoryContent.DataGridView[0, i].Value = "S.A. A0  Byte " + i.ToString() + "  (" + i.ToString("X2") + "h)";


                        // In the combined view, the decimal part counts A2h bytes from 0 while the
                        // hex part shows the row number, so row 300 reads "Byte 44 (12Ch)".
                        for (int i = 256; i < 512; i++)
                            dgv_MemoryContent.DataGridView[0, i].Value = "S.A. A2 Page00  Byte " + (i - 256).ToString() + "  (" + i.ToString("X2") + "h)";
                        b_refreshLoad_Click(sender, e);
                        break;
                    }
                // Index -1 (selection cleared) only shows a prompt and restores the cursor.
                case -1:
                    MessageBox.Show("Select a memory value from the drop down list.", "SFP", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    this.Cursor = Cursors.Arrow;
                    return;

            }
            this.Cursor = Cursors.Arrow;
        }

        /// <summary>
        /// Reads all 256 bytes of A0h in 32-byte blocks and decodes them into the identity fields:
        /// the check sums, the transceiver bits of bytes 3 to 10 as text per group, the lengths,
        /// the vendor strings, the wavelength, and the option and diagnostic bits as LEDs. Bytes 0
        /// to 2, 11 to 19, 66 and 67 are passed to the members of ID. When no adapter is connected,
        /// nothing is decoded, but the monitor is still paused and resumed.
        /// </summary>
        private void b_refreshPage_Click(object sender, RoutedEventArgs e)
        {
            int sumH = 0, sumL = 0;
            string str = "";
            byte[] val = new byte[32];
            byte[] address = new byte[256];

            PauseMonitor();

            if (msaManager.IsConnected())
            {
                for (int i = 0; i < 256; i += 32)
                {
                    val = msaManager.I2CRead_WithManySlaves(0xA0, Convert.ToByte(i));
                    val.CopyTo(address, i);
                }
                // sumH adds bytes 0 to 62, the span before the CC_BASE byte at 63, and sumL adds
                // bytes 64 to 94, the span before CC_EXT at 95.
                for (int i = 0; i < 63; i++)
                {
                    sumH += address[i];
                }
                for (int i = 64; i < 95; i++)
                {
                    sumL += address[i];
                }
                // Each sum is shown in full and as its low byte, for comparison with the stored
                // byte: a sum of 0x1A3C shows as "0x1A3C => 0x3C". The largest possible sumH, 63 ×
                // 255 = 16065, is 0x3EC1, so four digits are enough.
                txt_ccBaseCalc.Text = "0x" + sumH.ToString("X4") + " => 0x" + ((sumH) & 0xFF).ToString("X2");
                txt_ccExtCalc.Text = "0x" + sumL.ToString("X4") + " => 0x" + ((sumL) & 0xFF).ToString("X2");
                // The stored check bytes 63 and 95, as two hex digits each.
                txt_ccBase.Text = address[63].ToString("X2");
                txt_ccExt.Text = address[95].ToString("X2");

                //////////////////////////////////////////
                txt_moduleID.Text = ID._0_Identifier[address[0]];
                txt_extId.Text = ID._1_ExtIdentifier[address[1]];
                txt_connector.Text = ID._2_Connector[address[2]];

                #region Transceiver
                // Each group text is built up from the set bits of that group alone: str starts
                // empty for every group.
                if (msaManager.IsBitSet(address[3], BITS.BIT4))
                    str = "10G Base-SR ; ";
                if (msaManager.IsBitSet(address[3], BITS.BIT5))
                    str += "10G Base-LR ; ";
                if (msaManager.IsBitSet(address[3], BITS.BIT6))
                    str += "10G Base-LRM ; ";
                if (msaManager.IsBitSet(address[3], BITS.BIT7))
                    str += "10G Base-ER ; ";

                txt_10GE.Text = str;
                str = "";
                ////--------------------
                if (msaManager.IsBitSet(address[3], BITS.BIT0))
                    str = "1X Copper Passive ; ";
                if (msaManager.IsBitSet(address[3], BITS.BIT1))
                    str += "1X Copper Active ; ";
                if (msaManager.IsBitSet(address[3], BITS.BIT2))
                    str += "1X LX ; ";
                if (msaManager.IsBitSet(address[3], BITS.BIT3))
                    str += "1X SX ; ";

                txt_infiniband.Text = str;
                str = "";

                if (msaManager.IsBitSet(address[4], BITS.BIT6))
                    str = "ESCON SMF, 1310nm Laser ; ";
                if (msaManager.IsBitSet(address[4], BITS.BIT7))
                    str += "ESCON MMF, 1310nm LED ; ";

                txt_escon.Text = str;
                str = "";

                if (msaManager.IsBitSet(address[4], BITS.BIT0))
                    str = "OC-48, short reach*2 ; ";
                if (msaManager.IsBitSet(address[4], BITS.BIT1))
                    str += "OC-48, intermediate reach *2 ; ";
                if (msaManager.IsBitSet(address[4], BITS.BIT2))
                    str += "OC-48, long reach*2 ; ";
                if (msaManager.IsBitSet(address[4], BITS.BIT3))
                    str += "SONET reach specifier bit 2 ; ";
                if (msaManager.IsBitSet(address[4], BITS.BIT4))
                    str += "SONET reach specifier bit 1 ; ";
                if (msaManager.IsBitSet(address[4], BITS.BIT5))
                    str += "OC-192, short reach *2 ; ";

                // Bits of byte 5 extend the same SONET text; bits 3 and 7 of byte 5 are not
                // decoded.
                if (msaManager.IsBitSet(address[5], BITS.BIT0))
                    str += "OC-3, short reach *2 ; ";
                if (msaManager.IsBitSet(address[5], BITS.BIT1))
                    str += "OC-3, single mode, inter. reach *2 ; ";
                if (msaManager.IsBitSet(address[5], BITS.BIT2))
                    str += "OC-3, single mode, long reach *2 ; ";
                if (msaManager.IsBitSet(address[5], BITS.BIT4))
                    str += "OC-12, short reach *2 ; ";
                if (msaManager.IsBitSet(address[5], BITS.BIT5))
                    str += "OC-12, single mode, inter. reach *2 ; ";
                if (msaManager.IsBitSet(address[5], BITS.BIT6))
                    str += "OC-12, single mode, long reach *2 ; ";



                txt_sonet.Text = str;
                str = "";

                if (msaManager.IsBitSet(address[6], BITS.BIT0))
                    str = "1000BASE-SX ; ";
                if (msaManager.IsBitSet(address[6], BITS.BIT1))
                    str += "1000BASE-LX *3 ; ";
                if (msaManager.IsBitSet(address[6], BITS.BIT2))
                    str += "1000BASE-CX ; ";
                if (msaManager.IsBitSet(address[6], BITS.BIT3))
                    str += "1000BASE-T ; ";
                if (msaManager.IsBitSet(address[6], BITS.BIT4))
                    str += "100BASE-LX/LX10 ; ";
                if (msaManager.IsBitSet(address[6], BITS.BIT5))
                    str += "100BASE-FX ; ";
                if (msaManager.IsBitSet(address[6], BITS.BIT6))
                    str += "BASE-BX10 *3 ; ";
                if (msaManager.IsBitSet(address[6], BITS.BIT7))
                    str += "BASE-PX *3 ; ";

                txt_ethernet.Text = str;
                str = "";


                if (msaManager.IsBitSet(address[7], BITS.BIT3))
                    str = "medium distance (M) ; ";
                if (msaManager.IsBitSet(address[7], BITS.BIT4))
                    str += "long distance (L) ; ";
                if (msaManager.IsBitSet(address[7], BITS.BIT5))
                    str += "intermediate distance (I) ; ";
                if (msaManager.IsBitSet(address[7], BITS.BIT6))
                    str += "short distance (S) ; ";
                if (msaManager.IsBitSet(address[7], BITS.BIT7))
                    str += "very long distance (V) ; ";

                txt_FClinklength.Text = str;
                str = "";

                if (msaManager.IsBitSet(address[8], BITS.BIT4))
                    str = "Longwave laser (LL) *5 ; ";
                if (msaManager.IsBitSet(address[8], BITS.BIT5))
                    str += "Shortwave laser with OFC (SL) *4 ; ";
                if (msaManager.IsBitSet(address[8], BITS.BIT6))
                    str += "Shortwave laser w/o OFC (SN) *7 ; ";
                if (msaManager.IsBitSet(address[8], BITS.BIT7))
                    str += "Electrical intra-enclosure (EL) ; ";
                // The FC technology text is built from two bytes: byte 8 bits 4 to 7 and byte 7
                // bits 0 to 2.
                if (msaManager.IsBitSet(address[7], BITS.BIT0))
                    str += "Electrical inter-enclosure (EL) ; ";
                if (msaManager.IsBitSet(address[7], BITS.BIT1))
                    str += "Longwave laser (LC) *6 ; ";
                if (msaManager.IsBitSet(address[7], BITS.BIT2))
                    str += "Shortwave laser, linear Rx (SA) *7 ; ";

                txt_FCtech.Text = str;
                str = "";

                if (msaManager.IsBitSet(address[8], BITS.BIT2))
                    str = "Passive Cable *8 ; ";
                if (msaManager.IsBitSet(address[8], BITS.BIT3))
                    str += "Active Cable *8 ; ";

                txt_sfpcable.Text = str;
                str = "";

                if (msaManager.IsBitSet(address[9], BITS.BIT0))
                    str = "Single Mode (SM) ; ";
                if (msaManager.IsBitSet(address[9], BITS.BIT2))
                    str += "Multimode, 50um (M5, M5E) ; ";
                if (msaManager.IsBitSet(address[9], BITS.BIT3))
                    str += "Multimode, 62.5um (M6) ; ";
                if (msaManager.IsBitSet(address[9], BITS.BIT4))
                    str += "Video Coax (TV) ; ";
                if (msaManager.IsBitSet(address[9], BITS.BIT5))
                    str += "Miniature Coax (MI) ; ";
                if (msaManager.IsBitSet(address[9], BITS.BIT6))
                    str += "Twisted Pair (TP) ; ";
                if (msaManager.IsBitSet(address[9], BITS.BIT7))
                    str += "Twin Axial Pair (TW) ; ";

                txt_FCtransmission.Text = str;
                str = "";

                if (msaManager.IsBitSet(address[10], BITS.BIT0))
                    str = "100 MBytes/sec ; ";
                if (msaManager.IsBitSet(address[10], BITS.BIT2))
                    str += "200 MBytes/sec ; ";
                if (msaManager.IsBitSet(address[10], BITS.BIT3))
                    str += "3200 MBytes/sec ; ";
                if (msaManager.IsBitSet(address[10], BITS.BIT4))
                    str += "400 MBytes/sec ; ";
                if (msaManager.IsBitSet(address[10], BITS.BIT5))
                    str += "1600 MBytes/sec ; ";
                if (msaManager.IsBitSet(address[10], BITS.BIT6))
                    str += "800 MBytes/sec ; ";
                if (msaManager.IsBitSet(address[10], BITS.BIT7))
                    str += "1200 MBytes/sec ; ";

                txt_FCspeed.Text = str;
                #endregion
                txt_encoding.Text = ID._11_Encoding[address[11]];
                txt_br.Text = ID._12_BrNominal(address[12]);

                txt_rateId.Text = ID._13_RateIdentifier[address[13]];

                txt_lenSmfKm.Text = ID._14_Length(address[14]);
                txt_lengthSmf.Text = ID._15_Length(address[15]);
                txt_length50.Text = ID._16_Length(address[16]);
                txt_length62.Text = ID._17_Length(address[17]);
                txt_lengthOm4.Text = ID._18_Length(address[18]);
                txt_lengthOm3.Text = ID._19_Length(address[19]);

                str = "";
                // Vendor name: bytes 20 to 35 are turned into characters one by one, padding
                // included. Byte 36 is not part of it.
                for (int i = 20; i < 36; i++)
                {
                    str += Convert.ToChar(address[i]).ToString();
                }
                txt_Vname.Text = str;
                //-------------
                str = "";
                // Bytes 37 to 39 are turned into characters the same way, not formatted as hex.
                for (int i = 37; i < 40; i++)
                {
                    str += Convert.ToChar(address[i]).ToString();
                }
                txt_Voui.Text = str;

                str = "";
                for (int i = 40; i < 56; i++)
                {
                    str += Convert.ToChar(address[i]).ToString();
                }
                txt_Vpn.Text = str;

                str = "";
                for (int i = 56; i < 60; i++)
                {
                    str += Convert.ToChar(address[i]).ToString();
                }
                txt_Vrev.Text = str;

                // Bytes 60 and 61 are the laser wavelength in nm, high byte first.
                txt_wavelength.Text = ((address[60] << 8) | address[61]).ToString() + " nm";
                ///////////

                if (msaManager.IsBitSet(address[64], BITS.BIT0))
                    elps_64_0.Fill = Ellipse_On;
                else
                    elps_64_0.Fill = Ellipse_Disabled;

                // Each option bit lights its LED lime when set and makes it transparent when
                // clear. Byte 64 bits 0 to 5 and byte 65 bits 1 to 7 each have an LED.
                if (msaManager.IsBitSet(address[64], BITS.BIT1))
                    elps_64_1.Fill = Ellipse_On;
                else
                    elps_64_1.Fill = Ellipse_Disabled;

                if (msaManager.IsBitSet(address[64], BITS.BIT2))
                    elps_64_2.Fill = Ellipse_On;
                else
                    elps_64_2.Fill = Ellipse_Disabled;

                if (msaManager.IsBitSet(address[64], BITS.BIT3))
                    elps_64_3.Fill = Ellipse_On;
                else
                    elps_64_3.Fill = Ellipse_Disabled;

                if (msaManager.IsBitSet(address[64], BITS.BIT4))
                    elps_64_4.Fill = Ellipse_On;
                else
                    elps_64_4.Fill = Ellipse_Disabled;

                if (msaManager.IsBitSet(address[64], BITS.BIT5))
                    elps_64_5.Fill = Ellipse_On;
                else
                    elps_64_5.Fill = Ellipse_Disabled;
                //---------------------

                if (msaManager.IsBitSet(address[65], BITS.BIT1))
                    elps_65_1.Fill = Ellipse_On;
                else
                    elps_65_1.Fill = Ellipse_Disabled;

                if (msaManager.IsBitSet(address[65], BITS.BIT2))
                    elps_65_2.Fill = Ellipse_On;
                else
                    elps_65_2.Fill = Ellipse_Disabled;

                if (msaManager.IsBitSet(address[65], BITS.BIT3))
                    elps_65_3.Fill = Ellipse_On;
                else
                    elps_65_3.Fill = Ellipse_Disabled;

                if (msaManager.IsBitSet(address[65], BITS.BIT4))
                    elps_65_4.Fill = Ellipse_On;
                else
                    elps_65_4.Fill = Ellipse_Disabled;

                if (msaManager.IsBitSet(address[65], BITS.BIT5))
                    elps_65_5.Fill = Ellipse_On;
                else
                    elps_65_5.Fill = Ellipse_Disabled;

                if (msaManager.IsBitSet(address[65], BITS.BIT6))
                    elps_65_6.Fill = Ellipse_On;
                else
                    elps_65_6.Fill = Ellipse_Disabled;

                if (msaManager.IsBitSet(address[65], BITS.BIT7))
                    elps_65_7.Fill = Ellipse_On;
                else
                    elps_65_7.Fill = Ellipse_Disabled;
                //--------------------------
                txt_brMax.Text = ID._66_BRmax(address[66]);
                txt_brMin.Text = ID._67_BRmin(address[67]);

                str = "";
                // Vendor serial number: 16 characters from bytes 68 to 83.
                for (int i = 68; i < 84; i++)
                {
                    str += Convert.ToChar(address[i]).ToString();
                }
                txt_Vsn.Text = str;

                str = "";
                // Date code: 8 characters from bytes 84 to 91.
                for (int i = 84; i < 92; i++)
                {
                    str += Convert.ToChar(address[i]).ToString();
                }
                txt_datecode.Text = str;
                //------------
                if (msaManager.IsBitSet(address[92], BITS.BIT2))
                    elps_92_2.Fill = Ellipse_On;
                else
                    elps_92_2.Fill = Ellipse_Disabled;

                // Byte 92 bits 2 to 7 and byte 93 bits 1 to 7 light the elps_92_* and elps_93_*
                // LEDs the same way.
                if (msaManager.IsBitSet(address[92], BITS.BIT3))
                    elps_92_3.Fill = Ellipse_On;
                else
                    elps_92_3.Fill = Ellipse_Disabled;

                if (msaManager.IsBitSet(address[92], BITS.BIT4))
                    elps_92_4.Fill = Ellipse_On;
                else
                    elps_92_4.Fill = Ellipse_Disabled;

                if (msaManager.IsBitSet(address[92], BITS.BIT5))
                    elps_92_5.Fill = Ellipse_On;
                else
                    elps_92_5.Fill = Ellipse_Disabled;

                if (msaManager.IsBitSet(address[92], BITS.BIT6))
                    elps_92_6.Fill = Ellipse_On;
                else
                    elps_92_6.Fill = Ellipse_Disabled;

                if (msaManager.IsBitSet(address[92], BITS.BIT7))
                    elps_92_7.Fill = Ellipse_On;
                else
                    elps_92_7.Fill = Ellipse_Disabled;


                if (msaManager.IsBitSet(address[93], BITS.BIT1))
                    elps_93_1.Fill = Ellipse_On;
                else
                    elps_93_1.Fill = Ellipse_Disabled;

                if (msaManager.IsBitSet(address[93], BITS.BIT2))
                    elps_93_2.Fill = Ellipse_On;
                else
                    elps_93_2.Fill = Ellipse_Disabled;

                if (msaManager.IsBitSet(address[93], BITS.BIT3))
                    elps_93_3.Fill = Ellipse_On;
                else
                    elps_93_3.Fill = Ellipse_Disabled;

                if (msaManager.IsBitSet(address[93], BITS.BIT4))
                    elps_93_4.Fill = Ellipse_On;
                else
                    elps_93_4.Fill = Ellipse_Disabled;

                if (msaManager.IsBitSet(address[93], BITS.BIT5))
                    elps_93_5.Fill = Ellipse_On;
                else
                    elps_93_5.Fill = Ellipse_Disabled;

                if (msaManager.IsBitSet(address[93], BITS.BIT6))
                    elps_93_6.Fill = Ellipse_On;
                else
                    elps_93_6.Fill = Ellipse_Disabled;

                if (msaManager.IsBitSet(address[93], BITS.BIT7))
                    elps_93_7.Fill = Ellipse_On;
                else
                    elps_93_7.Fill = Ellipse_Disabled;

                // Byte 94 is shown as a plain decimal number.
                txt_sffCompl.Text = address[94].ToString();
            }
            // Reached on both paths, matching the PauseMonitor above.
            ResumeMonitor();
        }

        /// <summary>
        /// Setting SelectedIndex to 0 raises combo_pages_SelectionChanged, which builds the A0h
        /// view and tries to load it.
        /// </summary>
        private void tc_Monitor_Loaded(object sender, RoutedEventArgs e)
        {
            combo_pages.SelectedIndex = 0;
            elps_on.Fill = Ellipse_On;
        }

        /// <summary>
        /// Reads port 0x03 and copies bits 1, 2 and 3 into cbox_txfault, cbox_rxlos and
        /// cbox_modabs. It does nothing when no adapter is connected. A failed read shows a message
        /// and resumes the monitor.
        /// </summary>
        private void b_refreshModOutput_Click(object sender, RoutedEventArgs e)
        {
            if (msaManager.IsConnected())
            {
                PauseMonitor();
                byte portValue = 0x00;

                if (!msaManager.GetPort(0x03, ref portValue))
                {
                    MessageBox.Show("Could not read port D.");
                    ResumeMonitor();
                    return;
                }
                if (!msaManager.IsBitSet(portValue, BITS.BIT1))
                    cbox_txfault.IsChecked = false;
                else
                    cbox_txfault.IsChecked = true;

                if (!msaManager.IsBitSet(portValue, BITS.BIT2))
                    cbox_rxlos.IsChecked = false;
                else
                    cbox_rxlos.IsChecked = true;

                if (!msaManager.IsBitSet(portValue, BITS.BIT3))
                    cbox_modabs.IsChecked = false;
                else
                    cbox_modabs.IsChecked = true;

                ResumeMonitor();
            }
        }

        /// <summary>
        /// Updates the port check boxes when the tab changes: port 0x03 bit 0 goes to cbox_txdis,
        /// and port 0x00 bits 0 and 1 go to cbox_rs0 and cbox_rs1, the bits the chkPort handlers
        /// write. SelectionChanged is a routed event that bubbles up from inner selectors such as
        /// combo_pages, so e.Source is checked to act only on the tab control's own change. Setting
        /// IsChecked in code raises no Click, so no port write follows.
        /// </summary>
        private void tc_Monitor_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Ignored until the window has loaded.
            if (!IsLoaded)
                return;

            if (msaManager.IsConnected() && e.Source is TabControl)
            {
                PauseMonitor();
                byte portValue = 0x00;

                if (!msaManager.GetPort(0x03, ref portValue))
                {
                    MessageBox.Show("Could not read port D.");
                    ResumeMonitor();
                    return;
                }
                if (!msaManager.IsBitSet(portValue, BITS.BIT0))
                    cbox_txdis.IsChecked = false;
                else
                    cbox_txdis.IsChecked = true;


                // portValue is reused and now holds port A.
                if (!msaManager.GetPort(0x00, ref portValue))
                {
                    MessageBox.Show("Could not read port A.");
                    ResumeMonitor();
                    return;
                }
                if (!msaManager.IsBitSet(portValue, BITS.BIT0))
                    cbox_rs0.IsChecked = false;
                else
                    cbox_rs0.IsChecked = true;

                if (!msaManager.IsBitSet(portValue, BITS.BIT1))
                    cbox_rs1.IsChecked = false;
                else
                    cbox_rs1.IsChecked = true;



                ResumeMonitor();
            }
        }

        /// <summary>
        /// Shows the password dialog modally. dvt_Tab becomes visible only when the dialog reports
        /// a verified password, and nothing here hides it again.
        /// </summary>
        private void lbl_sfpHost_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            PasswordWindow pw = new PasswordWindow();
            pw.ShowDialog();

            pw.passwordBox.Focus();
            if (pw.PasswordVerified)
            {
                dvt_Tab.Visibility = System.Windows.Visibility.Visible;
            }
        }

        /// <summary>
        /// The selected index of cbo_test_PortAddress is used directly as the port number, so index
        /// 0 is port 0x00 and index 3 is port 0x03, the ports the other handlers use. The value is
        /// shown as two hex digits.
        /// </summary>
        private void btn_test_PortRead_Click(object sender, RoutedEventArgs e)
        {
            PauseMonitor();
            int portNum = cbo_test_PortAddress.SelectedIndex;
            byte portVal = 0x00;
            msaManager.GetPort((byte)portNum, ref portVal);
            txt_test_PortValue.Text = portVal.ToString("X2");
            ResumeMonitor();
        }

        /// <summary>
        /// The value box is parsed as hex, so "1F" writes 0x1F to the selected port.
        /// </summary>
        private void btn_test_PortWrite_Click(object sender, RoutedEventArgs e)
        {
            PauseMonitor();
            int portNum = cbo_test_PortAddress.SelectedIndex;
            byte portVal = Byte.Parse(txt_test_PortValue.Text, System.Globalization.NumberStyles.HexNumber);
            msaManager.SetPort((byte)portNum, portVal);
            ResumeMonitor();
        }

        /// <summary>
        /// Starts the web address through the shell, which opens it in the default browser.
        /// </summary>
        private void img_logo_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            System.Diagnostics.Process.Start("http://www.vendor.example");
        }

        /// <summary>
        /// The hover handlers only switch between the hand and arrow cursors.
        /// </summary>
        private void img_logo_MouseEnter(object sender, MouseEventArgs e)
        {
            this.Cursor = Cursors.Hand;
        }

        private void img_logo_MouseLeave(object sender, MouseEventArgs e)
        {
            this.Cursor = Cursors.Arrow;
        }

        private void Label_MouseEnter(object sender, MouseEventArgs e)
        {
            this.Cursor = Cursors.Hand;
        }

        private void Label_MouseLeave(object sender, MouseEventArgs e)
        {
            this.Cursor = Cursors.Arrow;
        }

        private void Label_MouseEnter_1(object sender, MouseEventArgs e)
        {
            this.Cursor = Cursors.Hand;
        }

        private void Label_MouseLeave_1(object sender, MouseEventArgs e)
        {
            this.Cursor = Cursors.Arrow;
        }

        private void RadioButton_Address_Click(object sender, RoutedEventArgs e)
        {
            switch (((RadioButton)sender).Name)
            {
                case "rb_decAdd":
                    if (System.Text.RegularExpressions.Regex.IsMatch(tbox_registerAdd.Text, @"(^[a-fA-F0-9]+$){2}"))
                    {
                        MessageBox.Show("OK");
                    }
                    break;

                // Turns a decimal address into two hex digits: "200" becomes "C8". btn_read_Click
                // and btn_write_Click parse this box as decimal.
                case "rb_hexAdd":
                    tbox_registerAdd.Text = Convert.ToByte(tbox_registerAdd.Text).ToString("X2");
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Converts the value box between hex and decimal in place: rb_ValueDec turns "C8" into
        /// "200", and rb_ValueHex turns "200" into "C8". btn_write_Click parses the first two
        /// characters of this box as hex whichever form is shown.
        /// </summary>
        private void RadioButton_Value_Click(object sender, RoutedEventArgs e)
        {
            switch (((RadioButton)sender).Name)
            {
                case "rb_ValueDec":
                    tbox_value.Text = Byte.Parse(tbox_value.Text, System.Globalization.NumberStyles.HexNumber).ToString("D");
                    break;

                case "rb_ValueHex":
                    tbox_value.Text = Convert.ToByte(tbox_value.Text).ToString("X2");
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Rebuilds the adapter list when the count has changed. Each previously counted instance
        /// is selected in turn and disconnected if open, the count is read again, enableMonitor is
        /// reallocated all false, and the list is refilled with indices 0 to n − 1. isDetectHWdone
        /// is false while the items change, so the SelectionChanged events from Items.Clear are
        /// ignored. It is then set back to true, so selecting index 0 runs cb_usb_SelectionChanged
        /// for the first adapter.
        /// </summary>
        private void cb_usb_DropDownOpened(object sender, EventArgs e)
        {
            if (initialized && deviceCount != msaManager.GetDeviceCount())
            {
                PauseMonitor();
                isDetectHWdone = false;
                //first close opened usb connections if exists
                for (int i = 0; i < deviceCount; i++)
                {
                    // MSAUsbInstance is switched for each index, so that IsConnected and
                    // Disconnect are asked about instance i.
                    msaManager.MSAUsbInstance = (ushort)i;
                    if (msaManager.IsConnected())
                        msaManager.Disconnect();
                }
                //re-count devices
                deviceCount = msaManager.GetDeviceCount();
                enableMonitor = new bool[deviceCount];
                cb_usb.Items.Clear();
                for (int i = 0; i < deviceCount; i++)
                {
                    cb_usb.Items.Add(i);
                }


                isDetectHWdone = true;
                cb_usb.SelectedIndex = 0;
                ResumeMonitor();
            }
        }

        /// <summary>
        /// Makes the chosen adapter current and updates the connection controls from its state. For
        /// a connected adapter it also reads port 0x03 bit 0 into cbox_txdis and port 0x00 bits 1
        /// and 0 into cbox_rs1 and cbox_rs0, with the monitor paused. An exception still resumes
        /// the monitor before the message.
        /// </summary>
        private void cb_usb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (isDetectHWdone)
            {
                msaManager.MSAUsbInstance = (ushort)cb_usb.SelectedIndex;

                // A new selection that is not connected blanks both module LEDs and disables the
                // Pause Monitor button.
                if (!msaManager.IsConnected())
                {
                    btn_Initialize.Content = "Initialize";
                    elps_connection.Fill = Brushes.Red;
                    // want to be sure that the module indicators are off, after selecting
                    // a different device than the one selected previously.
                    ChangeStatus(ref elps_ModuleFound, 2);
                    ChangeStatus(ref elps_ModuleNotFound, 2);

                    btn_PauseMonitor.IsEnabled = false;
                }
                else
                {
                    btn_Initialize.Content = "Disconnect";
                    elps_connection.Fill = Brushes.LimeGreen;
                    btn_PauseMonitor.IsEnabled = true;

                    try
                    {
                        byte portValue = 0x00;
                        byte portValueD = 0x00;

                        PauseMonitor();



                        msaManager.GetPort(0x03, ref portValueD);

                        msaManager.GetPort(0x00, ref portValue);

                        if (msaManager.IsBitSet(portValueD, BITS.BIT0))
                            cbox_txdis.IsChecked = true;
                        else
                            cbox_txdis.IsChecked = false;

                        if (msaManager.IsBitSet(portValue, BITS.BIT1))
                            cbox_rs1.IsChecked = true;
                        else
                            cbox_rs1.IsChecked = false;

                        if (msaManager.IsBitSet(portValue, BITS.BIT0))
                            cbox_rs0.IsChecked = true;
                        else
                            cbox_rs0.IsChecked = false;

                        ResumeMonitor();
                    }
                    catch (Exception ee)
                    {
                        ResumeMonitor();
                        MessageBox.Show(ee.Message);
                    }
                }
            }
        }

        /// <summary>
        /// Consecutive failed pings counted by Monitor; a good ping and btn_Initialize_Click reset
        /// it to 0.
        /// </summary>
        int usbConTimesLost = 0;

        /// <summary>
        /// First device scan, the same as cb_usb_DropDownOpened without the disconnect loop.
        /// Because deviceCount starts at 0, it does nothing when no adapter is attached, and
        /// enableMonitor keeps its single false entry.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (initialized && deviceCount != msaManager.GetDeviceCount())
            {
                PauseMonitor();
                isDetectHWdone = false;
                deviceCount = msaManager.GetDeviceCount();
                enableMonitor = new bool[deviceCount];
                cb_usb.Items.Clear();
                for (int i = 0; i < deviceCount; i++)
                {
                    cb_usb.Items.Add(i);
                }


                isDetectHWdone = true;
                cb_usb.SelectedIndex = 0;
                ResumeMonitor();
            }
        }

        /// <summary>
        /// Maps the three radio buttons to SetPower arguments: rb_315 to 0, rb_33 to 1 and rb_345
        /// to 2. btn_Initialize_Click uses 1, with rb_33, on connect. Any other sender only pauses
        /// and resumes the monitor.
        /// </summary>
        private void rb_HostVcc_Click(object sender, RoutedEventArgs e)
        {
            RadioButton rb = (RadioButton)sender;
            PauseMonitor();
            switch (rb.Name)
            {
                case "rb_315":
                    msaManager.SetPower(0);
                    break;
                case "rb_33":
                    msaManager.SetPower(1);
                    break;
                case "rb_345":
                    msaManager.SetPower(2);
                    break;
            }
            ResumeMonitor();
        }
    }
}
