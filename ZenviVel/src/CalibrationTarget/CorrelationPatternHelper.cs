/*
 * Holds fixed per-model lists of RGB test patches and returns one list for a given model string.
 * GetCorrelationPattern switches on the exact model string and returns one of six private static
 * tables. Each table is a list of CorrelationPatternData entries, each tagged with IsLowLight and
 * IsUCOn and carrying an ordered list of PatternData triples. The tables are built once, when the
 * class is first used, and the same list objects come back on every call, so they are state shared
 * by all callers. Strings outside the switch yield null instead of a list.
 */
using System.Collections.Generic;
using ZenviVel.DataType;

namespace ZenviVel.CalibrationTarget
{
    // Design for HoL calibration solution to get a sequence of patterns directly.
    // It can be use to get the HDTV HoL pattern correlation range.
    // But it might not fit the range for HDR and PD.
    //
    public static class CorrelationPatternHelper
    {
        /// <summary>
        /// Returns the table for modelName, or null when the name matches none of the cases. The
        /// match is an exact, case-sensitive string comparison, so a key spelled with different
        /// casing or with trailing spaces falls to the default branch. A null modelName also
        /// reaches default and returns null rather than throwing. The list returned is the static
        /// field itself, not a copy, so a caller that adds, removes or edits entries changes what
        /// every later call gets back. Callers must treat the result as read-only and must check
        /// for null before iterating.
        /// </summary>
        public static List<CorrelationPatternData> GetCorrelationPattern(string modelName)
        {
            // Three of the keys share one table and each remaining key has its own. No key maps to
            // more than one table, so the order of the cases does not change any result.
            switch (modelName)
            {
                // These three stacked labels fall through to one return, so all three keys receive
                // the very same list instance. An edit to that table, in source or at runtime
                // through a returned reference, shows up for all three.
                case "PA32DC":
                case "MH3281A":
                case "HA3281A":
                    return PA32DCPattern;
                case "PA32UCXR":
                    return PA32UCXRPattern;
                case "PA24US":
                    return PA24USPattern;
                case "PA32UCE":
                    return PA32UCEPattern;
                case "PA27UCGE":
                    return PA27UCGEPattern;
                case "PA32KCX":
                    return PA32KCXPattern;
                // Reached for any unlisted string and for null. Callers therefore see null, not an
                // empty list, for an unknown model, and must handle it separately from a model
                // that has patterns.
                default:
                    return null;
            }
        }

        /// <summary>
        /// Table shared by the first three keys. It has only two entries, and both have IsUCOn
        /// false, so no entry here has IsUCOn true. The normal-light entry holds 24 patches: each
        /// primary at 255, 191 and 127; grays at 255, 191, 127, 63 and 31; each two-channel mix at
        /// 255, 191 and 127; and black last. The low-light entry holds 18 patches on the same plan
        /// but scaled down: primaries at 64, 48 and 32, grays at 64, 48, 32, 16 and 8, the
        /// two-channel mixes at 64 only, and black last.
        /// </summary>
        private static List<CorrelationPatternData> PA32DCPattern = new List<CorrelationPatternData>()
        {
            new CorrelationPatternData()
            {
                // HW calibration
                IsLowLight = false,
                IsUCOn = false,
                Patterns = new List<PatternData>()
                {
                    new PatternData(255, 0, 0),
                    new PatternData(191, 0, 0),
                    new PatternData(127, 0, 0),
                    new PatternData(0, 255, 0),
                    new PatternData(0, 191, 0),
                    new PatternData(0, 127, 0),
                    new PatternData(0, 0, 255),
                    new PatternData(0, 0, 191),
                    new PatternData(0, 0, 127),
                    new PatternData(255, 255, 255),
                    new PatternData(191, 191, 191),
                    new PatternData(127, 127, 127),
                    new PatternData(63, 63, 63),
                    new PatternData(31, 31, 31),
                    new PatternData(255, 255, 0),
                    new PatternData(191, 191, 0),
                    new PatternData(127, 127, 0),
                    new PatternData(255, 0, 255),
                    new PatternData(191, 0, 191),
                    new PatternData(127, 0, 127),
                    new PatternData(0, 255, 255),
                    new PatternData(0, 191, 191),
                    new PatternData(0, 127, 127),
                    new PatternData(0, 0, 0),
                }
            },
            new CorrelationPatternData()
            {
                // HW calibration
                IsLowLight = true,
                IsUCOn = false,
                Patterns = new List<PatternData>()
                {
                    new PatternData(64, 0, 0),
                    new PatternData(48, 0, 0),
                    new PatternData(32, 0, 0),
                    new PatternData(0, 64, 0),
                    new PatternData(0, 48, 0),
                    new PatternData(0, 32, 0),
                    new PatternData(0, 0, 64),
                    new PatternData(0, 0, 48),
                    new PatternData(0, 0, 32),
                    new PatternData(64, 64, 64),
                    new PatternData(48, 48, 48),
                    new PatternData(32, 32, 32),
                    new PatternData(16, 16, 16),
                    new PatternData(8, 8, 8),
                    new PatternData(64, 64, 0),
                    new PatternData(64, 0, 64),
                    new PatternData(0, 64, 64),
                    new PatternData(0, 0, 0),
                }
            },
        };

