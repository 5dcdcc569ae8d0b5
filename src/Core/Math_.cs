/*
 * Holds the settings of every calculation function the device can run, one class per function, all
 * derived from a common base. The base keeps two parallel tables indexed by the integer value of a
 * Math type: one builds a fresh instance with that function's defaults, the other gives its
 * display name. Each subclass fills its defaults in the parameterless constructor and copies
 * another instance field by field in a second constructor. NewCopy wraps that second constructor,
 * so callers can duplicate a function's settings without knowing its concrete class. List and
 * SourceID members are rebuilt during copying, so a copy never shares those lists with its source.
 */
using System;
using System.Collections.Generic;

namespace Consolidator.Core
{
    /// <summary>The channel functions, numbered as newMathTable and stringTable below.</summary>
    public enum Math
    {
        NONE, CONSTANT, KFACTOR, SCALE_FACTOR, SCALE_LINEAR_2PT, SCALE_LINEAR_MLTPT, SCALE_SQRT, SCALE_PROGEXP, RHORZTANK,
        UNITS_CONVERSION, TARE, MAXIMUM, MINIMUM, BG_PERCENT, SUM, DIFF, ABS_DIFF, ABS, AVERAGE, WAVERAGE, MULTIPLY, DIVIDE,
        GREATEST, LEAST, PCT_EFFICIENCY, DURATION, SAMPLER, ON_OFF_CONTROL, RELAY_CYCLE_COUNT, RELAY_RUNTIME,
        MODBUS_INPUT_SECONDS, MODBUS_OUTPUT_SECONDS, SELECT, SCHEDULE, RATE_OF_CHANGE, WINDOW, IIR, CUTOFF, LIMITS
    }

    /// <summary>
    /// Common base of all function settings; a Math_ reference can hold any of the classes below,
    /// and Type tells which one it is.
    /// </summary>
    public abstract class Math_
    {
        // Constants ----------------------------------------------------------
        public const int TypesCount = 39;

        // Members ------------------------------------------------------------
        public abstract Math Type { get; }

        // Static Methods -----------------------------------------------------
        public abstract Math_ NewCopy();

        /// <summary>
        /// Entry n builds the settings for the Math value whose integer is n, so the order here
        /// must follow the Math numbering; moving an entry would make New return the wrong class
        /// for every type after it.
        /// </summary>
        private static readonly Func<Math_>[] newMathTable =
        {
            () => { return new Math_None(); },
            () => { return new Math_Constant(); },
            () => { return new Math_KFactor(); },
            () => { return new Math_Factor(); },
            () => { return new Math_Linear2pt(); },
            () => { return new Math_LinearMltpt(); },
            () => { return new Math_Sqroot(); },
            () => { return new Math_ProgExp(); },
            () => { return new Math_RHorzTank(); },
            () => { return new Math_UnitsConversion(); },
            () => { return new Math_Tare(); },
            () => { return new Math_Maximum(); },
            () => { return new Math_Minimum(); },
            () => { return new Math_BgPercent(); },
            () => { return new Math_Sum(); },
            () => { return new Math_Diff(); },
            () => { return new Math_AbsDiff(); },
            () => { return new Math_Abs(); },
            () => { return new Math_Average(); },
            () => { return new Math_WAverage(); },
            () => { return new Math_Multiply(); },
            () => { return new Math_Divide(); },
            () => { return new Math_Greatest(); },
            () => { return new Math_Least(); },
            () => { return new Math_PctEfficiency(); },
            () => { return new Math_Duration(); },
            () => { return new Math_Sampler(); },
            () => { return new Math_OnOffControl(); },
            () => { return new Math_RelayCycleCount(); },
            () => { return new Math_RelayRuntime(); },
            () => { return new Math_ModbusInputSeconds(); },
            () => { return new Math_ModbusOutputSeconds(); },
            () => { return new Math_Select(); },
            () => { return new Math_Schedule(); },
            () => { return new Math_RateOfChange(); },
            () => { return new Math_Window(); },
            () => { return new Math_IIR(); },
            () => { return new Math_Cutoff(); },
            () => { return new Math_Limits(); }
        };
        /// <summary>
        /// Builds a default-valued settings object for a type, for example New(Math.CONSTANT) gives
        /// a Math_Constant with ValueK 0.0.
        /// </summary>
        public static Math_ New(Math type)
        {
            // A value past the end of the table gives Math_None instead of throwing, so an unknown
            // type read from elsewhere becomes "None".
            if ((int)type >= newMathTable.Length)
                return newMathTable[0]();
            return newMathTable[(int)type]();
        }

