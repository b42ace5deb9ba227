/*
 * Feeds the handbook a pet history from the server, then opens a pet's detail and its map marker,
 * steps to an unrecorded pet, and filters the list to caught pets. Each dialog is reached by
 * tapping through the one before it, so the steps must run in this order.
 */
using Xunit;

namespace Game.Tests
{
	// The handbook (main menu btn1): a pet's detail with its six stats and its place on the world map, an unknown pet,
	// and a search for caught pets.
	public class HandbookTests
	{
		[Fact]
		public void ShowsAPetsDetailAndFindsTheCaughtPets()
		{
			using (var program = new TestProgram())
			{
				program.EnterMap("reader1");
				int me = program.Server.FindAccount("reader1").Serial;
				// The record list of each pet travels as a JSON string inside the JSON, hence the
				// double escaping; pet 1 has one record and pet 2 an empty list.
				program.Server.Send("{\"proto\":\"PetHistory\",\"data\":[{\"uid\":" + me + ",\"id\":1,\"dt\":0,\"d\":\"[{\\\"i\\\":0,\\\"s\\\":0,\\\"x\\\":0,\\\"t\\\":1797170000,\\\"m\\\":1}]\"},"
					+ "{\"uid\":" + me + ",\"id\":2,\"dt\":0,\"d\":\"[]\"}]}");
				program.MenuButton(1);
				program.WaitFor("button Dlg/DlgHandbook/btnGlobal");
				program.Run("tap Dlg/DlgHandbook/btnGlobal");
				program.WaitFor("HandbookPetItem(Clone)#0/labName: Leafkit");
				program.Run("tap Dlg/DlgHandbookGlobal/listPet/HandbookPetItem(Clone)#0");
				// lab6D5 and lab6D3 are two of the six stat labels on Leafkit's detail.
				string screen = program.WaitFor("Dlg/DlgHandbookDetail/lab6D5: 45");
				Assert.Contains("Dlg/DlgHandbookDetail/lab6D3: 65", screen);
				// Leafkit lives in Green Town: the world map marks it.
				program.Run("tap Dlg/DlgHandbookDetail/btnLocation");
				program.WaitFor("button Dlg/DlgWorld/btnMyPos");
				// The marker can appear after the world map's button does, so this polls up to 100
				// times at 0.05 each.
				for (int i = 0; i < 100 && Host.Commands.FindPath("Dlg/DlgWorld/dragObj/worldmap(Clone)/petLocationInMap(Clone)") == null; i++)
				{
					program.Commands.Wait(0.05);
				}
				Assert.NotNull(Host.Commands.FindPath("Dlg/DlgWorld/dragObj/worldmap(Clone)/petLocationInMap(Clone)"));
				// Emberpup, met with no record, is shown as unknown.
				program.Run("tap Dlg/DlgWorld/btnBack", "tap Dlg/DlgHandbookDetail/detail/btnDown");
				program.WaitFor("Dlg/DlgHandbookDetail/detail/labName: Unknown pet");
				program.Run("tap Dlg/DlgHandbookDetail/detail/btnBack", "tap Dlg/DlgHandbookGlobal/btnSearch");

				program.WaitFor("HandbookSearchItem(Clone)#7/labSearchTitle: Caught");
				program.Run("tap Dlg/DlgHandbookSearch/listView/HandbookSearchItem(Clone)#7");
				program.WaitFor("handbookSearchItemSub(Clone)#2/labOpt: Not caught");
				// In the options list #1 is Caught and #2 is Not caught.
				program.Run("tap Dlg/DlgHandbookSearchSub/listView/handbookSearchItemSub(Clone)#1");
				program.WaitFor("HandbookSearchItem(Clone)#7/labSelVal: Caught");
				program.Run("tap Dlg/DlgHandbookSearch/btnSearch");
				screen = program.WaitFor("handbookSearchResultItem(Clone)/labName: Leafkit");
				// Only the text after the result dialog's header is checked, so a name shown by
				// other dialogs does not count.
				Assert.DoesNotContain("Emberpup", screen.Substring(screen.IndexOf("[Dlg/DlgHandbookSearchResult]")));
				program.Run("tap Dlg/DlgHandbookSearchResult/listView/handbookSearchResultItem(Clone)");
				program.WaitFor("Dlg/DlgHandbookDetail/detail/labIdName: 001  Leafkit");
			}
		}
	}
}
