/*
 * Turns raw bytes from an SFP module's identification fields into readable text. cls_ID fills six
 * byte-to-text tables in its constructor for fields that hold codes. Its methods scale the numeric
 * fields and add units. The tables are SafeDictionary instances, so a code with no entry reads
 * back as null and never throws. Callers pass the raw byte and get a string; no state changes
 * after construction.
 */
namespace SFP_GUI.app_code.MSA
{
    using System.Collections.Generic;

    /// <summary>
    /// The tables are public fields, so callers index them directly, for example
    /// _2_Connector[0x07], and a code with no entry yields null.
    /// </summary>
    class cls_ID
    {
        public SafeDictionary<byte, string> _0_Identifier = new SafeDictionary<byte, string>();
        public SafeDictionary<byte, string> _1_ExtIdentifier = new SafeDictionary<byte, string>();
        public SafeDictionary<byte, string> _2_Connector = new SafeDictionary<byte, string>();
        public SafeDictionary<byte, string> _13_RateIdentifier = new SafeDictionary<byte, string>();
        public SafeDictionary<byte, string> _94_Compliance = new SafeDictionary<byte, string>();
        public SafeDictionary<byte, string> _11_Encoding = new SafeDictionary<byte, string>();

        /// <summary>
        /// Each key is added once per table. A repeated key would throw from Dictionary.Add and
        /// stop construction.
        /// </summary>
        public cls_ID()
        {
            #region _0_Identifier (Type of serial transceiver)
            _0_Identifier.Add(0x00, "Unknown or unspecified");
            _0_Identifier.Add(0x01, "GBIC");
            _0_Identifier.Add(0x02, "Module soldered to motherboard");
            _0_Identifier.Add(0x03, "SFP");
            #endregion
            #region _1_ExtIdentifier (Compliant SFF-8074 spec -> only in SFP, GBIC module)
            _1_ExtIdentifier.Add(0x00, " GBIC definition is not specified or the GBIC definition is not compliant with a defined MOD_DEF");
            // Keys 1 through 7 are filled here. Key 4 gets its own wording and the others share a
            // numbered template, so 3 gives "GBIC is compliant with MOD_DEF 3".
            for (int i = 1; i < 8; i++)
            {
                if (i == 4)
                {
                    _1_ExtIdentifier.Add(0x04, "GBIC/SFP function is defined by two-wire interface ID only");
                }
                else
                {
                    _1_ExtIdentifier.Add((byte)i, "GBIC is compliant with MOD_DEF " + i.ToString());
                }
            }
            #endregion
            #region _2_Connector (Type of optical or copper cable connection)
            // Only the codes listed here have entries. Codes 0x0E through 0x1E and anything above
            // 0x24 read back as null.
            _2_Connector.Add(0x00, "Unknown or unspecified");
            _2_Connector.Add(0x01, "SC (Subsriber Connector");
            _2_Connector.Add(0x02, "Fibre Channel Style 1 copper connector");
            _2_Connector.Add(0x03, "Fibre Channel Style 2 copper connector");
            _2_Connector.Add(0x04, "BNC/TNC");
            _2_Connector.Add(0x05, "Fibre Channel coax headers");
            _2_Connector.Add(0x06, "Fiber Jack");
            _2_Connector.Add(0x07, "LC");
            _2_Connector.Add(0x08, "MT-RJ");
            _2_Connector.Add(0x09, "MU");
            _2_Connector.Add(0x0A, "SG");
            _2_Connector.Add(0x0B, "Optical Pigtail");
            _2_Connector.Add(0x0C, "MPO 1x12");
            _2_Connector.Add(0x0D, "MPO 2x16");
            _2_Connector.Add(0x1F, "Reserved");
            _2_Connector.Add(0x20, "HSSDC II");
            _2_Connector.Add(0x21, "Copper Pigtail");
            _2_Connector.Add(0x22, "RJ45");
            _2_Connector.Add(0x23, "No Separable Connector");
            _2_Connector.Add(0x24, "MXC 2x16");
            #endregion
            #region _13_RateIdentifier
            // Every code from 0x00 to 0x0F has an entry, so these lookups return null only above
            // 0x0F.
            _13_RateIdentifier.Add(0x00, "Unspecified");
            _13_RateIdentifier.Add(0x01, "SFF-8079 (4/2/1G Rate_Select & AS0/AS1");
            _13_RateIdentifier.Add(0x02, "SFF-8431 (8/4/2G RX Rate_Select only");
            _13_RateIdentifier.Add(0x03, "Unspecified");
            _13_RateIdentifier.Add(0x04, "SFF-8431 (8/4/2G TX Rate_Select only");
            _13_RateIdentifier.Add(0x05, "Unspecified");
            _13_RateIdentifier.Add(0x06, "SFF-8431 (8/4/2G Independant RX & TX Rate_Select");
            _13_RateIdentifier.Add(0x07, "Unspecified");
            _13_RateIdentifier.Add(0x08, "FC-PI-5 (16/8/4G Rate_Select only)");
            _13_RateIdentifier.Add(0x09, "Unspecified");
            _13_RateIdentifier.Add(0x0A, "FC-PI-5 (16/8/4G Independant RX, TX Rate_Select)");
            _13_RateIdentifier.Add(0x0B, "Unspecified");
            _13_RateIdentifier.Add(0x0C, "FC-PI-6 (16/8/4G Independant RX, TX Rate_Select)");
            _13_RateIdentifier.Add(0x0D, "Unspecified");
            _13_RateIdentifier.Add(0x0E, "10/8G RX and TX Rate_Select");
            _13_RateIdentifier.Add(0x0F, "Unspecified");
            #endregion
            #region _94_Compliance
            _94_Compliance.Add(0x00, "Digital Diagnostic functionality not included or undefined");
            _94_Compliance.Add(0x01, "Includes functionality described in Rev 9.3 of SFF-8472");
            _94_Compliance.Add(0x02, "Includes functionality described in Rev 9.5 of SFF-8472");
            _94_Compliance.Add(0x03, "Includes functionality described in Rev 10.2 of SFF-8472");
            _94_Compliance.Add(0x04, "Includes functionality described in Rev 10.4 of SFF-8472");
            _94_Compliance.Add(0x05, "Includes functionality described in Rev 11.0 of SFF-8472");
            _94_Compliance.Add(0x06, "Includes functionality described in Rev 11.3 of SFF-8472");
            _94_Compliance.Add(0x07, "Includes functionality described in Rev 11.4 of SFF-8472");
            _94_Compliance.Add(0x08, "Includes functionality described in Rev 12.0 of SFF-8472");
            #endregion
            #region _11_Encoding
            _11_Encoding.Add(0x00, "Unspecified");
            _11_Encoding.Add(0x01, "8B/10B");
            _11_Encoding.Add(0x02, "4B/5B");
            _11_Encoding.Add(0x03, "NRZ");
            _11_Encoding.Add(0x04, "Manchester");
            _11_Encoding.Add(0x05, "SONET Scrambled");
            _11_Encoding.Add(0x06, "64B/66B");
            _11_Encoding.Add(0x07, "256B/257B");
            #endregion
        }

