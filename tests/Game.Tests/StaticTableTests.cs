/*
 * Parses two table files from data/static_table and checks the row count and lookups, and that a
 * name map is built only when asked for. An empty pool or empty text makes Parse return false.
 */
using System.IO;
using DaldeDor;
using Xunit;

namespace Game.Tests
{
	// The tables that DlgLoadStaticData reads: {"pool":[...]} through InfoMgr<T>.Parse.
	public class StaticTableTests
	{
		static string Table(string name)
		{
			return File.ReadAllText(TestProgram.Root("data/static_table/" + name));
		}

		[Fact]
		public void ParseFillsTheTableAndBuildsNameMapsOnlyWhenAsked()
		{
			Assert.True(InfoMgr<SkillInfo>.Parse(Table("jineng.json")));
			Assert.Equal(6, InfoMgr<SkillInfo>.table.Count);
			Assert.Equal(35, InfoMgr<SkillInfo>.GetInfo(1).pp);
			// Name2Id gives 0 here because the skill table was parsed without the name-map flag.
			Assert.Equal(0, InfoMgr<SkillInfo>.Name2Id("Bump"));

			// The second argument, true, builds the name map that Name2Id reads.
			Assert.True(InfoMgr<MapInfo>.Parse(Table("ditu.json"), true));
			Assert.Equal(1, InfoMgr<MapInfo>.Name2Id("Green Town"));

			Assert.False(InfoMgr<EvolutionInfo>.Parse("{\"pool\":[]}"));
			Assert.False(InfoMgr<EvolutionInfo>.Parse(string.Empty));
		}
	}
}
