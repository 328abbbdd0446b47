/*
 * Sends POS payment, query, void, refund and refund-query calls to a remote JSON HTTP API. Each
 * trade method loads the interface settings for the request, copies the merchant and terminal
 * codes into the request object, gets an access token through GetAccessToken_Server, serializes
 * the request without its interfaceId, sktno and tradeType fields, posts it with the token and
 * parses the reply into the matching response type. GetAccessToken_Server returns a token already
 * stored in the database when there is one. Otherwise it requests a new token, signed with SHA1
 * over a random nonce, and stores it. When logging is enabled, each call writes a request record
 * and a response record that share one GUID tag.
 */
using CommonService.PubData;
using CommonService.Utils.Common;
using RalroTor.Data;
using RalroTor.DBProc;
using RalroTor.InnerData;
using System;
using System.Text;

namespace RalroTor.Bussiness
{
    /// <summary>
    /// Pos通接口
    /// </summary>
    public class PosBussiness
    {
        /// <summary>
        /// 支付
        /// POST {Url}/v2/poslink/transaction/pay
        /// </summary>
        /// <param name="reqObj"></param>
        /// <param name="req"></param>
        /// <param name="res"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        public static bool TradePay(P_Innner_Request reqObj, TradePayReq req, out TradePayRes res, out MsgInfo msg)
        {
            // The out parameters are set first, so every early return leaves res null and msg
            // either null or holding the error built just before that return.
            msg = null;
            string err = string.Empty;
            res = null;
            bool flag = false;
            InterfaceParam modelParam = null;

            // Settings are loaded again on each call. If the lookup fails, err is wrapped in E2002
            // and no token request or trade request is made.
            flag = PosDBProc.GetInterfaceParam(reqObj, out modelParam, out err);
            if (!flag)
            {
                msg = ErrorMsg.E2002(err);
                return false;
            }
            // Val2 and Val3 are written into the caller's own req object, so merchantCode and
            // terminalCode stay filled in even if a later step fails.
            req.merchantCode = modelParam.Val2;
            req.terminalCode = modelParam.Val3;

            //获取AccessToken
            modelParam.Val5 = GetAccessToken_Server(reqObj,modelParam.Appkey,out err);
            // A null or empty token stops the call. err then holds either the database message or
            // the raw reply from the token service, as set by GetAccessToken_Server.
            if (string.IsNullOrEmpty(modelParam.Val5))
            {
                msg = ErrorMsg.E2002("获取token失败！" + err);
                return false;
            }

            // The JSON body leaves out these three fields. All other properties of req are sent as
            // indented JSON, including the merchant and terminal codes set above.
            string[] filterProperities = new string[] { "interfaceId", "sktno", "tradeType"};
            string data = JsonHelper.ToJson(req, true, filterProperities, Newtonsoft.Json.Formatting.Indented);
            string res_data = string.Empty;
            string ProUrl = modelParam.Url + "/v2/poslink/transaction/pay";
            // The "N" format gives 32 hex digits with no hyphens. The same tag is written on the
            // request log row and the response log row, so the two can be matched.
            string reqtag = Guid.NewGuid().ToString("N");
            // Logging is on only when Val4 is exactly the string "1". The request row has empty
            // response fields and status -1.
            if (modelParam.Val4 == "1")//保存请求日记
            { CommonUtils.SaveIntetfaceInfo(reqObj.StoreId, reqObj.OrderNo, reqObj.InterfaceId, "Pos通支付", ProUrl + " 数据：" + data, "", "", "", -1, reqtag); }
            //发送支付请求
            if (NetUtils.PostTrans_Json(ProUrl, data, ref res_data, "OPEN-ACCESS-TOKEN AccessToken=" + modelParam.Val5))
            {
                // The response row carries status 1 and the same tag. It is written only after a
                // successful post, so a failed post leaves just the -1 row.
                if (modelParam.Val4 == "1")//保存响应日记
                { CommonUtils.SaveIntetfaceInfo(reqObj.StoreId, reqObj.OrderNo, reqObj.InterfaceId, "Pos通支付", ProUrl + " 数据：" + data, res_data, "", "", 1, reqtag); }
                // flag already holds true from the settings lookup. Once a reply parses, the
                // method returns true whatever status the reply itself reports, so callers must
                // inspect res for the trade outcome.
                flag = true;
                //解析响应数据
                res = JsonHelper.FromJson<TradePayRes>(res_data, true);
                // A body that does not deserialize into TradePayRes gives null, and the raw body
                // becomes the error text.
                if (res == null)
                {
                    msg = ErrorMsg.E2002(res_data);
                    return false;
                }
            }
            else
            {
                // res_data starts empty. If PostTrans_Json leaves it unchanged, the message is
                // only the failure prefix.
                msg = ErrorMsg.E2002("调用失败:" + res_data);
                return false;
            }

            // Reached only after a successful post and a non-null parse, so the result here is
            // true.
            return flag;
        }

