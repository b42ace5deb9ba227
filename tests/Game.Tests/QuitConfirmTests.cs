/*
 * Checks Escape on the login screen: Cancel closes the confirm and leaves StandIn.quitRequested
 * false, while OK sets it to true.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// GameStart opens DlgConfirm through DlgUtil.ShowDlg on Escape; its buttons answer the handler.
	public class QuitConfirmTests
	{
		[Fact]
		public void EscapeAsksAndOkQuitsWhileCancelStays()
		{
			using (var program = new TestProgram())
			{
				program.WaitFor("Dlg/DlgLogin/btnLogin");
				program.Run("key Escape");
				program.WaitFor("Dlg/DlgConfirm/labMsg: 确定要退出吗？");
				// The short wait gives the dialog time to close before the screen is read.
				program.Run("tap Dlg/DlgConfirm/btnCancel", "wait 0.1");
				Assert.DoesNotContain("DlgConfirm", program.Commands.Run("show"));
				Assert.False(StandIn.quitRequested);

				program.Run("key Escape");
				program.WaitFor("Dlg/DlgConfirm/btnOK");
				program.Run("tap Dlg/DlgConfirm/btnOK");
				Assert.True(StandIn.quitRequested);
			}
		}
	}
}
