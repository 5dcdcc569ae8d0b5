/*
 * Base view model for a computed channel's settings screen, which edits the ChannelSettingsVM's
 * channel in place. Derived screens open a source picker through SelectSource, which narrows the
 * sources and unit types by the channel's math type. They then commit the choice through
 * SetInputSource, which recomputes the channel's output units with getMathOutputUnits. The same
 * rule table tells the units dialog which unit types it may offer. Decimals drives two display
 * formats; the bargraph one is stored on the ChannelSettingsVM so both view models share it.
 * Virtual hooks let subclasses react to source, unit and decimal changes.
 */
using Consolidator.Core;
using Consolidator.Framework;
using Consolidator.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Math = Consolidator.Core.Math;

namespace Consolidator.ViewModels.Channels.Functions
{
	public abstract class MathVMBase : ViewModel
	{
		protected Configuration _config;
		/// <summary>
		/// Taken from _channelVM once in the constructor and never reassigned. Every setter and
		/// dialog here writes into this object directly.
		/// </summary>
		protected readonly Channel _channel;
        protected ChannelSettingsVM _channelVM;

        /// <summary>
        /// Both unit texts are rebuilt on each read, so code that changes _channel.units or
        /// per_units must raise change notices for them, as NewUnitsDialog and OnSourceUpdate do.
        /// </summary>
        public string SoloUnitText { get { return _config.GetUnitString(_channel.units, true); } }
        public string UnitsText { get { return _config.FormatUnitString_Select(_channel.units, _channel.per_units); } }

        public string InputText { get { return _channel.input_source.GetText(_config); } }

        /// <summary>
        /// Kept on this view model, unlike the bargraph format, which is stored on the
        /// ChannelSettingsVM.
        /// </summary>
        private string _decimalDrivenStringFormat;

        /// <summary>
        /// The value goes to the channel with no range check. Every set rebuilds both formats and
        /// calls OnDecimalChange, even when the value is unchanged.
        /// </summary>
        public int Decimals
        {
            get { return _channel.decimals; }
            set
            {
                _channel.decimals = value;
                OnPropertyChanged("Decimals");
                UpdateFormats();
            }
        }

        /// <summary>
        /// Both formats are rebuilt before the hook runs, so an OnDecimalChange override already
        /// sees the new strings.
        /// </summary>
        public void UpdateFormats()
        {
            UpdateBargraphStringFormat();
            UpdateDecimalStringFormat();

            OnDecimalChange();
        }
        /// <summary>
        /// Builds a fixed-digit format with exactly Decimals zeros after the point. For example, 2
        /// gives {0:0.00}, and 0 gives {0:0.}, which rounds to a whole number.
        /// </summary>
        public void UpdateBargraphStringFormat()
        {
            string f = "{0:0.";
            for (int i = 0; i < Decimals; i++) { f += "0"; }
            f += "}";
            BargraphStringFormat = f;
        }
        /// <summary>
        /// The counter i is shared by both loops, so Decimals fixed zeros are followed by 15 minus
        /// Decimals optional digits. For example, 2 gives {0:0.00#############}, so 1.5 shows as
        /// 1.50 and 1.23456 shows as 1.23456. A value of 15 or more gives zeros only.
        /// </summary>
        public void UpdateDecimalStringFormat()
        {
            string f = "{0:0.";
            int i = 0;
            for (; i < Decimals; i++) { f += "0"; }
            for (; i < 15; i++) { f += "#"; }
            f += "}";
            DecimalDrivenStringFormat = f;
        }

        /// <summary>
        /// Reads and writes the format held by the ChannelSettingsVM. This view model raises its
        /// own change notice after the write.
        /// </summary>
        public string BargraphStringFormat
        {
            get { return _channelVM.BargraphStringFormat; }
            set
            {
                _channelVM.BargraphStringFormat = value;
                OnPropertyChanged("BargraphStringFormat");
            }
        }
        public string DecimalDrivenStringFormat
        {
            get { return _decimalDrivenStringFormat; }
            set
            {
                _decimalDrivenStringFormat = value;
                OnPropertyChanged("DecimalDrivenStringFormat");
            }
        }

