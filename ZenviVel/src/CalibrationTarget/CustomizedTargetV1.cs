using ZenviVel.DataType;
using System;
using System.Windows;


namespace ZenviVel.CalibrationTarget
{
    /* This definition is for legacy data compatible usage, ! Do not modify it!
     * When the newer calibration target definition changed, please create CustomizedTargetV2,
     * and then modify the CustomizedTarget to CustomizedTargetV2
     */
    public class CustomizedTargetV1
    {
        /// <summary>
        /// Stored as set and returned converted to local time. A value read back as UTC comes out
        /// in local time, and this is what ConvertFromV1 puts into the DateTimeOffset.
        /// </summary>
        public DateTime CreatedDate
        {
            get => mCreatedDate.ToLocalTime();
            set => mCreatedDate = value;
        }

        private DateTime mCreatedDate = DateTime.UtcNow;
        public string Name { get; set; } = "Dummy Target";
        public Gamut Gamut { get; set; } = Gamut.sRGB;
        public double Brightness { get; set; } = 100;
        public double MinBrightness { get; set; } = 1.2;
        public double Gamma { get; set; } = 2.2;
        public int ColorTemperature { get; set; } = 6500;
        public bool IsHDR { get; set; } = false;
        public EOTF EOTF { get; set; } = EOTF.Unsupported;
        public bool IsCustomizedColor { get; set; } = false;
        public string CustomizedColorName { get; set; } = "D65";
        public Point CustomizedColorTarget { get; set; } = new Point(0.3127, 0.3290);
    }
}
