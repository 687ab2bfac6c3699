/*
 * Sends remote calls to one HTTP endpoint as JSON POST bodies and returns each parsed JSON reply.
 * Each public method builds an envelope with the fixed interface name "RestAPI", its own method
 * name and a parameters object, serializes it, and hands the text to Load. Load does the blocking
 * HTTP round trip and decodes the reply as UTF-8, and the calling method parses that text into a
 * JObject. Between calls, only the static endpoint URL and the process-wide TLS setting that Load
 * changes persist.
 */
using System.Net;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;

namespace AutoUpdater
{
	public class RestApi
	{

		/// <summary>
		/// Read once, when the class is first used; if the RestApiUrl app setting is missing, the
		/// built-in endpoint is used, and later config changes are not picked up.
		/// </summary>
		private static readonly string urlString = System.Configuration.ConfigurationManager.AppSettings["RestApiUrl"] ?? "https://api.example/api2/handler1.ashx";

		/// <summary>
		/// Chunk size for copying the response; any positive value works because the read loop runs
		/// until Read returns 0.
		/// </summary>
		private const int bufferSize = 4096;
		
		private string Load(string contents)
		{
			// The |= adds TLS 1.2 to the protocols already enabled instead of replacing them; this
			// setting is global to the process, not to this request.
			ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12;
			HttpWebRequest request = (HttpWebRequest)WebRequest.Create(urlString);
			request.AllowWriteStreamBuffering=true; 
			request.Method = "POST";
			// Timeout is in milliseconds, so 60000 gives the call 60 seconds before a WebException
			// is thrown.
			request.Timeout = 60000;
		 
		  
			// Write the request parameters
			Stream strmRequest = request.GetRequestStream(); 
			StreamWriter writer = new StreamWriter(strmRequest);
			try
			{
				writer.Write(contents);
				// Flush pushes the writer's buffered text into the request stream; the writer
				// itself is never closed, so without this the close in the finally could send an
				// empty or truncated body.
				writer.Flush();
			}
			finally
			{
				strmRequest.Close();
			}
		   
			// Read back the output from the request
			Stream strmResponse = request.GetResponse().GetResponseStream();
			 
			MemoryStream ms = new MemoryStream();
			try
			{
				byte[] buffer = new byte[bufferSize]; 
				int read = strmResponse.Read(buffer, 0, buffer.Length);
				// Read may return fewer than 4096 bytes and returns 0 only at end of stream, so
				// each pass copies just 'read' bytes; for example, a 10000-byte reply arrives as
				// 4096, 4096 and 1808 bytes, then 0.
				while(read > 0)
				{
					ms.Write(buffer, 0, read); 
					read = strmResponse.Read(buffer, 0, buffer.Length); 
				}
			}
			finally
			{
				if(strmResponse != null)
					strmResponse.Close();
				if(ms != null)
					ms.Close();
			}
			// MemoryStream.ToArray still works after Close, so the collected bytes remain
			// available here.
			byte[] ret = ms.ToArray();
			 
			return System.Text.Encoding.UTF8.GetString(ret,0,ret.Length);
		}
		
		public JObject AddPreFactor(int CustomerID, double Amount, string PreFactorDsc)
		{
			JObject JObj = new JObject();
			JObject PObj = new JObject();
			JObj["interface"] = "RestAPI";
			JObj["method"] = "AddPreFactor";
			// A null string is assigned as a JSON null, so null arguments are sent as null
			// rather than omitted.
			PObj["CustomerID"] = JToken.FromObject(CustomerID);
			// A double is written as a JSON number, so an Amount of 1500 is sent as 1500.0.
			PObj["Amount"] = JToken.FromObject(Amount);
			PObj["PreFactorDsc"] = PreFactorDsc;
			JObj["parameters"] = PObj;
			
			string jString = JsonConvert.SerializeObject(JObj);
			
			// GetResponse throws a WebException on HTTP errors, and JObject.Parse throws if the
			// reply is not a JSON object; neither is caught, so every public method passes these
			// failures to its caller.
			return JObject.Parse(Load(jString));
		}
		
		public JObject GetTicket(string UserID, string UserPwd)
		{
			JObject JObj = new JObject();
			JObject PObj = new JObject();
			JObj["interface"] = "RestAPI";
			JObj["method"] = "GetTicket";
			PObj["UserID"] = UserID;
			PObj["UserPwd"] = UserPwd;
			JObj["parameters"] = PObj;
			
			string jString = JsonConvert.SerializeObject(JObj);
			
			return JObject.Parse(Load(jString));
		}
		
