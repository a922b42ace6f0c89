/*
 * Builds the lists of calibrator configs offered for selection. The parameterless overload creates
 * a fresh list of 24 new config objects on each call, so one caller's changes never reach another.
 * The overload taking a display model returns that full list only when the model's ManufacturerId
 * is exactly "AUS". Otherwise, including for a null model, it returns a one-item list holding an
 * MCA02Config.
 */
using System;
using System.Collections.Generic;

namespace ZenviVel.Calibrator
{
    public static class ExternCalibratorHelper
    {
        public static List<ICalibratorConfig> GetExternalCalibrators()
        {
            // Order matters: CalibratorConnectParameter takes the first entry whose name matches
            // the requested one.
            List<ICalibratorConfig> list = [
                new ColorCheckerDisplayProConfig(),
                new ColorCheckerDisplayPlusConfig(),
                new DisplayProHLConfig(),
                new DisplayPlusHLConfig(),
                new CR100Config(),
                new CR250Config(),
                new CR300Config(),
                new Spyder2024Config(),
                new SpyderProConfig(),
                new Spyder5EliteConfig(),
                new Spyder5ExpressConfig(),
                new Spyder5ProConfig(),
                new SpyderXEliteConfig(),
                new SpyderXProConfig(),
                new SpyderX2EliteConfig(),
                new SpyderX2UltraConfig(),
                new K10Config(),
                new CA410Config(),
                new MCA02Config(),
                new MK550TConfig(),
                new I1DisplayProConfig(),
                new I1DisplayProPlusConfig(),
                new I1Pro2Config(),
                new I1Pro3Config()
            ];
            return list;
        }

        public static List<ICalibratorConfig> GetExternalCalibrators(Models.IDisplayModel model)
        {
            if (model == null)
            {
                return [new MCA02Config()];
            }

            // This is an ordinal, case-sensitive comparison, and a null ManufacturerId throws
            // here.
            if (model.ManufacturerId.Equals("AUS"))
            {
                return GetExternalCalibrators();
            } else
            {
                return [new MCA02Config()];
            }
        }
    }
}
