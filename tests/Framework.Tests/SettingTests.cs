/*
 * Tests Setting's static state: a Save then Load round trip, how cut history adds or overwrites
 * entries, the cap on its length, and deleting favorites by index. Entries are "$"-joined fields,
 * such as id$name$bitting$flag. The constructor resets Setting so each test starts empty.
 */
using CodeMASTER2_Upgrade;
using Xunit;

namespace Framework.Tests
{
    public class SettingTests
    {
        public SettingTests()
        {
            Setting.Reset();
        }

        [Fact]
        public void SaveThenLoadGivesTheSavedSettingsBack()
        {
            Setting.CutSpeed = 5;
            Setting.LanguageFilePath = "lang/de.lng";
            Setting.CutHistoryAddNew(7, "Blank", "12345", true);
            Setting.FavoriteAddNew(8, "Fav", false);
            Setting.Save();

            Setting.CutSpeed = 1;
            Setting.LanguageFilePath = "";
            // Nulls prove that Load refills the lists from what was saved.
            Setting.CutHistory = null;
            Setting.Favorite = null;
            Setting.Load();

            Assert.Equal(5, Setting.CutSpeed);
            Assert.Equal("lang/de.lng", Setting.LanguageFilePath);
            Assert.Equal(new[] { "7$Blank$12345$True" }, Setting.CutHistory);
            Assert.Equal(new[] { "8$Fav$False" }, Setting.Favorite);
            // Values just loaded do not count as modified.
            Assert.False(Setting.Modified);
        }

        [Fact]
        public void CutHistoryAddsANewEntryOrOverwritesTheLatestByItsBitting()
        {
            Setting.CutHistoryAddNew(1, "A", "12345", false);
            Setting.CutHistoryAddNew(1, "A", "12345", false);
            // Adding an entry equal to the latest one leaves a single entry.
            Assert.Single(Setting.CutHistory);

            // The latest bitting has no more than two zeros: a new entry.
            Setting.CutHistoryAddNew(2, "B", "10002", false);
            Assert.Equal(new[] { "1$A$12345$False", "2$B$10002$False" }, Setting.CutHistory);

            // Three zeros: the latest entry is overwritten.
            Setting.CutHistoryAddNew(3, "C", "1", true);
            Assert.Equal(new[] { "1$A$12345$False", "3$C$1$True" }, Setting.CutHistory);
            // The latest profile id follows the overwriting entry, not the overwritten one.
            Assert.Equal(3, Setting.CutHistoryTheLatestProfileID);

            // Every entry deleted: the next cut is a new entry again.
            Setting.CutHistoryDeleteOfIndex(1);
            Setting.CutHistoryDeleteOfIndex(0);
            Setting.CutHistoryAddNew(4, "D", "12345", false);
            Assert.Equal(new[] { "4$D$12345$False" }, Setting.CutHistory);
        }

        [Fact]
        public void CutHistoryIsCutAtItsMaximumFromTheOldest()
        {
            // The bitting "1" has no zeros, so all 51 adds are new entries. The oldest, id 1, is
            // dropped at the cap of 50.
            for (int i = 1; i <= 51; i++)
                Setting.CutHistoryAddNew(i, "S", "1", false);

            Assert.Equal(50, Setting.CutHistory.Length);
            Assert.Equal("2$S$1$False", Setting.CutHistory[0]);
            Assert.Equal(51, Setting.CutHistoryTheLatestProfileID);
        }

        [Fact]
        public void FavoritesAreAddedAndDeletedByIndex()
        {
            Setting.FavoriteAddNew(1, "One", false);
            Setting.FavoriteAddNew(2, "Two", true);

            Setting.FavoriteDeleteOfIndex(0);
            // An index past the end is ignored without an exception.
            Setting.FavoriteDeleteOfIndex(5);

            Assert.Equal(new[] { "2$Two$True" }, Setting.Favorite);
        }
    }
}
