/*
 * Walks role creation from the sex choice to the look dialog, types two bad names and checks the
 * refusal message each one gets.
 */
using Xunit;

namespace Game.Tests
{
	// DlgCreateRole_SelLook's name checks: nothing reaches the game server until the name passes.
	public class CreateRoleRulesTests
	{
		[Fact]
		public void RefusesAShortNameAndSymbols()
		{
			using (var program = new TestProgram())
			{
				program.EnterGame("naming1");
				program.Run("tap Dlg/DlgCreateRole_SelSex/0", "tap Dlg/DlgCreateRole_SelSex/btnOK");
				program.WaitFor("Dlg/DlgCreateRole_SelLook/btnOK");
				program.Run("type Dlg/DlgCreateRole_SelLook/inputName A", "tap Dlg/DlgCreateRole_SelLook/btnOK");
				program.WaitFor("labelMsg: 名字太短");
				program.Run("type Dlg/DlgCreateRole_SelLook/inputName Mia!", "tap Dlg/DlgCreateRole_SelLook/btnOK");
				program.WaitFor("labelMsg: 名字中不能包含符号！");
				// The short 200 wait keeps this negative check quick; a null result means no
				// InitRole packet arrived after the refusals.
				Assert.Null(program.Server.WaitFor("InitRole", 200));
			}
		}
	}
}