        /// <summary>
        /// 交易查询
        /// POST {Url}/v2/poslink/transaction/query
        /// </summary>
        /// <param name="reqObj"></param>
        /// <param name="req"></param>
        /// <param name="res"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        public static bool TradeQuery(P_Innner_Request reqObj, TradeQueryReq req, out TradeQueryRes res, out MsgInfo msg)
        {
            // Follows the same steps as TradePay, with the same settings lookup, token, filtered
            // fields, logging switch and result rules. Only the endpoint, the log label and the
            // response type differ.
            msg = null;
            string err = string.Empty;
            res = null;
            bool flag = false;
            InterfaceParam modelParam = null;

            flag = PosDBProc.GetInterfaceParam(reqObj, out modelParam, out err);
            if (!flag)
            {
                msg = ErrorMsg.E2002(err);
                return false;
            }
            req.merchantCode = modelParam.Val2;
            req.terminalCode = modelParam.Val3;

            //获取AccessToken
            modelParam.Val5 = GetAccessToken_Server(reqObj, modelParam.Appkey, out err);
            if (string.IsNullOrEmpty(modelParam.Val5))
            {
                msg = ErrorMsg.E2002("获取token失败！" + err);
                return false;
            }

            string[] filterProperities = new string[] { "interfaceId", "sktno", "tradeType" };
            string data = JsonHelper.ToJson(req, true, filterProperities, Newtonsoft.Json.Formatting.Indented);
            string res_data = string.Empty;
            // The query endpoint is appended directly to the configured base Url. The Url should
            // therefore not end with a slash, or the path will contain a double slash.
            string ProUrl = modelParam.Url + "/v2/poslink/transaction/query";
            string reqtag = Guid.NewGuid().ToString("N");
            if (modelParam.Val4 == "1")//保存请求日记
            { CommonUtils.SaveIntetfaceInfo(reqObj.StoreId, reqObj.OrderNo, reqObj.InterfaceId, "Pos通支付查询", ProUrl + " 数据：" + data, "", "", "", -1, reqtag); }
            //发送查询请求
            if (NetUtils.PostTrans_Json(ProUrl, data, ref res_data, "OPEN-ACCESS-TOKEN AccessToken=" + modelParam.Val5))
            {
                if (modelParam.Val4 == "1")//保存响应日记
                { CommonUtils.SaveIntetfaceInfo(reqObj.StoreId, reqObj.OrderNo, reqObj.InterfaceId, "Pos通支付查询", ProUrl + " 数据：" + data, res_data, "", "", 1, reqtag); }
                flag = true;
                //解析响应数据
                res = JsonHelper.FromJson<TradeQueryRes>(res_data, true);
                // A null parse is reported with the raw reply, as in TradePay.
                if (res == null)
                {
                    msg = ErrorMsg.E2002(res_data);
                    return false;
                }
            }
            else
            {
                msg = ErrorMsg.E2002("调用失败:" + res_data);
                return false;
            }

            return flag;
        }