        /// <summary>
        /// Four entries, IsUCOn true and then false, each in normal and low light. The two
        /// normal-light lists are identical, with 11 patches each: full red and green, blue at 240,
        /// green alone at 208, full white, the three full two-channel mixes, then those mixes with
        /// the third channel at 160, e.g. (255, 255, 160). The two low-light lists are also
        /// identical and hold only full red, green, blue and white. In this table the low-light
        /// flag cuts the patch count from 11 to 4 but does not lower the channel levels.
        /// </summary>
        private static List<CorrelationPatternData> PA32UCXRPattern = new List<CorrelationPatternData>()
        {
            new CorrelationPatternData()
            {
                // FW calibration
                IsLowLight = false,
                IsUCOn = true,
                Patterns = new List<PatternData>()
                {
                new PatternData(255, 0, 0),
                new PatternData(0, 255, 0),
                new PatternData(0, 0, 240),
                new PatternData(0, 208, 0),
                new PatternData(255, 255, 255),
                new PatternData(255, 255, 0),
                new PatternData(255, 0, 255),
                new PatternData(0, 255, 255),
                new PatternData(255, 255, 160),
                new PatternData(255, 160, 255),
                new PatternData(160, 255, 255),
                }
            },
            new CorrelationPatternData()
            {
                // FW calibration
                IsLowLight = true,
                IsUCOn = true,
                Patterns = new List<PatternData>()
                {
                new PatternData(255, 0, 0),
                new PatternData(0, 255, 0),
                new PatternData(0, 0, 255),
                new PatternData(255, 255, 255),
                }
            },
            new CorrelationPatternData()
            {
                // HW calibration
                IsLowLight = false,
                IsUCOn = false,
                Patterns = new List<PatternData>()
                {
                new PatternData(255, 0, 0),
                new PatternData(0, 255, 0),
                new PatternData(0, 0, 240),
                new PatternData(0, 208, 0),
                new PatternData(255, 255, 255),
                new PatternData(255, 255, 0),
                new PatternData(255, 0, 255),
                new PatternData(0, 255, 255),
                new PatternData(255, 255, 160),
                new PatternData(255, 160, 255),
                new PatternData(160, 255, 255),
                }
            },
            new CorrelationPatternData()
            {
                // HW calibration
                IsLowLight = true,
                IsUCOn = false,
                Patterns = new List<PatternData>()
                {
                new PatternData(255, 0, 0),
                new PatternData(0, 255, 0),
                new PatternData(0, 0, 255),
                new PatternData(255, 255, 255),
                }
            },
        };

