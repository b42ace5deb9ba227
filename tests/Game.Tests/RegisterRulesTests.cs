/*
 * Checks that the register dialog shows its two info messages and then refuses two bad forms in
 * turn, the licence not accepted first and the passwords that differ second. No account named
 * rules1 may exist afterwards.
 */
using Xunit;

namespace Game.Tests
{
	// DlgReg's info buttons, and its checks before anything is sent to the account server.
	public class RegisterRulesTests
	{
		[Fact]
		public void RefusesWithoutTheLicenceOrWithPasswordsThatDiffer()
		{
			using (var program = new TestProgram())
			{
				program.WaitFor("Dlg/DlgLogin/btnReg");
				program.Run("tap Dlg/DlgLogin/btnReg");
				program.WaitFor("Dlg/DlgReg/btnReg");
				program.Run("tap Dlg/DlgReg/btnPhoneInfo");
				program.WaitFor("labelMsg: The phone number lets you reset your password");
				program.Run("tap Dlg/DlgReg/btnActiveCodeInfo");
				program.WaitFor("labelMsg: Got an invitation code from a friend?");
				program.Run("type Dlg/DlgReg/inputName rules1", "type Dlg/DlgReg/inputPass pass1234",
					"type Dlg/DlgReg/inputPass2 pass9999", "tap Dlg/DlgReg/btnReg");
				program.WaitFor("labelMsg: 请仔细阅读并同意用户协议");
				// Once the licence is accepted, the password mismatch is reported instead, so the
				// licence check comes first.
				program.Run("tap Dlg/DlgReg/togAcceptLicense", "tap Dlg/DlgReg/btnReg");
				program.WaitFor("labelMsg: 两次输入的密码不一致！");
				Assert.Null(program.Server.FindAccount("rules1"));
			}
		}
	}
}