        /// <summary>
        /// _channelVM is assigned before _channel reads its channel. Because UpdateFormats runs
        /// here, an OnDecimalChange override runs before any derived constructor body, for example
        /// before MathVM_Abs sets its _math field.
        /// </summary>
        protected MathVMBase(Configuration cfg, ChannelSettingsVM channelVM)
        {
            _config = cfg; _channelVM = channelVM; _channel = _channelVM.channel;
            UpdateFormats();
        }

        private ICommand _openInputDialogCommand;
        private ICommand _openUnitsDialogCommand;

        /// <summary>
        /// The command is created on first read and then cached. It calls the virtual
        /// NewInputDialog, which does nothing unless a subclass overrides it.
        /// </summary>
        public ICommand OpenInputDialogCommand
        {
            get
            {
                if (_openInputDialogCommand == null)
                {
                    _openInputDialogCommand = new RelayCommand(param => this.NewInputDialog());
                }
                return _openInputDialogCommand;
            }
        }
        public ICommand OpenUnitsDialogCommand
        {
            get
            {
                if (_openUnitsDialogCommand == null)
                {
                    _openUnitsDialogCommand = new RelayCommand(param => this.NewUnitsDialog());
                }
                return _openUnitsDialogCommand;
            }
        }

        /// <summary>
        /// Subclasses with a single input override this, calling SelectSource and then
        /// SetInputSource only when the dialog is confirmed.
        /// </summary>
        protected virtual void NewInputDialog() { }