        /// <summary>
        /// Four entries with the same flag layout as the table above but without HW or FW notes.
        /// Here the lists depend only on IsLowLight. Both normal-light lists repeat the 24-patch
        /// sequence of the first table's normal-light entry. Both low-light lists hold 8 patches
        /// that pair each primary, and white, at 32 with the same color at 255, low level first,
        /// e.g. (32, 0, 0) then (255, 0, 0).
        /// </summary>
        private static List<CorrelationPatternData> PA24USPattern = new List<CorrelationPatternData>()
        {
            new CorrelationPatternData()
            {
                // Entries are told apart only by the IsLowLight and IsUCOn pair. The lists for
                // IsUCOn true and IsUCOn false with the same IsLowLight are identical copies, not
                // shared objects, so an edit to one leaves its twin unchanged.
                IsLowLight = false,
                IsUCOn = true,
                Patterns = new List<PatternData>()
                {
                new PatternData(255, 0, 0),
                new PatternData(191, 0, 0),
                new PatternData(127, 0, 0),
                new PatternData(0, 255, 0),
                new PatternData(0, 191, 0),
                new PatternData(0, 127, 0),
                new PatternData(0, 0, 255),
                new PatternData(0, 0, 191),
                new PatternData(0, 0, 127),
                new PatternData(255, 255, 255),
                new PatternData(191, 191, 191),
                new PatternData(127, 127, 127),
                new PatternData(63, 63, 63),
                new PatternData(31, 31, 31),
                new PatternData(255, 255, 0),
                new PatternData(191, 191, 0),
                new PatternData(127, 127, 0),
                new PatternData(255, 0, 255),
                new PatternData(191, 0, 191),
                new PatternData(127, 0, 127),
                new PatternData(0, 255, 255),
                new PatternData(0, 191, 191),
                new PatternData(0, 127, 127),
                new PatternData(0, 0, 0),
                }
            },
            new CorrelationPatternData()
            {
                IsLowLight = true,
                IsUCOn = true,
                Patterns = new List<PatternData>()
                {
                new PatternData(32, 0, 0),
                new PatternData(255, 0, 0),
                new PatternData(0, 32, 0),
                new PatternData(0, 255, 0),
                new PatternData(0, 0, 32),
                new PatternData(0, 0, 255),
                new PatternData(32, 32, 32),
                new PatternData(255, 255, 255),
                }
            },
            new CorrelationPatternData()
            {
                IsLowLight = false,
                IsUCOn = false,
                Patterns = new List<PatternData>()
                {
                new PatternData(255, 0, 0),
                new PatternData(191, 0, 0),
                new PatternData(127, 0, 0),
                new PatternData(0, 255, 0),
                new PatternData(0, 191, 0),
                new PatternData(0, 127, 0),
                new PatternData(0, 0, 255),
                new PatternData(0, 0, 191),
                new PatternData(0, 0, 127),
                new PatternData(255, 255, 255),
                new PatternData(191, 191, 191),
                new PatternData(127, 127, 127),
                new PatternData(63, 63, 63),
                new PatternData(31, 31, 31),
                new PatternData(255, 255, 0),
                new PatternData(191, 191, 0),
                new PatternData(127, 127, 0),
                new PatternData(255, 0, 255),
                new PatternData(191, 0, 191),
                new PatternData(127, 0, 127),
                new PatternData(0, 255, 255),
                new PatternData(0, 191, 191),
                new PatternData(0, 127, 127),
                new PatternData(0, 0, 0),
                }
            },
            new CorrelationPatternData()
            {
                IsLowLight = true,
                IsUCOn = false,
                Patterns = new List<PatternData>()
                {
                new PatternData(32, 0, 0),
                new PatternData(255, 0, 0),
                new PatternData(0, 32, 0),
                new PatternData(0, 255, 0),
                new PatternData(0, 0, 32),
                new PatternData(0, 0, 255),
                new PatternData(32, 32, 32),
                new PatternData(255, 255, 255),
                }
            },
        };

        /// <summary>
        /// All four entries, across both flags, carry the same four full-level patches, red, green,
        /// blue and white, each as its own list object.
        /// </summary>
        private static List<CorrelationPatternData> PA32UCEPattern = new List<CorrelationPatternData>()
        {
            new CorrelationPatternData()
            {
                // FW calibration
                IsLowLight = false,
                IsUCOn = true,
                Patterns = new List<PatternData>()
                {
                new PatternData(255, 0, 0),
                new PatternData(0, 255, 0),
                new PatternData(0, 0, 255),
                new PatternData(255, 255, 255),
                }
            },
            new CorrelationPatternData()
            {
                // FW calibration
                IsLowLight = true,
                IsUCOn = true,
                Patterns = new List<PatternData>()
                {
                new PatternData(255, 0, 0),
                new PatternData(0, 255, 0),
                new PatternData(0, 0, 255),
                new PatternData(255, 255, 255),
                }
            },
            new CorrelationPatternData()
            {
                // HW calibration
                IsLowLight = false,
                IsUCOn = false,
                Patterns = new List<PatternData>()
                {
                new PatternData(255, 0, 0),
                new PatternData(0, 255, 0),
                new PatternData(0, 0, 255),
                new PatternData(255, 255, 255),
                }
            },
            new CorrelationPatternData()
            {
                // HW calibration
                IsLowLight = true,
                IsUCOn = false,
                Patterns = new List<PatternData>()
                {
                new PatternData(255, 0, 0),
                new PatternData(0, 255, 0),
                new PatternData(0, 0, 255),
                new PatternData(255, 255, 255),
                }
            },
        };