        /// <summary>
        /// Display names in the same order as newMathTable, so entry n names the class that
        /// newMathTable entry n builds; for example index 4 gives "Scale Linear 2-Pt".
        /// </summary>
        private static readonly string[] stringTable =
        {
            "None",
            "Constant",
            "K-Factor",
            "Scale Factor",
            "Scale Linear 2-Pt",
            "Scale Multi-Point",
            "Scale Square Root",
            "Scale Exponent",
            "Round Horz Tank",
            "Units Conversion",
            "Tare",
            "Maximum",
            "Minimum",
            "Bargraph Percent",
            "Summation",
            "Difference",
            "Abs Difference",
            "Absolute Value",
            "Average",
            "Weighted Average",
            "Multiply",
            "Divide",
            "Greatest",
            "Least",
            "% Efficiency",
            "Duration",
            "Sampler",
            "On-Off Control",
            "Cycle Count",
            "Runtime",
            "Time Since Write",
            "Time Since Read",
            "Select (A or B)",
            "Schedule",
            "Rate of Change",
            "Window Average",
            "IIR (first order)",
            "Cutoff",
            "Limits"
        };
        public static string GetString(Math type)
        {
            // Mirrors New: a value past the end of the table shows as "None".
            if ((int)type >= stringTable.Length)
                return stringTable[0];
            return stringTable[(int)type];
        }
    }

    // General Math -----------------------------------------------------------
    public class Math_None : Math_
    {
        // built in C# New memberwise copy
        public override Math Type { get { return Math.NONE; } }
        public Math_None() { }
        /// <summary>
        /// Has no settings, so the copying constructor has nothing to copy; NewCopy still returns a
        /// separate object.
        /// </summary>
        public Math_None(Math_None a) { }
        public override Math_ NewCopy() { return new Math_None(this); }
    }

    public class Math_Constant : Math_
    {
        // built in C# New memberwise copy
        public double ValueK;
        public override Math Type { get { return Math.CONSTANT; } }
        public Math_Constant() { ValueK = 0.0; }
        public Math_Constant(Math_Constant a)
        {
            ValueK = a.ValueK;
        }
        public override Math_ NewCopy() { return new Math_Constant(this); }
    }

    public class Math_KFactor : Math_
    {
        // built in C# New memberwise copy
        public double KFactor;
        public bool CutoffEnable;
        public double Cutoff;
        public override Math Type { get { return Math.KFACTOR; } }
        /// <summary>
        /// Cutoff starts at 0.0 with CutoffEnable false, and KFactor starts at 1.0.
        /// </summary>
        public Math_KFactor() { KFactor = 1.0; Cutoff = 0.0; CutoffEnable = false; }
        /// <summary>
        /// Cutoff is copied even while CutoffEnable is false, so a copy keeps a value that was
        /// entered and then disabled.
        /// </summary>
        public Math_KFactor(Math_KFactor a)
        {
            KFactor = a.KFactor;
            CutoffEnable = a.CutoffEnable;
            Cutoff = a.Cutoff;
        }
        public override Math_ NewCopy() { return new Math_KFactor(this); }
    }

    // Scaling ----------------------------------------------------------------
    public class Math_Factor : Math_
    {
        // built in C# New memberwise copy
        public double Factor;
        public bool CutoffEnable;
        public double Cutoff;
        public override Math Type { get { return Math.SCALE_FACTOR; } }
        /// <summary>
        /// Defaults match Math_KFactor: Factor 1 with the cutoff disabled at 0.
        /// </summary>
        public Math_Factor() { Factor = 1; CutoffEnable = false; Cutoff = 0; }
        public Math_Factor(Math_Factor a)
        {
            Factor = a.Factor;
            CutoffEnable = a.CutoffEnable;
            Cutoff = a.Cutoff;
        }
        public override Math_ NewCopy() { return new Math_Factor(this); }
    }

