/*
 * Checks the Database directly in a temporary folder: trip records with their ordered stops
 * through create, update and delete, and locations through sorting, lookup and the in-use check.
 */
using System.Linq;
using Pocket_Logbook.Data;
using Xunit;
using Record = Pocket_Logbook.Data.Record;

namespace Pocket_Logbook.Tests
{
	public class DatabaseTests
	{
		[Fact]
		public void RecordsKeepTheirStopsInOrderUntilReplacedOrDeleted()
		{
			using (TestFolder folder = new TestFolder())
			{
				Database db = new Database(folder.Path);
				// The stops are passed as 3, 1, 2 and must come back in that same order, not
				// sorted.
				Record first = TestFolder.Trip(db, 100, 150, 3, 1, 2);
				Record second = TestFolder.Trip(db, 150, 170);

				Assert.Equal(new[] { first.ID, second.ID }, db.ReadRecords().Select(r => r.ID));
				Assert.True(second.ID > first.ID);
				Assert.Equal(new[] { 3, 1, 2 }, db.Via(first.ID));
				Assert.Empty(db.Via(second.ID));

				first.Notes = "changed";
				// A null stop list keeps the saved stops, while the empty array below clears them.
				db.UpdateRecord(first, null);
				Assert.Equal(new[] { 3, 1, 2 }, db.Via(first.ID));
				db.UpdateRecord(first, new int[0]);
				Assert.Empty(db.Via(first.ID));

				db.UpdateRecord(second, new[] { 5 });
				// Deleting the record must also drop the stop just given to it, leaving only the
				// first record.
				db.DeleteRecord(second);
				Assert.Empty(db.Via(second.ID));
				Assert.Equal("changed", db.Records.Single().Notes);
			}
		}

		[Fact]
		public void LocationsAreSortedByNameAndInUseOnlyAsAStop()
		{
			using (TestFolder folder = new TestFolder())
			{
				Database db = new Database(folder.Path);
				Location office = TestFolder.Place(db, "Office", true);
				Location home = TestFolder.Place(db, "Home", false);
				Location shop = TestFolder.Place(db, "Shop", false);

				Assert.Equal(new[] { "Home", "Office", "Shop" }, db.Locations.Select(l => l.Name));
				Assert.True(db.GetLocation(office.ID).DefaultRoute);

				Record trip = new Record();
				trip.OriginId = home.ID;
				db.NewRecord(ref trip, new[] { office.ID });
				// Office is only a stop of the trip and Home is its origin, yet only Office counts
				// as in use.
				Assert.True(db.LocationInUse(office));
				Assert.False(db.LocationInUse(home));

				home.Name = "Zoo";
				// The rename must move Home after Office, so sorting by name also holds after an
				// update.
				db.UpdateLocation(home);
				db.DeleteLocation(shop);
				Assert.Equal(new[] { "Office", "Zoo" }, db.Locations.Select(l => l.Name));
				Assert.Null(db.GetLocation(shop.ID));
			}
		}
	}
}
