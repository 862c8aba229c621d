/*
 * Tests that FormulaHelper spots a known Talbevia function name in the text of a formula.
 */
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace Talbevia.Reports.ExcelInterop.Functions
{
    [TestClass]
    public class FormulaHelperTests
    {
        private readonly FormulaHelper _formulaHelper = new FormulaHelper();

        [TestMethod]
        public void TestContainsTalbeviaFunctionValidName() {
            var result = _formulaHelper.ContainsTalbeviaFunction("=ACCOUNTTURNOVER(\"Demo\", D$2, $B19, , , PLBranch, D$1, D$1)");
            Assert.IsTrue(result);
        }

        [TestMethod]
        public void TestContainsTalbeviaFunctionInMiddleOfFormula() {

            // A match does not need to be at the start of the formula.
            var result = _formulaHelper.ContainsTalbeviaFunction("=ABC()+ACCOUNTTURNOVER(\"Demo\", D$2, $B19, , , PLBranch, D$1, D$1)");
            Assert.IsTrue(result);
        }

        [TestMethod]
        public void TestContainsTalbeviaFunctionInString() {
            // Detection is textual: a name followed by an opening parenthesis counts even inside a
            // quoted string literal.
            var result = _formulaHelper.ContainsTalbeviaFunction("=ABC(\"ACCOUNTTURNOVER()\"");
            Assert.IsTrue(result);
        }

        [TestMethod]
        public void TestContainsTalbeviaFunctionMissingParenthese() {
            // The bare name with no opening parenthesis is not treated as a function call.
            var result = _formulaHelper.ContainsTalbeviaFunction("=ACCOUNTTURNOVER");
            Assert.IsFalse(result);
        }
    }
}