    public class Math_Linear2pt : Math_
    {
        // built in C# New memberwise copy
        public bool CutoffEnable;
        public double Cutoff;
        public override Math Type { get { return Math.SCALE_LINEAR_2PT; } }
        /// <summary>
        /// Input[i] pairs with Output[i] to form two calibration points; both arrays always have
        /// length 2.
        /// </summary>
        public double[] Input = new double[2];
        public double[] Output = new double[2];
        /// <summary>
        /// The default points are (4, 0) and (20, 100), so an input of 12 lies halfway between them
        /// and matches 50 on a straight line through them.
        /// </summary>
        public Math_Linear2pt()
        {
            Input[0] = 4.0;
            Input[1] = 20.0;
            Output[0] = 0;
            Output[1] = 100.0;
            CutoffEnable = false;
            Cutoff = 0;
        }
        public Math_Linear2pt(Math_Linear2pt a)
        {
            // The loop runs over this object's own arrays, which always have length 2, so it reads
            // a.Input[0..1] and a.Output[0..1].
            for (int count = 0; count < Input.Length; count++)
            {
                Input[count] = a.Input[count];
                Output[count] = a.Output[count];
            }
            CutoffEnable = a.CutoffEnable;
            Cutoff = a.Cutoff;
        }
        public override Math_ NewCopy() { return new Math_Linear2pt(this); }
    }

    public class Math_LinearMltpt : Math_
    {
        // built in C# New memberwise copy
        public bool CutoffEnable;
        public double Cutoff;
        public override Math Type { get { return Math.SCALE_LINEAR_MLTPT; } }
        /// <summary>
        /// Parallel lists: point n is (Input[n], Output[n]). Any add or remove must change both
        /// lists together.
        /// </summary>
        public List<Double> Input = new List<double>();
        public List<Double> Output = new List<double>();
        public Math_LinearMltpt()
        {
            // Starts with the same two points as Math_Linear2pt, (4, 0) and (20, 100).
            Input.Add(4.0);
            Input.Add(20.0);
            Output.Add(0);
            Output.Add(100.0);
            CutoffEnable = false;
            Cutoff = 0;
        }
        /// <summary>
        /// This constructor does not chain to the parameterless one, so both lists start empty and
        /// end up holding only a's points; chaining would put the default 4/20 points in front of
        /// them.
        /// </summary>
        public Math_LinearMltpt(Math_LinearMltpt a)
        {
            // Counts a.Input, so a.Output needs at least as many entries; the copy then has
            // exactly a.Input.Count points.
            for (int count = 0; count < a.Input.Count; count++)
            {
                Input.Add(a.Input[count]);
                Output.Add(a.Output[count]);
            }
            CutoffEnable = a.CutoffEnable;
            Cutoff = a.Cutoff;
        }
        /// <summary>
        /// Upper bound on the number of points. These constructors do not check it, so code that
        /// adds points must keep the lists within it.
        /// </summary>
        public static readonly int Pt_Counter = 50;
        public override Math_ NewCopy() { return new Math_LinearMltpt(this); }
    }

    public class Math_Sqroot : Math_
    {
        // built in C# New memberwise copy
        public bool CutoffEnable;
        public double Cutoff;
        public override Math Type { get { return Math.SCALE_SQRT; } }
        /// <summary>
        /// Same two-point layout and (4, 0) to (20, 100) defaults as Math_Linear2pt.
        /// </summary>
        public double[] Input = new double[2];
        public double[] Output = new double[2];
        public Math_Sqroot()
        {
            Input[0] = 4.0;
            Input[1] = 20.0;
            Output[0] = 0;
            Output[1] = 100.0;
            CutoffEnable = false;
            Cutoff = 0;
        }
        public Math_Sqroot(Math_Sqroot a)
        {
            // Copies both fixed-length-2 arrays element by element into this object's own arrays,
            // so the copy shares no array with a.
            for (int count = 0; count < Input.Length; count++)
            {
                Input[count] = a.Input[count];
                Output[count] = a.Output[count];
            }
            CutoffEnable = a.CutoffEnable;
            Cutoff = a.Cutoff;
        }
        public override Math_ NewCopy() { return new Math_Sqroot(this); }
    }

