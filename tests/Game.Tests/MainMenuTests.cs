/*
 * Opens the main menu's pet and item dialogs for a role whose data comes from the test server, and
 * checks a pet's detail and an item used on a pet.
 */
using Xunit;

namespace Game.Tests
{
	// The main menu's pets and items, with the role's data from the server.
	public class MainMenuTests
	{
		[Fact]
		public void PetsInTheBagOpenTheirDetail()
		{
			using (var program = new TestProgram())
			{
				program.EnterMap("petowner1");
				program.MenuButton(0);
				// Pet #1 shows 18 current hp on the list.
				Assert.Contains("goPetsParent/p#1/labHpCur: 18/", program.WaitFor("goPetsParent/p#2/labName: Drizzlefin"));
				program.Run("tap Dlg/DlgPetsInBag/goPetsParent/p#0");
				string screen = program.WaitFor("PetDetailInfo(Clone)/labPetName: Leafkit");
				Assert.Contains("PetDetailInfo(Clone)/labHp: 19/19", screen);
				Assert.Contains("PetDetailInfo(Clone)/labBall: Standard Ball", screen);
			}
		}

		[Fact]
		public void AnItemIsUsedOnAChosenPet()
		{
			using (var program = new TestProgram())
			{
				program.EnterMap("itemuser1");
				program.MenuButton(2);
				program.WaitFor("curItemCnt: x5");
				// The first tap on the row selects it and the second opens the question of what to
				// do.
				program.Run("tap Dlg/DlgItems/itemList/iteminlist(Clone)/btnItem", "tap Dlg/DlgItems/itemList/iteminlist(Clone)/btnItem");
				program.WaitFor("labWhat: What to do with Small Potion?");
				int count = program.Server.Received.Count;
				program.Run("tap Dlg/DlgItems/whatToDo/goContainer/Use", "tap Dlg/DlgItems/panelPets/PetInDlgItems(Clone)#0/btnPet");
				// The packet must name pet-1, the pet on the first card.
				Assert.Contains("pet-1", program.WaitForPacket("UseItemToPet", count));
			}
		}
	}
}
