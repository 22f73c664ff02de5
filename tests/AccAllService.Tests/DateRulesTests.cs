/*
 * Checks DbAcc's Persian date normalising, date ordering and digit test by calling a plain DbAcc
 * instance.
 */
using MD.PersianDateTime;
using Xunit;

namespace AccAllService.Tests
{
    /// <summary>
    /// The date and number rules in DbAcc that the document jobs rest on; they need no database.
    /// </summary>
    public class DateRulesTests
    {
        private readonly DbAcc db = new DbAcc();

        /// <summary>
        /// Accepted input becomes "t," plus yyyy/mm/dd, and anything else becomes "f,f". Short
        /// forms lack the century, marked {0}: "0359" gives 03/05/09, while the five-digit "03515"
        /// and "03125" give 03/05/15 and 03/12/05.
        /// </summary>
        [Theory]
        [InlineData("1403/05/09", "t,1403/05/09")]
        [InlineData(" 1399/12/30 ", "t,1399/12/30")]
        [InlineData("03/05/09", "t,{0}03/05/09")]
        [InlineData("030509", "t,{0}03/05/09")]
        [InlineData("03515", "t,{0}03/05/15")]
        [InlineData("03125", "t,{0}03/12/05")]
        [InlineData("0359", "t,{0}03/05/09")]
        [InlineData("1403/0509", "f,f")]
        [InlineData("14a3/05/09", "f,f")]
        [InlineData("03a15", "f,f")]
        public void ChkFarsiDateRequest_NormalisesEachAcceptedLength(string entered, string expected)
        {
            // The century is the first two characters of today's Persian short date, so the
            // expected text follows the clock.
            string century = PersianDateTime.Now.ToShortDateString().Substring(0, 2);
            Assert.Equal(string.Format(expected, century), db.ChkFarsiDateRequest(entered));
        }

        /// <summary>
        /// The result is 1 when the first date is later and 2 when it is earlier; for equal dates a
        /// whenEqual of 1 or 2 is echoed and 0 gives 3; a month without its leading zero gives -1.
        /// </summary>
        [Theory]
        [InlineData("1403/05/10", "1403/05/09", 0, 1)]
        [InlineData("1403/01/01", "1403/12/29", 0, 2)]
        [InlineData("1403/05/09", "1403/05/09", 1, 1)]
        [InlineData("1403/05/09", "1403/05/09", 2, 2)]
        [InlineData("1403/05/09", "1403/05/09", 0, 3)]
        [InlineData("1403/5/09", "1403/05/09", 0, -1)]
        public void Compare2PersionDateString_OrdersDatesAndResolvesTies(string first, string second, int whenEqual, int expected)
        {
            Assert.Equal(expected, db.Compare2PersionDateString(first, second, whenEqual));
        }

        /// <summary>
        /// Empty text passes, while a minus sign or a letter fails.
        /// </summary>
        [Theory]
        [InlineData("00012", true)]
        [InlineData("", true)]
        [InlineData("12a", false)]
        [InlineData("-1", false)]
        public void IsStrNumber_AcceptsOnlyAsciiDigits(string text, bool expected)
        {
            Assert.Equal(expected, db.IsStrNumber(text));
        }
    }
}
