/*
 * Pairs a weekday with its display text, defaulting to Monday and empty text.
 */
using System;

namespace ZenviVel.ZenviVelApp.Models
{
    public class DayOfWeekModel
    {
        public string DisplayText { get; set; } = "";
        public DayOfWeek DayOfWeek { get; set; } = DayOfWeek.Monday;
    }
}
