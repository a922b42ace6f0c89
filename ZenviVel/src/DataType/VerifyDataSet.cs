/*
 * Holds one verification record: a measurement, its target, the pattern it belongs to, optional
 * Lab data, and four nullable results. A null result means the value has not been set. Records
 * compare by PatternData alone, so sorting a list of records orders it by pattern.
 */
using System;
using System.Diagnostics;

namespace ZenviVel.DataType
{
    public class VerifyDataSet:IComparable<VerifyDataSet>
    {
        /// <summary>
        /// The backing fields are hidden from the debugger, so the debugger shows only the public
        /// properties that wrap them.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double? dll = null;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double? dllStandard = null;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double? digError = null;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double? deltaE = null;

        public double? DLL
        {
            get => dll;
            set => dll = value;
        }
        public double? DLLStandard
        {
            get => dllStandard;
            set => dllStandard = value;
        }
        public double? DICOMError
        {
            get => digError;
            set => digError = value;
        }
        public double? DeltaE { 
            get => deltaE;
            set => deltaE = value;
        }

        /// <summary>
        /// Returns -1 when other is null. Otherwise the order comes entirely from
        /// PatternData.CompareTo, so the measurement and result values play no part in it.
        /// </summary>
        public int CompareTo(VerifyDataSet? other)
        {
            return other == null? -1: this.PatternData.CompareTo(other.PatternData);
        }

        public MeasureData MeasureData { get; set; } = new MeasureData();

        public MeasureData TargetData { get; set; } = new MeasureData();

        public PatternData PatternData { get; set; } = new PatternData(0,0,0);

        /// <summary>
        /// Unlike the other data properties, LabData starts as null, so callers must check it
        /// before use.
        /// </summary>
        public LabData? LabData { get; set; } = null;
    }
}