        /// <summary>
        /// 交易撤销
        /// POST {Url}/v2/poslink/transaction/voidpayment
        /// </summary>
        /// <param name="reqObj"></param>
        /// <param name="req"></param>
        /// <param name="res"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        public static bool TradeCancel(P_Innner_Request reqObj, TradeCancelReq req, out TradeCancelRes res, out MsgInfo msg)
        {
            // Voids a payment with the same flow as TradePay. Settings and the token are fetched
            // again on this call and are not shared with the earlier payment call.
            msg = null;
            string err = string.Empty;
            res = null;
            bool flag = false;
            InterfaceParam modelParam = null;

            flag = PosDBProc.GetInterfaceParam(reqObj, out modelParam, out err);
            if (!flag)
            {
                msg = ErrorMsg.E2002(err);
                return false;
            }
            req.merchantCode = modelParam.Val2;
            req.terminalCode = modelParam.Val3;

            //获取AccessToken
            modelParam.Val5 = GetAccessToken_Server(reqObj, modelParam.Appkey, out err);
            if (string.IsNullOrEmpty(modelParam.Val5))
            {
                msg = ErrorMsg.E2002("获取token失败！" + err);
                return false;
            }

            string[] filterProperities = new string[] { "interfaceId", "sktno", "tradeType" };
            string data = JsonHelper.ToJson(req, true, filterProperities, Newtonsoft.Json.Formatting.Indented);
            string res_data = string.Empty;
            // Void requests go to the voidpayment path, and their log rows use the void label.
            string ProUrl = modelParam.Url + "/v2/poslink/transaction/voidpayment";
            string reqtag = Guid.NewGuid().ToString("N");
            if (modelParam.Val4 == "1")//保存请求日记
            { CommonUtils.SaveIntetfaceInfo(reqObj.StoreId, reqObj.OrderNo, reqObj.InterfaceId, "Pos通撤销", ProUrl + " 数据：" + data, "", "", "", -1, reqtag); }
            //发送撤销请求
            if (NetUtils.PostTrans_Json(ProUrl, data, ref res_data, "OPEN-ACCESS-TOKEN AccessToken=" + modelParam.Val5))
            {
                if (modelParam.Val4 == "1")//保存响应日记
                { CommonUtils.SaveIntetfaceInfo(reqObj.StoreId, reqObj.OrderNo, reqObj.InterfaceId, "Pos通撤销", ProUrl + " 数据：" + data, res_data, "", "", 1, reqtag); }
                flag = true;
                //解析响应数据
                res = JsonHelper.FromJson<TradeCancelRes>(res_data, true);
                if (res == null)
                {
                    msg = ErrorMsg.E2002(res_data);
                    return false;
                }
            }
            else
            {
                msg = ErrorMsg.E2002("调用失败:" + res_data);
                return false;
            }

            return flag;
        }

        /// <summary>
        /// 退货/退款
        /// POST {Url}/v2/poslink/transaction/refund
        /// </summary>
        /// <param name="reqObj"></param>
        /// <param name="req"></param>
        /// <param name="res"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        public static bool TradeRefund(P_Innner_Request reqObj, TradeRefundReq req, out TradeRefundRes res, out MsgInfo msg)
        {
            // Refunds a payment with the same flow as TradePay. The refund fields of
            // TradeRefundReq are serialized as they are, apart from the three filtered names.
            msg = null;
            string err = string.Empty;
            res = null;
            bool flag = false;
            InterfaceParam modelParam = null;

            flag = PosDBProc.GetInterfaceParam(reqObj, out modelParam, out err);
            if (!flag)
            {
                msg = ErrorMsg.E2002(err);
                return false;
            }
            req.merchantCode = modelParam.Val2;
            req.terminalCode = modelParam.Val3;

            //获取AccessToken
            modelParam.Val5 = GetAccessToken_Server(reqObj, modelParam.Appkey, out err);
            if (string.IsNullOrEmpty(modelParam.Val5))
            {
                msg = ErrorMsg.E2002("获取token失败！" + err);
                return false;
            }

            string[] filterProperities = new string[] { "interfaceId", "sktno", "tradeType" };
            string data = JsonHelper.ToJson(req, true, filterProperities, Newtonsoft.Json.Formatting.Indented);
            string res_data = string.Empty;
            // Refund requests go to the refund path.
            string ProUrl = modelParam.Url + "/v2/poslink/transaction/refund";
            string reqtag = Guid.NewGuid().ToString("N");
            if (modelParam.Val4 == "1")//保存请求日记
            { CommonUtils.SaveIntetfaceInfo(reqObj.StoreId, reqObj.OrderNo, reqObj.InterfaceId, "Pos通退货", ProUrl + " 数据：" + data, "", "", "", -1, reqtag); }
            //发送退货请求
            if (NetUtils.PostTrans_Json(ProUrl, data, ref res_data, "OPEN-ACCESS-TOKEN AccessToken=" + modelParam.Val5))
            {
                if (modelParam.Val4 == "1")//保存响应日记
                { CommonUtils.SaveIntetfaceInfo(reqObj.StoreId, reqObj.OrderNo, reqObj.InterfaceId, "Pos通退货", ProUrl + " 数据：" + data, res_data, "", "", 1, reqtag); }
                flag = true;
                //解析响应数据
                res = JsonHelper.FromJson<TradeRefundRes>(res_data, true);
                if (res == null)
                {
                    msg = ErrorMsg.E2002(res_data);
                    return false;
                }
            }
            else
            {
                msg = ErrorMsg.E2002("调用失败:" + res_data);
                return false;
            }

            return flag;
        }