        /// <summary>
        /// Called only after the units dialog has written new units to the channel.
        /// </summary>
        protected virtual void OnUnitsChange() { }
        /// <summary>
        /// Called at the end of UpdateFormats, including during base construction.
        /// </summary>
        protected virtual void OnDecimalChange() { }
        /// <summary>
        /// Offers only the unit types allowed by getMathOutputUnits, with the channel's current
        /// units passed in as the starting choice. The dialog is modal and owned by the main
        /// window. Units and per-units are written together, and only when the user confirms.
        /// </summary>
        protected virtual void NewUnitsDialog()
        {
            List<Units.Type> units_types, per_units_types;
            GetMathOutputUnitsTypes(_config, _channel, out units_types, out per_units_types);
            UnitSelectionDialogVM vm = new UnitSelectionDialogVM(_config, _channel.units, _channel.per_units, units_types, per_units_types);

            UnitSelectionDialog dialog = new UnitSelectionDialog(vm);
            dialog.Owner = Application.Current.MainWindow;

            dialog.ShowDialog();
            // DialogResult is a nullable bool, so a window closed without a result (null) is
            // treated like a cancel.
            if (dialog.DialogResult == true)
            {
                _channel.units = vm.sel_units;
                _channel.per_units = vm.sel_per_units;

                OnPropertyChanged("UnitsText");
                OnPropertyChanged("SoloUnitText");

                OnUnitsChange();
            }
        }
        /// <summary>
        /// Keeps only the default units and discards the allowed-type lists. SetInputSource uses
        /// this to reset the channel's units.
        /// </summary>
        protected void GetMathOutputUnits(Configuration cfg, Channel channel, out Units units, out Units per_units)
        {
            List<Units.Type> units_types, per_units_types;
            getMathOutputUnits(cfg, channel, out units_types, out per_units_types, out units, out per_units);
        }
        /// <summary>
        /// Keeps only the allowed-type lists and discards the default units. The units dialog uses
        /// this.
        /// </summary>
        protected void GetMathOutputUnitsTypes(Configuration cfg, Channel channel, out List <Units.Type> units_types, out List<Units.Type> per_units_types)
        {
            Units units, per_units;
            getMathOutputUnits(cfg, channel, out units_types, out per_units_types, out units, out per_units);
        }
        /// <summary>
        /// Rule table keyed by the math type. It gives both the default output units and per-units
        /// and the lists of unit types the user may choose. Where the result follows a source, the
        /// source's own type is listed first and NONE last. Math types not listed fall to the
        /// default case, which gives NONE units and the full type lists.
        /// </summary>
        protected void getMathOutputUnits(Configuration cfg, Channel channel, out List<Units.Type> units_types, out List<Units.Type> per_units_types, out Units units, out Units per_units)
        {
            switch (channel.MyMath.Type)
            {
                // These functions keep the input's units. For example, an input in VOLUME per TIME
                // gives default VOLUME/TIME, units types [VOLUME, NONE] and per-unit types [TIME,
                // NONE]. An input with NONE units gives only [NONE].
                case Math.NONE:
                case Math.TARE:
                case Math.MAXIMUM:
                case Math.MINIMUM:
                case Math.ABS:
                case Math.WINDOW:
                case Math.IIR:
                case Math.CUTOFF:
                case Math.LIMITS:
                    {
                        units = cfg.GetSourceID_Units(channel.input_source);
                        per_units = cfg.GetSourceID_PerUnits(channel.input_source);

                        //all sources can be None, may as well include them
                        units_types = new List<Units.Type> { Units.Type.NONE };
                        per_units_types = new List<Units.Type> { Units.Type.NONE };

                        // Inserting at index 0 puts the source's type ahead of NONE and never adds
                        // NONE twice.
                        if (units.type != Units.Type.NONE)
                        {
                            units_types.Insert(0, units.type);
                        }
                        if (per_units.type != Units.Type.NONE)
                        {
                            per_units_types.Insert(0, per_units.type);
                        }
                    }
                    break;
                // Only the input's own unit type and per-unit type are offered, with no extra NONE
                // entry unless the input's type is NONE.
                case Math.UNITS_CONVERSION:
                    {
                        units = cfg.GetSourceID_Units(channel.input_source);
                        per_units = cfg.GetSourceID_PerUnits(channel.input_source);
                        units_types = new List<Units.Type> { units.type };
                        per_units_types = new List<Units.Type> { per_units.type };
                    }
                    break;
                // Any unit type may be chosen for scaled outputs. The default copies the input,
                // except that COUNTS or AMPS inputs default to VOLUME.
                case Math.KFACTOR:
                case Math.SCALE_FACTOR:
                case Math.SCALE_LINEAR_2PT:
                case Math.SCALE_LINEAR_MLTPT:
                case Math.SCALE_SQRT:
                case Math.SCALE_PROGEXP:
                    {
                        units = cfg.GetSourceID_Units(channel.input_source);
                        per_units = cfg.GetSourceID_PerUnits(channel.input_source);
                        if (units.type == Units.Type.COUNTS || units.type == Units.Type.AMPS) { units = new Units(Units.Type.VOLUME, 0); }

                        units_types = Units.TypesList();
                        per_units_types = Units.TypesList();
                    }
                    break;
                // The default and the choices are fixed and do not depend on the input source.
                case Math.RHORZTANK:
                    {
                        units = new Units(Units.Type.VOLUME, 0);
                        per_units = new Units(Units.Type.NONE, 0);

                        units_types = new List<Units.Type> { Units.Type.VOLUME, Units.Type.NONE };
                        per_units_types = new List<Units.Type> { Units.Type.NONE };
                    }
                    break;
                // Units come from one representative source: the first listed source for the
                // list-based functions, or the minuend for DIFF and ABS_DIFF. An empty source list
                // falls back to SourceID(Source.None, 0), and cfg supplies its units.
                case Math.SUM:
                case Math.DIFF:
                case Math.ABS_DIFF:
                case Math.AVERAGE:
                case Math.WAVERAGE:
                case Math.GREATEST:
                case Math.LEAST:
                    {
                        SourceID fd;
                        switch (channel.MyMath.Type)
                        {
                            case Math.SUM:
                                Math_Sum sum = (Math_Sum)channel.MyMath;
                                if (sum.SourceIDs.Count == 0) { fd = new SourceID(Source.None, 0); }
                                else { fd = sum.SourceIDs[0]; }
                                break;
                            case Math.AVERAGE:
                                Math_Average avr = (Math_Average)channel.MyMath;
                                if (avr.SourceIDs.Count == 0) { fd = new SourceID(Source.None, 0); }
                                else { fd = avr.SourceIDs[0]; }
                                break;
                            case Math.WAVERAGE:
                                Math_WAverage wavr = (Math_WAverage)channel.MyMath;
                                if (wavr.SourceIDs.Count == 0) { fd = new SourceID(Source.None, 0); }
                                else { fd = wavr.SourceIDs[0]; }
                                break;
                            case Math.GREATEST:
                                Math_Greatest gtst = (Math_Greatest)channel.MyMath;
                                if (gtst.SourceIDs.Count == 0) { fd = new SourceID(Source.None, 0); }
                                else { fd = gtst.SourceIDs[0]; }
                                break;
                            case Math.LEAST:
                                Math_Least lst = (Math_Least)channel.MyMath;
                                if (lst.SourceIDs.Count == 0) { fd = new SourceID(Source.None, 0); }
                                else { fd = lst.SourceIDs[0]; }
                                break;
                            case Math.DIFF:
                                Math_Diff diff = (Math_Diff)channel.MyMath;
                                fd = diff.minuend;
                                break;
                            case Math.ABS_DIFF:
                                Math_AbsDiff abs_diff = (Math_AbsDiff)channel.MyMath;
                                fd = abs_diff.minuend;
                                break;
                            default:
                                fd = new SourceID(Source.None, 0);
                                break;
                        }
                        units = cfg.GetSourceID_Units(fd);
                        per_units = cfg.GetSourceID_PerUnits(fd);

                        //all sources can be None, may as well include them
                        units_types = new List<Units.Type> { Units.Type.NONE };
                        per_units_types = new List<Units.Type> { Units.Type.NONE };

                        if (units.type != Units.Type.NONE)
                        {
                            units_types.Insert(0, units.type);
                        }
                        if (per_units.type != Units.Type.NONE)
                        {
                            per_units_types.Insert(0, per_units.type);
                        }
                    }
                    break;
                case Math.MULTIPLY:
                    {
                        Math_Multiply mlt = (Math_Multiply)channel.MyMath;
                        units = cfg.GetSourceID_Units(mlt.Multiplicand);
                        per_units = cfg.GetSourceID_PerUnits(mlt.Multiplicand);
                        Units m1 = cfg.GetSourceID_Units(mlt.Multiplier), pm1 = cfg.GetSourceID_PerUnits(mlt.Multiplier);
                        // Both sides are set to NONE so the later checks on pm1 and m1 skip them.
                        if (units.type == pm1.type) { units = new Units(Units.Type.NONE, 0); pm1 = new Units(Units.Type.NONE, 0); }
                        if (per_units.type == m1.type) { per_units = new Units(Units.Type.NONE, 0); m1 = new Units(Units.Type.NONE, 0); }
                        // A multiplier unit that is left over replaces the multiplicand's unit
                        // only when that unit is NONE, TIME, TEMPERATURE, PERCENT, COUNTS or
                        // LOGIC. Any other unit becomes VOLUME. For example, PERCENT times VOLUME
                        // gives VOLUME.
                        if (m1.type != Units.Type.NONE)
                        {
                            if (units.type == Units.Type.NONE || units.type == Units.Type.TIME || units.type == Units.Type.TEMPERATURE || units.type == Units.Type.PERCENT || units.type == Units.Type.COUNTS || units.type == Units.Type.LOGIC)
                            { units = m1; }
                            else { units = new Units(Units.Type.VOLUME, 0); }
                        }
                        // The same rule applies to per-units, except that a conflicting per-unit
                        // becomes NONE.
                        if (pm1.type != Units.Type.NONE)
                        {
                            if (per_units.type == Units.Type.NONE || per_units.type == Units.Type.TIME || per_units.type == Units.Type.TEMPERATURE || per_units.type == Units.Type.PERCENT || per_units.type == Units.Type.COUNTS || per_units.type == Units.Type.LOGIC)
                            { per_units = pm1; }
                            else { per_units = new Units(Units.Type.NONE, 0); }
                        }

                        //all sources can be None, may as well include them
                        units_types = new List<Units.Type> { Units.Type.NONE };
                        per_units_types = new List<Units.Type> { Units.Type.NONE };

                        if (units.type != Units.Type.NONE)
                        {
                            units_types.Insert(0, units.type);
                        }
                        if (per_units.type != Units.Type.NONE)
                        {
                            per_units_types.Insert(0, per_units.type);
                        }
                    }
                    break;
                // Starts from the dividend's units and cancels matching units, and matching
                // per-units, between dividend and divisor. The divisor's per-unit moves up into
                // units, and the divisor's unit moves down into per-units. For example, VOLUME
                // divided by TIME gives VOLUME/TIME. A conflict defaults to DISTANCE for units and
                // to NONE for per-units.
                case Math.DIVIDE:
                    {
                        Math_Divide dvd = (Math_Divide)channel.MyMath;
                        units = cfg.GetSourceID_Units(dvd.Dividend);
                        per_units = cfg.GetSourceID_PerUnits(dvd.Dividend);
                        Units dr = cfg.GetSourceID_Units(dvd.Divisor), pdr = cfg.GetSourceID_PerUnits(dvd.Divisor);
                        if (units.type == dr.type) { units = new Units(Units.Type.NONE, 0); dr = new Units(Units.Type.NONE, 0); }
                        // When both per-units are already NONE this match is true but changes
                        // nothing.
                        if (per_units.type == pdr.type) { per_units = new Units(Units.Type.NONE, 0); pdr = new Units(Units.Type.NONE, 0); }
                        if (pdr.type != Units.Type.NONE)
                        {
                            if (units.type == Units.Type.NONE || units.type == Units.Type.TIME || units.type == Units.Type.TEMPERATURE || units.type == Units.Type.PERCENT || units.type == Units.Type.COUNTS || units.type == Units.Type.LOGIC)
                            { units = pdr; }
                            else { units = new Units(Units.Type.DISTANCE, 0); }
                        }
                        if (dr.type != Units.Type.NONE)
                        {
                            if (per_units.type == Units.Type.NONE || per_units.type == Units.Type.TIME || per_units.type == Units.Type.TEMPERATURE || per_units.type == Units.Type.PERCENT || per_units.type == Units.Type.COUNTS || per_units.type == Units.Type.LOGIC)
                            { per_units = dr; }
                            else { per_units = new Units(Units.Type.NONE, 0); }
                        }

                        //all sources can be None, may as well include them
                        units_types = new List<Units.Type> { Units.Type.NONE };
                        per_units_types = new List<Units.Type> { Units.Type.NONE };

                        if (units.type != Units.Type.NONE)
                        {
                            units_types.Insert(0, units.type);
                        }
                        if (per_units.type != Units.Type.NONE)
                        {
                            per_units_types.Insert(0, per_units.type);
                        }
                    }
                    break;
                // For these types the default is fixed. The only choices are the fixed type or
                // NONE, with NONE per-units.
                case Math.BG_PERCENT:
                case Math.PCT_EFFICIENCY:
                    units = new Units(Units.Type.PERCENT, 0);
                    per_units = new Units(Units.Type.NONE, 0);

                    units_types = new List<Units.Type> { Units.Type.PERCENT, Units.Type.NONE };
                    per_units_types = new List<Units.Type> { Units.Type.NONE };
                    break;
                case Math.DURATION:
                case Math.RELAY_RUNTIME:
                case Math.MODBUS_INPUT_SECONDS:
                case Math.MODBUS_OUTPUT_SECONDS:
                    units = new Units(Units.Type.TIME, 0);
                    per_units = new Units(Units.Type.NONE, 0);

                    units_types = new List<Units.Type> { Units.Type.TIME, Units.Type.NONE };
                    per_units_types = new List<Units.Type> { Units.Type.NONE };
                    break;
                // Both default units and per-units are LOGIC here, while the only per-unit type
                // offered is NONE.
                case Math.SAMPLER:
                case Math.ON_OFF_CONTROL:
                case Math.SCHEDULE:
                    units = new Units(Units.Type.LOGIC, 0);
                    per_units = new Units(Units.Type.LOGIC, 0);

                    units_types = new List<Units.Type> { Units.Type.LOGIC, Units.Type.NONE };
                    per_units_types = new List<Units.Type> { Units.Type.NONE };
                    break;
                case Math.RELAY_CYCLE_COUNT:
                    units = new Units(Units.Type.COUNTS, 1);
                    per_units = new Units(Units.Type.NONE, 0);

                    units_types = new List<Units.Type> { Units.Type.COUNTS, Units.Type.NONE };
                    per_units_types = new List<Units.Type> { Units.Type.NONE };
                    break;
                // Units follow input A of the select function only.
                case Math.SELECT:
                    {
                        SourceID fd = ((Math_Select)channel.MyMath).A;

                        units = cfg.GetSourceID_Units(fd);
                        per_units = cfg.GetSourceID_PerUnits(fd);

                        //all sources can be None, may as well include them
                        units_types = new List<Units.Type> { Units.Type.NONE };
                        per_units_types = new List<Units.Type> { Units.Type.NONE };

                        if (units.type != Units.Type.NONE)
                        {
                            units_types.Insert(0, units.type);
                        }
                        if (per_units.type != Units.Type.NONE)
                        {
                            per_units_types.Insert(0, per_units.type);
                        }
                    }
                    break;
                // Example: an input in VOLUME with NONE per-units gives VOLUME per TIME. An input
                // already in VOLUME per TIME gives NONE/NONE. In that case units_types still
                // starts with VOLUME, because the list is built before the reset below.
                case Math.RATE_OF_CHANGE:
                    {
                        //if per_units are implicit (e.g. it's not _/time, /_, or _/_), then we can just make a new unit out of the original one
                        //otherwise, we need to make them NONE so that the Function is put in a "local units" box

                        units = cfg.GetSourceID_Units(channel.input_source);
                        per_units = cfg.GetSourceID_PerUnits(channel.input_source);

                        units_types = new List<Units.Type> { Units.Type.NONE };

                        //all sources can be None, may as well include them
                        per_units_types = new List<Units.Type> { Units.Type.TIME, Units.Type.NONE };

                        if (units.type != Units.Type.NONE)
                        {
                            units_types.Insert(0, units.type);
                        }

                        if (per_units.type == Units.Type.NONE)
                        {
                            per_units = new Units(Units.Type.TIME, 0);
                        }
                        else
                        {
                            units = new Units(Units.Type.NONE, 0);
                            per_units = new Units(Units.Type.NONE, 0);
                        }
                    }
                    break;
                // NONE units with every type allowed, so the user sets the units freely.
                default:
                    units = new Units(Units.Type.NONE, 0);
                    per_units = new Units(Units.Type.NONE, 0);
                    units_types = Units.TypesList();
                    per_units_types = Units.TypesList();
                    break;
            }
        }