    public class Math_ProgExp : Math_
    {
        // built in C# New memberwise copy
        public double Exponent;
        public bool CutoffEnable;
        public double Cutoff;
        public override Math Type { get { return Math.SCALE_PROGEXP; } }
        /// <summary>
        /// Two calibration points laid out like Math_Linear2pt, plus Exponent, which defaults to
        /// 1.5.
        /// </summary>
        public double[] Input = new double[2];
        public double[] Output = new double[2];
        public Math_ProgExp()
        {
            Exponent = 1.5;
            Input[0] = 4.0;
            Input[1] = 20.0;
            Output[0] = 0;
            Output[1] = 100.0;
            CutoffEnable = false;
            Cutoff = 0;
        }
        public Math_ProgExp(Math_ProgExp a)
        {
            // Exponent is copied along with the two points and the cutoff settings, so a copy
            // holds every setting of a.
            Exponent = a.Exponent;
            for (int count = 0; count < Input.Length; count++)
            {
                Input[count] = a.Input[count];
                Output[count] = a.Output[count];
            }
            CutoffEnable = a.CutoffEnable;
            Cutoff = a.Cutoff;
        }
        public override Math_ NewCopy() { return new Math_ProgExp(this); }
    }

    public class Math_RHorzTank : Math_
    {
        // built in C# New memberwise copy
        public double Diameter;
        public double Length;
        public override Math Type { get { return Math.RHORZTANK; } }
        /// <summary>
        /// Defaults are Diameter 4 and Length 10; the values carry no units in this code.
        /// </summary>
        public Math_RHorzTank() { Diameter = 4; Length = 10; }
        public Math_RHorzTank(Math_RHorzTank a)
        {
            Diameter = a.Diameter;
            Length = a.Length;
        }
        public override Math_ NewCopy() { return new Math_RHorzTank(this); }
    }
    
    public class Math_UnitsConversion : Math_
    {
        // built in C# New memberwise copy
        public override Math Type { get { return Math.UNITS_CONVERSION; } }
        public Math_UnitsConversion() { }
        /// <summary>
        /// No settings exist here, so the copying constructor ignores a.
        /// </summary>
        public Math_UnitsConversion(Math_UnitsConversion a) { }
        public override Math_ NewCopy() { return new Math_UnitsConversion(this); }
    }

    public class Math_Tare : Math_
    {
        // built in C# New memberwise copy
        public override Math Type { get { return Math.TARE; } }
        public Math_Tare() { }
        public Math_Tare(Math_Tare a) { }
        public override Math_ NewCopy() { return new Math_Tare(this); }
    }

    public class Math_Maximum : Math_
    {
        // built in C# New memberwise copy
        public override Math Type { get { return Math.MAXIMUM; } }
        public Math_Maximum() { }
        public Math_Maximum(Math_Maximum a) { }
        public override Math_ NewCopy() { return new Math_Maximum(this); }
    }

    public class Math_Minimum : Math_
    {
        // built in C# New memberwise copy
        public override Math Type { get { return Math.MINIMUM; } }
        public Math_Minimum() { }
        public Math_Minimum(Math_Minimum a) { }
        public override Math_ NewCopy() { return new Math_Minimum(this); }
    }

    public class Math_BgPercent : Math_
    {
        // built in C# New memberwise copy
        public override Math Type { get { return Math.BG_PERCENT; } }
        public Math_BgPercent() { }
        public Math_BgPercent(Math_BgPercent a) { }
        public override Math_ NewCopy() { return new Math_BgPercent(this); }
    }

    public class Math_Sum : Math_
    {
        // built in C# New memberwise copy
        public static readonly int SourceCount = 100;
        public double K;
        public override Math Type { get { return Math.SUM; } }
        /// <summary>
        /// Starts empty; the parameterless constructor adds no default source.
        /// </summary>
        public List<SourceID> SourceIDs = new List<SourceID>();
        public Math_Sum()
        {
            // K starts at 0.0.
            K = 0.0;
        }
        public Math_Sum(Math_Sum a)
        {
            // Each entry is rebuilt through SourceID's copying constructor, so changing a source
            // in the copy does not change the original list.
            for (int count = 0; count < a.SourceIDs.Count; count++)
                SourceIDs.Add(new SourceID(a.SourceIDs[count]));
            K = a.K;
        }
        public override Math_ NewCopy() { return new Math_Sum(this); }
    }

