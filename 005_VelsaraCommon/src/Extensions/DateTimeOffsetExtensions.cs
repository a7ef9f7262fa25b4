using System;

namespace Velsara.Common.Extensions;

/// <summary>
/// Extension helpers for nullable and non-nullable DateTimeOffset values.
/// </summary>
public static class DateTimeOffsetExtensions
{
    /// <summary>
    ///     Returns true if set to null, or DateTimeOffset.MinValue is set.
    /// </summary>
    public static bool IsNullOrMinValue(this DateTimeOffset? dateTimeOffset)
    {
        return dateTimeOffset == null || (dateTimeOffset == DateTimeOffset.MinValue);
    }

    /// <summary>
    /// Adjusts the zone for the provided DateTime with time.
    /// </summary>
    /// <param name="dateTime">The date time.</param>
    public static DateTimeOffset? AdjustZoneForDateWithTime(this DateTimeOffset? dateTime)
    {
        // Null passes through as null instead of being converted.
        if (dateTime == null)
        {
            return null;
        } 

        return dateTime.Value.AdjustZoneForDateWithTime();
    }

    /// <summary>
    /// Adjusts the zone for the provided DateTime with time.
    /// </summary>
    /// <param name="dateTime">The date time.</param>
    public static DateTimeOffset AdjustZoneForDateWithTime(this DateTimeOffset dateTime)
    {
        // Values already at offset zero are returned unchanged; any other offset is converted to
        // UTC, so the result always has a zero offset.
        if (dateTime.Offset != TimeSpan.Zero)
        {
            dateTime = dateTime.ToUniversalTime();
        }

        return dateTime;
    }

    /// <summary>
    /// Drops the part below whole seconds, so values stored with other precisions compare equal.
    /// </summary>
    public static DateTimeOffset TrimTicks(this DateTimeOffset dateTime)
    {
        return dateTime.AddTicks(-(dateTime.Ticks % TimeSpan.TicksPerSecond));
    }
}
