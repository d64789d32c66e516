/*
 * Calls global_asax's string, array and checksum helpers on an instance made here, with no site or
 * session involved.
 */
using ASP;
using Xunit;

namespace Tests {
    /// <summary>The application's pure helpers, called directly.</summary>
    public class HelperTests {
        private readonly global_asax app = new global_asax();

        [Fact]
        public void SplitStringByStringKeepsEmptyPartsAndNeverOverlapsSeparators() {
            Assert.Equal(new[] { "a", "", "b" }, app.SplitStringByString("a||b", "|"));
            Assert.Equal(new[] { "a", "" }, app.SplitStringByString("a|", "|"));
            // Separators are taken from the left without overlap: the first two bars of "|||" form
            // one "||", leaving an empty part and then "|".
            Assert.Equal(new[] { "", "|" }, app.SplitStringByString("|||", "||"));
            Assert.Equal(new[] { "abc" }, app.SplitStringByString("abc", "|"));
            // An empty input gives one empty part, not an empty array.
            Assert.Equal(new[] { "" }, app.SplitStringByString("", "|"));
        }

        [Fact]
        public void ReDimGrowsWithNullsAndShrinksToTheFirstElements() {
            string[] list = { "a", "b", "c" };
            // Growing to 4 pads with null; shrinking to 2 keeps a and b.
            app.ReDim(ref list, 4);
            Assert.Equal(new[] { "a", "b", "c", null }, list);
            app.ReDim(ref list, 2);
            Assert.Equal(new[] { "a", "b" }, list);
        }

        [Fact]
        public void ReDim2dimKeepsRowsWhenRowsAreAdded() {
            string[,] table = { { "a", "b" } };
            // The added row is null-filled and row 0 kept; going back to one row drops it.
            app.ReDim2dim(ref table, 2, 2);
            Assert.Equal(new[,] { { "a", "b" }, { null, null } }, table);
            app.ReDim2dim(ref table, 1, 2);
            Assert.Equal(new[,] { { "a", "b" } }, table);
        }

        [Fact]
        public void ChecksegmentIsVersionLetterFourBlockCharactersAndEditionUpperCased() {
            // The first character comes from Cz and the last is t upper-cased.
            string segment = app.get_checksegment("ABCDEFGHIJKLMNOPQRSTUVWX", "t", "Cz");
            Assert.Equal(6, segment.Length);
            Assert.StartsWith("C", segment);
            Assert.EndsWith("T", segment);
            // Each 6-byte block gives its own character: four equal blocks give four equal characters.
            string repeated = app.get_checksegment("ABCDEFABCDEFABCDEFABCDEF", "t", "C");
            Assert.Equal(new string(repeated[1], 4), repeated.Substring(1, 4));
            // A short input does not throw: the blocks it lacks sum to 0.
            Assert.Equal(6, app.get_checksegment("ABC", "t", "C").Length);
        }
    }
}
