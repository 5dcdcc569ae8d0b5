/*
 * Converts one channel's settings to and from a fixed 480-byte record. The record holds a 16-byte
 * zero-terminated tag, then header bytes for source, math type, units, decimals and bar-graph
 * settings, then a parameter area from offset 40 whose layout depends on the math type. The
 * byte-array constructor first runs the index constructor for defaults, then overwrites them from
 * the record and builds the matching Math_ subclass. GetByteConfig writes the same offsets back
 * from the current fields. The two switches must agree on every offset, so a layout change has to
 * be made in both. Multi-byte numbers go through BitConverter and so follow the host's byte order.
 */
using System;
using System.Text;

namespace Consolidator.Core
{
    /// <summary>
    /// Tag, units, per_units and decimals are used here without being declared, so they come from
    /// SourceItem; the fields below are the channel-specific part of the record.
    /// </summary>
    public class Channel : Configuration.SourceItem
    {
        /// <summary>
        /// The tag field spans TagLength + 1 = 16 bytes (offsets 0–15), one more than the text so a
        /// terminating zero fits; every later offset is written relative to this constant, so
        /// changing it shifts the whole record.
        /// </summary>
        public const int TagLength = 15;

        /// <summary>
        /// Stored as a source byte at offset 17 and an ID byte at offset 18.
        /// </summary>
        public SourceID input_source;
        /// <summary>
        /// Its Type decides the byte at offset 19 and which parameter layout is used from offset 40
        /// on; every constructor here assigns it.
        /// </summary>
        public Math_ MyMath;
        /// <summary>
        /// Written as 1 or 0 at offset 26; on read any nonzero byte counts as true.
        /// </summary>
        public bool show_bg;
        /// <summary>
        /// Stored in the single byte at offset 27, so only values 0 to 255 round-trip.
        /// </summary>
        public int colors;
        /// <summary>
        /// Kept as four-byte floats at offsets 28 and 32.
        /// </summary>
        public float bg_percent_0;
        public float bg_percent_100;

        /// <summary>
        /// Sets the defaults the byte-array constructor starts from: two decimals, no math, bar
        /// graph shown over 0 to 100; colors stays 0.
        /// </summary>
        public Channel(int i)
            : base(Source.Channel, (byte)i)
        {
            this.decimals = 2;
            this.input_source = new SourceID();
            this.MyMath = new Math_None();
            this.show_bg = true;
            this.bg_percent_0 = 0.0f;
            this.bg_percent_100 = 100.0f;
        }

        /// <summary>
        /// SourceItem's copy constructor handles the inherited fields; source and math get new
        /// objects from SourceID's copy constructor and NewCopy instead of rhs's references being
        /// assigned.
        /// </summary>
        public Channel(Channel rhs)
            : base(rhs)
        {
            this.input_source = new SourceID(rhs.input_source);
            this.MyMath = rhs.MyMath.NewCopy();
            this.colors = rhs.colors;
            this.show_bg = rhs.show_bg;
            this.bg_percent_0 = rhs.bg_percent_0;
            this.bg_percent_100 = rhs.bg_percent_100;
        }