    public class Math_Diff : Math_
    {
        // built in C# New memberwise copy
        public override Math Type { get { return Math.DIFF; } }
        public SourceID minuend;
        public SourceID subtrahend;
        public Math_Diff()
        {
            // Both operands start as fresh SourceID objects rather than null, so code that reads
            // them needs no null check after construction.
            minuend = new SourceID();
            subtrahend = new SourceID();
        }
        public Math_Diff(Math_Diff a)
        {
            // Copies each operand through SourceID's copying constructor instead of sharing the
            // object with a.
            minuend = new SourceID(a.minuend);
            subtrahend = new SourceID(a.subtrahend);
        }
        public override Math_ NewCopy() { return new Math_Diff(this); }
    }

    public class Math_AbsDiff : Math_
    {
        // built in C# New memberwise copy
        public override Math Type { get { return Math.ABS_DIFF; } }
        public SourceID minuend;
        public SourceID subtrahend;
        public Math_AbsDiff()
        {
            minuend = new SourceID();
            subtrahend = new SourceID();
        }
        public Math_AbsDiff(Math_AbsDiff a)
        {
            minuend = new SourceID(a.minuend);
            subtrahend = new SourceID(a.subtrahend);
        }
        public override Math_ NewCopy() { return new Math_AbsDiff(this); }
    }

    public class Math_Abs : Math_
    {
        // built in C# New memberwise copy
        public override Math Type { get { return Math.ABS; } }
        public Math_Abs() { }
        public Math_Abs(Math_Abs a) { }
        public override Math_ NewCopy() { return new Math_Abs(this); }
    }

    public class Math_Average : Math_
    {
        // built in C# New memberwise copy
        public static readonly int SourceCount = 100;
        /// <summary>
        /// Arbiter starts false, and the copying constructor carries it over with the source list.
        /// </summary>
        public bool Arbiter;
        public override Math Type { get { return Math.AVERAGE; } }
        public List<SourceID> SourceIDs = new List<SourceID>();
        public Math_Average()
        {
            Arbiter = false;
        }
        public Math_Average(Math_Average a)
        {
            for (int count = 0; count < a.SourceIDs.Count; count++)
                SourceIDs.Add(new SourceID(a.SourceIDs[count]));
            Arbiter = a.Arbiter;
        }
        public override Math_ NewCopy() { return new Math_Average(this); }
    }

    public class Math_WAverage : Math_
    {
        // built in C# New memberwise copy
        public static readonly int SourceCount = 100;
        public override Math Type { get { return Math.WAVERAGE; } }
        public List<SourceID> SourceIDs = new List<SourceID>();
        /// <summary>
        /// weights[n] belongs to SourceIDs[n], so both lists must grow and shrink together.
        /// </summary>
        public List<double> weights = new List<double>();
        public Math_WAverage() { }
        public Math_WAverage(Math_WAverage a)
        {
            // The loop counts a.SourceIDs, so a.weights needs at least that many entries; the copy
            // gets exactly one weight per source.
            for (int count = 0; count < a.SourceIDs.Count; count++)
            {
                SourceIDs.Add(new SourceID(a.SourceIDs[count]));
                weights.Add(a.weights[count]);
            }
        }
        public override Math_ NewCopy() { return new Math_WAverage(this); }
    }

    public class Math_Multiply : Math_
    {
        // built in C# New memberwise copy
        public override Math Type { get { return Math.MULTIPLY; } }
        /// <summary>
        /// Both operands start as fresh SourceID objects, as in Math_Diff.
        /// </summary>
        public SourceID Multiplicand;
        public SourceID Multiplier;
        public Math_Multiply()
        {
            Multiplicand = new SourceID();
            Multiplier = new SourceID();
        }
        public Math_Multiply(Math_Multiply a)
        {
            Multiplicand = new SourceID(a.Multiplicand);
            Multiplier = new SourceID(a.Multiplier);
        }
        public override Math_ NewCopy() { return new Math_Multiply(this); }
    }