        /// <summary>
        /// 退货/退款查询
        /// POST {Url}/v2/poslink/transaction/query-refund
        /// </summary>
        /// <param name="reqObj"></param>
        /// <param name="req"></param>
        /// <param name="res"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        public static bool TradeRefundQuery(P_Innner_Request reqObj, TradeRefundQueryReq req, out TradeRefundQueryRes res, out MsgInfo msg)
        {
            // Queries a refund with the same flow as TradePay, parsing the reply into
            // TradeRefundQueryRes.
            msg = null;
            string err = string.Empty;
            res = null;
            bool flag = false;
            InterfaceParam modelParam = null;

            flag = PosDBProc.GetInterfaceParam(reqObj, out modelParam, out err);
            if (!flag)
            {
                msg = ErrorMsg.E2002(err);
                return false;
            }
            req.merchantCode = modelParam.Val2;
            req.terminalCode = modelParam.Val3;

            //获取AccessToken
            modelParam.Val5 = GetAccessToken_Server(reqObj, modelParam.Appkey, out err);
            if (string.IsNullOrEmpty(modelParam.Val5))
            {
                msg = ErrorMsg.E2002("获取token失败！" + err);
                return false;
            }

            string[] filterProperities = new string[] { "interfaceId", "sktno", "tradeType" };
            string data = JsonHelper.ToJson(req, true, filterProperities, Newtonsoft.Json.Formatting.Indented);
            string res_data = string.Empty;
            // The hyphenated query-refund path is separate from the payment query endpoint used by
            // TradeQuery.
            string ProUrl = modelParam.Url + "/v2/poslink/transaction/query-refund";
            string reqtag = Guid.NewGuid().ToString("N");
            if (modelParam.Val4 == "1")//保存请求日记
            { CommonUtils.SaveIntetfaceInfo(reqObj.StoreId, reqObj.OrderNo, reqObj.InterfaceId, "Pos通退货查询", ProUrl + " 数据：" + data, "", "", "", -1, reqtag); }
            //发送退货查询请求
            if (NetUtils.PostTrans_Json(ProUrl, data, ref res_data, "OPEN-ACCESS-TOKEN AccessToken=" + modelParam.Val5))
            {
                if (modelParam.Val4 == "1")//保存响应日记
                { CommonUtils.SaveIntetfaceInfo(reqObj.StoreId, reqObj.OrderNo, reqObj.InterfaceId, "Pos通退货查询", ProUrl + " 数据：" + data, res_data, "", "", 1, reqtag); }
                flag = true;
                //解析响应数据
                res = JsonHelper.FromJson<TradeRefundQueryRes>(res_data, true);
                if (res == null)
                {
                    msg = ErrorMsg.E2002(res_data);
                    return false;
                }
            }
            else
            {
                msg = ErrorMsg.E2002("调用失败:" + res_data);
                return false;
            }

            return flag;
        }

