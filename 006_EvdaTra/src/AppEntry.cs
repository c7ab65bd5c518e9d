/*
 * Receives API calls and passes each one to a controller chosen by the text before the first dot
 * in the function name. Unknown prefixes return code 6, and exceptions return code 500.
 */
using System;
using System.Collections.Generic;
using CommunicationLib.CommunicationInterface;
using CommunicationLib;
using CommunicationLib.Entitys;
using CommunicationLib.Constant;
using EvdaTra.Common;
using EvdaTra.Controller;

namespace EvdaTra {
	[Controller(Product = "FZ.NET")]
	public class AppEntry : IController {
		/// <summary>
		/// Maps a function-name prefix to the controller that handles it. It is filled once in the
		/// constructor and only read after that.
		/// </summary>
		System.Collections.Generic.Dictionary<string, IController> m_dicController = new Dictionary<string, IController>();

		public AppEntry() {
			InitController();
		}

		private void InitController() {
			this.m_dicController["Order"] = new OrderController();
			this.m_dicController["VIP"] = new VIPController();
			this.m_dicController["Goods"] = new GoodsController();
			this.m_dicController["Auth"] = new AuthController();
			this.m_dicController["Branch"] = new BranchController();
		}

		public ReplyEntity CallAPI(string in_strEndPoint, string in_strSecret, string in_strFun, string in_strRequest) {

			// For "Order.X" the key is "Order". A name with no dot is used whole as the key.
			string strType = in_strFun.Split('.')[0];
			// This preset reply is returned unchanged when no controller matches the prefix.
			ReplyEntity entity = new ReplyEntity() { Code = 6, Data = APICode.ErrorToString(6) };
			try {
				IController ctrl = null;
				if (this.m_dicController.TryGetValue(strType, out ctrl)) {
					entity = ctrl.CallAPI(in_strEndPoint, in_strSecret, in_strFun, in_strRequest);
				}
			}
			catch (Exception ex) {
				// The endpoint is logged with the exception text, so the error can be traced to
				// the caller.
				entity.Code = 500;
				entity.Data = APICode.ErrorToString(500);
				Commonfun.Log("用户[" + in_strEndPoint + "]:" + ex.ToString());
			}

			return entity;
		}
	}
}