    public class Math_Divide : Math_
    {
        // built in C# New memberwise copy
        public override Math Type { get { return Math.DIVIDE; } }
        /// <summary>
        /// Both operands start as fresh SourceID objects, as in Math_Diff.
        /// </summary>
        public SourceID Dividend;
        public SourceID Divisor;
        public Math_Divide()
        {
            Dividend = new SourceID();
            Divisor = new SourceID();
        }
        public Math_Divide(Math_Divide a)
        {
            Dividend = new SourceID(a.Dividend);
            Divisor = new SourceID(a.Divisor);
        }
        public override Math_ NewCopy() { return new Math_Divide(this); }
    }

    public class Math_Greatest : Math_
    {
        // built in C# New memberwise copy
        public static readonly int SourceCount = 100;
        /// <summary>
        /// Same layout as Math_Average: a source list limited by SourceCount, plus an Arbiter flag
        /// that starts false.
        /// </summary>
        public bool Arbiter;
        public override Math Type { get { return Math.GREATEST; } }
        public List<SourceID> SourceIDs = new List<SourceID>();
        public Math_Greatest()
        {
            Arbiter = false;
        }
        public Math_Greatest(Math_Greatest a)
        {
            for (int count = 0; count < a.SourceIDs.Count; count++)
                SourceIDs.Add(new SourceID(a.SourceIDs[count]));
            Arbiter = a.Arbiter;
        }
        public override Math_ NewCopy() { return new Math_Greatest(this); }
    }

    public class Math_Least : Math_
    {
        // built in C# New memberwise copy
        public static readonly int SourceCount = 100;
        /// <summary>
        /// Same layout as Math_Greatest: a source list limited by SourceCount and an Arbiter flag.
        /// </summary>
        public bool Arbiter;
        public override Math Type { get { return Math.LEAST; } }
        public List<SourceID> SourceIDs = new List<SourceID>();
        public Math_Least()
        {
            Arbiter = false;
        }
        public Math_Least(Math_Least a)
        {
            for (int count = 0; count < a.SourceIDs.Count; count++)
                SourceIDs.Add(new SourceID(a.SourceIDs[count]));
            Arbiter = a.Arbiter;
        }
        public override Math_ NewCopy() { return new Math_Least(this); }
    }

    public class Math_PctEfficiency : Math_
    {
        // built in C# New memberwise copy
        public override Math Type { get { return Math.PCT_EFFICIENCY; } }
        /// <summary>
        /// Both sources start as fresh SourceID objects and are copied one by one in the copying
        /// constructor.
        /// </summary>
        public SourceID A;
        public SourceID B;
        public Math_PctEfficiency()
        {
            A = new SourceID();
            B = new SourceID();
        }
        public Math_PctEfficiency(Math_PctEfficiency a)
        {
            A = new SourceID(a.A);
            B = new SourceID(a.B);
        }
        public override Math_ NewCopy() { return new Math_PctEfficiency(this); }
    }

    public class Math_Duration : Math_
    {
        // built in C# New memberwise copy
        public static readonly string[] BreakOption_Strings = { "Break", "Reset", "As Is" };
        public static readonly string[] LevelOption_Strings = { "Less Than", "Greater Than", "Not Equal" };
        public static readonly string[] LevelOptionLogic_Strings = { "OFF", "ON", "OFF/ON" };
        public int BreakOption;
        public int LevelOption;
        public double SetPt;
        public override Math Type { get { return Math.DURATION; } }
        /// <summary>
        /// With BreakOption = 1 and LevelOption = 1, the defaults display as "Reset" and "Greater
        /// Than", with a set point of 0.
        /// </summary>
        public Math_Duration() { BreakOption = 1; LevelOption = 1; SetPt = 0; }
        public Math_Duration(Math_Duration a)
        {
            BreakOption = a.BreakOption;
            LevelOption = a.LevelOption;
            SetPt = a.SetPt;
        }
        public override Math_ NewCopy() { return new Math_Duration(this); }
    }

    public class Math_Sampler : Math_
    {
        // built in C# New memberwise copy
        public double Interval;
        public double OnTime;
        public override Math Type { get { return Math.SAMPLER; } }
        /// <summary>
        /// Defaults are Interval 1000 and OnTime 1; the two values carry no units in this code.
        /// </summary>
        public Math_Sampler() { Interval = 1000; OnTime = 1; }
        public Math_Sampler(Math_Sampler a)
        {
            Interval = a.Interval;
            OnTime = a.OnTime;
        }
        public override Math_ NewCopy() { return new Math_Sampler(this); }
    }

