/*
 * Small interfaces that let entities expose an active flag, a last-modified time, a settable
 * string timestamp, or an integer-keyed string value.
 */
using System;

namespace Talbevia.Reports.Data
{
    public interface IEntityWithActiveFlag
    {
        bool Active { get; }
    }

    internal interface IEntityWithLastModifiedDateTime
    {
        DateTime LastModifiedDateTime { get; }
    }

    internal interface IEntityWithTimestamp
    {
        string Timestamp { get; set; }
    }

    public interface IStringRecord
    {
        int ID { get; set; }
        string Value { get; set; }
    }
}
