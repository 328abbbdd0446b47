/*
 * Routes a POS trade request to one of five provider calls and turns the provider reply into an
 * R_Innner_Resp. General converts the incoming object to P_Innner_Request and dispatches on
 * TradeType. Each Func_ method then runs MakeRequest to build the typed provider request and
 * passes it to the matching PosBussiness call. Only when that call succeeds does it run
 * MakeResponse, which maps the reply fields and records successful payments through PosDBProc.
 * Every method reports through a bool return and out parameters, with msgInfo carrying the error
 * text.
 */
using System;
using System.Collections.Generic;

using CommonService;
using CommonService.Utils.Common;
using CommonService.PubData;

using Newtonsoft.Json;

using RalroTor.InnerData;
using RalroTor.Bussiness;
using RalroTor.DBProc;
using RalroTor.Utils;
using RalroTor.Data;

namespace RalroTor.Proc
{
    public class PosProc
    {
        /// <summary>
        /// Returns false with msgInfo set for an unconvertible input, an empty trade type or an
        /// unknown one; otherwise it returns whatever the chosen Func_ method returns.
        /// </summary>
        public static bool General(object reqObj, out object resObj, out MsgInfo msgInfo)
        {
            resObj = null;
            msgInfo = null;

            P_Innner_Request innerReqObj = null;
            try
            {
                // Serializing the input and reading it back maps any object whose JSON keys match
                // the JsonProperty names onto the typed request.
                innerReqObj = CommonService.Utils.Common.JsonHelper.FromJson<P_Innner_Request>(CommonService.Utils.Common.JsonHelper.ToJson(reqObj, Newtonsoft.Json.Formatting.Indented));
            }
            catch (Exception ex)
            {
                // Any exception in that round trip is reported as one generic conversion error,
                // and the exception detail is not kept.
                msgInfo = ErrorMsg.E2001("入参转化失败");
                return false;
            }

            if (string.IsNullOrEmpty(innerReqObj.InterfaceId))
            {
                // Defaulting here means the business and database layers receive a non-empty
                // interface id.
                innerReqObj.InterfaceId = "12";
            }
            string tradeType = innerReqObj.TradeType;
            if (string.IsNullOrEmpty(tradeType))
            {
                msgInfo = ErrorMsg.E2001("交易类型错误");
                return false;
            }

            // The comparison is ordinal and case-sensitive, so "sale" or " SALE" falls through to
            // the unsupported-type error.
            if (tradeType.Equals(CommonData.TRADETYPE_SALE))
            {
                return Func_SALE(innerReqObj, out resObj, out msgInfo);
            }
            else if (tradeType.Equals(CommonData.TRADETYPE_QUERY))
            {
                return Func_QUERY(innerReqObj, out resObj, out msgInfo);
            }
            else if (tradeType.Equals(CommonData.TRADETYPE_CANCEL))
            {
                return Func_Cancel(innerReqObj, out resObj, out msgInfo);
            }
            else if (tradeType.Equals(CommonData.TRADETYPE_REFUND))
            {
                return Func_REFUND(innerReqObj, out resObj, out msgInfo);
            }
            else if (tradeType.Equals(CommonData.TRADETYPE_REFUNDQUERY))
            {
                return Func_REFUNDQUERY(innerReqObj, out resObj, out msgInfo);
            }
            msgInfo = ErrorMsg.E2001("不支持此交易类型");
            return false;
        }

