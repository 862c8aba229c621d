using System;

namespace Talbevia.Reports.Inquiry
{
    /// <summary>
    /// Marks an entity type that exists for tests only: InquiryManager leaves it out of the
    /// inquiries it lists, creates and deletes on the server.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class TestOnlyEntityAttribute : Attribute
    {
    }
}
