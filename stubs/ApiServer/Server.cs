// Stand-in for the real API server that RestApi posts to, not that server: an HttpListener on
// localhost that dispatches each envelope on its "method", keeps its data in memory and answers
// {"success", "message", "data"} computed from the parameters. Its upgrade rows start from upgrades.json.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json.Linq;

namespace ApiServer
{
	public class Server
	{
		private readonly HttpListener listener = new HttpListener();
		private readonly JArray preFactors = new JArray(), notifies = new JArray(), messages = new JArray(), upgrades;

		public Server(string prefix)
		{
			using (var reader = new StreamReader(typeof(Server).Assembly.GetManifestResourceStream("ApiServer.upgrades.json")))
				upgrades = JArray.Parse(reader.ReadToEnd());
			listener.Prefixes.Add(prefix);
			listener.Start();
		}

		public static void Main(string[] args)
		{
			string prefix = args.Length > 0 ? args[0] : "http://localhost:8642/";
			Server server = new Server(prefix);
			Console.WriteLine("API stand-in listening on " + prefix);
			server.Run();
		}

		public void Run()
		{
			while (true)
			{
				HttpListenerContext context = listener.GetContext();
				JObject reply;
				try
				{
					JObject envelope = JObject.Parse(new StreamReader(context.Request.InputStream).ReadToEnd());
					reply = Dispatch((string)envelope["method"], (JObject)envelope["parameters"]);
				}
				catch (Exception e)
				{
					reply = Refuse(e.Message);
				}
				byte[] body = Encoding.UTF8.GetBytes(reply.ToString());
				context.Response.ContentType = "application/json";
				context.Response.OutputStream.Write(body, 0, body.Length);
				context.Response.Close();
			}
		}

		private JObject Dispatch(string method, JObject p)
		{
			switch (method)
			{
				case "AddPreFactor": return Store(preFactors, p);
				case "GetTicket":
					return string.IsNullOrEmpty((string)p["UserID"]) ? Refuse("UserID is empty") : Reply(Guid.NewGuid().ToString("N"));
				case "AddSingleNotify": return Store(notifies, p);
				case "UpdateNotifyRefID": return Update(notifies, "ID", p["PackageID"], "RefID", p["RefID"]);
				case "SendNotifyByPlayerID": return Reply(((JArray)p["PlayerID"]).Count);
				case "GetUpgrade_History_Senar":
					return Reply(new JArray(upgrades.Where(u => JToken.DeepEquals(u["SH_Mosalsal"], p["SH_Mosalsal"]) && JToken.DeepEquals(u["AgentID"], p["AgentID"]))));
				case "UpdatePrefactorCode4UpgradeSenar": return Update(upgrades, "UpgradID", p["UpgradID"], "PreFactorCode", p["PreFactorCode"]);
				case "CheckLicenseKey_Saav": return Refuse("licence key refused");
				case "AddMsg2Srv_Saav": return Store(messages, p);
				default: return Refuse("unknown method " + method);
			}
		}

		private static JObject Store(JArray rows, JObject row)
		{
			row["ID"] = rows.Count + 1;
			rows.Add(row);
			return Reply(rows.Count);
		}

		private static JObject Update(JArray rows, string idName, JToken id, string name, JToken value)
		{
			JToken row = rows.FirstOrDefault(r => JToken.DeepEquals(r[idName], id));
			if (row == null)
				return Refuse("not found");
			row[name] = value;
			return Reply(row);
		}

		private static JObject Reply(JToken data)
		{
			return new JObject { ["success"] = true, ["message"] = null, ["data"] = data };
		}

		private static JObject Refuse(string message)
		{
			return new JObject { ["success"] = false, ["message"] = message, ["data"] = null };
		}
	}
}
