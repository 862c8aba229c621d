using System;
using System.Collections.Generic;
using FluentAssertions;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace Talbevia.Reports.Core.Util.EnumerableExtensions
{
    [TestClass]
    public class ForEachExtensionsTests
    {
        [TestMethod]
        public void ForEachDelayException__Runs_Every_Element__Then_Throws_The_Failures_Together()
        {
            var visited = new List<int>();

            Action act = () => new[] { 1, 2, 3 }.ForEachDelayException(x =>
            {
                visited.Add(x);
                if (x != 2) throw new InvalidOperationException(x.ToString());
            });

            act.Should().Throw<AggregateException>().Which.InnerExceptions.Should().HaveCount(2);
            visited.Should().Equal(1, 2, 3);
        }
    }
}