        #region functions
        /// <summary>
        /// Handles SALE. On a fee error it returns false before any provider call; otherwise the
        /// result of TradePay decides the return value, and resObj is set only when that result is
        /// true.
        /// </summary>
        public static bool Func_SALE(P_Innner_Request innerReqObj, out object resObj, out MsgInfo msgInfo)
        {
            resObj = null;
            msgInfo = null;

            object tempReqObj = null;
            // MakeRequest refuses a fee that is not a whole number; otherwise the cast relies on
            // it creating the request type that matches TradeType.
            if (!MakeRequest(innerReqObj, out tempReqObj, out msgInfo))
            {
                return false;
            }
            TradePayReq tradePayReq = (TradePayReq)tempReqObj;

            TradePayRes tradePayRes;
            bool ret = PosBussiness.TradePay(innerReqObj, tradePayReq, out tradePayRes, out msgInfo);
            if (ret == true)
            {
                R_Innner_Resp _Innner_Resp;
                // MakeResponse always returns true and resets msgInfo, so after a successful call
                // msgInfo holds only what the payment-detail save wrote to it, or null.
                MakeResponse(innerReqObj, tradePayRes, out _Innner_Resp, out msgInfo);
                // If the reply carries a provider error code, MakeResponse records it as
                // ReturnCode "-1" while ret stays true.
                resObj = _Innner_Resp;
            }
            return ret;
        }
        public static bool Func_QUERY(P_Innner_Request innerReqObj, out object resObj, out MsgInfo msgInfo)
        {
            resObj = null;
            msgInfo = null;

            object tempReqObj = null;
            // For SALEQUERY MakeRequest has no failing branch, so its result needs no check.
            MakeRequest(innerReqObj, out tempReqObj, out msgInfo);
            TradeQueryReq tradeQueryReq = (TradeQueryReq)tempReqObj;

            TradeQueryRes tradeQueryRes;
            bool ret = PosBussiness.TradeQuery(innerReqObj, tradeQueryReq, out tradeQueryRes, out msgInfo);
            if (ret == true)
            {
                R_Innner_Resp _Innner_Resp;
                MakeResponse(innerReqObj, tradeQueryRes, out _Innner_Resp, out msgInfo);
                resObj = _Innner_Resp;
            }
            return ret;
        }
        public static bool Func_Cancel(P_Innner_Request innerReqObj, out object resObj, out MsgInfo msgInfo)
        {
            resObj = null;
            msgInfo = null;

            object tempReqObj = null;
            // The same holds for CANCEL, which sets no amount and so cannot fail in MakeRequest.
            MakeRequest(innerReqObj, out tempReqObj, out msgInfo);
            TradeCancelReq tradeCancelReq = (TradeCancelReq)tempReqObj;

            TradeCancelRes tradeCancelRes;
            bool ret = PosBussiness.TradeCancel(innerReqObj, tradeCancelReq, out tradeCancelRes, out msgInfo);
            if (ret == true)
            {
                R_Innner_Resp _Innner_Resp;
                MakeResponse(innerReqObj, tradeCancelRes, out _Innner_Resp, out msgInfo);
                resObj = _Innner_Resp;
            }
            return ret;
        }
        public static bool Func_REFUND(P_Innner_Request innerReqObj, out object resObj, out MsgInfo msgInfo)
        {
            resObj = null;
            msgInfo = null;

            object tempReqObj = null;
            // REFUND parses TotalFee like SALE does, so a bad amount stops here with msgInfo
            // already set.
            if (!MakeRequest(innerReqObj, out tempReqObj, out msgInfo))
            {
                return false;
            }
            TradeRefundReq tradeRefundReq = (TradeRefundReq)tempReqObj;

            TradeRefundRes tradeRefundRes;
            bool ret = PosBussiness.TradeRefund(innerReqObj, tradeRefundReq, out tradeRefundRes, out msgInfo);
            if (ret == true)
            {
                R_Innner_Resp _Innner_Resp;
                MakeResponse(innerReqObj, tradeRefundRes, out _Innner_Resp, out msgInfo);
                resObj = _Innner_Resp;
            }
            return ret;
        }
        public static bool Func_REFUNDQUERY(P_Innner_Request innerReqObj, out object resObj, out MsgInfo msgInfo)
        {
            resObj = null;
            msgInfo = null;

            object tempReqObj = null;
            // REFUNDQUERY, like SALEQUERY and CANCEL, always succeeds in MakeRequest.
            MakeRequest(innerReqObj, out tempReqObj, out msgInfo);
            TradeRefundQueryReq tradeRefundQueryReq = (TradeRefundQueryReq)tempReqObj;

            TradeRefundQueryRes tradeRefundQueryRes;
            bool ret = PosBussiness.TradeRefundQuery(innerReqObj, tradeRefundQueryReq, out tradeRefundQueryRes, out msgInfo);
            if (ret == true)
            {
                R_Innner_Resp _Innner_Resp;
                MakeResponse(innerReqObj, tradeRefundQueryRes, out _Innner_Resp, out msgInfo);
                resObj = _Innner_Resp;
            }
            return ret;
        }
        #endregion

