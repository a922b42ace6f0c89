/*
 * Holds a fixed list of 31 day-of-month entries, each pairing a day number with display text built
 * from the number and a localized suffix from Resource. Days 1, 21 and 31 take the first suffix, 2
 * and 22 the second, and 3 and 23 the third. Every other day, including 11 to 13, takes the
 * fourth. The list is a static ObservableCollection, so every caller shares one instance. Its
 * texts are built once during static initialization and stay fixed unless a caller edits the
 * entries.
 */
using System.Collections.ObjectModel;
using ZenviVel.Language;

namespace ZenviVel.Utilities
{
    public class MonthDateHelper
    {
        /// <summary>
        /// Entries are ordered by Day, so an entry's index is its Day minus one; for example,
        /// DateList[21] is day 22 and uses the second suffix.
        /// </summary>
        public static ObservableCollection<MonthDayModel> DateList = new() {
           new() { Day = 1,  DayText = $"1{Resource.string_date_abbr_first}" },
           new() { Day = 2,  DayText = $"2{Resource.string_date_aabr_second}" },
           new() { Day = 3,  DayText = $"3{Resource.string_date_abbr_third}" },
            
           new() { Day = 4,  DayText = $"4{Resource.string_date_abbr_fourth}" },
           new() { Day = 5,  DayText = $"5{Resource.string_date_abbr_fourth}" },
           new() { Day = 6,  DayText = $"6{Resource.string_date_abbr_fourth}" },
           new() { Day = 7,  DayText = $"7{Resource.string_date_abbr_fourth}" },
           new() { Day = 8,  DayText = $"8{Resource.string_date_abbr_fourth}" },
           new() { Day = 9,  DayText = $"9{Resource.string_date_abbr_fourth}" },
           new() { Day = 10, DayText = $"10{Resource.string_date_abbr_fourth}" },
           new() { Day = 11, DayText = $"11{Resource.string_date_abbr_fourth}" },
           new() { Day = 12, DayText = $"12{Resource.string_date_abbr_fourth}" },
           new() { Day = 13, DayText = $"13{Resource.string_date_abbr_fourth}" },
           new() { Day = 14, DayText = $"14{Resource.string_date_abbr_fourth}" },
           new() { Day = 15, DayText = $"15{Resource.string_date_abbr_fourth}" },
           new() { Day = 16, DayText = $"16{Resource.string_date_abbr_fourth}" },
           new() { Day = 17, DayText = $"17{Resource.string_date_abbr_fourth}" },
           new() { Day = 18, DayText = $"18{Resource.string_date_abbr_fourth}" },
           new() { Day = 19, DayText = $"19{Resource.string_date_abbr_fourth}" },
           new() { Day = 20, DayText = $"20{Resource.string_date_abbr_fourth}" },
           new() { Day = 21, DayText = $"21{Resource.string_date_abbr_first}" },
           new() { Day = 22, DayText = $"22{Resource.string_date_aabr_second}" },
           new() { Day = 23, DayText = $"23{Resource.string_date_abbr_third}" },
           new() { Day = 24, DayText = $"24{Resource.string_date_abbr_fourth}" },
           new() { Day = 25, DayText = $"25{Resource.string_date_abbr_fourth}" },
           new() { Day = 26, DayText = $"26{Resource.string_date_abbr_fourth}" },
           new() { Day = 27, DayText = $"27{Resource.string_date_abbr_fourth}" },
           new() { Day = 28, DayText = $"28{Resource.string_date_abbr_fourth}" },
           new() { Day = 29, DayText = $"29{Resource.string_date_abbr_fourth}" },
           new() { Day = 30, DayText = $"30{Resource.string_date_abbr_fourth}" },
           new() { Day = 31, DayText = $"31{Resource.string_date_abbr_first}" }
        };

        /// <summary>
        /// Day defaults to 0 and DayText to empty, so an entry created outside DateList holds no
        /// usable day until both properties are set.
        /// </summary>
        public class MonthDayModel
        {
            public int Day { get; set; } = 0;
            public string DayText { get; set; } = string.Empty;
        }
    }
}
