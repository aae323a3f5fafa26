/*
 * Checks that the licence checks still refuse a made-up key: LicenseKeys.Validate, the Qbconnector
 * constructor taking a key, AddUser with no key, and turning Listening on all throw
 * LicenseException.
 */
using System.ComponentModel;
using System.Data.CData.QuickBooks;
using QuickBooksRequests;
using Xunit;

namespace BackEnd.Tests {
  // The licence checks stay in force: no key is derived and a made-up key is refused.
  public class LicenseTests {
    private const string MadeUpKey = "QBRQN15A-MADE-UP-0000";

    [Fact]
    public void MadeUpKeysAreRefused() {
      int daysLeft = 0;
      Assert.Throws<LicenseException>(() => LicenseKeys.Validate(1, typeof(QuickBooksConnection), MadeUpKey, ref daysLeft));
      Assert.Throws<LicenseException>(() => new Qbconnector(MadeUpKey));
      using (Qbconnector connector = new Qbconnector()) {
        Assert.Equal("", connector.RuntimeLicense);
        Assert.Throws<LicenseException>(() => connector.AddUser("alice", "secret", "", 0));
        // Setting the made-up key does not throw; the refusal comes only when Listening is turned
        // on, and Listening stays false afterwards.
        connector.RuntimeLicense = MadeUpKey;
        Assert.Throws<LicenseException>(() => connector.Listening = true);
        Assert.False(connector.Listening);
      }
    }
  }
}