		public JObject AddSingleNotify(int SenderID, int ReceiverID, string NotifyTitle, string NotifyBody, string NotifyImageAdr, string NotifyDocAdr, string NotifyVoiceAdr, string NotifyVideoAdr)
		{
			JObject JObj = new JObject();
			JObject PObj = new JObject();
			JObj["interface"] = "RestAPI";
			JObj["method"] = "AddSingleNotify";
			PObj["SenderID"] = JToken.FromObject(SenderID);
			PObj["ReceiverID"] = JToken.FromObject(ReceiverID);
			PObj["NotifyTitle"] = NotifyTitle;
			PObj["NotifyBody"] = NotifyBody;
			PObj["NotifyImageAdr"] = NotifyImageAdr;
			PObj["NotifyDocAdr"] = NotifyDocAdr;
			PObj["NotifyVoiceAdr"] = NotifyVoiceAdr;
			PObj["NotifyVideoAdr"] = NotifyVideoAdr;
			JObj["parameters"] = PObj;
			
			string jString = JsonConvert.SerializeObject(JObj);
			
			return JObject.Parse(Load(jString));
		}
		
		public JObject SendNotifyByPlayerID(string[] PlayerID, string MessageText)
		{
			JObject JObj = new JObject();
			JObject PObj = new JObject();
			JObj["interface"] = "RestAPI";
			JObj["method"] = "SendNotifyByPlayerID";
			// FromObject turns the string array into a JSON array, so two IDs are sent as a
			// two-element list.
			PObj["PlayerID"] = JToken.FromObject(PlayerID);
			PObj["MessageText"] = MessageText;
			JObj["parameters"] = PObj;
			
			string jString = JsonConvert.SerializeObject(JObj);
			
			return JObject.Parse(Load(jString));
		}
		
		public JObject UpdateNotifyRefID(int PackageID, string RefID)
		{
			JObject JObj = new JObject();
			JObject PObj = new JObject();
			JObj["interface"] = "RestAPI";
			JObj["method"] = "UpdateNotifyRefID";
			PObj["PackageID"] = JToken.FromObject(PackageID);
			PObj["RefID"] = RefID;
			JObj["parameters"] = PObj;
			
			string jString = JsonConvert.SerializeObject(JObj);
			
			return JObject.Parse(Load(jString));
		}
		
		public JObject GetUpgrade_History_Senar(int SH_Mosalsal, int AgentID)
		{
			JObject JObj = new JObject();
			JObject PObj = new JObject();
			JObj["interface"] = "RestAPI";
			JObj["method"] = "GetUpgrade_History_Senar";
			PObj["SH_Mosalsal"] = JToken.FromObject(SH_Mosalsal);
			PObj["AgentID"] = JToken.FromObject(AgentID);
			JObj["parameters"] = PObj;
			
			string jString = JsonConvert.SerializeObject(JObj);
			
			return JObject.Parse(Load(jString));
		}
		
		public JObject UpdatePrefactorCode4UpgradeSenar(int UpgradID, string PreFactorCode)
		{
			JObject JObj = new JObject();
			JObject PObj = new JObject();
			JObj["interface"] = "RestAPI";
			JObj["method"] = "UpdatePrefactorCode4UpgradeSenar";
			PObj["UpgradID"] = JToken.FromObject(UpgradID);
			PObj["PreFactorCode"] = PreFactorCode;
			JObj["parameters"] = PObj;
			
			string jString = JsonConvert.SerializeObject(JObj);
			
			return JObject.Parse(Load(jString));
		}
		
		public JObject CheckLicenseKey_Saav(string AppID, string AppName, string KeyID)
		{
			JObject JObj = new JObject();
			JObject PObj = new JObject();
			JObj["interface"] = "RestAPI";
			JObj["method"] = "CheckLicenseKey_Saav";
			PObj["AppID"] = AppID;
			PObj["AppName"] = AppName;
			PObj["KeyID"] = KeyID;
			JObj["parameters"] = PObj;
			
			string jString = JsonConvert.SerializeObject(JObj);
			
			return JObject.Parse(Load(jString));
		}

		public JObject AddMsg2Srv_Saav(string Json_Str, string SessionID)
		{
			JObject JObj = new JObject();
			JObject PObj = new JObject();
			JObj["interface"] = "RestAPI";
			JObj["method"] = "AddMsg2Srv_Saav";
			PObj["Json_Str"] = Json_Str;
			PObj["SessionID"] = SessionID;
			JObj["parameters"] = PObj;
			
			string jString = JsonConvert.SerializeObject(JObj);
			
			return JObject.Parse(Load(jString));
		}

	}
}