    public class Math_OnOffControl : Math_
    {
        // built in C# New memberwise copy
        public override Math Type { get { return Math.ON_OFF_CONTROL; } }
        /// <summary>
        /// BreakOption indexes this array, so values 0 to 3 are valid; the default 0 displays as
        /// "Break".
        /// </summary>
        public static readonly string[] BreakOption_Strings = { "Break", "OFF", "ON", "Stay As Is" };
        public Double SetPt;
        public Double ResetPt;
        public Int32 OnDelaySeconds;
        public Int32 OffDelaySeconds;
        public Int32 BreakOption;
        /// <summary>
        /// Every setting starts at zero, so the set and reset points are equal and both delays are
        /// 0 seconds.
        /// </summary>
        public Math_OnOffControl()
        {
            SetPt = 0;
            ResetPt = 0;
            BreakOption = 0;
            OnDelaySeconds = 0;
            OffDelaySeconds = 0;
        }
        public Math_OnOffControl(Math_OnOffControl a)
        {
            SetPt = a.SetPt;
            ResetPt = a.ResetPt;
            OnDelaySeconds = a.OnDelaySeconds;
            OffDelaySeconds = a.OffDelaySeconds;
            BreakOption = a.BreakOption;
        }
        public override Math_ NewCopy() { return new Math_OnOffControl(this); }
    }

    public class Math_RelayCycleCount : Math_
    {
        // built in C# New memberwise copy
        public override Math Type { get { return Math.RELAY_CYCLE_COUNT; } }
        public Math_RelayCycleCount() { }
        public Math_RelayCycleCount(Math_RelayCycleCount a) { }
        public override Math_ NewCopy() { return new Math_RelayCycleCount(this); }
    }

    public class Math_RelayRuntime : Math_
    {
        // built in C# New memberwise copy
        public override Math Type { get { return Math.RELAY_RUNTIME; } }
        public Math_RelayRuntime() { }
        public Math_RelayRuntime(Math_RelayRuntime a) { }
        public override Math_ NewCopy() { return new Math_RelayRuntime(this); }
    }

    public class Math_ModbusInputSeconds : Math_
    {
        // built in C# New memberwise copy
        public override Math Type { get { return Math.MODBUS_INPUT_SECONDS; } }
        public Math_ModbusInputSeconds() { }
        public Math_ModbusInputSeconds(Math_ModbusInputSeconds a) { }
        public override Math_ NewCopy() { return new Math_ModbusInputSeconds(this); }
    }

    public class Math_ModbusOutputSeconds : Math_
    {
        // built in C# New memberwise copy
        public override Math Type { get { return Math.MODBUS_OUTPUT_SECONDS; } }
        public Math_ModbusOutputSeconds() { }
        public Math_ModbusOutputSeconds(Math_ModbusOutputSeconds a) { }
        public override Math_ NewCopy() { return new Math_ModbusOutputSeconds(this); }
    }

    public class Math_Select : Math_
    {
        // built in C# New memberwise copy
        public override Math Type { get { return Math.SELECT; } }
        public SourceID A;
        public SourceID B;
        public Math_Select()
        {
            A = new SourceID();
            B = new SourceID();
        }
        public Math_Select(Math_Select m)
        {
            A = new SourceID(m.A);
            B = new SourceID(m.B);
        }
        public override Math_ NewCopy() { return new Math_Select(this); }
    }

    public class Math_Schedule : Math_
    {
        // built in C# New memberwise copy
        public override Math Type { get { return Math.SCHEDULE; } }
        /// <summary>
        /// Start and end times of the schedule. The parameterless constructor leaves all six at the
        /// int default of 0.
        /// </summary>
        public int set_day;
        public int set_hour;
        public int set_minute;
        public int reset_day;
        public int reset_hour;
        public int reset_minute;
        public UserFunction set_user_func;
        public UserFunction reset_user_func;