        #region public
        /// <summary>
        /// Builds the provider request for the trade type. Amounts are parsed from TotalFee as int;
        /// a non-numeric or empty fee returns false with msgInfo set.
        /// </summary>
        private static bool MakeRequest(P_Innner_Request reqObj
            , out object tradeReq
            , out MsgInfo msgInfo)
        {
            tradeReq = null;
            msgInfo = null;

            // Each branch creates one provider request type and copies request fields into it. A
            // trade type outside the five leaves tradeReq null yet still returns true, but General
            // only calls in with one of the five.
            if (reqObj.TradeType.Equals(CommonData.TRADETYPE_SALE))
            {
                tradeReq = new TradePayReq();

                ((TradePayReq)tradeReq).payMode = "MANUAL";
                ((TradePayReq)tradeReq).merchantRemark = "线下支付";
                ((TradePayReq)tradeReq).transactionCurrencyCode = "156";
                ((TradePayReq)tradeReq).payMode = "CODE_SCAN";

                ((TradePayReq)tradeReq).payCode = reqObj.BuyerCode;
                ((TradePayReq)tradeReq).merchantOrderId = reqObj.OutTradeNo;
                // A null or empty Attach leaves goods unset; otherwise the text must be a JSON
                // array of GoodsAttach objects.
                if (!string.IsNullOrEmpty(reqObj.Attach))
                {
                    ((TradePayReq)tradeReq).goods = CommonService.Utils.Common.JsonHelper.FromJson<List<GoodsAttach>>(reqObj.Attach);
                }                
                int totalFee;
                // int.TryParse accepts whole numbers only. "1500" gives 1500, while "15.00", an
                // empty string or null fail, and the request is refused with an amount error.
                if (!int.TryParse(reqObj.TotalFee, out totalFee))
                {
                    msgInfo = ErrorMsg.E2001("金额错误");
                    return false;
                }
                ((TradePayReq)tradeReq).transactionAmount = totalFee;
            }
            else if (reqObj.TradeType.Equals(CommonData.TRADETYPE_QUERY))
            {
                tradeReq = new TradeQueryReq();

                ((TradeQueryReq)tradeReq).merchantOrderId = reqObj.OutTradeNo;
                ((TradeQueryReq)tradeReq).originalOrderId = reqObj.TransactionId;                
            }
            else if (reqObj.TradeType.Equals(CommonData.TRADETYPE_CANCEL))
            {
                tradeReq = new TradeCancelReq();

                ((TradeCancelReq)tradeReq).originalOrderId = reqObj.TransactionId_Old;
                ((TradeCancelReq)tradeReq).merchantOrderId = reqObj.OutTradeNo_Old;
            }
            else if (reqObj.TradeType.Equals(CommonData.TRADETYPE_REFUND))
            {
                tradeReq = new TradeRefundReq();

                ((TradeRefundReq)tradeReq).originalOrderId = reqObj.TransactionId_Old;
                ((TradeRefundReq)tradeReq).merchantOrderId = reqObj.OutTradeNo_Old;                
                ((TradeRefundReq)tradeReq).refundRequestId = reqObj.OutTradeNo;
                int totalFee;
                if (!int.TryParse(reqObj.TotalFee, out totalFee))
                {
                    msgInfo = ErrorMsg.E2001("金额错误");
                    return false;
                }
                ((TradeRefundReq)tradeReq).transactionAmount = totalFee;
            }
            else if (reqObj.TradeType.Equals(CommonData.TRADETYPE_REFUNDQUERY))
            {
                tradeReq = new TradeRefundQueryReq();

                ((TradeRefundQueryReq)tradeReq).originalOrderId = reqObj.TransactionId_Old;
                ((TradeRefundQueryReq)tradeReq).merchantOrderId = reqObj.OutTradeNo_Old;
                ((TradeRefundQueryReq)tradeReq).refundRequestId = reqObj.OutTradeNo;
            }

            return true;
        }
        /// <summary>
        /// Always returns true, and the outcome is carried in the response's ReturnCode and Status.
        /// The request's TradeType decides how resObj, the provider reply for that type, is read.
        /// </summary>
        private static bool MakeResponse(P_Innner_Request _Innner_Request, object resObj
            , out R_Innner_Resp _Innner_Resp
            , out MsgInfo msgInfo)
        {
            msgInfo = null;
            _Innner_Resp = new R_Innner_Resp();

            // Every reply type is read through PublicDataRes for errCode and errInfo, so the cast
            // throws if resObj is of another type.
            PublicDataRes offlinePayRes = (PublicDataRes)resObj;
            // Spaces are stripped before comparing, so " 00" counts as success. "0" does not pass
            // this check, even though the query branches below accept it.
            if (offlinePayRes.errCode.Replace(" ", "") != "00")
            {
                // On a provider error no ids or amounts are copied and nothing is saved to the
                // database.
                _Innner_Resp.Status = "0";
                _Innner_Resp.ReturnCode = "-1";
                _Innner_Resp.ReturnMsg = offlinePayRes.errInfo;
            }
            else
            {
                _Innner_Resp.ReturnCode = "0";

                // The request ids are echoed first, so they appear even if a type-specific branch
                // below fails its own check.
                _Innner_Resp.OutTradeNo = _Innner_Request.OutTradeNo;
                _Innner_Resp.OutTradeNo_Old = _Innner_Request.OutTradeNo_Old;
                _Innner_Resp.TransactionId_Old = _Innner_Request.TransactionId_Old;

                _Innner_Resp.Status = "1";

                string tradeType = _Innner_Request.TradeType;
                string strChannelType = "";
                // Each branch casts resObj to the reply type for this trade type, so a mismatch
                // between TradeType and the reply throws here.
                if (tradeType.Equals(CommonData.TRADETYPE_SALE))
                {
                    TradePayRes _TradePayRes = (TradePayRes)resObj;

                    strChannelType = "";

                    _Innner_Resp.PayTime = _TradePayRes.transactionDateWithYear + _TradePayRes.transactionTime;
                    _Innner_Resp.ActTotalFee = _TradePayRes.amount.ToString();
                    _Innner_Resp.TransactionId = _TradePayRes.orderId;
                    _Innner_Resp.CouponFee = _TradePayRes.totalDiscountAmount.ToString();
                    _Innner_Resp.ChannelTradeNo = _TradePayRes.thirdPartyOrderId;
                    _Innner_Resp.ChannelTypeName = _TradePayRes.thirdPartyName;
                }
                else if (tradeType.Equals(CommonData.TRADETYPE_QUERY))
                {
                    TradeQueryRes _TradeQueryRes = (TradeQueryRes)resObj;

                    // An errCode of "00" only means the query call worked. A queryResCode other
                    // than "00" or "0", after spaces are removed, still turns the response into
                    // ReturnCode "-1" and Status "0".
                    if (_TradeQueryRes.queryResCode.Replace(" ", "") != "00"
                        && _TradeQueryRes.queryResCode.Replace(" ", "") != "0")
                    {
                        _Innner_Resp.Status = "0";
                        _Innner_Resp.ReturnCode = "-1";
                        _Innner_Resp.ReturnMsg = _TradeQueryRes.queryResDesc;
                    }
                    else
                    {
                        strChannelType = "";

                        _Innner_Resp.PayTime = _TradeQueryRes.originalTransactionTime;
                        _Innner_Resp.ActTotalFee = _TradeQueryRes.originalTransactionAmount.ToString();
                        // The provider's merchantOrderId replaces the OutTradeNo echoed from the
                        // request.
                        _Innner_Resp.OutTradeNo = _TradeQueryRes.merchantOrderId;
                        _Innner_Resp.TransactionId = _TradeQueryRes.orderId;
                        _Innner_Resp.CouponFee = _TradeQueryRes.totalDiscountAmount.ToString();
                        _Innner_Resp.ChannelTradeNo = _TradeQueryRes.thirdPartyOrderId;
                        _Innner_Resp.Status = "1";
                        _Innner_Resp.ChannelTypeName = _TradeQueryRes.thirdPartyName;
                    }
                }
                else if (tradeType.Equals(CommonData.TRADETYPE_CANCEL))
                {
                    TradeCancelRes _TradeCancelRes = (TradeCancelRes)resObj;

                    _Innner_Resp.PayTime = _TradeCancelRes.transactionDateWithYear + _TradeCancelRes.transactionTime;
                    _Innner_Resp.ActTotalFee = _TradeCancelRes.transactionAmount.ToString();
                    // For cancels and refunds, TransactionId holds the retrieval reference number,
                    // not an order id.
                    _Innner_Resp.TransactionId = _TradeCancelRes.retrievalRefNum;
                    _Innner_Resp.ChannelTypeName = _TradeCancelRes.thirdPartyName;
                }
                else if (tradeType.Equals(CommonData.TRADETYPE_REFUND))
                {
                    TradeRefundRes _TradeRefundRes = (TradeRefundRes)resObj;

                    _Innner_Resp.PayTime = _TradeRefundRes.transactionDateWithYear + _TradeRefundRes.transactionTime;
                    _Innner_Resp.ActTotalFee = _TradeRefundRes.refundInvoiceAmount;
                    _Innner_Resp.TransactionId = _TradeRefundRes.retrievalRefNum;
                    _Innner_Resp.ChannelTypeName = _TradeRefundRes.thirdPartyName;
                }
                else if (tradeType.Equals(CommonData.TRADETYPE_REFUNDQUERY))
                {
                    TradeRefundQueryRes _TradeRefundQueryRes = (TradeRefundQueryRes)resObj;

                    // This is the same two-level check as the trade query, and a failed refund
                    // query keeps only the ids echoed above.
                    if (_TradeRefundQueryRes.queryResCode.Replace(" ", "") != "00"
                        && _TradeRefundQueryRes.queryResCode.Replace(" ", "") != "0")
                    {
                        _Innner_Resp.Status = "0";
                        _Innner_Resp.ReturnCode = "-1";
                        _Innner_Resp.ReturnMsg = _TradeRefundQueryRes.queryResDesc;
                    }
                    else
                    {
                        // PayTime joins transactionDate and transactionTime here, unlike the other
                        // types, which use transactionDateWithYear.
                        _Innner_Resp.PayTime = _TradeRefundQueryRes.transactionDate + _TradeRefundQueryRes.transactionTime;
                        _Innner_Resp.ActTotalFee = _TradeRefundQueryRes.originalAmount;
                        _Innner_Resp.TransactionId = _TradeRefundQueryRes.origialRetrievalRefNum;
                    }
                }

                if (!string.IsNullOrEmpty(strChannelType))
                {
                    if (strChannelType.Equals("1"))
                    {
                        _Innner_Resp.ChannelType = CommonData.GetChannelType(ChannelType.CT_WX);
                    }
                    else if (strChannelType.Equals("2"))
                    {
                        _Innner_Resp.ChannelType = CommonData.GetChannelType(ChannelType.CT_ZFB);
                    }
                    else if (strChannelType.Equals("6"))
                    {
                        _Innner_Resp.ChannelType = CommonData.GetChannelType(ChannelType.CT_YLEWM);
                    }
                    else
                    {
                        _Innner_Resp.ChannelType = strChannelType;
                    }
                }

                // A failed save is logged and swallowed, so the caller still gets the response and
                // a true return.
                try
                {
                    // The check reads only errCode, so a query whose queryResCode failed is still
                    // passed to SavePaymentDetail.
                    if (offlinePayRes.errCode.Replace(" ", "") == "00")
                    PosDBProc.SavePaymentDetail(_Innner_Request, _Innner_Resp, out msgInfo);
                }
                catch (Exception ex)
                { 
                    LogHelper.Info("写表失败：" + ex.Message, "");
                }
            }

            return true;
        }
        #endregion
    }
}