        /// <summary>
        /// 获取AccessToken
        /// POST {Url}/v1/token/access
        /// </summary>
        /// <param name="reqObj"></param>
        /// <param name="appkey"></param>
        /// <param name="_msg"></param>
        /// <returns></returns>
        public static string GetAccessToken_Server(P_Innner_Request reqObj,string appkey ,out string _msg)
        {
            // An empty string means failure. The trade methods test the result with IsNullOrEmpty,
            // so a null accessToken in a reply counts as failure too.
            string token = "";
            _msg = "";
            InterfaceParam modelParam = null;
            // The token row is found by appkey alone, not by store or order. If the lookup fails,
            // "" is returned and _msg holds the database message.
            if (!PosDBProc.GetTokenForDB(appkey,out modelParam,out _msg))
            {
                return token;
            }
            // Any non-empty stored Val5 is returned as is. No request is sent, and this method
            // does not check the token's age.
            if (!string.IsNullOrEmpty(modelParam.Val5))
            {
                return modelParam.Val5;
            }
            GetAccessTokenReq req = new GetAccessTokenReq();
            // appId is filled from the Appsecret setting, and appKey from the Appkey setting.
            req.appId = modelParam.Appsecret;
            req.appKey = modelParam.Appkey;
            // The timestamp is local time as 14 digits: four for the year, then two each for
            // month, day, hour, minute and second.
            req.timestamp = DateTime.Now.ToString("yyyyMMddHHmmss");
            req.nonce = getNoncestr("utf-8");
            // The signature input joins appId, timestamp, nonce and appKey with no separators. For
            // example, appId "a", timestamp "t", nonce "n" and appKey "k" give Sign("atnk").
            req.signature = Sign(req.appId + req.timestamp + req.nonce + req.appKey);

            // appKey is also filtered out, so the key goes to the service only inside the
            // signature and never as a JSON field.
            string[] filterProperities = new string[] { "interfaceId", "sktno", "tradeType", "appKey" };
            string data = JsonHelper.ToJson(req, true, filterProperities, Newtonsoft.Json.Formatting.Indented);
            string res_data = string.Empty;
            string ProUrl = modelParam.Url + "/v1/token/access";
            string reqtag = Guid.NewGuid().ToString("N");
            // The logging switch comes from the token row's Val4, not from the caller's interface
            // settings.
            if (modelParam.Val4 == "1")//保存请求日记
            { CommonUtils.SaveIntetfaceInfo(reqObj.StoreId, reqObj.OrderNo, reqObj.InterfaceId, "Pos通获取token", ProUrl + " 数据：" + data, "", "", "", -1, reqtag); }
            //发送token请求
            if (NetUtils.PostTrans_Json(ProUrl, data, ref res_data, modelParam.Val5))
            {
                if (modelParam.Val4 == "1")//保存响应日记
                { CommonUtils.SaveIntetfaceInfo(reqObj.StoreId, reqObj.OrderNo, reqObj.InterfaceId, "Pos通获取token", ProUrl + " 数据：" + data, res_data, "", "", 1, reqtag); }
                //解析响应数据
                GetAccessTokenRes res = JsonHelper.FromJson<GetAccessTokenRes>(res_data, true);
                if (res == null)
                {
                    return token;
                }
                // The result of SaveTokenForDB is not checked. The new token is returned even if
                // saving it failed, and _msg holds whatever the save reported.
                PosDBProc.SaveTokenForDB(appkey,res.accessToken,out _msg);
                return res.accessToken;
            }
            else
            {
                // When the post fails, the raw reply is passed back in _msg and the method falls
                // through to return "".
                _msg = res_data;
            }
            return token;
        }

        #region 加密
        /// <summary>
        /// Builds a nonce from 16 random bytes. BitConverter produces 47 characters such as
        /// "3F-A0-…", and removing the hyphens leaves 32 uppercase hex digits. That string is then
        /// hashed by EncryptUtils.GetMD5 with the given charset, so each call returns a value from
        /// fresh randomness.
        /// </summary>
        public static string getNoncestr(string charset)
        {
            string str = string.Empty;
            byte[] randomBytes = new byte[16];
            // The using block disposes the random generator right after it fills the buffer.
            using (System.Security.Cryptography.RNGCryptoServiceProvider rng = new System.Security.Cryptography.RNGCryptoServiceProvider())
            {
                rng.GetBytes(randomBytes);
            }
            str = BitConverter.ToString(randomBytes).Replace("-", "");
            str = CommonService.Utils.Crypto.EncryptUtils.GetMD5(str,charset);
            return str;
        }

        /// <summary>
        /// 生成SHA1签名
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string Sign(string str)
        {
            // Returns the SHA1 of the string as lowercase hex. It is used for the token request
            // signature.
            System.Security.Cryptography.SHA1CryptoServiceProvider SHA1CSP = new System.Security.Cryptography.SHA1CryptoServiceProvider();
            // ASCIIEncoding turns each non-ASCII character into '?' before hashing. A non-ASCII
            // appId, nonce or key would therefore be signed as question marks.
            byte[] bytes_input = new System.Text.ASCIIEncoding().GetBytes(str);
            byte[] bytes_output = SHA1CSP.ComputeHash(bytes_input);
            // The 20 hash bytes become 40 lowercase hex digits. For example, bytes 0xAB and 0x01
            // give "AB-01", then "AB01", then "ab01".
            return BitConverter.ToString(bytes_output).Replace("-", "").ToLower();
        }
        #endregion
    }
}
