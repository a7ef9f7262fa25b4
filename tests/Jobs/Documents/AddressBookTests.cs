/*
 * Drives the address book through HostRun and finds each checked screen by the command that led to
 * it. For commands repeated in a script, it uses After with an occurrence count. The tests cover
 * the checks on a new partner, saving, editing and searching, and a lookup at a local ARES server
 * reached through ARES_SERVICE_URL. They also check that a partner chosen at the cash box ends up
 * on the stored sale.
 */
using System.Collections.Generic;
using System.Linq;
using AresServer;
using ralsaLio.Resources;
using ralsaLio.Tests.App;
using Xunit;
using static ralsaLio.Tests.Jobs.Documents.DocumentsFixture;
using static ralsaLio.Tests.App.CompanyUnitFixture;

namespace ralsaLio.Tests.Jobs.Documents
{
    /// <summary>
    /// The address book: AddressBookPage with its search, AddressBookDetailPage for a new and an
    /// edited partner (with the page's checks), the lookup by ICO at the ARES stand-in, and
    /// AddressBookTransferPage choosing the partner of a cash-box sale.
    /// </summary>
    public class AddressBookTests
    {
        private const string Bakery = "Pekárna U Mostu s.r.o.";

        [Fact]
        public void PartnerIsCheckedSavedEditedAndFound()
        {
            using (var data = CompanyUnitFixture.OpenedDemoCompany())
            {
                // One string serves every Save tap, so After can find its first, second, third or
                // fourth occurrence in commands.
                string save = "tap " + Strings.Save;
                string[] commands = Commands(OpenPage(Strings.AddressBook), new[]
                {
                    "tap " + Strings.CreateNewBusinessPartner, save, "tap " + Strings.Ok,
                    "type " + Strings.Company + " " + Bakery, "type " + Strings.City + " Brno", "type " + Strings.Email + " pekarna@example.cz", save,
                    "tap " + Strings.CreateNewBusinessPartner, "type " + Strings.NameText + " Jan Novák", "type " + Strings.City + " Ostrava", save,
                    "pick #1 " + Bakery, "tap " + Strings.Detail, "type " + Strings.City + " Olomouc", save,
                    "tap magnifier.png", "type #1 ostr"
                });
                List<string> screens = HostRun.Run(data.Path, commands);

                // The first Save, on an empty form, shows both the missing-name and the
                // missing-city message on the same screen. Ok then dismisses them.
                Shows(Strings.CompanyNameAndNameNullOrEmpty, After(commands, screens, save));
                Shows(Strings.CityNullOrEmpty, After(commands, screens, save));
                // After the second Save only the bakery is listed. After the third, Jan Novák is
                // listed ahead of it.
                Assert.Equal(new[] { Bakery }, Rows(After(commands, screens, save, 2)));
                Assert.Equal(new[] { "Jan Novák", Bakery }, Rows(After(commands, screens, save, 3)));
                // The edited city shows in the bakery's row after the fourth Save.
                Shows(Bakery + " | Olomouc", After(commands, screens, save, 4));
                // The search text ostr matches only Jan Novák's city, Ostrava. The bakery has
                // moved to Olomouc, and neither name contains those letters.
                Assert.Equal(new[] { "Jan Novák" }, Rows(Final(commands, screens)));
                // Jan Novák was saved without an e-mail, so ifnull leaves an empty field after his
                // city.
                Assert.Equal(new[] { "Olomouc|pekarna@example.cz", "Ostrava|" },
                    Column<string>(data.Path, "select City || '|' || ifnull(Email, '') from BusinessPartner order by City"));
            }
        }

        /// <summary>
        /// An ICO of a bad form is refused before any lookup, one the register does not hold is
        /// reported, and a held one fills the partner, who is then saved.
        /// </summary>
        [Fact]
        public void AresLookupByIcoFillsThePartnerFromTheStandIn()
        {
            int port = FreePort();
            using (var data = CompanyUnitFixture.OpenedDemoCompany())
            using (var register = new AresStandInServer(port, null))
            {
                register.Start();
                // The same string serves all three lookups, so After picks each one by its
                // occurrence.
                string lookup = "tap Ares.png";
                string[] commands = Commands(OpenPage(Strings.AddressBook), new[]
                {
                    "tap " + Strings.CreateNewBusinessPartner, "type " + Strings.IdentificationNumber + " 1234x", lookup,
                    "type " + Strings.IdentificationNumber + " 11111111", lookup,
                    "type " + Strings.IdentificationNumber + " 12345679", lookup, "tap " + Strings.Save
                });
                List<string> screens = HostRun.Run(data.Path, new Dictionary<string, string> { ["ARES_SERVICE_URL"] = "http://127.0.0.1:" + port + "/" }, commands);

                // 1234x holds a letter and is stopped by the format check.
                Shows("notification: " + Strings.InvalidIdentificationNumberFormat, After(commands, screens, lookup));
                Shows("notification: " + Strings.AresDataLoadFailed, After(commands, screens, lookup, 2));
                Shows("notification: " + Strings.AresDataLoadSuccess, After(commands, screens, lookup, 3));
                Shows("Mlýnská 1024/5a", After(commands, screens, lookup, 3));
                // The saved partner holds the ICO, a DIC made of CZ and the ICO, and the name and
                // address the local server returned.
                Assert.Equal("12345679|CZ12345679|Pekárna U Mlýna s.r.o.|Mlýnská 1024/5a|11000|Praha|CZ",
                    Column<string>(data.Path, "select IdentificationNumber || '|' || TaxIdentificationNumber || '|' || CompanyName || '|' || Street || '|' || Zip || '|' || City || '|' || Country from BusinessPartner").Single());
            }
        }

        [Fact]
        public void PartnerPickedAtTheCashBoxIsStoredWithTheSale()
        {
            using (var data = CompanyUnitFixture.OpenedDemoCompany())
            {
                string[] commands = Commands(OpenPage(Strings.AddressBook), new[]
                {
                    "tap " + Strings.CreateNewBusinessPartner, "type " + Strings.Company + " " + Bakery, "type " + Strings.City + " Brno", "tap " + Strings.Save
                }, OpenPage(Strings.CashBox), new[] { "tap HLAVNI", "pick CashBoxTileItems Čaj", "tap " + Strings.BusinessPartner, "pick #1 " + Bakery, "tap zaplatit.png", "tap " + Strings.Pay });
                List<string> screens = HostRun.Run(data.Path, commands);

                // Tapping the partner button at the cash box opens AddressBookTransferPage.
                Shows("(AddressBookTransferPage)", After(commands, screens, "tap " + Strings.BusinessPartner));
                Shows(Bakery, After(commands, screens, "tap zaplatit.png"));
                string partnerId = Column<string>(data.Path, "select Id from BusinessPartner").Single();
                // The sale PR1 stores the partner's id with a copy of its name and city.
                Assert.Equal(partnerId + "|" + Bakery + "|Brno", Column<string>(data.Path, "select BusinessPartnerId || '|' || CompanyName || '|' || City from Document where DocumentNumber = 'PR1'").Single());
            }
        }
    }
}