        /// <summary>
        /// Shows the source picker and reports whether the user confirmed. A null sources or units
        /// argument is filled in from the channel's math type, and a value passed by the caller is
        /// always used as given. per_units is never filled in here. src_out is always assigned; on
        /// cancel it is src_in.
        /// </summary>
        protected bool SelectSource(out SourceID src_out, SourceID src_in = null, Source[] sources = null, Units.Type[] units = null, Units.Type[] per_units = null)
        {
            if (sources == null)
            {
                // Math types that break here, or are not listed, leave sources null when the
                // dialog is built.
                switch (_channel.MyMath.Type)
                {
                    case Math.UNITS_CONVERSION:
                    case Math.TARE:
                    case Math.MAXIMUM:
                    case Math.MINIMUM:
                    case Math.ON_OFF_CONTROL:
                    case Math.SELECT:
                        break;

                    case Math.SCALE_LINEAR_2PT:
                    case Math.SCALE_LINEAR_MLTPT:
                    case Math.ABS:
                        {
                            // The list is a copy of Src.Sources(). Remove drops the first match
                            // and does nothing if the value is missing.
                            List<Source> l = new List<Source>(Src.Sources());
                            l.Remove(Source.None);
                            l.Remove(Source.DigitalIn);
                            l.Remove(Source.Alarm);
                            l.Remove(Source.RelayOut);
                            l.Remove(Source.DigitalOut);
                            sources = l.ToArray();
                        }
                        break;
                    case Math.SCALE_SQRT:
                    case Math.SCALE_PROGEXP:
                        {
                            List<Source> l = new List<Source>(Src.Sources());
                            l.Remove(Source.None);
                            l.Remove(Source.DigitalIn);
                            l.Remove(Source.Alarm);
                            l.Remove(Source.RelayOut);
                            l.Remove(Source.DigitalOut);
                            l.Remove(Source.Total);
                            l.Remove(Source.Timer);
                            sources = l.ToArray();
                        }
                        break;
                    case Math.RHORZTANK:
                        sources = new Source[] { Source.ModbusIn, Source.Channel };
                        break;

                    case Math.BG_PERCENT:
                        sources = new Source[] { Source.AnalogIn, Source.Channel, Source.Total, Source.Timer, Source.AnalogOut };
                        break;
                    case Math.SAMPLER:
                        sources = new Source[] { Source.ModbusIn, Source.Channel, Source.Total, Source.Timer };
                        break;
                    case Math.RELAY_CYCLE_COUNT:
                    case Math.RELAY_RUNTIME:
                        sources = new Source[] { Source.RelayOut };
                        break;
                    case Math.MODBUS_INPUT_SECONDS:
                        sources = new Source[] { Source.ModbusIn };
                        break;
                    case Math.MODBUS_OUTPUT_SECONDS:
                        sources = new Source[] { Source.ModbusOut };
                        break;
                    case Math.SCHEDULE:
                        sources = new Source[] { Source.DateTime };
                        break;
                }
            }

            // Math types not listed here leave units null.
            if (units == null)
            {
                switch (_channel.MyMath.Type)
                {
                    case Math.SCALE_FACTOR:
                    case Math.RATE_OF_CHANGE:
                    case Math.WINDOW:
                        break;
                    case Math.KFACTOR:
                        units = new Units.Type[] { Units.Type.NONE, Units.Type.COUNTS };
                        break;

                    case Math.SCALE_LINEAR_2PT:
                    case Math.SCALE_LINEAR_MLTPT:
                    case Math.IIR:
                    case Math.CUTOFF:
                    case Math.LIMITS:
                        // Starts from every Units.Type value and drops LOGIC.
                        units = (Units.Type[])Enum.GetValues(typeof(Units.Type));
                        units = units.Where(t => t != Units.Type.LOGIC).ToArray();
                        break;
                    case Math.SCALE_SQRT:
                    case Math.SCALE_PROGEXP:
                        units = (Units.Type[])Enum.GetValues(typeof(Units.Type));
                        // Also drops COUNTS for square-root and exponent scaling.
                        units = units.Where(t => { return t != Units.Type.LOGIC && t != Units.Type.COUNTS; }).ToArray();
                        break;
                    case Math.SELECT:
                        units = new Units.Type[] { Units.Type.LOGIC };
                        break;
                    case Math.SCHEDULE:
                        units = new Units.Type[] { Units.Type.TIME };
                        break;
                }
            }

            // sources and units may still be null here. This channel's own SourceID is passed as
            // the only entry of the last array argument.
            SourceSelectionDialogVM vm = new SourceSelectionDialogVM(_config, sources, null, src_in, units, per_units, new SourceID[] { new SourceID(Source.Channel, _channel.ID) });
            SourceSelectionDialog dialog = new SourceSelectionDialog(vm);
            dialog.Owner = Application.Current.MainWindow;

            dialog.ShowDialog();

            if (dialog.DialogResult == true)
            {
                src_out = vm.sourceID;
                return true;
            }
            else
            {
                src_out = src_in;
                return false;
            }
        }
        /// <summary>
        /// Acts only when the source kind or ID differ, so picking the same source keeps units the
        /// user set earlier. input_source must be stored before GetMathOutputUnits runs, because
        /// many math types read it. The channel's units and per-units are then reset to their
        /// defaults, replacing any units chosen in the units dialog.
        /// </summary>
        protected void SetInputSource(SourceID src_ID)
        {
            if (src_ID.SOURCE != _channel.input_source.SOURCE || src_ID.ID != _channel.input_source.ID)
            {
                // Stores a new SourceID built from src_ID rather than the caller's instance.
                _channel.input_source = new SourceID(src_ID);
                GetMathOutputUnits(_config, _channel, out _channel.units, out _channel.per_units);

                OnSourceUpdate();
            }
        }
        /// <summary>
        /// Raises notices for InputText, UnitsText and SoloUnitText. An override that skips the
        /// base call leaves these texts showing old values.
        /// </summary>
        protected virtual void OnSourceUpdate()
        {
            OnPropertyChanged("InputText");
            OnPropertyChanged("UnitsText");
            OnPropertyChanged("SoloUnitText");
        }
    }
}