        /// <summary>
        /// The byte counts units of 100 MBd. For example, 0x67 (103) gives "10300MBd", with no
        /// space before the unit. Only 0xFF takes the fixed text.
        /// </summary>
        public string _12_BrNominal(byte val)
        {
            if (val < 0xFF)
            {
                // The byte is promoted to int before multiplying, so the largest value, 254 * 100
                // = 25400, cannot overflow.
                return (val * 100).ToString() + "MBd";
            }
            else
            {
                return "> 25 GB/s";
            }
        }
        /// <summary>
        /// The byte is a length in whole kilometres. Zero means not supported and 0xFF means beyond
        /// the largest value. For example, 10 gives "10 Km".
        /// </summary>
        public string _14_Length(byte val)
        {
            if (val == 0x00)
            {
                return "not supported";
            }
            else
            {
                if (val == 0xFF)
                {
                    return "> 254 Km";
                }
                else
                {
                    return val.ToString() + " Km";
                }
            }
        }
        /// <summary>
        /// The byte counts 100 m steps, so 5 gives "500 m" and 254 gives "25400 m".
        /// </summary>
        public string _15_Length(byte val)
        {
            if (val == 0x00)
            {
                return "not supported";
            }
            else
            {
                if (val == 0xFF)
                {
                    return "> 25.4 Km";
                }
                else
                {
                    return (val * 100).ToString() + " m";
                }
            }
        }
        /// <summary>
        /// The byte counts 10 m steps, so 30 gives "300 m". The same scaling is used at 17 and 19.
        /// </summary>
        public string _16_Length(byte val)
        {
            if (val == 0x00)
            {
                return "not supported";
            }
            else
            {
                if (val == 0xFF)
                {
                    return "> 2.54 Km";
                }
                else
                {
                    return (val * 10).ToString() + " m";
                }
            }
        }
        public string _17_Length(byte val)
        {
            if (val == 0x00)
            {
                return "not supported";
            }
            else
            {
                if (val == 0xFF)
                {
                    return "> 2.54 Km";
                }
                else
                {
                    return (val * 10).ToString() + " m";
                }
            }
        }