        /// <summary>
        /// The array must reach the last offset the chosen math reads, up to index 479 for the
        /// multi-point case, or indexing and BitConverter throw. A math byte with no case below
        /// leaves MyMath as the Math_None set by this(i).
        /// </summary>
        public Channel(int i, byte[] byteConfig) :
            this(i)
        {
            // Decodes all 16 tag bytes, then cuts at the first zero byte, so "Tank 1" followed by
            // zeros becomes "Tank 1". If the field holds no zero byte, IndexOf returns -1 and
            // Remove throws ArgumentOutOfRangeException.
            tag = Encoding.UTF8.GetString(byteConfig, 0, TagLength + 1);
            tag = tag.Split('\0')[0];

            // Offset 16 (pane mode, written by GetByteConfig) is skipped on read; 17 is the source
            // kind, 18 its ID and 19 the math type.
            Source source = (Source)byteConfig[TagLength+2];
            this.input_source = new SourceID(source, byteConfig[TagLength + 3]);
            Math math = (Math)byteConfig[TagLength + 4];

            // Offsets 20–21 and 22–23 are (type, pick) pairs; offset 24 is neither read nor
            // written, so it stays zero.
            this.units = new Units((Units.Type)byteConfig[TagLength + 5], byteConfig[TagLength + 6]);
            this.per_units = new Units((Units.Type)byteConfig[TagLength + 7], byteConfig[TagLength + 8]);
            // Decimals at 25, bar-graph flag at 26, colors at 27.
            this.decimals = byteConfig[10 + TagLength];
            this.show_bg = (byteConfig[11 + TagLength] == 0) ? false : true;
            this.colors = byteConfig[12 + TagLength];
            // The floats sit at 28–31 and 32–35; bytes 36–39 are unused, so the math parameters
            // start at 25 + TagLength = 40.
            this.bg_percent_0 = BitConverter.ToSingle(byteConfig, 13 + TagLength);
            this.bg_percent_100 = BitConverter.ToSingle(byteConfig, 13 + 4 + TagLength);

            // Each case creates one Math_ subclass and reads only its own parameter bytes; cases
            // without parameters only choose the type.
            switch (math)
            {
                case Math.NONE:
                {
                    Math_None m = new Math_None();
                    this.MyMath = m;
                }
                break;

                case Math.CONSTANT:
                {
                    Math_Constant m = new Math_Constant();
                    // The constant is one double at offsets 40–47.
                    m.ValueK = BitConverter.ToDouble(byteConfig, 25 + TagLength);
                    this.MyMath = m;
                }
                break;

                case Math.KFACTOR:
                {
                    Math_KFactor m = new Math_KFactor();
                    m.KFactor = BitConverter.ToDouble(byteConfig, 25 + TagLength);
                    // Factor double at 40, enable flag at 48, cutoff double at 56; the flag takes
                    // a whole 8-byte slot, so every double stays a multiple of 8 past offset 40.
                    m.CutoffEnable = (byteConfig[33 + TagLength] == 0) ? false : true;
                    m.Cutoff = BitConverter.ToDouble(byteConfig, 41 + TagLength);
                    this.MyMath = m;
                }
                break;

                case Math.SCALE_FACTOR:
                {
                    Math_Factor m = new Math_Factor();
                    m.Factor = BitConverter.ToDouble(byteConfig, 25 + TagLength);
                    m.CutoffEnable = (byteConfig[33 + TagLength] == 0) ? false : true;
                    m.Cutoff = BitConverter.ToDouble(byteConfig, 41 + TagLength);
                    this.MyMath = m;
                }
                break;

                case Math.SCALE_LINEAR_2PT:
                {
                    // Two-point layout: inputs at 40 and 48, outputs at 56 and 64, enable flag at
                    // 72, cutoff at 80.
                    Math_Linear2pt m = new Math_Linear2pt();
                    m.Input[0] = BitConverter.ToDouble(byteConfig, 25 + TagLength);
                    m.Input[1] = BitConverter.ToDouble(byteConfig, 33 + TagLength);
                    m.Output[0] = BitConverter.ToDouble(byteConfig, 41 + TagLength);
                    m.Output[1] = BitConverter.ToDouble(byteConfig, 49 + TagLength);
                    m.CutoffEnable = (byteConfig[57 + TagLength] == 0) ? false : true;
                    m.Cutoff = BitConverter.ToDouble(byteConfig, 65 + TagLength);
                    this.MyMath = m;
                }
                break;

                case Math.SCALE_LINEAR_MLTPT:
                {
                    Math_LinearMltpt m = new Math_LinearMltpt();
                    // Point count byte at 40. The first two inputs are doubles at 48 and 56, and
                    // later points are floats packed from 64 (j = 2 gives 41 + 8 + 15 = 64, j = 3
                    // gives 68). j = 49 fills 252–255, so 50 points fit before the outputs start
                    // at 256.
                    int points = (int)byteConfig[25 + TagLength];
                    m.Input.Clear();
                    m.Input.Add(BitConverter.ToDouble(byteConfig, 33 + TagLength));
                    m.Input.Add(BitConverter.ToDouble(byteConfig, 41 + TagLength));
                    // With a count below 2 this loop does not run, but two inputs are still read
                    // above. Extra points are read as floats and widened, so they hold only single
                    // precision.
                    for (int j = 2; j < points; j++)
                    {
                        m.Input.Add(BitConverter.ToSingle(byteConfig, 41 + 4 * j + TagLength));
                    }

                    m.Output.Clear();
                    // Outputs mirror the inputs: doubles at 256 and 264, floats from 272. j = 49
                    // ends at 463, then flag 464 and cutoff 472–479 end exactly at the 480-byte
                    // size.
                    m.Output.Add(BitConverter.ToDouble(byteConfig, 241 + TagLength));
                    m.Output.Add(BitConverter.ToDouble(byteConfig, 249 + TagLength));
                    // Uses the same count as the inputs, since the record stores no separate
                    // output count.
                    for (int j = 2; j < points; j++)
                    {
                        m.Output.Add(BitConverter.ToSingle(byteConfig, 249 + 4 * j + TagLength));
                    }
                    m.CutoffEnable = (byteConfig[449 + TagLength] == 0) ? false : true;
                    m.Cutoff = BitConverter.ToDouble(byteConfig, 457 + TagLength);
                    this.MyMath = m;
                }
                break;

                case Math.SCALE_SQRT:
                {
                    Math_Sqroot m = new Math_Sqroot();
                    // Same offsets as the two-point linear case.
                    m.Input[0] = BitConverter.ToDouble(byteConfig, 25 + TagLength);
                    m.Input[1] = BitConverter.ToDouble(byteConfig, 33 + TagLength);
                    m.Output[0] = BitConverter.ToDouble(byteConfig, 41 + TagLength);
                    m.Output[1] = BitConverter.ToDouble(byteConfig, 49 + TagLength);
                    m.CutoffEnable = (byteConfig[57 + TagLength] == 0) ? false : true;
                    m.Cutoff = BitConverter.ToDouble(byteConfig, 65 + TagLength);
                    this.MyMath = m;
                }
                break;

                case Math.SCALE_PROGEXP:
                {
                    Math_ProgExp m = new Math_ProgExp();
                    // Exponent at 40, inputs at 48 and 56, outputs at 64 and 72, enable flag at
                    // 80, cutoff at 88.
                    m.Exponent = BitConverter.ToDouble(byteConfig, 25 + TagLength);
                    m.Input[0] = BitConverter.ToDouble(byteConfig, 33 + TagLength);
                    m.Input[1] = BitConverter.ToDouble(byteConfig, 41 + TagLength);
                    m.Output[0] = BitConverter.ToDouble(byteConfig, 49 + TagLength);
                    m.Output[1] = BitConverter.ToDouble(byteConfig, 57 + TagLength);
                    m.CutoffEnable = (byteConfig[65 + TagLength] == 0) ? false : true;
                    m.Cutoff = BitConverter.ToDouble(byteConfig, 73 + TagLength);
                    this.MyMath = m;
                }
                break;

                case Math.RHORZTANK:
                {
                    Math_RHorzTank m = new Math_RHorzTank();
                    // Two doubles at 40 and 48.
                    m.Diameter = BitConverter.ToDouble(byteConfig, 25 + TagLength);
                    m.Length = BitConverter.ToDouble(byteConfig, 33 + TagLength);
                    this.MyMath = m;
                }
                break;

                case Math.UNITS_CONVERSION:
                {
                    // This type and the other parameterless ones below read nothing past the
                    // header; GetByteConfig has no case for them, so their parameter area is
                    // written as zeros.
                    Math_UnitsConversion m = new Math_UnitsConversion();
                    this.MyMath = m;
                }
                break;

                case Math.TARE:
                {
                    Math_Tare m = new Math_Tare();
                    this.MyMath = m;
                }
                break;
                
                case Math.MAXIMUM:
                {
                    Math_Maximum m = new Math_Maximum();
                    this.MyMath = m;
                }
                break;

                case Math.MINIMUM:
                {
                    Math_Minimum m = new Math_Minimum();
                    this.MyMath = m;
                }
                break;

                case Math.BG_PERCENT:
                {
                    Math_BgPercent m = new Math_BgPercent();
                    this.MyMath = m;
                }
                break;

                case Math.SUM:
                {
                    // One source kind byte at 40 serves all members, then one ID byte each from
                    // 41, the member count at 141 and K as a double at 144–151. IDs run 41 to 140,
                    // so at most 100 fit before the count byte. Example: count 3 reads IDs at 41,
                    // 42 and 43, each paired with the source at 40.
                    int offset = 25 + TagLength;
                    Math_Sum m = new Math_Sum();
                    Source SOURCE = (Source)byteConfig[offset];
                    int howmany = (int)byteConfig[126 + TagLength];
                    for (int j = 0; j < howmany; j++)
                    {
                        m.SourceIDs.Add(new SourceID(SOURCE, byteConfig[26 + TagLength + j]));
                    }
                    m.K = BitConverter.ToDouble(byteConfig, 129 + TagLength);
                    this.MyMath = m;
                }
                break;

                case Math.DIFF:
                {
                    Math_Diff m = new Math_Diff();
                    // Two operands as (source, ID) pairs at 40–41 and 42–43; ABS_DIFF, MULTIPLY,
                    // DIVIDE, PCT_EFFICIENCY and SELECT use the same four bytes.
                    m.minuend = new SourceID((Source)byteConfig[25 + TagLength], byteConfig[26 + TagLength]);
                    m.subtrahend = new SourceID((Source)byteConfig[27 + TagLength], byteConfig[28 + TagLength]);
                    this.MyMath = m;
                }
                break;

                case Math.ABS_DIFF:
                {
                    Math_AbsDiff m = new Math_AbsDiff();
                    m.minuend = new SourceID((Source)byteConfig[25 + TagLength], byteConfig[26 + TagLength]);
                    m.subtrahend = new SourceID((Source)byteConfig[27 + TagLength], byteConfig[28 + TagLength]);
                    this.MyMath = m;
                }
                break;

                case Math.ABS:
                {
                    Math_Abs m = new Math_Abs();
                    this.MyMath = m;
                }
                break;

                case Math.AVERAGE:
                {
                    int offset = 25 + TagLength;
                    Math_Average m = new Math_Average();
                    // Same member list as SUM, but with no K; the Arbiter flag is at 142.
                    Source SOURCE = (Source)byteConfig[offset];
                    int howmany = (int)byteConfig[126 + TagLength];
                    for (int j = 0; j < howmany; j++)
                    {
                        m.SourceIDs.Add(new SourceID(SOURCE, byteConfig[26 + TagLength + j]));
                    }
                    m.Arbiter = (byteConfig[127 + TagLength] != 0);
                    this.MyMath = m;
                }
                break;

                case Math.WAVERAGE:
                {
                    int offset = 25 + TagLength;
                    Math_WAverage m = new Math_WAverage();
                    Source SOURCE = (Source)byteConfig[offset];
                    // Unlike SUM and AVERAGE, the count is at 61, so IDs fill only 41–60 (at most
                    // 20). The weights are doubles from 64, 8 bytes apart; the 20th weight ends at
                    // 223.
                    int n = (int)byteConfig[46 + TagLength];

                    for (int j = 0; j < n; j++)
                    {
                        m.SourceIDs.Add(new SourceID(SOURCE, byteConfig[25 + TagLength + 1 + j]));
                    }

                    for (int j = 0; j < n; j++)
                    {
                        // Reads n weights, the same count as the sources, so each source has
                        // exactly one weight.
                        m.weights.Add(BitConverter.ToDouble(byteConfig, 49 + TagLength + 8 * j));
                    }

                    this.MyMath = m;
                }
                break;

                case Math.MULTIPLY:
                {
                    Math_Multiply m = new Math_Multiply();
                    m.Multiplicand = new SourceID((Source)byteConfig[25 + TagLength], byteConfig[26 + TagLength]);
                    m.Multiplier = new SourceID((Source)byteConfig[27 + TagLength], byteConfig[28 + TagLength]);
                    this.MyMath = m;
                }
                break;

                case Math.DIVIDE:
                {
                    Math_Divide m = new Math_Divide();
                    m.Dividend = new SourceID((Source)byteConfig[25 + TagLength], byteConfig[26 + TagLength]);
                    m.Divisor = new SourceID((Source)byteConfig[27 + TagLength], byteConfig[28 + TagLength]);
                    this.MyMath = m;
                }
                break;

                case Math.GREATEST:
                {
                    int offset = 25 + TagLength;
                    Math_Greatest m = new Math_Greatest();
                    Source SOURCE = (Source)byteConfig[offset];
                    int howmany = (int)byteConfig[126 + TagLength];
                    for (int j = 0; j < howmany; j++)
                    {
                        m.SourceIDs.Add(new SourceID(SOURCE, byteConfig[26 + TagLength + j]));
                    }
                    // Same layout as AVERAGE: member IDs from 41, count at 141, Arbiter at 142.
                    m.Arbiter = (byteConfig[127 + TagLength] != 0);
                    this.MyMath = m;
                }
                break;

                case Math.LEAST:
                {
                    int offset = 25 + TagLength;
                    Math_Least m = new Math_Least();
                    Source SOURCE = (Source)byteConfig[offset];
                    int howmany = (int)byteConfig[126 + TagLength];
                    for (int j = 0; j < howmany; j++)
                    {
                        m.SourceIDs.Add(new SourceID(SOURCE, byteConfig[26 + TagLength + j]));
                    }
                    // Same layout as GREATEST.
                    m.Arbiter = (byteConfig[127 + TagLength] != 0);
                    this.MyMath = m;
                }
                break;

                case Math.PCT_EFFICIENCY:
                {
                    Math_PctEfficiency m = new Math_PctEfficiency();
                    m.A = new SourceID((Source)byteConfig[25 + TagLength], byteConfig[26 + TagLength]);
                    m.B = new SourceID((Source)byteConfig[27 + TagLength], byteConfig[28 + TagLength]);
                    this.MyMath = m;
                }
                break;

                case Math.DURATION:
                {
                    Math_Duration m = new Math_Duration();
                    // Two option bytes at 40 and 41, setpoint double at 48.
                    m.BreakOption = byteConfig[25 + TagLength];
                    m.LevelOption = byteConfig[26 + TagLength];
                    m.SetPt = BitConverter.ToDouble(byteConfig, 33 + TagLength);
                    this.MyMath = m;
                }
                break;

                case Math.SAMPLER:
                {
                    Math_Sampler m = new Math_Sampler();
                    // Interval and on-time are doubles at 40 and 48.
                    m.Interval = BitConverter.ToDouble(byteConfig, 25 + TagLength);
                    m.OnTime = BitConverter.ToDouble(byteConfig, 33 + TagLength);
                    this.MyMath = m;
                }
                break;

                case Math.ON_OFF_CONTROL:
                {
                    Math_OnOffControl m = new Math_OnOffControl();
                    m.SetPt = BitConverter.ToDouble(byteConfig, 25 + TagLength);
                    m.ResetPt = BitConverter.ToDouble(byteConfig, 33 + TagLength);
                    // Set and reset points are doubles at 40 and 48; the delays are signed 16-bit
                    // values at 56 and 58, so only −32768 to 32767 round-trip; the break option
                    // byte is at 60.
                    m.OnDelaySeconds = BitConverter.ToInt16(byteConfig, 41 + TagLength);
                    m.OffDelaySeconds = BitConverter.ToInt16(byteConfig, 43 + TagLength);
                    m.BreakOption = byteConfig[45 + TagLength];
                    this.MyMath = m;
                }
                break;

                case Math.RELAY_CYCLE_COUNT:
                {
                    Math_RelayCycleCount m = new Math_RelayCycleCount();
                    this.MyMath = m;
                }
                break;

                case Math.RELAY_RUNTIME:
                {
                    Math_RelayRuntime m = new Math_RelayRuntime();
                    this.MyMath = m;
                }
                break;

                case Math.MODBUS_INPUT_SECONDS:
                {
                    Math_ModbusInputSeconds m = new Math_ModbusInputSeconds();
                    this.MyMath = m;
                }
                break;

                case Math.MODBUS_OUTPUT_SECONDS:
                {
                    Math_ModbusOutputSeconds m = new Math_ModbusOutputSeconds();
                    this.MyMath = m;
                }
                break;

                case Math.SELECT:
                {
                    Math_Select m = new Math_Select();
                    m.A = new SourceID((Source)byteConfig[25 + TagLength], byteConfig[26 + TagLength]);
                    m.B = new SourceID((Source)byteConfig[27 + TagLength], byteConfig[28 + TagLength]);
                    this.MyMath = m;
                }
                break;

                case Math.SCHEDULE:
                    {
                        Math_Schedule m = new Math_Schedule();
                        // Ten bytes at 40–49: set day, hour and minute, reset day, hour and
                        // minute, then the set function's two bytes and the reset function's two
                        // bytes.
                        m.set_day = byteConfig[25 + TagLength];
                        m.set_hour = byteConfig[26 + TagLength];
                        m.set_minute = byteConfig[27 + TagLength];
                        m.reset_day = byteConfig[28 + TagLength];
                        m.reset_hour = byteConfig[29 + TagLength];
                        m.reset_minute = byteConfig[30 + TagLength];
                        m.set_user_func = new UserFunction(byteConfig[31+TagLength], byteConfig[32 + TagLength]);
                        m.reset_user_func = new UserFunction(byteConfig[33 + TagLength], byteConfig[34 + TagLength]);
                        this.MyMath = m;
                    }
                    break;

                case Math.RATE_OF_CHANGE:
                {
                    Math_RateOfChange m = new Math_RateOfChange();
                    this.MyMath = m;
                }
                break;

                case Math.WINDOW:
                {
                    Math_Window m = new Math_Window();
                    // Flag at 40 and seconds in the single byte at 41, so only 0 to 255
                    // round-trip.
                    m.continuous = (byteConfig[25 + TagLength] != 0);
                    m.seconds = (int)byteConfig[26 + TagLength];
                    this.MyMath = m;
                }
                break;

                case Math.IIR:
                {
                    Math_IIR m = new Math_IIR();
                    // Two doubles at 40 and 48.
                    m.sample_seconds = BitConverter.ToDouble(byteConfig, 25 + TagLength);
                    m.filter_coef = BitConverter.ToDouble(byteConfig, 33 + TagLength);
                    this.MyMath = m;
                }
                break;

                case Math.CUTOFF:
                {
                    Math_Cutoff m = new Math_Cutoff();
                    // Flag at 40, cutoffs at 48 and 56; the second value is read even when the
                    // flag is clear.
                    m.has_second_cutoff = (byteConfig[25 + TagLength] != 0);
                    m.cutoff = BitConverter.ToDouble(byteConfig, 33 + TagLength);
                    m.second_cutoff = BitConverter.ToDouble(byteConfig, 41 + TagLength);
                    this.MyMath = m;
                }
                break;

                case Math.LIMITS:
                {
                    Math_Limits m = new Math_Limits();
                    // Four flag bytes at 40–43, then the four doubles at 48, 56, 64 and 72 in the
                    // same order.
                    m.has_upper_limit = (byteConfig[25 + TagLength] != 0);
                    m.has_lower_limit = (byteConfig[26 + TagLength] != 0);
                    m.has_overrange = (byteConfig[27 + TagLength] != 0);
                    m.has_underrange = (byteConfig[28 + TagLength] != 0);
                    m.upper_limit = BitConverter.ToDouble(byteConfig, 33 + TagLength);
                    m.lower_limit = BitConverter.ToDouble(byteConfig, 41 + TagLength);
                    m.overrange = BitConverter.ToDouble(byteConfig, 49 + TagLength);
                    m.underrange = BitConverter.ToDouble(byteConfig, 57 + TagLength);
                    this.MyMath = m;
                }
                break;
            } //end switch
        }

