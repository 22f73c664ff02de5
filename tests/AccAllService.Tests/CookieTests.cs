/*
 * Stores and reads named values of one web session through CookieManagmentService on the host,
 * using the session of a model that Sessions.Authorized signed in. Cookie builds each request from
 * that session with a name, a value and an expiry. Writes go through SetCookieItemValue and reads
 * through the getters, which compare each stored expiry against the expiry given in the read
 * request. CookieValue derives from the service so it can reach Encrypt and SerializeAnObject, and
 * builds a value in the service's own format.
 */
using System;
using AccAllService.Models;
using Xunit;

namespace AccAllService.Tests
{
    /// <summary>
    /// The values CookieManagmentService keeps for a web session, through the host's endpoint, on
    /// the instance that AccAuthrize creates.
    /// </summary>
    [Collection("services")]
    public class CookieTests
    {
        private readonly ServiceFixture fixture;
        private readonly ICookieManagmentService cookies;
        private readonly CurrentCustomerActivityModel model;

        public CookieTests(ServiceFixture fixture)
        {
            this.fixture = fixture;
            cookies = fixture.Client<ICookieManagmentService>("CookieManagmentService");
            model = Sessions.Authorized(fixture);
        }

        private CookieManagementModel Cookie(string name, string value, DateTime expire)
        {
            // Read requests pass null for the value, and list requests pass null for the name as
            // well.
            return new CookieManagementModel { CurrenthttpSession = model.CurrenthttpSession, SessionItemName = name, SessionItemValue = value, SessionItemExpire = expire };
        }

        /// <summary>
        /// Makes a cookie's value as the service's own Encrypt does.
        /// </summary>
        private class CookieValue : CookieManagmentService
        {
            public static string Of(string id)
            {
                // Serialises the id and encrypts it with a fixed key, giving a value that
                // GetCookieCustomerInfoValueStr is expected to turn back into the customer.
                return Encrypt(SerializeAnObject(id), "PLACEHOLDER_COOKIE_PASSWORD");
            }
        }

        [Fact]
        public void SetCookieItemValue_KeepsAValueThatIsReadBackAndListed()
        {
            DateTime expire = DateTime.Now.AddDays(1);
            // The first write of a name answers 1, and a second write of the same name answers 2;
            // the second value replaces the first.
            Assert.Equal(1, cookies.SetCookieItemValue(Cookie("theme", "light", expire)));
            Assert.Equal(2, cookies.SetCookieItemValue(Cookie("theme", "dark", expire)));

            CookieItemModel item = cookies.GetCookieItemValue(Cookie("theme", null, expire));
            Assert.Equal("dark", item.SessionItemValue);
            // The expiries are compared as text to the second, so fractions of a second lost in
            // storage do not count.
            Assert.Equal(expire.ToString("yyyy-MM-dd HH:mm:ss"), item.SessionItemExpire.ToString("yyyy-MM-dd HH:mm:ss"));
            Assert.Equal("dark", cookies.GetCookieItemValueStr(Cookie("theme", null, expire)));
            // There is one entry, since both writes used the same name.
            Assert.Equal("theme", Assert.Single(cookies.GetListCookieItemValues(Cookie(null, null, expire))).SessionItemName);
        }

        [Fact]
        public void GetCookieItemValue_AnswersNullForANameNeverSetAndAnExpiredValue()
        {
            // This value is written already expired, a day before now.
            cookies.SetCookieItemValue(Cookie("old", "x", DateTime.Now.AddDays(-1)));

            Assert.Null(cookies.GetCookieItemValue(Cookie("never", null, DateTime.Now)));
            // For the expired value the string getter answers an empty string, not null.
            Assert.Equal("", cookies.GetCookieItemValueStr(Cookie("old", null, DateTime.Now)));
            // The list is null when the session holds only expired values.
            Assert.Null(cookies.GetListCookieItemValues(Cookie(null, null, DateTime.Now)));
            // An unknown session writes nothing and answers 0.
            Assert.Equal(0, cookies.SetCookieItemValue(new CookieManagementModel { CurrenthttpSession = "no-such-session", SessionItemName = "theme", SessionItemValue = "x", SessionItemExpire = DateTime.Now }));
        }

        [Fact]
        public void GetCookieCustomerInfoValueStr_FindsTheCustomerWhoseIdTheCookieHolds()
        {
            string id = fixture.Query("SELECT MAX(id) FROM CustomerInfo").Rows[0][0].ToString();
            DateTime expire = DateTime.Now.AddDays(1);
            cookies.SetCookieItemValue(Cookie("customer", CookieValue.Of(id), expire));

            // Read with an expiry an hour before the stored one, the value is found; read with one
            // a day after it, the value counts as expired and the answer is null.
            Acc4Service.Core.Domain.Customers.CustomerInfo customer = cookies.GetCookieCustomerInfoValueStr(Cookie("customer", null, expire.AddHours(-1)));
            Assert.Equal(int.Parse(id), customer.Id);
            Assert.Null(cookies.GetCookieCustomerInfoValueStr(Cookie("customer", null, expire.AddDays(1))));
        }
    }
}
