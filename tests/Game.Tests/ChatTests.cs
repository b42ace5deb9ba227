using Xunit;

namespace Game.Tests
{
	// World chat: a line from the server shows on the map's notice; a line typed in DlgChat goes out.
	public class ChatTests
	{
		[Fact]
		public void ShowsWorldChatAndSendsALine()
		{
			using (var program = new TestProgram())
			{
				program.EnterMap("chatter1");
				program.Server.Send("{\"proto\":\"Chat\",\"ch\":0,\"sender\":{\"s\":20001,\"t\":0,\"n\":\"Ash\"},\"dt\":639327667045861534,\"c\":\"Hi Hero!\",\"qp\":0}");
				program.WaitFor("notice/labNotice: Ash: Hi Hero!");
				program.WaitFor("button UIMap/goContainer/notice/btnChat");
				program.Run("tap UIMap/goContainer/notice/btnChat");
				program.WaitFor("Dlg/DlgChat/0channel");
				int count = program.Server.Received.Count;
				program.Run("tap Dlg/DlgChat/0channel", "type Dlg/DlgChat/chatInput Hello Ash", "tap Dlg/DlgChat/btnSend");
				Assert.Contains("Hello Ash", program.WaitForPacket("Chat", count));
			}
		}
	}
}