        /// <summary>
        /// Only the two UserFunction members are created here, so they are never null after
        /// construction.
        /// </summary>
        public Math_Schedule()
        {
            set_user_func = new UserFunction();
            reset_user_func = new UserFunction();
        }
        /// <summary>
        /// The day, hour and minute fields are copied as values, and both UserFunction objects are
        /// rebuilt through UserFunction's copying constructor.
        /// </summary>
        public Math_Schedule(Math_Schedule m)
        {
            set_day = m.set_day;
            set_hour = m.set_hour;
            set_minute = m.set_minute;
            reset_day = m.reset_day;
            reset_hour = m.reset_hour;
            reset_minute = m.reset_minute;
            set_user_func = new UserFunction(m.set_user_func);
            reset_user_func = new UserFunction(m.reset_user_func);
        }
        public override Math_ NewCopy() { return new Math_Schedule(this); }
    }
    
    public class Math_RateOfChange : Math_
    {
        // built in C# New memberwise copy
        public override Math Type { get { return Math.RATE_OF_CHANGE; } }
        public Math_RateOfChange() { }
        public Math_RateOfChange(Math_RateOfChange a) { }
        public override Math_ NewCopy() { return new Math_RateOfChange(this); }
    }

    public class Math_Window : Math_
    {
        // built in C# New memberwise copy
        public override Math Type { get { return Math.WINDOW; } }
        public bool continuous;
        public int seconds;
        /// <summary>
        /// Defaults are continuous off and a window of 10 seconds.
        /// </summary>
        public Math_Window()
        {
            continuous = false;
            seconds = 10;
        }
        public Math_Window(Math_Window m)
        {
            continuous = m.continuous;
            seconds = m.seconds;
        }
        public override Math_ NewCopy() { return new Math_Window(this); }
    }

    public class Math_IIR : Math_
    {
        // built in C# New memberwise copy
        public override Math Type { get { return Math.IIR; } }
        public double sample_seconds;
        public double filter_coef;
        /// <summary>
        /// Defaults are a 1-second sample period and a filter coefficient of 0.5.
        /// </summary>
        public Math_IIR()
        {
            sample_seconds = 1;
            filter_coef = .5;
        }
        public Math_IIR(Math_IIR m)
        {
            sample_seconds = m.sample_seconds;
            filter_coef = m.filter_coef;
        }
        public override Math_ NewCopy() { return new Math_IIR(this); }
    }

    public class Math_Cutoff : Math_
    {
        // built in C# New memberwise copy
        public override Math Type { get { return Math.CUTOFF; } }
        public double cutoff;
        public double second_cutoff;
        public bool has_second_cutoff;
        /// <summary>
        /// The first cutoff starts at 0.1. The second starts at -0.1 but stays disabled until
        /// has_second_cutoff is set.
        /// </summary>
        public Math_Cutoff()
        {
            cutoff = .1;
            has_second_cutoff = false;
            second_cutoff = -.1;
        }
        public Math_Cutoff(Math_Cutoff m)
        {
            cutoff = m.cutoff;
            has_second_cutoff = m.has_second_cutoff;
            second_cutoff = m.second_cutoff;
        }
        public override Math_ NewCopy() { return new Math_Cutoff(this); }
    }

    public class Math_Limits : Math_
    {
        // built in C# New memberwise copy
        public override Math Type { get { return Math.LIMITS; } }
        public bool has_upper_limit;
        public bool has_lower_limit;
        public bool has_overrange;
        public bool has_underrange;
        public double upper_limit;
        public double lower_limit;
        public double overrange;
        public double underrange;
        /// <summary>
        /// Only the upper and lower limits start enabled, at 100.0 and 0.0. Overrange and
        /// underrange start disabled, with values of 0.0.
        /// </summary>
        public Math_Limits()
        {
            has_upper_limit = true;
            upper_limit = 100.0;
            has_lower_limit = true;
            lower_limit = 0.0;
            has_overrange = false;
            overrange = 0.0;
            has_underrange = false;
            underrange = 0.0;
        }
        /// <summary>
        /// Each has_ flag is copied together with its value, so a disabled value is kept in the
        /// copy.
        /// </summary>
        public Math_Limits(Math_Limits m)
        {
            has_upper_limit = m.has_upper_limit;
            upper_limit = m.upper_limit;
            has_lower_limit = m.has_lower_limit;
            lower_limit = m.lower_limit;
            has_overrange = m.has_overrange;
            overrange = m.overrange;
            has_underrange = m.has_underrange;
            underrange = m.underrange;
        }
        public override Math_ NewCopy() { return new Math_Limits(this); }
    }
}
