/*
 * Loads a title, an item, a medal and a badge for the role through server messages, then walks the
 * self-info dialog's four buttons and checks what each sub-dialog lists. Each sub-dialog is closed
 * with its back button before the next one is opened from DlgSelfInfo.
 */
using Xunit;

namespace Game.Tests
{
	// Self info (main menu btn3): titles by type, medals once the medal box is owned, fame groups and badges.
	public class SelfInfoTests
	{
		[Fact]
		public void ShowsTitlesMedalsFameAndBadges()
		{
			using (var program = new TestProgram())
			{
				program.EnterMap("famous1");
				int me = program.Server.FindAccount("famous1").Serial;
				program.Server.Send("{\"proto\":\"Title\",\"data\":{\"uid\":" + me + ",\"id\":100001,\"dt\":1797170000}}");
				// Item 235011 is the medal box the medal page needs before it lists medals.
				program.Server.Send("{\"proto\":\"ItemData\",\"data\":{\"uid\":" + me + ",\"id\":235011,\"dt\":0,\"cnt\":1}}");
				program.Server.Send("{\"proto\":\"Medal\",\"data\":{\"uid\":" + me + ",\"id\":1,\"dt\":1797170000}}");
				program.Server.Send("{\"proto\":\"Badge\",\"data\":{\"uid\":" + me + ",\"id\":101,\"dt\":1797170000}}");
				program.MenuButton(3);
				program.WaitFor("button Dlg/DlgSelfInfo/btnChenghao");

				program.Run("tap Dlg/DlgSelfInfo/btnChenghao");
				program.WaitFor("button Dlg/DlgTitle/btnActive");
				int count = program.Server.Received.Count;
				// btnActive sends SetTitle with the title id 100001 that was sent above.
				program.Run("tap Dlg/DlgTitle/btnActive");
				Assert.Contains("100001", program.WaitForPacket("SetTitle", count));
				program.Run("tap Dlg/DlgTitle/1");
				string screen = program.WaitFor("TitleItem(Clone)/labTitle: Arena Star");
				// Titles are filtered by tab, so after tab 1 a title of another type is absent.
				Assert.DoesNotContain("Explorer", screen);
				program.Run("tap Dlg/DlgTitle/btnBack", "tap Dlg/DlgSelfInfo/btnJiangpai");

				screen = program.WaitFor("Dlg/DlgMedal/labCurName: First Catch");
				Assert.Contains("DlgMedal_item(Clone)/labName: First Catch", screen);
				program.Run("tap Dlg/DlgMedal/1");
				program.WaitFor("DlgMedal_item(Clone)/labName: First Win");
				program.Run("tap Dlg/DlgMedal/btnBack", "tap Dlg/DlgSelfInfo/btnShengwang");

				program.WaitFor("FameGroupItem(Clone)#0/labGroup: Towns");
				program.Run("tap Dlg/DlgFame/list/FameGroupItem(Clone)#0/btn");
				program.WaitFor("fameitem(Clone)#1/labName: Blue Harbor");
				program.Run("tap Dlg/DlgFame/btnBack", "tap Dlg/DlgSelfInfo/btnHuizhang");
				program.WaitFor("Dlg/DlgHuiZhang/labName: Leaf Badge");
				// Any slot of the box shows its badge; one slot is selected at a time.
				string slot = "Dlg/DlgHuiZhang/boxParent/BadgeBox(Clone)#0/badgeParent/BadgeInBox(Clone)#";
				program.Run("tap " + slot + "2/tog");
				program.WaitFor("Dlg/DlgHuiZhang/labName: Spark Badge");
				program.Run("tap " + slot + "0/tog");
				// The screen prints a toggle's state as [x] or [ ]; selecting slot 0 clears slot
				// 2.
				Assert.Contains(slot + "2/tog [ ]", program.WaitFor(slot + "0/tog [x]"));
			}
		}
	}
}
