/*
 * Creates a payment order by HTTP POST and reports the result as a Payment. apply puts uid,
 * goods_name and price into a form and signs a text built from the method, a timestamp, those
 * parameters and the request path, using HMAC-SHA1 with the API key. It sends the request with
 * signature and timestamp headers and waits for it to finish. On success it reads the order id
 * from the JSON reply. NtProduct is a separate holder for product data.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using LitJson;

namespace BrivoRix.Unity3d
{
	public class NtProduct
	{
		public string id;
		public string name;
		public float price;
		public int eRatio;
		/// <summary>
		/// Set only by the five-argument constructor; the four-argument one leaves it null. Neither
		/// constructor sets payChannel.
		/// </summary>
		public  Dictionary<string, string > sdkPids;
		public string payChannel;

		public NtProduct(string pId, string pName, float pPrice, int _eRatio)
		{
			id = pId;
			name = pName;
			price = pPrice;
			eRatio = _eRatio;
		}

		public NtProduct(string pId, string pName, float pPrice, int _eRatio, Dictionary<string, string > _sdkPids)
		{
			id = pId;
			name = pName;
			price = pPrice;
			eRatio = _eRatio;
			sdkPids = _sdkPids;
		}
	}

	public class OrderApply : MonoBehaviour
	{
		static readonly string GameId = "YOUR_GAME_ID";
		static readonly string ApiKey = "YOUR_API_KEY";
		static readonly string ApplyOrderUrl = "https://service.pay.example/mpay_sandbox/games/" + GameId + "/orders";

		private static byte[] HmacSha1Sign(string key, string input)
		{
			HMACSHA1 hmacsha1 = new HMACSHA1(Encoding.GetEncoding("utf-8").GetBytes(key));

			byte[] byteArray = Encoding.GetEncoding("utf-8").GetBytes(input);
			MemoryStream stream = new MemoryStream(byteArray);
			byte[] hashValue = hmacsha1.ComputeHash(stream);
			return hashValue;
		}

		/// <summary>
		/// Returns whole seconds since the Unix epoch in UTC, truncated to int; for example, 100.9
		/// seconds yields 100. The same value is used in the signed text and in the
		/// X-Mpay-Timestamp header.
		/// </summary>
		private static int CurrentTimestamp() { 
			return (int)(DateTime.Now.ToUniversalTime() - new DateTime(1970,1,1)).TotalSeconds;
		}

		/**
		 * request mgame sdk api to create an order.
		 */
		public static Payment apply(string uid, string goods_name, string price)
		{
			WWWForm form = new WWWForm ();
			form.AddField ("uid", uid);
			form.AddField ("goods_name", goods_name);
			form.AddField ("price", price );

			Dictionary<string, string> reqParams = new Dictionary<string, string>();
			reqParams.Add ("uid", uid);
			reqParams.Add ("goods_name", goods_name);
			reqParams.Add ("price", price );

			StringBuilder sb = new StringBuilder ();
			int i = 0;
			// Joins the parameters as key=value pairs, with & between pairs and none before the
			// first, for example "uid=7&goods_name=gem&price=6". The values are not URL-encoded
			// here.
			foreach (string key in reqParams.Keys) {
				if (i > 0) {
					sb.AppendFormat("&{0}={1}", key, reqParams[key]);
				} else {
					sb.AppendFormat("{0}={1}", key, reqParams[key]);
				}
				i ++;
			}

			int timestamp = CurrentTimestamp();
			// The signed text has four newline-separated parts: method, timestamp, parameter
			// string and request path. For example:
			// "POST\n1700\nuid=7&goods_name=gem&price=6\n/mpay_sandbox/games/<id>/orders". Its
			// HMAC-SHA1 digest, in Base64, becomes the signature.
			string body = "POST\n" + timestamp + "\n" + sb.ToString() + "\n/mpay_sandbox/games/" + GameId + "/orders";
			byte[] signArray = HmacSha1Sign (ApiKey, body);
			string signature = System.Convert.ToBase64String (signArray);
		
			Dictionary<string, string> headers = new Dictionary<string, string> ();
			headers.Add("Conent-Type", "application/x-www-form-urlencoded; charset=utf-8");
			headers.Add("Authorization", "MPAY :" + signature);
			headers.Add("X-Mpay-Timestamp", string.Empty + timestamp);

			WWW localWWW = new WWW(ApplyOrderUrl, form.data, headers);
			
			// Loops until the request finishes, so apply returns only after a response or an error
			// is available.
			do {
				
			} while( !localWWW.isDone );
			
			Payment payment = new Payment ();

			// With no error, the body is read as JSON of the shape {"order":{"id":"..."}}. Only
			// order.id is copied, and error_msg stays null on success.
			if (localWWW.error == null) {

				string result = localWWW.text;
				
				JsonData jsonObj = JsonMapper.ToObject (result);
				JsonData jsonOrder = jsonObj ["order"];
							
				payment.success = true;
				payment.order_id = (string)jsonOrder["id"];
				
			} else {
				payment.success = false;
				payment.error_msg = localWWW.error;
			}
			
			return payment;
		}

	}

	public class Payment
	{
		public bool success;
		public string order_id;
		public string error_msg;
	}

}
