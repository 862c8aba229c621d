/*
 * Checks value parsing and combination end to end, with the real cross-product service wired in.
 * Each yielded dictionary is flattened into name/value pairs and compared against the full
 * expected sequence.
 */
using Autofac.Extras.Moq;
using FluentAssertions;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Moq;
using System.Collections.Generic;
using System.Linq;
using Talbevia.Reports.Core.ErrorHandling;
using Talbevia.Reports.Core.Tests;
using Talbevia.Reports.Core.Util;

namespace Talbevia.Reports.Distribution {
    [TestClass]
    public class GetBlueprintSubstitutionValuesServiceTests : AutoMockingTestsBase {
        /// <summary>
        /// Registers the real GetAllCrossProductTuplesService as a singleton, so only the other
        /// dependencies are auto-mocked, with loose behavior.
        /// </summary>
        public GetBlueprintSubstitutionValuesServiceTests()
            : base(builder => builder.RegisterSingleton<GetAllCrossProductTuplesService, IGetAllCrossProductTuples>(), MockBehavior.Loose) {
            _service = Mocker.Create<GetBlueprintSubstitutionValuesService>();
        }

        [TestMethod]
        public void Parses_Hash_Separated_Values_From_Custom_Columns_And_Does_Not_Trim_Them() {
            // Headers differ from the blueprint's names by whitespace and case, and the extra
            // "irrelevant" column is ignored because the blueprint does not list it. Splitting
            // "a##  b;c;d#  e" gives "a", "", "  b;c;d", "  e": adjacent hashes yield an empty
            // value and semicolons are kept. "1 # 2# #3" gives "1 ", " 2", " ", "3", so 4 × 4 = 16
            // tuples result.
            var customColumns = new Dictionary<string, object> {
                { "\t\tfirst ", "a##  b;c;d#  e" },
                { "SECOND", "1 # 2# #3" },
                { "irrelevant", "irrelevant" },
            };

            // Each dictionary flattens to its (name, value) pairs, giving 32 pairs with "first"
            // varying slowest.
            _service.GetAllPossibleSubstitutionValues(new Blueprint("irrelevant", "irrelevant", new[] { "first", "second" }), customColumns)
                .SelectMany(tupleDictionary => tupleDictionary.Select(pair => (pair.Key, pair.Value)).ToArray())
                .ToArray()
                .Should()
                .Equal(
                    // Note that the order comes from alphabetical sorting of the custom parameters and their values
                    ("first", "a"),             ("second", "1 "),
                    ("first", "a"),             ("second", " 2"),
                    ("first", "a"),             ("second", " "),
                    ("first", "a"),             ("second", "3"),
                    ("first", ""),              ("second", "1 "),
                    ("first", ""),              ("second", " 2"),
                    ("first", ""),              ("second", " "),
                    ("first", ""),              ("second", "3"),
                    ("first", "  b;c;d"),       ("second", "1 "),
                    ("first", "  b;c;d"),       ("second", " 2"),
                    ("first", "  b;c;d"),       ("second", " "),
                    ("first", "  b;c;d"),       ("second", "3"),
                    ("first", "  e"),           ("second", "1 "),
                    ("first", "  e"),           ("second", " 2"),
                    ("first", "  e"),           ("second", " "),
                    ("first", "  e"),           ("second", "3")
                );
        }

        [TestMethod]
        public void Does_Not_Split_On_Escaped_Hash_Separators_And_Unescapes_Them_Afterwards() {
            // "a#b!#c#d" splits only on its two unescaped hashes into "a", "b!#c", "d", and "b!#c"
            // then becomes "b#c". The second cell has no unescaped hash, so it stays one value,
            // giving three tuples.
            var customColumns = new Dictionary<string, object> {
                { "first", "a#b!#c#d" },
                { "second", "1 !# 2 !# 3" }
            };

            _service.GetAllPossibleSubstitutionValues(new Blueprint("irrelevant", "irrelevant", new[] { "first", "second" }), customColumns)
                .SelectMany(tupleDictionary => tupleDictionary.Select(pair => (pair.Key, pair.Value)).ToArray())
                .ToArray()
                .Should()
                .Equal(
                    ("first", "a"),         ("second", "1 # 2 # 3"),
                    ("first", "b#c"),       ("second", "1 # 2 # 3"),
                    ("first", "d"),         ("second", "1 # 2 # 3")
                );
        }

        private readonly GetBlueprintSubstitutionValuesService _service;
    }
}