        /// <summary>
        /// Always returns a new 480-byte array. Allocation zero-fills it, so unused header bytes,
        /// unused slots and the parameter area of parameterless types are all zero.
        /// </summary>
        public override byte[] GetByteConfig()
        {
            byte[] byteConfig = new byte[480];

            // The tag is cut to at most TagLength bytes, on a character boundary, so byte 15 stays
            // zero as the terminator the constructor looks for; a null tag throws
            // NullReferenceException.
            Encoding.UTF8.GetEncoder().Convert(tag.ToCharArray(), 0, tag.Length, byteConfig, 0, TagLength, true, out _, out _, out _);
            // Always 0x01; the byte-array constructor skips this offset.
            byteConfig[TagLength+1] = 0x01;    //pane mode
            byteConfig[TagLength+2] = (byte)input_source.SOURCE;
            byteConfig[TagLength+3] = input_source.ID;
            // The same Type value chooses the case below, so a reader of this record builds the
            // same subclass and reads the offsets written here.
            byteConfig[TagLength+4] = (byte)(MyMath.Type);
            byteConfig[TagLength+5] = (byte)this.units.type;
            byteConfig[TagLength+6] = (byte)this.units.pick;
            byteConfig[TagLength+7] = (byte)this.per_units.type;
            byteConfig[TagLength+8] = (byte)this.per_units.pick;
            byteConfig[TagLength+10] = (byte)this.decimals;
            byteConfig[TagLength+11] = (byte)(this.show_bg ? 1 : 0);
            byteConfig[TagLength+12] = (byte)this.colors;
            // Writes the four float bytes at 28 and 32, matching the reader's 13 + TagLength and
            // 17 + TagLength.
            BitConverter.GetBytes(this.bg_percent_0).CopyTo(byteConfig, TagLength+13);
            BitConverter.GetBytes(this.bg_percent_100).CopyTo(byteConfig, TagLength+17);

            // Mirrors the constructor's switch; types without a case keep zeros from offset 40 on.
            switch (MyMath.Type)
            {
                case Math.CONSTANT:
                    BitConverter.GetBytes((((Math_Constant)MyMath).ValueK)).CopyTo(byteConfig, TagLength+25);
                    break;

                case Math.KFACTOR:
                    Math_KFactor km = (Math_KFactor)MyMath;
                    BitConverter.GetBytes(km.KFactor).CopyTo(byteConfig, TagLength+25);
                    byteConfig[TagLength+33] = (byte)(km.CutoffEnable ? 1 : 0);
                    BitConverter.GetBytes(km.Cutoff).CopyTo(byteConfig, TagLength+41);
                    break;

                case Math.SCALE_FACTOR:
                    Math_Factor fm = (Math_Factor)MyMath;
                    BitConverter.GetBytes(fm.Factor).CopyTo(byteConfig, TagLength+25);
                    byteConfig[TagLength+33] = (byte)(fm.CutoffEnable ? 1 : 0);
                    BitConverter.GetBytes(fm.Cutoff).CopyTo(byteConfig, TagLength+41);
                    break;

                case Math.SCALE_LINEAR_2PT:
                    Math_Linear2pt lm = (Math_Linear2pt)MyMath;
                    BitConverter.GetBytes(lm.Input[0]).CopyTo(byteConfig, TagLength+25);
                    BitConverter.GetBytes(lm.Input[1]).CopyTo(byteConfig, TagLength+33);
                    BitConverter.GetBytes(lm.Output[0]).CopyTo(byteConfig, TagLength+41);
                    BitConverter.GetBytes(lm.Output[1]).CopyTo(byteConfig, TagLength+49);
                    byteConfig[TagLength+57] = (byte)(lm.CutoffEnable ? 1 : 0);
                    BitConverter.GetBytes(lm.Cutoff).CopyTo(byteConfig, TagLength+65);
                    break;

                case Math.SCALE_LINEAR_MLTPT:
                    Math_LinearMltpt mm = (Math_LinearMltpt)MyMath;
                    // Only Input.Count is stored, and the reader uses it for both lists, so Input
                    // and Output need equal length. Input[0], Input[1], Output[0] and Output[1]
                    // are always written, so at least two points are required.
                    byteConfig[TagLength+25] = (byte)mm.Input.Count;
                    BitConverter.GetBytes(mm.Input[0]).CopyTo(byteConfig, TagLength+33);
                    BitConverter.GetBytes(mm.Input[1]).CopyTo(byteConfig, TagLength+41);
                    // Later points are narrowed to float. Example with 3 points: count 3 at 40,
                    // doubles at 48 and 56, float at 64, then outputs at 256, 264 and float at
                    // 272.
                    for (int i = 2; i < mm.Input.Count; i++)
                    {
                        BitConverter.GetBytes((float)mm.Input[i]).CopyTo(byteConfig, TagLength+41+4*i);
                    }

                    BitConverter.GetBytes(mm.Output[0]).CopyTo(byteConfig, TagLength+241);
                    BitConverter.GetBytes(mm.Output[1]).CopyTo(byteConfig, TagLength+249);
                    for (int i = 2; i < mm.Output.Count; i++)
                    {
                        BitConverter.GetBytes((float)mm.Output[i]).CopyTo(byteConfig, TagLength+249+4*i);
                    }
                    byteConfig[TagLength+449] = (byte)(mm.CutoffEnable ? 1 : 0);
                    BitConverter.GetBytes(mm.Cutoff).CopyTo(byteConfig, TagLength+457);
                    break;

                case Math.SCALE_SQRT:
                    Math_Sqroot sqrtm = (Math_Sqroot)MyMath;
                    BitConverter.GetBytes(sqrtm.Input[0]).CopyTo(byteConfig, TagLength+25);
                    BitConverter.GetBytes(sqrtm.Input[1]).CopyTo(byteConfig, TagLength+33);
                    BitConverter.GetBytes(sqrtm.Output[0]).CopyTo(byteConfig, TagLength+41);
                    BitConverter.GetBytes(sqrtm.Output[1]).CopyTo(byteConfig, TagLength+49);
                    byteConfig[TagLength+57] = (byte)(sqrtm.CutoffEnable ? 1 : 0);
                    BitConverter.GetBytes(sqrtm.Cutoff).CopyTo(byteConfig, TagLength+65);
                    break;

                case Math.SCALE_PROGEXP:
                    Math_ProgExp em = (Math_ProgExp)MyMath;
                    BitConverter.GetBytes(em.Exponent).CopyTo(byteConfig, TagLength+25);
                    BitConverter.GetBytes(em.Input[0]).CopyTo(byteConfig, TagLength+33);
                    BitConverter.GetBytes(em.Input[1]).CopyTo(byteConfig, TagLength+41);
                    BitConverter.GetBytes(em.Output[0]).CopyTo(byteConfig, TagLength+49);
                    BitConverter.GetBytes(em.Output[1]).CopyTo(byteConfig, TagLength+57);
                    byteConfig[TagLength+65] = (byte)(em.CutoffEnable ? 1 : 0);
                    BitConverter.GetBytes(em.Cutoff).CopyTo(byteConfig, TagLength+73);
                    break;

                case Math.RHORZTANK:
                    Math_RHorzTank rm = (Math_RHorzTank)MyMath;
                    BitConverter.GetBytes(rm.Diameter).CopyTo(byteConfig, TagLength+25);
                    BitConverter.GetBytes(rm.Length).CopyTo(byteConfig, TagLength+33);
                    break;

                case Math.SUM:
                    Math_Sum tm = (Math_Sum)MyMath;
                    // Only the first member's source kind is written and the reader applies it to
                    // every ID, so all members must share one kind. An empty list leaves the
                    // source byte at 0 and writes count 0.
                    if (tm.SourceIDs.Count > 0)
                    {
                        byteConfig[TagLength+25] = (byte)tm.SourceIDs[0].SOURCE;
                    }
                    for (int i = 0; i < tm.SourceIDs.Count; i++)
                    {
                        byteConfig[TagLength+26+i] = tm.SourceIDs[i].ID;
                    }
                    byteConfig[TagLength+126] = (byte)(tm.SourceIDs.Count);
                    // K goes to 144, past the 100 ID bytes and the count at 141.
                    BitConverter.GetBytes(tm.K).CopyTo(byteConfig, TagLength+129);
                    break;

                case Math.DIFF:
                    Math_Diff dm = (Math_Diff)MyMath;
                    byteConfig[TagLength+25] = (byte)dm.minuend.SOURCE;
                    byteConfig[TagLength+26] = dm.minuend.ID;
                    byteConfig[TagLength+27] = (byte)dm.subtrahend.SOURCE;
                    byteConfig[TagLength+28] = dm.subtrahend.ID;
                    break;

                case Math.ABS_DIFF:
                    Math_AbsDiff adm = (Math_AbsDiff)MyMath;
                    byteConfig[TagLength+25] = (byte)adm.minuend.SOURCE;
                    byteConfig[TagLength+26] = adm.minuend.ID;
                    byteConfig[TagLength+27] = (byte)adm.subtrahend.SOURCE;
                    byteConfig[TagLength+28] = adm.subtrahend.ID;
                    break;

                case Math.AVERAGE:
                    Math_Average am = (Math_Average)MyMath;
                    // Same member list as SUM; the Arbiter flag replaces K.
                    if (am.SourceIDs.Count > 0)
                    {
                        byteConfig[TagLength+25] = (byte)am.SourceIDs[0].SOURCE;
                    }
                    for (int i = 0; i < am.SourceIDs.Count; i++)
                    {
                        byteConfig[TagLength+26+i] = am.SourceIDs[i].ID;
                    }
                    byteConfig[TagLength+126] = (byte)(am.SourceIDs.Count);
                    byteConfig[TagLength+127] = (byte)(am.Arbiter ? 1 : 0);
                    break;

                case Math.WAVERAGE:
                    Math_WAverage wm = (Math_WAverage)MyMath;
                    // The source kind again comes from the first member; the reader uses it for
                    // all IDs.
                    if (wm.SourceIDs.Count > 0)
                    {
                        byteConfig[TagLength+25] = (byte)wm.SourceIDs[0].SOURCE;
                    }
                    for (int i = 0; i < wm.SourceIDs.Count; i++)
                    {
                        byteConfig[TagLength+26+i] = wm.SourceIDs[i].ID;
                    }
                    // The count goes to 61 instead of 141; weights are written by weights.Count
                    // but read back by this count, so both lists need equal length.
                    byteConfig[TagLength+46] = (byte)(wm.SourceIDs.Count);

                    for (int i = 0; i < wm.weights.Count; i++)
                    {
                        BitConverter.GetBytes(wm.weights[i]).CopyTo(byteConfig, TagLength+49+8*i);
                    }
                    break;

                case Math.MULTIPLY:
                    Math_Multiply mulm = (Math_Multiply)MyMath;
                    byteConfig[TagLength+25] = (byte)mulm.Multiplicand.SOURCE;
                    byteConfig[TagLength+26] = mulm.Multiplicand.ID;
                    byteConfig[TagLength+27] = (byte)mulm.Multiplier.SOURCE;
                    byteConfig[TagLength+28] = mulm.Multiplier.ID;
                    break;

                case Math.DIVIDE:
                    Math_Divide divm = (Math_Divide)MyMath;
                    byteConfig[TagLength+25] = (byte)divm.Dividend.SOURCE;
                    byteConfig[TagLength+26] = divm.Dividend.ID;
                    byteConfig[TagLength+27] = (byte)divm.Divisor.SOURCE;
                    byteConfig[TagLength+28] = divm.Divisor.ID;
                    break;

                case Math.GREATEST:
                    Math_Greatest greatm = (Math_Greatest)MyMath;
                    // Same layout as AVERAGE: IDs from 41, count at 141, Arbiter at 142.
                    if (greatm.SourceIDs.Count > 0)
                    {
                        byteConfig[TagLength+25] = (byte)greatm.SourceIDs[0].SOURCE;
                    }
                    for (int i = 0; i < greatm.SourceIDs.Count; i++)
                    {
                        byteConfig[TagLength+26+i] = greatm.SourceIDs[i].ID;
                    }
                    byteConfig[TagLength+126] = (byte)(greatm.SourceIDs.Count);
                    byteConfig[TagLength+127] = (byte)(greatm.Arbiter ? 1 : 0);
                    break;

                case Math.LEAST:
                    Math_Least leastm = (Math_Least)MyMath;
                    // Same layout as GREATEST.
                    if (leastm.SourceIDs.Count > 0)
                    {
                        byteConfig[TagLength+25] = (byte)leastm.SourceIDs[0].SOURCE;
                    }
                    for (int i = 0; i < leastm.SourceIDs.Count; i++)
                    {
                        byteConfig[TagLength+26+i] = leastm.SourceIDs[i].ID;
                    }
                    byteConfig[TagLength+126] = (byte)(leastm.SourceIDs.Count);
                    byteConfig[TagLength+127] = (byte)(leastm.Arbiter ? 1 : 0);
                    break;

                case Math.PCT_EFFICIENCY:
                    Math_PctEfficiency efm = (Math_PctEfficiency)MyMath;
                    byteConfig[TagLength+25] = (byte)efm.A.SOURCE;
                    byteConfig[TagLength+26] = efm.A.ID;
                    byteConfig[TagLength+27] = (byte)efm.B.SOURCE;
                    byteConfig[TagLength+28] = efm.B.ID;
                    break;

                case Math.DURATION:
                    Math_Duration durm = (Math_Duration)MyMath;
                    byteConfig[TagLength+25] = (byte)durm.BreakOption;
                    byteConfig[TagLength+26] = (byte)durm.LevelOption;
                    // The setpoint skips to 48, leaving 42–47 zero to match the reader.
                    BitConverter.GetBytes(durm.SetPt).CopyTo(byteConfig, TagLength+33);
                    break;

                case Math.SAMPLER:
                    Math_Sampler sampm = (Math_Sampler)MyMath;
                    BitConverter.GetBytes(sampm.Interval).CopyTo(byteConfig, TagLength+25);
                    BitConverter.GetBytes(sampm.OnTime).CopyTo(byteConfig, TagLength+33);
                    break;

                case Math.ON_OFF_CONTROL:
                    Math_OnOffControl onoffm = (Math_OnOffControl)MyMath;
                    BitConverter.GetBytes(onoffm.SetPt).CopyTo(byteConfig, TagLength+25);
                    BitConverter.GetBytes(onoffm.ResetPt).CopyTo(byteConfig, TagLength+33);
                    // Cast to short to match the two-byte delay slots the reader takes with
                    // ToInt16.
                    BitConverter.GetBytes((short)onoffm.OnDelaySeconds).CopyTo(byteConfig, TagLength+41);
                    BitConverter.GetBytes((short)onoffm.OffDelaySeconds).CopyTo(byteConfig, TagLength+43);
                    byteConfig[TagLength+45] = (byte)onoffm.BreakOption;
                    break;

                case Math.SELECT:
                    Math_Select sm = (Math_Select)MyMath;
                    byteConfig[TagLength+25] = (byte)sm.A.SOURCE;
                    byteConfig[TagLength+26] = sm.A.ID;
                    byteConfig[TagLength+27] = (byte)sm.B.SOURCE;
                    byteConfig[TagLength+28] = sm.B.ID;
                    break;

                case Math.SCHEDULE:
                    Math_Schedule som = (Math_Schedule)MyMath;
                    byteConfig[TagLength+25] = (byte)som.set_day;
                    byteConfig[TagLength+26] = (byte)som.set_hour;
                    byteConfig[TagLength+27] = (byte)som.set_minute;
                    byteConfig[TagLength+28] = (byte)som.reset_day;
                    byteConfig[TagLength+29] = (byte)som.reset_hour;
                    byteConfig[TagLength+30] = (byte)som.reset_minute;
                    // Each user function is written as its func byte and then its ext byte,
                    // matching the reader's UserFunction(func, ext) argument order.
                    byteConfig[TagLength+31] = (byte)som.set_user_func.func;
                    byteConfig[TagLength+32] = som.set_user_func.ext;
                    byteConfig[TagLength+33] = (byte)som.reset_user_func.func;
                    byteConfig[TagLength+34] = som.reset_user_func.ext;
                    break;

                case Math.WINDOW:
                    Math_Window winm = (Math_Window)MyMath;
                    byteConfig[TagLength+25] = (byte)(winm.continuous ? 1 : 0);
                    // The byte cast keeps only the low 8 bits of seconds.
                    byteConfig[TagLength+26] = (byte)winm.seconds;
                    break;

                case Math.IIR:
                    Math_IIR iirm = (Math_IIR)MyMath;
                    BitConverter.GetBytes(iirm.sample_seconds).CopyTo(byteConfig, TagLength+25);
                    BitConverter.GetBytes(iirm.filter_coef).CopyTo(byteConfig, TagLength+33);
                    break;

                case Math.CUTOFF:
                    Math_Cutoff cutm = (Math_Cutoff)MyMath;
                    // Both cutoffs are written whether or not the flag is set, matching the
                    // reader.
                    byteConfig[TagLength+25] = (byte)(cutm.has_second_cutoff ? 1 : 0);
                    BitConverter.GetBytes(cutm.cutoff).CopyTo(byteConfig, TagLength+33);
                    BitConverter.GetBytes(cutm.second_cutoff).CopyTo(byteConfig, TagLength+41);
                    break;

                case Math.LIMITS:
                    Math_Limits limm = (Math_Limits)MyMath;
                    byteConfig[TagLength+25] = (byte)(limm.has_upper_limit ? 1 : 0);
                    byteConfig[TagLength+26] = (byte)(limm.has_lower_limit ? 1 : 0);
                    byteConfig[TagLength+27] = (byte)(limm.has_overrange ? 1 : 0);
                    byteConfig[TagLength+28] = (byte)(limm.has_underrange ? 1 : 0);
                    BitConverter.GetBytes(limm.upper_limit).CopyTo(byteConfig, TagLength+33);
                    BitConverter.GetBytes(limm.lower_limit).CopyTo(byteConfig, TagLength+41);
                    BitConverter.GetBytes(limm.overrange).CopyTo(byteConfig, TagLength+49);
                    BitConverter.GetBytes(limm.underrange).CopyTo(byteConfig, TagLength+57);
                    break;
            } //end switch

            // Only the parameters of the current math type are filled; a record built this way can
            // be passed to the byte-array constructor to rebuild the same settings, within the
            // ranges noted above.
            return byteConfig;
        }
    }
}
