/*
 * Runs RestApi calls against one in-memory ApiServer.Server that lives for the whole class, so
 * rows stored by one test stay for the next. The tests therefore check IDs relative to an earlier
 * reply or by a lower bound, never as fixed values, and read the reply's success, message or data
 * field.
 */
using System.Configuration;
using System.Linq;
using System.Threading;
using Newtonsoft.Json.Linq;
using Xunit;

namespace AutoUpdater.Tests
{
	// Each call goes through RestApi to the stand-in in stubs/ApiServer, started here on the
	// address that App.config gives RestApi.
	public class ApiServerFixture
	{
		public ApiServerFixture()
		{
			// The listener starts in the Server constructor, before this thread runs, so early
			// requests wait in its queue; IsBackground lets the process exit despite Run's endless
			// loop.
			new Thread(new ApiServer.Server(ConfigurationManager.AppSettings["RestApiUrl"]).Run) { IsBackground = true }.Start();
		}
	}

	public class RestApiTests : IClassFixture<ApiServerFixture>
	{
		private readonly RestApi api = new RestApi();

		[Fact]
		public void AddPreFactor_AnswersANewIdEachCall()
		{
			int first = (int)api.AddPreFactor(12, 150.5, "service")["data"];
			// The server numbers a stored row as the row count plus one and answers that count, so
			// the second call gives exactly one more.
			Assert.Equal(first + 1, (int)api.AddPreFactor(12, 99, "other")["data"]);
		}

		[Fact]
		public void GetTicket_GivesATicketForAUser_AndRefusesAnEmptyUserID()
		{
			Assert.NotEmpty((string)api.GetTicket("user1", "secret")["data"]);
			Assert.False((bool)api.GetTicket("", "secret")["success"]);
		}

		[Fact]
		public void AddSingleNotify_AnswersThePackageIdThatUpdateNotifyRefIDTakes()
		{
			int id = (int)api.AddSingleNotify(1, 2, "title", "body", "img.png", "doc.pdf", "voice.ogg", "video.mp4")["data"];
			JObject reply = api.UpdateNotifyRefID(id, "ref-7");
			Assert.Equal("title", (string)reply["data"]["NotifyTitle"]);
			Assert.Equal("ref-7", (string)reply["data"]["RefID"]);
			Assert.Equal("not found", (string)api.UpdateNotifyRefID(id + 1000, "ref-8")["message"]);
		}

		[Fact]
		public void NullStringArgument_ArrivesAsJsonNull()
		{
			int id = (int)api.AddSingleNotify(1, 2, "title", "body", null, null, null, null)["data"];
			// The server keeps the posted parameters as the row and returns the whole row on
			// update, which shows how the null was sent.
			Assert.Equal(JTokenType.Null, api.UpdateNotifyRefID(id, "ref")["data"]["NotifyImageAdr"].Type);
		}

		[Fact]
		public void SendNotifyByPlayerID_AnswersHowManyPlayersItWentTo()
		{
			Assert.Equal(3, (int)api.SendNotifyByPlayerID(new[] { "p1", "p2", "p3" }, "hello")["data"]);
		}

		[Fact]
		public void GetUpgrade_History_Senar_AnswersTheRowsOfThatSerialAndAgent()
		{
			JArray rows = (JArray)api.GetUpgrade_History_Senar(1001, 7)["data"];
			Assert.Equal(new[] { 1, 2 }, rows.Select(r => (int)r["UpgradID"]));
		}

		[Fact]
		public void UpdatePrefactorCode4UpgradeSenar_ShowsInALaterHistory()
		{
			Assert.True((bool)api.UpdatePrefactorCode4UpgradeSenar(3, "PF-42")["success"]);
			// The change stays in the server's upgrades list, so a later history query for that
			// serial and agent returns the updated row.
			Assert.Equal("PF-42", (string)api.GetUpgrade_History_Senar(1002, 8)["data"][0]["PreFactorCode"]);
			Assert.False((bool)api.UpdatePrefactorCode4UpgradeSenar(999, "PF-1")["success"]);
		}

		[Fact]
		public void CheckLicenseKey_Saav_IsRefused()
		{
			Assert.False((bool)api.CheckLicenseKey_Saav("app", "AutoUpdater", "any-key")["success"]);
		}

		[Fact]
		public void AddMsg2Srv_Saav_AnswersTheStoredMessagesId()
		{
			Assert.True((int)api.AddMsg2Srv_Saav("{\"a\":1}", "session-1")["data"] >= 1);
		}
	}
}