        /// <summary>
        /// One byte is read two ways: as 10 m steps for fiber and as 1 m steps for copper.
        /// </summary>
        public string _18_Length(byte val)
        {
            if (val == 0x00)
            {
                return "not supported";
            }
            else
            {
                if (val == 0xFF)
                {
                    return "Fiber > 2.54 Km Or Copper > 254 m";
                }
                else
                {
                    // For example, 3 gives "Fiber 30 m Or Copper 3 m".
                    return "Fiber " + (val * 10).ToString() + " m Or Copper " + val.ToString() + " m";
                }
            }
        }
        public string _19_Length(byte val)
        {
            if (val == 0x00)
            {
                return "not supported";
            }
            else
            {
                if (val == 0xFF)
                {
                    return "> 2.54 Km";
                }
                else
                {
                    return (val * 10).ToString() + " m";
                }
            }
        }

        /// <summary>
        /// The byte counts 250 MBd steps, so 4 gives "1000 MBd". Zero means not specified.
        /// </summary>
        public string _66_BRmax(byte val)
        {
            if (val == 0x00)
            {
                return "not specified";
            }
            else
            {
                return (val * 250).ToString() + " MBd";
            }
        }
        /// <summary>
        /// Zero means not specified. Any other value is shown as a percentage as it stands, with no
        /// scaling.
        /// </summary>
        public string _67_BRmin(byte val)
        {
            if (val == 0x00)
            {
                return "not specified";
            }
            else
            {
                // The byte is the margin in percent, so 5 gives "+/- 5 %".
                return "+/- " + val.ToString() + " %";
            }
        }

    }
    /// <summary>
    /// Wraps Dictionary so that a null value is never stored and a missing key reads back as null.
    /// The class constraint on TValue is what lets the indexer return null. The members hide the
    /// base ones rather than override them, so this behaviour holds only when the object is used
    /// through a SafeDictionary reference.
    /// </summary>
    public class SafeDictionary<TKey, TValue> : Dictionary<TKey, TValue> where TValue : class
    {
        /// <summary>
        /// A null value is dropped silently, so that key stays absent and later reads of it return
        /// null.
        /// </summary>
        public new void Add(TKey key, TValue value)
        {
            if (value == null)
                return;

            // A duplicate key still reaches Dictionary.Add and throws ArgumentException.
            base.Add(key, value);
        }

        /// <summary>
        /// Removing a key that is not present does nothing instead of reporting it.
        /// </summary>
        public new void Remove(TKey key)
        {
            if (!ContainsKey(key))
                return;

            base.Remove(key);
        }
        public new TValue this[TKey key]
        {
            get
            {
                TValue val;
                // TryGetValue avoids the KeyNotFoundException the base indexer would throw, and
                // turns a miss into null.
                if (!this.TryGetValue(key, out val))
                    return null;
                return val;
            }
            set
            {
                // Assigning null deletes the entry, which keeps the rule that a stored value is
                // never null.
                if (value == null)
                {
                    Remove(key);
                    return;
                }

                base[key] = value;                   
            }
        }

    }
}