        /// <summary>
        /// Lists differ only by light level. Both normal-light entries hold three patches, full
        /// red, green and blue, with no white. Both low-light entries add full white as a fourth
        /// patch, so in this table the low-light lists are the longer ones.
        /// </summary>
        private static List<CorrelationPatternData> PA27UCGEPattern = new List<CorrelationPatternData>()
        {
            new CorrelationPatternData()
            {
                // FW calibration
                IsLowLight = false,
                IsUCOn = true,
                Patterns = new List<PatternData>()
                {
                new PatternData(255, 0, 0),
                new PatternData(0, 255, 0),
                new PatternData(0, 0, 255),
                }
            },
            new CorrelationPatternData()
            {
                // FW calibration
                IsLowLight = true,
                IsUCOn = true,
                Patterns = new List<PatternData>()
                {
                new PatternData(255, 0, 0),
                new PatternData(0, 255, 0),
                new PatternData(0, 0, 255),
                new PatternData(255, 255, 255),
                }
            },
            new CorrelationPatternData()
            {
                // HW calibration
                IsLowLight = false,
                IsUCOn = false,
                Patterns = new List<PatternData>()
                {
                new PatternData(255, 0, 0),
                new PatternData(0, 255, 0),
                new PatternData(0, 0, 255),
                }
            },
            new CorrelationPatternData()
            {
                // HW calibration
                IsLowLight = true,
                IsUCOn = false,
                Patterns = new List<PatternData>()
                {
                new PatternData(255, 0, 0),
                new PatternData(0, 255, 0),
                new PatternData(0, 0, 255),
                new PatternData(255, 255, 255),
                }
            },
        };

        /// <summary>
        /// Lists differ only by light level. Both normal-light entries hold the four full-level
        /// patches: red, green, blue and white. Both low-light entries hold six patches that stay
        /// below full level, in the order red 240, green 240, green 128, blue 240, blue 128, white
        /// 240.
        /// </summary>
        private static List<CorrelationPatternData> PA32KCXPattern = new List<CorrelationPatternData>()
        {
            new CorrelationPatternData()
            {
                // FW calibration
                IsLowLight = false,
                IsUCOn = true,
                Patterns = new List<PatternData>()
                {
                new PatternData(255, 0, 0),
                new PatternData(0, 255, 0),
                new PatternData(0, 0, 255),
                new PatternData(255, 255, 255),
                }
            },
            new CorrelationPatternData()
            {
                // FW calibration
                IsLowLight = true,
                IsUCOn = true,
                Patterns = new List<PatternData>()
                {
                new PatternData(240, 0, 0),
                new PatternData(0, 240, 0),
                new PatternData(0, 128, 0),
                new PatternData(0, 0, 240),
                new PatternData(0, 0, 128),
                new PatternData(240, 240, 240),
                }
            },
            new CorrelationPatternData()
            {
                // HW calibration
                IsLowLight = false,
                IsUCOn = false,
                Patterns = new List<PatternData>()
                {
                new PatternData(255, 0, 0),
                new PatternData(0, 255, 0),
                new PatternData(0, 0, 255),
                new PatternData(255, 255, 255),
                }
            },
            new CorrelationPatternData()
            {
                // HW calibration
                IsLowLight = true,
                IsUCOn = false,
                Patterns = new List<PatternData>()
                {
                new PatternData(240, 0, 0),
                new PatternData(0, 240, 0),
                new PatternData(0, 128, 0),
                new PatternData(0, 0, 240),
                new PatternData(0, 0, 128),
                new PatternData(240, 240, 240),
                }
            },
        };
    }
}
