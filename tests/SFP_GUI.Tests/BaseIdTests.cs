/*
 * Checks cls_ID's code tables and its BR-min text. The assembly attribute stops this assembly's
 * tests from running in parallel, so BoardTests' change to the process environment never overlaps
 * another test.
 */
using SFP_GUI.app_code.MSA;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SFP_GUI.Tests
{
    public class BaseIdTests
    {
        [Fact]
        public void DecodesListedCodesAndReadsUnlistedAsNull()
        {
            cls_ID id = new cls_ID();
            Assert.Equal("LC", id._2_Connector[0x07]);
            Assert.Equal("64B/66B", id._11_Encoding[0x06]);
            // An unlisted code reads as null rather than throwing.
            Assert.Null(id._2_Connector[0x0E]);
        }

        [Fact]
        public void BrMinIsTheMarginInPercent()
        {
            cls_ID id = new cls_ID();
            Assert.Equal("+/- 5 %", id._67_BRmin(5));
            Assert.Equal("not specified", id._67_BRmin(0));
        }
    }
}
